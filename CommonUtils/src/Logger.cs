/*
 * Writes timestamped, level-tagged lines to one log file shared through a lazily created single
 * Logger instance. The path is built from TEMP, the app domain name and the creation time.
 * Creating the instance deletes any file already at that path, and setting LogFilePath moves the
 * existing file so later lines continue there. Writes and moves share a lock on the instance, and
 * failures while logging go to the console instead of being thrown.
 */
using System;
using System.IO;

namespace CommonUtils
{
    /// <summary>
    /// Log writes every level; the level only appears in the line as its name, such as [Error].
    /// </summary>
    public enum LogLevel : int
    {
        None,
        Standard,
        Verbose,
        Debug,
        Error
    }

    /// <summary>
    /// The thread-safe singleton Logger class
    /// </summary>
    public class Logger
	{
        private readonly static Lazy<Logger> lazyInstance = new Lazy<Logger>(() => new Logger());
        /// <summary>
        /// Built when the single instance is created; this initializer runs before the constructor
        /// body, which then deletes any file at this path.
        /// </summary>
        private string m_logFilePath = Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), AppDomain.CurrentDomain.FriendlyName + "_" + GetTimestamp(DateTime.Now) + ".log");

        /// <summary>
        /// The path to the log file
        /// </summary>
        public string LogFilePath
        {
            get
            {
                return m_logFilePath;
            }
            set
            {
                lock (this)
                {
                    // Before anything is logged there is no file to move and only the path
                    // changes; File.Move throws if a file already exists at value.
                    if (File.Exists(m_logFilePath))
                    {
                        // if previous log file exist move it to the new path
                        File.Move(m_logFilePath, value);
                    }
                    m_logFilePath = value;
                }
            }
        }

        /// <summary>
        /// The private singleton constructor
        /// </summary>
        Logger()
        {
            // delete log file if exist.
            // Concurrency issue will occur if there are multiple processes at the same time running and calling the constructor
            if (File.Exists(LogFilePath))
            {
                File.Delete(LogFilePath);
            }
        }

        /// <summary>
        /// The Lazy singleton property
        /// </summary>
        public static Logger Instance { get { return lazyInstance.Value; } }

        private static string GetTimestamp(DateTime value)
        {
            // Eighteen digits from year down to ten-thousandths of a second, with no separators.
            return value.ToString("yyyyMMddHHmmssffff");
        }

        /// <summary>
        /// Append into log file
        /// </summary>
        /// <param name="level">The log level</param>
        /// <param name="msg">The msg to be appended</param>
        public void Log(LogLevel level, string msg)
        {
            try
            {
                // A null message writes nothing.
                if (msg != null)
                {
                    string data = DateTime.Now + " : " + "[" + level + "] " + msg;
                    // Serialises appends within the process against each other and against a
                    // LogFilePath move.
                    lock (this)
                    {
                        File.AppendAllText(LogFilePath, data + "\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Append into log file
        /// </summary>
        /// <param name="level">The log level</param>
        /// <param name="ex">The exception to be appended</param>
        public void Log(LogLevel level, Exception ex)
        {
            try
            {
                // A null exception throws here and is caught below, so nothing is written.
                Log(level, ex.ToString());
            }
            catch (Exception ex2)
            {
                Console.WriteLine(ex2);
            }
        }
    }
}
