/*
 * Starts the built program as a separate mono process, with FONTCONFIG_FILE pointing at the
 * fonts.conf five directories above the output. The test passes if the process is still alive
 * after four seconds, and then kills it. The assembly attribute makes all test classes run one at
 * a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

namespace MP42AVIEdit.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_opens_the_window_and_keeps_running()
        {
            // As the README starts it: mono on the built exe, with the display and fonts.conf.
            string dir=AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo psi=new ProcessStartInfo("mono","\""+Path.Combine(dir,"MP42AVIEdit.exe")+"\"");
            psi.UseShellExecute=false;
            psi.EnvironmentVariables["FONTCONFIG_FILE"]=Path.GetFullPath(Path.Combine(dir,"../../../../../fonts.conf"));
            using(Process proc=Process.Start(psi))
            {
                Thread.Sleep(4000);
                bool running=!proc.HasExited;
                if(running)
                    proc.Kill();
                Assert.True(running,"the program ended before its window could be used");
            }
        }
    }
}
