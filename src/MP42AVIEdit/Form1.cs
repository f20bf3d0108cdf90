/*
 * Batch-converts .mp4 files to AVI. It builds ffmpeg command lines from the form's checkboxes and
 * runs them one after another on a worker thread. The Add button appends a folder's .mp4 files to
 * a checked list. Run resets the job counters, has CreateArgsList turn each checked file into up
 * to three argument strings (stream copy, lossless HQ, MPEG-1 LQ), then starts ExecuteJobsList on
 * a new thread. The worker launches ffmpeg for each job, echoes its standard error into the text
 * box and advances the progress bar, passing all control access back to the form's thread through
 * Invoke. NbJobs and JobArgsListing are shared by both threads, so Run and Clear stay disabled
 * until the worker re-enables them at the end.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Threading; 
using System.ComponentModel;
using System.Windows.Forms;
using System.IO; 
namespace MP42AVIEdit
{
    /// <summary>
    /// Description résumée de Form1.
    /// </summary>
 

    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Folder most recently chosen with Add; it is set and read only inside
        /// Form1_ShowFolderDialog.
        /// </summary>
        string DirPath;
        string[] DirFileListing;
        /// <summary>
        /// Count of filled entries in JobArgsListing. CreateArgsList uses it as its write index, so
        /// it must be zero before that call, and the worker uses it as its loop bound.
        /// </summary>
        int NbJobs;
        /// <summary>
        /// Jobs finished by the worker thread, shown as "Done Jobs n of NbJobs".
        /// </summary>
        int DoneJobs;
        /// <summary>
        /// Argument strings for ffmpeg, one per job, in the order they run; only the first NbJobs
        /// entries are filled.
        /// </summary>
        string[] JobArgsListing;
        string[] audio_options;
        string[] video_options;
        static string Copyright="Copyright ©2006 Belvodex Oblafen";

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.GroupBox groupVideo;
        private System.Windows.Forms.CheckBox check_gen_copy;
        private System.Windows.Forms.CheckBox check_gen_HQ;
        private System.Windows.Forms.CheckBox check_no_audio;
        private System.Windows.Forms.CheckBox check_uncomp_audio;
        private System.Windows.Forms.CheckBox check_mp3_audio;
        private System.Windows.Forms.Label labelCodecHQ;
        private System.Windows.Forms.Panel panel_codec_HQ;
        private System.Windows.Forms.Label label_codec_HQ;
        private System.Windows.Forms.CheckedListBox MP4ListBox;
        private System.Windows.Forms.ComboBox combo_codec_HQ;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox combo_codec_LQ;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.TextBox textBox_mp4_dir;
        private System.Windows.Forms.CheckBox check_gen_LQ;
        private System.Windows.Forms.CheckBox select_all;
        private System.Windows.Forms.Button button_run;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.GroupBox group_audio;
        private System.Windows.Forms.Label label_done_jobs;
        private System.Windows.Forms.Button button_clear;
        private System.Windows.Forms.RichTextBox errorTextBox;
        private System.Windows.Forms.CheckBox check_adddir_hq;
        private System.Windows.Forms.CheckBox check_adddir_lq;
        private System.Windows.Forms.TextBox HQ_sub_dir;
        private System.Windows.Forms.TextBox LQ_sub_dir;
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public Form1()
        {
            //
            // Requis pour la prise en charge du Concepteur Windows Forms
            //
            InitializeComponent();
            // Setting the index raises SelectedIndexChanged, so the HQ codec description label is
            // filled at startup as well.
            combo_codec_HQ.SelectedIndex=0;
            combo_codec_LQ.SelectedIndex=0;
            NbJobs=0;
            DoneJobs=0;
            JobArgsListing=new string[64];
            
            // Indexed by CreateArgsList: 0 for No Audio, 1 for Uncompressed, 2 for the LQ MP2
            // track. Each entry starts with a space so it can be appended straight after the
            // previous argument.
            audio_options=new string[3];
            audio_options[0]=" -an";
            audio_options[1]=" -acodec pcm_s16le";
            audio_options[2]=" -acodec mp2 -ar 44100 -ab 128k";

            // Index 0 is the stream copy, 1 and 2 follow the HQ combo's items at SelectedIndex +
            // 1, and 3 is the LQ MPEG-1 option.
            video_options=new string[4];
            video_options[0]=" -vcodec copy";
            video_options[1]=" -vcodec huffyuv -pix_fmt yuv422p";
            video_options[2]=" -strict -2 -vcodec ffvhuff -pred 2";
            video_options[3]=" -vcodec mpeg1video -b 3000k -aspect 16:9 -s cif";
        }

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Designer components are disposed only on an explicit Dispose, not from the
            // finalizer; the base form then releases its controls.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Code généré par le Concepteur Windows Form
        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.MP4ListBox = new System.Windows.Forms.CheckedListBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.group_audio = new System.Windows.Forms.GroupBox();
            this.check_mp3_audio = new System.Windows.Forms.CheckBox();
            this.check_uncomp_audio = new System.Windows.Forms.CheckBox();
            this.check_no_audio = new System.Windows.Forms.CheckBox();
            this.groupVideo = new System.Windows.Forms.GroupBox();
            this.check_gen_LQ = new System.Windows.Forms.CheckBox();
            this.check_gen_HQ = new System.Windows.Forms.CheckBox();
            this.check_gen_copy = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.combo_codec_LQ = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel_codec_HQ = new System.Windows.Forms.Panel();
            this.label_codec_HQ = new System.Windows.Forms.Label();
            this.labelCodecHQ = new System.Windows.Forms.Label();
            this.combo_codec_HQ = new System.Windows.Forms.ComboBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.LQ_sub_dir = new System.Windows.Forms.TextBox();
            this.HQ_sub_dir = new System.Windows.Forms.TextBox();
            this.check_adddir_lq = new System.Windows.Forms.CheckBox();
            this.check_adddir_hq = new System.Windows.Forms.CheckBox();
            this.textBox_mp4_dir = new System.Windows.Forms.TextBox();
            this.button_browse = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.select_all = new System.Windows.Forms.CheckBox();
            this.button_run = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label_done_jobs = new System.Windows.Forms.Label();
            this.button_clear = new System.Windows.Forms.Button();
            this.errorTextBox = new System.Windows.Forms.RichTextBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.group_audio.SuspendLayout();
            this.groupVideo.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel_codec_HQ.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // MP4ListBox
            // 
            this.MP4ListBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.MP4ListBox.CheckOnClick = true;
            this.MP4ListBox.Location = new System.Drawing.Point(8, 56);
            this.MP4ListBox.Name = "MP4ListBox";
            this.MP4ListBox.Size = new System.Drawing.Size(448, 319);
            this.MP4ListBox.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(464, 40);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(224, 256);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.group_audio);
            this.tabPage1.Controls.Add(this.groupVideo);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(216, 230);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Operations";
            // 
            // group_audio
            // 
            this.group_audio.Controls.Add(this.check_mp3_audio);
            this.group_audio.Controls.Add(this.check_uncomp_audio);
            this.group_audio.Controls.Add(this.check_no_audio);
            this.group_audio.Location = new System.Drawing.Point(8, 128);
            this.group_audio.Name = "group_audio";
            this.group_audio.Size = new System.Drawing.Size(200, 96);
            this.group_audio.TabIndex = 1;
            this.group_audio.TabStop = false;
            this.group_audio.Text = "Audio";
            // 
            // check_mp3_audio
            // 
            this.check_mp3_audio.Enabled = false;
            this.check_mp3_audio.Location = new System.Drawing.Point(8, 64);
            this.check_mp3_audio.Name = "check_mp3_audio";
            this.check_mp3_audio.Size = new System.Drawing.Size(192, 24);
            this.check_mp3_audio.TabIndex = 2;
            this.check_mp3_audio.Text = "MP2 audio for LQ version";
            // 
            // check_uncomp_audio
            // 
            this.check_uncomp_audio.Checked = true;
            this.check_uncomp_audio.CheckState = System.Windows.Forms.CheckState.Checked;
            this.check_uncomp_audio.Location = new System.Drawing.Point(8, 40);
            this.check_uncomp_audio.Name = "check_uncomp_audio";
            this.check_uncomp_audio.Size = new System.Drawing.Size(192, 24);
            this.check_uncomp_audio.TabIndex = 1;
            this.check_uncomp_audio.Text = "Uncompressed";
            // 
            // check_no_audio
            // 
            this.check_no_audio.Location = new System.Drawing.Point(8, 16);
            this.check_no_audio.Name = "check_no_audio";
            this.check_no_audio.Size = new System.Drawing.Size(96, 24);
            this.check_no_audio.TabIndex = 0;
            this.check_no_audio.Text = "No Audio";
            this.check_no_audio.CheckedChanged += new System.EventHandler(this.check_no_audio_CheckedChanged);
            // 
            // groupVideo
            // 
            this.groupVideo.Controls.Add(this.check_gen_LQ);
            this.groupVideo.Controls.Add(this.check_gen_HQ);
            this.groupVideo.Controls.Add(this.check_gen_copy);
            this.groupVideo.Location = new System.Drawing.Point(8, 8);
            this.groupVideo.Name = "groupVideo";
            this.groupVideo.Size = new System.Drawing.Size(200, 104);
            this.groupVideo.TabIndex = 0;
            this.groupVideo.TabStop = false;
            this.groupVideo.Text = "Video";
            // 
            // check_gen_LQ
            // 
            this.check_gen_LQ.Location = new System.Drawing.Point(8, 72);
            this.check_gen_LQ.Name = "check_gen_LQ";
            this.check_gen_LQ.Size = new System.Drawing.Size(184, 24);
            this.check_gen_LQ.TabIndex = 2;
            this.check_gen_LQ.Text = "LQ version for easier editing";
            this.check_gen_LQ.CheckedChanged += new System.EventHandler(this.check_gen_LQ_CheckedChanged);
            // 
            // check_gen_HQ
            // 
            this.check_gen_HQ.Location = new System.Drawing.Point(8, 48);
            this.check_gen_HQ.Name = "check_gen_HQ";
            this.check_gen_HQ.Size = new System.Drawing.Size(192, 24);
            this.check_gen_HQ.TabIndex = 1;
            this.check_gen_HQ.Text = "HQ version for editing";
            // 
            // check_gen_copy
            // 
            this.check_gen_copy.Checked = true;
            this.check_gen_copy.CheckState = System.Windows.Forms.CheckState.Checked;
            this.check_gen_copy.Location = new System.Drawing.Point(8, 24);
            this.check_gen_copy.Name = "check_gen_copy";
            this.check_gen_copy.Size = new System.Drawing.Size(192, 24);
            this.check_gen_copy.TabIndex = 0;
            this.check_gen_copy.Text = "No recompression";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.combo_codec_LQ);
            this.tabPage2.Controls.Add(this.label1);
            this.tabPage2.Controls.Add(this.panel_codec_HQ);
            this.tabPage2.Controls.Add(this.labelCodecHQ);
            this.tabPage2.Controls.Add(this.combo_codec_HQ);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(216, 230);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Advanced";
            // 
            // combo_codec_LQ
            // 
            this.combo_codec_LQ.Items.AddRange(new object[] {
            "MPEG1"});
            this.combo_codec_LQ.Location = new System.Drawing.Point(104, 136);
            this.combo_codec_LQ.Name = "combo_codec_LQ";
            this.combo_codec_LQ.Size = new System.Drawing.Size(104, 21);
            this.combo_codec_LQ.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 139);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 21);
            this.label1.TabIndex = 3;
            this.label1.Text = "LQ Video Codec :";
            // 
            // panel_codec_HQ
            // 
            this.panel_codec_HQ.AutoScroll = true;
            this.panel_codec_HQ.Controls.Add(this.label_codec_HQ);
            this.panel_codec_HQ.Location = new System.Drawing.Point(8, 32);
            this.panel_codec_HQ.Name = "panel_codec_HQ";
            this.panel_codec_HQ.Size = new System.Drawing.Size(200, 96);
            this.panel_codec_HQ.TabIndex = 2;
            // 
            // label_codec_HQ
            // 
            this.label_codec_HQ.Location = new System.Drawing.Point(8, 8);
            this.label_codec_HQ.Name = "label_codec_HQ";
            this.label_codec_HQ.Size = new System.Drawing.Size(184, 80);
            this.label_codec_HQ.TabIndex = 0;
            // 
            // labelCodecHQ
            // 
            this.labelCodecHQ.Location = new System.Drawing.Point(8, 9);
            this.labelCodecHQ.Name = "labelCodecHQ";
            this.labelCodecHQ.Size = new System.Drawing.Size(96, 21);
            this.labelCodecHQ.TabIndex = 1;
            this.labelCodecHQ.Text = "HQ Video Codec :";
            // 
            // combo_codec_HQ
            // 
            this.combo_codec_HQ.Items.AddRange(new object[] {
            "HuffYUV",
            "FFVHuff"});
            this.combo_codec_HQ.Location = new System.Drawing.Point(104, 8);
            this.combo_codec_HQ.Name = "combo_codec_HQ";
            this.combo_codec_HQ.Size = new System.Drawing.Size(104, 21);
            this.combo_codec_HQ.TabIndex = 0;
            this.combo_codec_HQ.SelectedIndexChanged += new System.EventHandler(this.combo_codec_HQ_SelectedIndexChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.LQ_sub_dir);
            this.tabPage3.Controls.Add(this.HQ_sub_dir);
            this.tabPage3.Controls.Add(this.check_adddir_lq);
            this.tabPage3.Controls.Add(this.check_adddir_hq);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(216, 230);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Options";
            // 
            // LQ_sub_dir
            // 
            this.LQ_sub_dir.Location = new System.Drawing.Point(8, 96);
            this.LQ_sub_dir.Name = "LQ_sub_dir";
            this.LQ_sub_dir.Size = new System.Drawing.Size(200, 20);
            this.LQ_sub_dir.TabIndex = 3;
            this.LQ_sub_dir.Text = "MPG_LQ/";
            // 
            // HQ_sub_dir
            // 
            this.HQ_sub_dir.Location = new System.Drawing.Point(8, 32);
            this.HQ_sub_dir.Name = "HQ_sub_dir";
            this.HQ_sub_dir.Size = new System.Drawing.Size(200, 20);
            this.HQ_sub_dir.TabIndex = 2;
            this.HQ_sub_dir.Text = "AVI_HQ/";
            // 
            // check_adddir_lq
            // 
            this.check_adddir_lq.Location = new System.Drawing.Point(8, 72);
            this.check_adddir_lq.Name = "check_adddir_lq";
            this.check_adddir_lq.Size = new System.Drawing.Size(192, 24);
            this.check_adddir_lq.TabIndex = 1;
            this.check_adddir_lq.Text = "Create sub-directory for LQ files";
            // 
            // check_adddir_hq
            // 
            this.check_adddir_hq.Location = new System.Drawing.Point(8, 8);
            this.check_adddir_hq.Name = "check_adddir_hq";
            this.check_adddir_hq.Size = new System.Drawing.Size(200, 24);
            this.check_adddir_hq.TabIndex = 0;
            this.check_adddir_hq.Text = "Create sub-directory for HQ files";
            // 
            // textBox_mp4_dir
            // 
            this.textBox_mp4_dir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_mp4_dir.Location = new System.Drawing.Point(8, 8);
            this.textBox_mp4_dir.Name = "textBox_mp4_dir";
            this.textBox_mp4_dir.Size = new System.Drawing.Size(496, 20);
            this.textBox_mp4_dir.TabIndex = 2;
            this.textBox_mp4_dir.Text = "MP4 Files Folder";
            // 
            // button_browse
            // 
            this.button_browse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_browse.Location = new System.Drawing.Point(508, 8);
            this.button_browse.Name = "button_browse";
            this.button_browse.Size = new System.Drawing.Size(88, 21);
            this.button_browse.TabIndex = 3;
            this.button_browse.Text = "Add";
            this.button_browse.Click += new System.EventHandler(this.Form1_ShowFolderDialog);
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // select_all
            // 
            this.select_all.Location = new System.Drawing.Point(8, 32);
            this.select_all.Name = "select_all";
            this.select_all.Size = new System.Drawing.Size(40, 24);
            this.select_all.TabIndex = 4;
            this.select_all.Text = "All";
            this.select_all.CheckedChanged += new System.EventHandler(this.select_all_CheckedChanged);
            // 
            // button_run
            // 
            this.button_run.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.button_run.Location = new System.Drawing.Point(464, 352);
            this.button_run.Name = "button_run";
            this.button_run.Size = new System.Drawing.Size(216, 24);
            this.button_run.TabIndex = 5;
            this.button_run.Text = "Run";
            this.button_run.Click += new System.EventHandler(this.button_run_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.progressBar1.Location = new System.Drawing.Point(464, 320);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(216, 24);
            this.progressBar1.TabIndex = 6;
            this.progressBar1.Visible = false;
            // 
            // label_done_jobs
            // 
            this.label_done_jobs.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_done_jobs.Location = new System.Drawing.Point(464, 304);
            this.label_done_jobs.Name = "label_done_jobs";
            this.label_done_jobs.Size = new System.Drawing.Size(144, 16);
            this.label_done_jobs.TabIndex = 7;
            this.label_done_jobs.Text = "Done Jobs .. of ..";
            this.label_done_jobs.Visible = false;
            // 
            // button_clear
            // 
            this.button_clear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_clear.Location = new System.Drawing.Point(600, 8);
            this.button_clear.Name = "button_clear";
            this.button_clear.Size = new System.Drawing.Size(88, 21);
            this.button_clear.TabIndex = 9;
            this.button_clear.Text = "Clear";
            this.button_clear.Click += new System.EventHandler(this.button_clear_Click);
            // 
            // errorTextBox
            // 
            this.errorTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right))));
            this.errorTextBox.HideSelection = false;
            this.errorTextBox.Location = new System.Drawing.Point(8, 384);
            this.errorTextBox.Name = "errorTextBox";
            this.errorTextBox.Size = new System.Drawing.Size(680, 88);
            this.errorTextBox.TabIndex = 10;
            this.errorTextBox.Text = "";
            this.errorTextBox.WordWrap = false;
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(696, 477);
            this.Controls.Add(this.errorTextBox);
            this.Controls.Add(this.button_clear);
            this.Controls.Add(this.label_done_jobs);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.button_run);
            this.Controls.Add(this.select_all);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.textBox_mp4_dir);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.MP4ListBox);
            this.HelpButton = true;
            this.Name = "Form1";
            this.Text = "MP42AVIEdit v0.2";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.group_audio.ResumeLayout(false);
            this.groupVideo.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.panel_codec_HQ.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region Execution Methods
        /// <summary>
        /// Fills JobArgsListing from the checked files and the option boxes, advancing NbJobs once
        /// per job. Example: two checked files with No recompression and LQ ticked give NbJobs 4 in
        /// an array of 6, ordered file 1 copy, file 1 LQ, file 2 copy, file 2 LQ.
        /// </summary>
        private void CreateArgsList()
        {
            string audio,audio_lq,input,dir,name,out_dir;
            // Without No Audio or Uncompressed, ffmpeg picks its own audio codec for AVI.
            if(check_no_audio.Checked)
                audio=audio_options[0];
            else if(check_uncomp_audio.Checked)
                audio=audio_options[1];
            else
                audio="";
            // MP2 only applies to the LQ proxy; otherwise it takes the same audio as the others.
            if(!check_no_audio.Checked && check_mp3_audio.Checked)
                audio_lq=audio_options[2];
            else
                audio_lq=audio;
            // Up to three jobs a checked file: a fixed size would overflow on a large folder.
            JobArgsListing=new string[3*MP4ListBox.CheckedItems.Count];

            // CheckedItems, not SelectedItems: the list selects one row at a time.
            for(int i=0;i<MP4ListBox.CheckedItems.Count;i++)
            {
                // Items hold full paths from Directory.GetFiles, so outputs land beside the input:
                // C:\clips\a.mp4 gives dir C:\clips and name a, written as a.avi, a_HQ.avi or
                // a_LQ.avi.
                input=MP4ListBox.CheckedItems[i].ToString();
                dir=Path.GetDirectoryName(input);
                name=Path.GetFileNameWithoutExtension(input);
                // Paths are quoted as they may hold spaces; -y lets a new run overwrite the
                // outputs instead of prompting for an answer.
                if(check_gen_copy.Checked)
                    JobArgsListing[NbJobs++]="-y -i \""+input+"\""+video_options[0]+audio+" \""+Path.Combine(dir,name+".avi")+"\"";
                if(check_gen_HQ.Checked)
                {
                    out_dir=dir;
                    // ffmpeg does not create a missing output folder.
                    if(check_adddir_hq.Checked)
                        out_dir=Directory.CreateDirectory(Path.Combine(dir,HQ_sub_dir.Text)).FullName;
                    // The combo index is shifted by one because entry 0 is the copy option:
                    // HuffYUV (0) uses entry 1 and FFVHuff (1) uses entry 2.
                    JobArgsListing[NbJobs++]="-y -i \""+input+"\""+video_options[combo_codec_HQ.SelectedIndex+1]+audio+" \""+Path.Combine(out_dir,name+"_HQ.avi")+"\"";
                }
                if(check_gen_LQ.Checked)
                {
                    // The sub-folder is created while the list is built, before any job runs;
                    // CreateDirectory leaves an existing folder as it is.
                    out_dir=dir;
                    if(check_adddir_lq.Checked)
                        out_dir=Directory.CreateDirectory(Path.Combine(dir,LQ_sub_dir.Text)).FullName;
                    // MPEG1 is the LQ combo's only codec.
                    JobArgsListing[NbJobs++]="-y -i \""+input+"\""+video_options[3]+audio_lq+" \""+Path.Combine(out_dir,name+"_LQ.avi")+"\"";
                }
            }
        }
        /// <summary>
        /// Runs on the worker thread started by button_run_Click. One Process object is reused:
        /// each job gets new start info, is read to the end of its error output and is closed
        /// before the next starts, so jobs never overlap.
        /// </summary>
        private void ExecuteJobsList()
        {
            Process proc=new Process();
            ProcessStartInfo psi;
            int nb_iter;
            int skip;
            StreamReader sr;
            string line;

            if(!check_no_audio.Checked)
                nb_iter=16;
            else
                nb_iter=15;

            
            for(int i=0;i<NbJobs;i++)
            {
                // With UseShellExecute off, ffmpeg is found by name on the search path. Only
                // standard error is redirected, since ffmpeg writes its header and progress there.
                psi=new ProcessStartInfo("ffmpeg",JobArgsListing[i]);
                psi.UseShellExecute=false;
                psi.CreateNoWindow=true;
                psi.RedirectStandardError = true;
                proc.StartInfo=psi;
                proc.Start();
                sr=proc.StandardError;
                // Reads the nb_iter header lines, or fewer when the encoder stops early (a missing
                // input): at the end of its output ReadLine gives null, which AppendText does not take.
                // Controls are only touched on the form's thread, through Invoke: Mono's X11
                // driver is not thread-safe and hangs when this thread draws.
                for(skip=nb_iter;skip>0 && (line=sr.ReadLine())!=null;skip--)
                {
                    // Invoke waits until the form's thread has run the delegate, so the captured
                    // line still holds the text just read when it is appended.
                    Invoke((MethodInvoker)delegate
                    {
                        errorTextBox.AppendText("\n");
                        errorTextBox.AppendText(line); 
                    });
                }
                Invoke((MethodInvoker)delegate{errorTextBox.AppendText("\n");});
                // Echoes progress lines until the encoder closes its output (ReadLine gives null),
                // refreshing the box so output appears while the job runs.
                while((line=sr.ReadLine())!=null)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        errorTextBox.AppendText(line);
                        errorTextBox.AppendText("\n");
                        errorTextBox.Refresh();
                    });
                }
                // Close releases the process resources so the same Process object can be started
                // again for the next job.
                proc.Close();
                DoneJobs+=1;
                Invoke((MethodInvoker)delegate
                {
                    errorTextBox.AppendText("\n-----------------------------------------------");
                    // PerformStep adds Step (1) toward Maximum, which Run set to NbJobs, so the
                    // bar is full after the last job.
                    this.progressBar1.PerformStep();
                    label_done_jobs.Text="Done Jobs "+DoneJobs.ToString()+" of "+NbJobs.ToString();
                    label_done_jobs.Refresh();
                    progressBar1.Refresh();
                });
            }
            Invoke((MethodInvoker)delegate
            {
                // The closing box is a window too, so it opens on the form's thread. This batch no
                // longer reads NbJobs or JobArgsListing, so Run and Clear may reset them again.
                button_run.Enabled=true;
                button_clear.Enabled=true;
                MessageBox.Show("Conversions are done!","MP42AVIEdit",MessageBoxButtons.OK,MessageBoxIcon.Information);
            });
        }
        /// <summary>
        /// Turning LQ on enables and ticks MP2 audio unless No Audio is ticked. Turning it off only
        /// greys the box and leaves its check, which CreateArgsList then ignores because no LQ job
        /// is built.
        /// </summary>
        private void check_gen_LQ_CheckedChanged(object sender, System.EventArgs e)
        {
            if(check_gen_LQ.Checked==true && !check_no_audio.Checked)
            {
                check_mp3_audio.Enabled=true;
                check_mp3_audio.Checked=true;
            }
            else
                check_mp3_audio.Enabled=false;
        }

        /// <summary>
        /// Checks or unchecks every listed row. CreateArgsList reads the checks, and the test in
        /// button_run_Click reads the selection.
        /// </summary>
        private void select_all_CheckedChanged(object sender, System.EventArgs e)
        {
            if(select_all.Checked==true)
            {
                for(int i=0;i<MP4ListBox.Items.Count;i++)
                {
                    MP4ListBox.SetItemChecked(i,true);
                    MP4ListBox.SetSelected(i,true);
                }
            }
            else
            {
                for(int i=0;i<MP4ListBox.Items.Count;i++)
                {
                    MP4ListBox.SetItemChecked(i,false);
                    MP4ListBox.SetSelected(i,false);
                }
            }

        }
        #endregion
        #region GUI Events
        /// <summary>
        /// Items are appended to what is already listed, so choosing the same folder twice lists,
        /// and later converts, its files twice. Only the folder's top level is scanned.
        /// </summary>
        private void Form1_ShowFolderDialog(object sender, System.EventArgs e)
        {
            if(folderBrowserDialog1.ShowDialog()==DialogResult.OK)
            {
                DirPath=folderBrowserDialog1.SelectedPath;
                textBox_mp4_dir.Text=DirPath;
                // The extension is tested here because a "*.mp4" pattern is case-sensitive under
                // Mono and would skip .MP4 files.
                DirFileListing=Array.FindAll(Directory.GetFiles(DirPath),f => Path.GetExtension(f).ToLower()==".mp4");
                // Sorting ignores case, so a.MP4 and B.mp4 keep alphabetical order rather than
                // code-point order.
                Array.Sort(DirFileListing,StringComparer.OrdinalIgnoreCase);
                MP4ListBox.Items.AddRange(DirFileListing);
            }
        }

        private void combo_codec_HQ_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Item order matches video_options[1] and [2].
            if(combo_codec_HQ.SelectedIndex==0)
                label_codec_HQ.Text="HuffYUV: lossless, 4:2:2. Large files that most editors can read.";
            else
                label_codec_HQ.Text="FFVHuff: FFmpeg's lossless HuffYUV variant. Smaller files, but the editor needs a decoder that knows it.";
        }

        /// <summary>
        /// The counters are reset before CreateArgsList because it writes jobs at index NbJobs. If
        /// no output box is ticked, NbJobs stays 0, and the worker runs no job and shows the
        /// closing message at once.
        /// </summary>
        private void button_run_Click(object sender, System.EventArgs e)
        {
            NbJobs=0;
            DoneJobs=0;
            if(MP4ListBox.Items.Count > 0 && MP4ListBox.SelectedItems.Count>0)
            {
                CreateArgsList();
                label_done_jobs.Text="Done Jobs "+DoneJobs.ToString()+" of "+NbJobs.ToString();
                label_done_jobs.Visible=true;
                progressBar1.Maximum=NbJobs;
                progressBar1.Step=1;
                progressBar1.Value=0;
                progressBar1.Visible=true;
                // Run and Clear would reset the counters and arguments that the worker reads.
                button_run.Enabled=false;
                button_clear.Enabled=false;
                (new Thread(new ThreadStart(ExecuteJobsList))).Start();
            }
            else
                MessageBox.Show("Nothing to do, please select a file or directory.","MP42AVIEdit",MessageBoxButtons.OK,MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Unticking No Audio re-enables MP2 only when an LQ job is wanted, matching
        /// check_gen_LQ_CheckedChanged, and leaves its check as it was.
        /// </summary>
        private void check_no_audio_CheckedChanged(object sender, System.EventArgs e)
        {
            if(check_no_audio.Checked==true)
            {
                check_uncomp_audio.Enabled=false;
                check_mp3_audio.Enabled=false;
            }
            else
            {
                check_uncomp_audio.Enabled=true;
                check_mp3_audio.Enabled=check_gen_LQ.Checked;
            }
        }

        /// <summary>
        /// Clears the list and the counters and hides the progress display. JobArgsListing keeps
        /// its old strings, but Run rebuilds it before any use.
        /// </summary>
        private void button_clear_Click(object sender, System.EventArgs e)
        {
            this.MP4ListBox.Items.Clear();
            this.DoneJobs=0;
            this.NbJobs=0;
            this.label_done_jobs.Visible=false;
            this.progressBar1.Visible=false;
            this.progressBar1.Value=0;
            this.errorTextBox.ResetText();
        }
        #endregion
    }
}
