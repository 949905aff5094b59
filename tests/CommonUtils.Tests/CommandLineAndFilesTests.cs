using System;
using System.IO;
using Xunit;

namespace CommonUtils.Tests
{
    public class CommandLineOptionsTests
    {
        private static CommandLineOptions Create()
        {
            CommandLineOptions cmd = new CommandLineOptions();
            cmd.AddSwitch("help", "-help|-h");
            cmd.AddValue("logPath", "-l|/logpath");
            return cmd;
        }

        [Fact]
        public void Parse_AliasesFillTheSameId()
        {
            CommandLineOptions cmd = Create();
            cmd.Parse(new[] { "-h", "/logpath", "setup.log", "-unknown" });

            Assert.True(cmd.GetSwitch("help"));
            Assert.Equal("setup.log", cmd.GetValue("logPath"));
            Assert.Null(cmd.GetValue("help"));
        }

        [Fact]
        public void Parse_ValueOptionWithoutValueThrows()
        {
            Assert.Throws<ArgumentException>(() => Create().Parse(new[] { "-help", "-l" }));
            Assert.Throws<ArgumentException>(() => Create().Parse(new[] { "-l", "-help" }));
        }

        [Fact]
        public void AddSwitch_DuplicateOptionSpecThrows()
        {
            CommandLineOptions cmd = Create();
            Assert.Throws<ArgumentException>(() => cmd.AddSwitch("other", "-x|-l"));
        }
    }

    public class CommonFilesTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "CommonFilesTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_folder))
            {
                Directory.Delete(m_folder, true);
            }
        }

        [Fact]
        public void DirectoryCopy_CopiesSubfolders()
        {
            Directory.CreateDirectory(Path.Combine(m_folder, "source", "sub", "deeper"));
            File.WriteAllText(Path.Combine(m_folder, "source", "a.inf"), "a");
            File.WriteAllText(Path.Combine(m_folder, "source", "sub", "deeper", "b.inf"), "b");

            CommonFiles.DirectoryCopy(Path.Combine(m_folder, "source"), Path.Combine(m_folder, "target"), true);

            Assert.Equal("a", File.ReadAllText(Path.Combine(m_folder, "target", "a.inf")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(m_folder, "target", "sub", "deeper", "b.inf")));
        }

        [Fact]
        public void DirectoryCopy_MissingSourceThrows()
        {
            Assert.Throws<DirectoryNotFoundException>(() => CommonFiles.DirectoryCopy(Path.Combine(m_folder, "none"), Path.Combine(m_folder, "target"), true));
            Assert.False(Directory.Exists(Path.Combine(m_folder, "target")));
        }
    }

    public class LoggerTests
    {
        [Fact]
        public void LogFilePath_MovesTheLogAlreadyWritten()
        {
            string first = Path.Combine(Path.GetTempPath(), "LoggerTests_" + Guid.NewGuid().ToString("N") + ".log");
            string second = Path.Combine(Path.GetTempPath(), "LoggerTests_" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                Logger.Instance.LogFilePath = first;
                Logger.Instance.Log(LogLevel.Error, "first line");
                Logger.Instance.LogFilePath = second;
                Logger.Instance.Log(LogLevel.Verbose, new InvalidOperationException("second line"));

                Assert.False(File.Exists(first));
                string[] lines = File.ReadAllText(second).Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.Matches(@"^\S.* : \[Error\] first line$", lines[0]);
                Assert.Equal(" : [Verbose] System.InvalidOperationException: second line", lines[1].Substring(lines[1].IndexOf(" : ")));
                Assert.Equal("", lines[2]);
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }
    }
}
