/*
 * Provides pre-install and post-install steps for an installer bundle as a console program. Main
 * registers the options with CommandLineOptions, parses the arguments and reads them back by the
 * constant keys below. Logging goes through Logger.Instance, which gets its LogFilePath before any
 * Log call in Main. With the pre-install switch it copies the setup executable, setup.xml, the
 * optional mup.xml and an Extensions folder next to the executable into the bundle cache
 * directory. The post-install switch does nothing, and every caught failure ends with exit code 1.
 */
using CommonUtils;
using System;
using System.IO;

namespace BootstrapperUtilityApp
{
    /// <summary>
    /// Exit codes returned by Main: 0 for a completed run or a help request, 1 for any exception
    /// caught in Main.
    /// </summary>
    public enum ReturnCodes
    {
        SUCCESS = 0,
        ERROR = 1
    };

    class BootstrapperUtilityApp
    {
        /// <summary>
        /// Keys under which each option is registered and later looked up, kept apart from the
        /// command-line spellings passed in Main.
        /// </summary>
        public const string CMD_PRE_INSTALL = "pre_install";
        public const string CMD_POST_INSTALL = "post_install";
        public const string CMD_SETUP_XML = "setupXml";
        public const string CMD_MUP_XML = "mupXml";
        public const string CMD_BUNDLE_PATH = "bundlePath";
        public const string CMD_BUNDLE_CACHE_PATH = "bundleCachePath";
        public const string CMD_LOG_PATH = "logPath";
        public const string CMD_HELP = "help";

        static int Main(string[] args)
        {
            // Declared outside the try so both catch blocks can check it before writing to the
            // log.
            string logPath = null;
            try
            {
                //Parse command line
                CommandLineOptions cmd = new CommandLineOptions();

                cmd.AddSwitch(CMD_PRE_INSTALL, "-preinstall");
                cmd.AddSwitch(CMD_POST_INSTALL, "-postinstall");
                cmd.AddValue(CMD_SETUP_XML, "-s|-setupxml");
                cmd.AddValue(CMD_MUP_XML, "-m|-mupxml");
                cmd.AddValue(CMD_BUNDLE_PATH, "-b|-bundlepath");
                cmd.AddValue(CMD_BUNDLE_CACHE_PATH, "-c|-bundlecachepath");
                cmd.AddValue(CMD_LOG_PATH, "-l|-logpath");
                cmd.AddSwitch(CMD_HELP, "-help|-h");

                cmd.Parse(args);

                //Handle help
                if (cmd.GetSwitch(CMD_HELP) || args.Length == 0)
                {
                    // Running with no arguments at all is treated as a help request and exits with
                    // 0.
                    ShowHelp();
                    return (int)ReturnCodes.SUCCESS;
                }

                //Process log argument

                logPath = cmd.GetValue(CMD_LOG_PATH);
                // The log path is required for every run that is not a help request, even one with
                // only -postinstall.
                if (string.IsNullOrEmpty(logPath))
                {
                    throw new MissingArgumentException("LogPath argument is missing (-l)");
                }

                Logger.Instance.LogFilePath = logPath;
                Logger.Instance.Log(LogLevel.Verbose, "Main()");
                Logger.Instance.Log(LogLevel.Verbose, "args = " + String.Join(", ", args));

                //Pre install actions
                if (cmd.GetSwitch(CMD_PRE_INSTALL))
                {
                    // Pre-install needs -s, -b and -c. The first one missing throws, and the catch
                    // below prints help and returns 1.
                    string setupXmlPath = cmd.GetValue(CMD_SETUP_XML) ?? throw new MissingArgumentException("setupXmlPath");
                    string wirelessSetupFullPath = cmd.GetValue(CMD_BUNDLE_PATH) ?? throw new MissingArgumentException(CMD_BUNDLE_PATH);
                    string bundleCachePath = cmd.GetValue(CMD_BUNDLE_CACHE_PATH) ?? throw new MissingArgumentException(CMD_BUNDLE_CACHE_PATH);
                    string mupXmlPath = cmd.GetValue(CMD_MUP_XML); // Mup.xml is not required and not exist in old spec

                    Logger.Instance.Log(LogLevel.Verbose, "Copy WirelessSetup.exe to Package Cache directory");
                    // Each file keeps its own name inside the cache directory, and an existing
                    // copy is overwritten. For example, -b C:\dl\WirelessSetup.exe with -c
                    // D:\cache gives D:\cache\WirelessSetup.exe.
                    File.Copy(wirelessSetupFullPath, Path.Combine(bundleCachePath, Path.GetFileName(wirelessSetupFullPath)), true);

                    Logger.Instance.Log(LogLevel.Verbose, "Copy setup.xml to Package Cache directory");
                    File.Copy(setupXmlPath, Path.Combine(bundleCachePath, Path.GetFileName(setupXmlPath)), true);

                    if (mupXmlPath != null)
                    {
                        Logger.Instance.Log(LogLevel.Verbose, "Copy mup.xml to Package Cache directory");
                        File.Copy(mupXmlPath, Path.Combine(bundleCachePath, Path.GetFileName(mupXmlPath)), true);
                    }

                    Logger.Instance.Log(LogLevel.Verbose, "Copy Extensions folder if exist");
                    // Extensions is looked up beside the executable given by -b, not beside
                    // setup.xml.
                    string extensionsDir = Path.Combine(Path.GetDirectoryName(wirelessSetupFullPath), "Extensions");
                    if (Directory.Exists(extensionsDir))
                    {
                        CommonFiles.DirectoryCopy(extensionsDir, Path.Combine(bundleCachePath, "Extensions"), true);
                    }

                    Logger.Instance.Log(LogLevel.Verbose, "Finish");
                }

                //Post install actions
                if (cmd.GetSwitch(CMD_POST_INSTALL))
                {
                    //Do nothing
                }
            }
            catch (MissingArgumentException ex)
            {
                // Before the log path has been read, nothing is logged, so the console help output
                // is the only sign of the error.
                if (logPath != null)
                {
                    Logger.Instance.Log(LogLevel.Error, ex.Message);
                }
                BootstrapperUtilityApp.ShowHelp();
                return (int)ReturnCodes.ERROR;
            }
            catch (Exception e)
            {
                // Other failures, such as a failed file copy, are logged when possible but print
                // no help.
                if (logPath != null)
                {
                    Logger.Instance.Log(LogLevel.Error, e);
                }
                return (int)ReturnCodes.ERROR;
            }
            return (int)ReturnCodes.SUCCESS;

        }

        /// <summary>
        /// Writes the usage text to standard output. Main calls it for -h, for an empty argument
        /// list and after a missing argument.
        /// </summary>
        static public void ShowHelp()
        {
            Console.WriteLine("This program provides a pre/post install actions for the INF installer.\n");
            Console.WriteLine("BootstrapperUtilityApp {-preinstall | -postinstall} -s SetupXml -b BundlePath -c BundleCachePath -l LogPath [-h]\n");
            Console.WriteLine(" -preinstall          Trigger pre install actions.");
            Console.WriteLine(" -postinstall         Trigger post install actions.");
            Console.WriteLine(" -s                   Path of setup.xml file.");
            Console.WriteLine(" -b                   Path of WirelessSetup.exe file.");
            Console.WriteLine(" -c                   Path of bundle cache directory.");
            Console.WriteLine(" -l                   Path of log file.");
            Console.WriteLine(" -h                   Show this help message.");
        }
    }
}
