using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace BootstrapperUtilityApp.Tests
{
    /// <summary>
    /// Runs BootstrapperUtilityApp.exe under mono, from a temporary folder that holds its files.
    /// </summary>
    public class BootstrapperUtilityAppTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "BootstrapperUtilityAppTests_" + Guid.NewGuid().ToString("N"));

        public BootstrapperUtilityAppTests()
        {
            Directory.CreateDirectory(Path.Combine(m_folder, "setup", "Extensions", "sub"));
            Directory.CreateDirectory(Path.Combine(m_folder, "cache"));
            File.WriteAllText(Path.Combine(m_folder, "setup", "WirelessSetup.exe"), "exe");
            File.WriteAllText(Path.Combine(m_folder, "setup", "setup.xml"), "<UWDInstallerSettings />");
            File.WriteAllText(Path.Combine(m_folder, "setup", "mup.xml"), "<MUPDefinition />");
            File.WriteAllText(Path.Combine(m_folder, "setup", "Extensions", "a.inf"), "a");
            File.WriteAllText(Path.Combine(m_folder, "setup", "Extensions", "sub", "b.inf"), "b");
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private int Run(out string output, params string[] args)
        {
            // The test folder holds the referenced program beside CommonUtils.dll
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootstrapperUtilityApp.exe");
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
            startInfo.WorkingDirectory = m_folder;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.EnvironmentVariables["TEMP"] = Path.GetTempPath();
            using (Process process = Process.Start(startInfo))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private string ReadLog(string name)
        {
            return File.ReadAllText(Path.Combine(m_folder, name));
        }

        [Fact]
        public void Help_PrintsUsageAndExitsZero()
        {
            Assert.Equal(0, Run(out string output));
            Assert.Contains("-preinstall", output);
            Assert.Equal(0, Run(out output, "-h"));
            Assert.Contains("-preinstall", output);
        }

        [Fact]
        public void PreInstall_CopiesSetupFilesAndExtensionsIntoCache()
        {
            int exitCode = Run(out string output, "-preinstall", "-s", "setup/setup.xml", "-b", "setup/WirelessSetup.exe", "-c", "cache", "-l", "pre.log", "-m", "setup/mup.xml");

            Assert.Equal(0, exitCode);
            foreach (string file in new[] { "WirelessSetup.exe", "setup.xml", "mup.xml", Path.Combine("Extensions", "a.inf"), Path.Combine("Extensions", "sub", "b.inf") })
            {
                Assert.True(File.Exists(Path.Combine(m_folder, "cache", file)), file);
            }
            Assert.Contains("Copy Extensions folder if exist", ReadLog("pre.log"));
            Assert.Contains("Finish", ReadLog("pre.log"));

            // A second run finds the files already in the cache and overwrites them
            Assert.Equal(0, Run(out output, "-preinstall", "-s", "setup/setup.xml", "-b", "setup/WirelessSetup.exe", "-c", "cache", "-l", "rerun.log"));
            Assert.Contains("Finish", ReadLog("rerun.log"));
        }

        [Fact]
        public void PostInstall_ExitsZero()
        {
            Assert.Equal(0, Run(out string output, "-postinstall", "-l", "post.log"));
            Assert.Contains("args = -postinstall, -l, post.log", ReadLog("post.log"));
        }

        [Fact]
        public void ArgumentErrors_PrintUsageLogAndExitOne()
        {
            // Without -l nothing can be logged
            Assert.Equal(1, Run(out string output, "-postinstall"));
            Assert.Contains("-preinstall", output);

            // -preinstall without -c
            Assert.Equal(1, Run(out output, "-preinstall", "-s", "setup/setup.xml", "-b", "setup/WirelessSetup.exe", "-l", "missing.log"));
            Assert.Contains("-preinstall", output);
            Assert.Contains("[Error] bundleCachePath", ReadLog("missing.log"));

            // A cache folder that does not exist makes the copy fail
            Assert.Equal(1, Run(out output, "-preinstall", "-s", "setup/setup.xml", "-b", "setup/WirelessSetup.exe", "-c", "nosuch", "-l", "failed.log"));
            Assert.DoesNotContain("-preinstall", output);
            Assert.Matches(@"\[Error\] System\.IO\.\w+Exception", ReadLog("failed.log"));
        }
    }
}
