/*
 * Tests open a real Form1 and read its private controls through reflection. They click buttons and
 * set check boxes, then check the state of the controls and the files that get written. A modal
 * dialog blocks the thread that opened it, so WhenOpen has to be set up before the click that
 * opens one. A WinForms timer then finds the dialog by its title while the dialog's own loop runs,
 * and answers it. The conversion tests use ffmpeg to make clips and ffprobe to read codecs, so
 * both must be on the PATH.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MP42AVIEdit.Tests
{
    // Drives the real Form1 through its own controls and event wiring, on the test's thread.
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own form
        /// and its own directory.
        /// </summary>
        readonly Form1 form=new Form1();
        /// <summary>
        /// The space in the directory name means every command line built from these paths has to
        /// quote them.
        /// </summary>
        readonly string dir=Path.Combine(Path.GetTempPath(),"mp4 "+Guid.NewGuid().ToString("N"));

        public Form1Tests()
        {
            Directory.CreateDirectory(dir);
            // PerformClick does nothing on a hidden form.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            // The delete is recursive, so it also removes the clips, the AVI outputs and any
            // AVI_HQ sub directory.
            Directory.Delete(dir,true);
        }

        T Get<T>(string name)
        {
            // A wrong field name makes GetField return null, and the call then throws. A wrong
            // type makes the cast throw.
            return (T)typeof(Form1).GetField(name,BindingFlags.NonPublic|BindingFlags.Instance).GetValue(form);
        }

        static Form OpenForm(string title)
        {
            foreach(Form f in Application.OpenForms)
                if(f.Text==title)
                    return f;
            return null;
        }

        // Runs act on the modal form titled title as soon as it is open.
        static void WhenOpen(string title,Action<Form> act)
        {
            // A WinForms timer ticks through the message loop on this thread, so it still fires
            // while a modal dialog's loop is running.
            System.Windows.Forms.Timer timer=new System.Windows.Forms.Timer();
            timer.Interval=50;
            timer.Tick+=delegate
            {
                Form f=OpenForm(title);
                if(f==null)
                    return;
                // Disposing the timer before calling act stops any further ticks, so act runs once
                // even if it pumps messages itself.
                timer.Dispose();
                act(f);
            };
            timer.Start();
        }

        static void ClickButton(Control parent,string text)
        {
            foreach(Control c in parent.Controls)
            {
                if(c is Button && c.Text==text)
                    ((Button)c).PerformClick();
                // The search goes into every child control, and it clicks every matching button at
                // any depth, not just the first one.
                ClickButton(c,text);
            }
        }

        void AddFolder(string answer)
        {
            // Setting the path first means OK returns dir.
            Get<FolderBrowserDialog>("folderBrowserDialog1").SelectedPath=dir;
            // This is set up before the click, because PerformClick does not return until the
            // dialog has closed.
            WhenOpen("Browse For Folder",f => ClickButton(f,answer));
            Get<Button>("button_browse").PerformClick();
        }

        static string Streams(string file)
        {
            // ffprobe prints one codec name per stream.
            ProcessStartInfo psi=new ProcessStartInfo("ffprobe","-v error -show_entries stream=codec_name -of csv=p=0 \""+file+"\"");
            psi.UseShellExecute=false;
            psi.RedirectStandardOutput=true;
            using(Process proc=Process.Start(psi))
            {
                // Trim removes the final newline, and the remaining newlines become spaces. For
                // example, "huffyuv\npcm_s16le\n" becomes "huffyuv pcm_s16le".
                string output=proc.StandardOutput.ReadToEnd().Trim().Replace("\n"," ");
                // The output is read to its end before waiting, so a full pipe cannot block the
                // child process.
                proc.WaitForExit();
                return output;
            }
        }

        void MakeClip(string name)
        {
            // Makes one second of a 320x240, 25 fps test pattern with a sine tone. -y overwrites
            // an existing file.
            ProcessStartInfo psi=new ProcessStartInfo("ffmpeg","-v error -y -f lavfi -i testsrc=d=1:s=320x240:r=25 -f lavfi -i sine=d=1 -shortest \""+Path.Combine(dir,name)+"\"");
            psi.UseShellExecute=false;
            using(Process proc=Process.Start(psi))
                proc.WaitForExit();
        }

        // Clicks Run and pumps the form's messages until the closing box has been closed.
        void RunToTheEnd()
        {
            // Only the timer callback sets this, and it runs on this same thread, so no locking is
            // needed.
            bool closed=false;
            WhenOpen("MP42AVIEdit",f => {f.Close();closed=true;});
            Get<CheckBox>("select_all").Checked=true;
            Get<Button>("button_run").PerformClick();
            // A second Run or a Clear while the batch converts would reset what the worker reads.
            Assert.False(Get<Button>("button_run").Enabled || Get<Button>("button_clear").Enabled);
            Stopwatch watch=Stopwatch.StartNew();
            // Pumping messages lets the worker's updates to the UI and the timer's ticks run. The
            // wait is capped at 600 seconds.
            while(!closed && watch.Elapsed.TotalSeconds<600)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(closed);
            // Both buttons must be enabled again once the batch has finished.
            Assert.True(Get<Button>("button_run").Enabled && Get<Button>("button_clear").Enabled);
        }

        [Fact]
        public void Add_lists_the_folders_mp4_files_in_any_case_and_Cancel_changes_nothing()
        {
            // Empty files are enough, because Add only lists names. The upper-case extension
            // checks that the match ignores case.
            File.WriteAllText(Path.Combine(dir,"B.MP4"),"");
            File.WriteAllText(Path.Combine(dir,"a.mp4"),"");
            File.WriteAllText(Path.Combine(dir,"notes.txt"),"");
            CheckedListBox list=Get<CheckedListBox>("MP4ListBox");

            AddFolder("OK");
            // The expected order puts a before B, which rules out a plain ordinal sort, where 'B'
            // (66) comes before 'a' (97).
            Assert.Equal(new object[]{Path.Combine(dir,"a.mp4"),Path.Combine(dir,"B.MP4")},list.Items.Cast<object>().ToArray());
            Assert.Equal(dir,Get<TextBox>("textBox_mp4_dir").Text);

            AddFolder("Cancel");
            // Cancel must keep the two items and must not add them a second time.
            Assert.Equal(2,list.Items.Count);
        }

        [Fact]
        public void All_checks_and_unchecks_every_file_and_Clear_empties_list_log_and_progress()
        {
            File.WriteAllText(Path.Combine(dir,"a.mp4"),"");
            File.WriteAllText(Path.Combine(dir,"b.mp4"),"");
            AddFolder("OK");
            CheckedListBox list=Get<CheckedListBox>("MP4ListBox");
            CheckBox all=Get<CheckBox>("select_all");

            all.Checked=true;
            Assert.Equal(2,list.CheckedItems.Count);
            all.Checked=false;
            Assert.Empty(list.CheckedItems);

            Get<RichTextBox>("errorTextBox").Text="log";
            Get<Label>("label_done_jobs").Visible=true;
            Get<ProgressBar>("progressBar1").Visible=true;
            Get<Button>("button_clear").PerformClick();
            Assert.Empty(list.Items);
            Assert.Equal("",Get<RichTextBox>("errorTextBox").Text);
            Assert.False(Get<Label>("label_done_jobs").Visible);
            Assert.False(Get<ProgressBar>("progressBar1").Visible);
        }

        [Fact]
        public void Audio_choices_grey_each_other_out_and_the_HQ_codec_is_described()
        {
            CheckBox no_audio=Get<CheckBox>("check_no_audio");
            CheckBox uncomp=Get<CheckBox>("check_uncomp_audio");
            CheckBox mp2=Get<CheckBox>("check_mp3_audio");
            CheckBox lq=Get<CheckBox>("check_gen_LQ");

            // Checking LQ enables and checks mp2.
            lq.Checked=true;
            Assert.True(mp2.Enabled && mp2.Checked);
            no_audio.Checked=true;
            Assert.False(uncomp.Enabled || mp2.Enabled);
            // LQ is turned off and on again while no audio stays on, and mp2 must stay greyed out.
            lq.Checked=false;
            lq.Checked=true;
            Assert.False(mp2.Enabled);
            no_audio.Checked=false;
            Assert.True(uncomp.Enabled && mp2.Enabled);

            ComboBox codec=Get<ComboBox>("combo_codec_HQ");
            Label description=Get<Label>("label_codec_HQ");
            Assert.Equal("HuffYUV",codec.Text);
            Assert.Equal("MPEG1",Get<ComboBox>("combo_codec_LQ").Text);
            string huffyuv=description.Text;
            // Index 1 is the codec that the description names FFVHuff.
            codec.SelectedIndex=1;
            Assert.NotEqual(huffyuv,description.Text);
            Assert.Contains("FFVHuff",description.Text);
        }

        [Fact]
        public void Run_makes_the_copy_HQ_and_LQ_files_with_log_progress_and_closing_box()
        {
            // 22 files make 66 jobs, more than a fixed list of 64 holds.
            MakeClip("clip.mp4");
            // The loop makes 21 copies, which gives 22 files. Three outputs per file (copy, HQ and
            // LQ) give 22 x 3 = 66 jobs.
            for(int i=1;i<22;i++)
                File.Copy(Path.Combine(dir,"clip.mp4"),Path.Combine(dir,"copy"+i+".mp4"));
            AddFolder("OK");
            Get<CheckBox>("check_gen_HQ").Checked=true;
            Get<CheckBox>("check_gen_LQ").Checked=true;

            RunToTheEnd();

            Assert.Equal("Done Jobs 66 of 66",Get<Label>("label_done_jobs").Text);
            ProgressBar progress=Get<ProgressBar>("progressBar1");
            Assert.Equal(progress.Maximum,progress.Value);
            // "Stream mapping" comes from ffmpeg's own output, which shows that the log received
            // it.
            Assert.Contains("Stream mapping",Get<RichTextBox>("errorTextBox").Text);
            // The first codec is the source's video stream. The copy job keeps it and turns the
            // audio into pcm_s16le.
            string source=Streams(Path.Combine(dir,"clip.mp4")).Split(' ')[0];
            Assert.Equal(source+" pcm_s16le",Streams(Path.Combine(dir,"clip.avi")));
            Assert.Equal("huffyuv pcm_s16le",Streams(Path.Combine(dir,"clip_HQ.avi")));
            Assert.Equal("mpeg1video mp2",Streams(Path.Combine(dir,"clip_LQ.avi")));
        }

        [Fact]
        public void Run_with_FFVHuff_and_no_audio_writes_into_a_created_HQ_sub_directory()
        {
            // Two files: All checks every row but selects only the last one.
            MakeClip("clip.mp4");
            MakeClip("more.mp4");
            AddFolder("OK");
            // With copy off and only HQ on, two files give 2 jobs.
            Get<CheckBox>("check_gen_copy").Checked=false;
            Get<CheckBox>("check_gen_HQ").Checked=true;
            Get<CheckBox>("check_no_audio").Checked=true;
            Get<CheckBox>("check_adddir_hq").Checked=true;
            Get<ComboBox>("combo_codec_HQ").SelectedIndex=1;

            RunToTheEnd();

            Assert.Equal("Done Jobs 2 of 2",Get<Label>("label_done_jobs").Text);
            // A single ffvhuff stream means the no-audio choice dropped the audio track.
            Assert.Equal("ffvhuff",Streams(Path.Combine(dir,"AVI_HQ","clip_HQ.avi")));
            Assert.Equal("ffvhuff",Streams(Path.Combine(dir,"AVI_HQ","more_HQ.avi")));
        }

        [Fact]
        public void Run_with_nothing_selected_warns_and_starts_no_job()
        {
            bool warned=false;
            // With no file checked, Run shows the box titled MP42AVIEdit.
            WhenOpen("MP42AVIEdit",f => {warned=true;f.Close();});
            Get<Button>("button_run").PerformClick();

            Assert.True(warned);
            // The progress label stays hidden, which shows that no job started.
            Assert.False(Get<Label>("label_done_jobs").Visible);
        }
    }
}
