using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// Base log message class. By default this class stores generic log message
    /// </summary>
    internal class LogMessage
    {
        /// <summary>
        /// A null or empty message gives an empty Message and drops the prefix; otherwise
        /// LogWarning("disk low") gives "Warning: disk low".
        /// </summary>
        public LogMessage(string message = null, string prefix = null)
        {            
            Type = LogMessageType.Message;
            if (!String.IsNullOrEmpty(message))
            {
                if (!String.IsNullOrEmpty(prefix))
                {
                    Message = prefix + ": " + message;
                }
                else
                {
                    Message = message;
                }
            }
            else
            {
                Message = "";
            }
        }

        public override string ToString()
        {
            return Message;
        }
        
        #region Properties
        public LogMessageType Type { get; protected set; }
        public string Message { get; private set; }
        #endregion
    }

    /// <summary>
    /// Stores notice log message
    /// </summary>
    internal class LogNotice : LogMessage
    {
        public LogNotice(string notice = null) :
            base(notice, "Notice")
        {
            // Set after the base constructor, which always starts with LogMessageType.Message.
            Type = LogMessageType.Notice;
        }
    }

    /// <summary>
    /// Stores warning log message
    /// </summary>
    internal class LogWarning : LogMessage
    {
        public LogWarning(string warning = null) :
            base(warning, "Warning")
        {
            Type = LogMessageType.Warning;
        }
    }

    /// <summary>
    /// Stores error log message
    /// </summary>
    internal class LogError : LogMessage
    {
        public LogError(string error = null) :
            base(error, "Error")
        {
            Type = LogMessageType.Error;
        }
    }

    /// <summary>
    /// Main logging class. Provide a static way of creating log messages
    /// </summary>
    internal static class Log
    {
        static Log()
        {
            Messages = new List<LogMessage>();
            BurnEngine = null;
            Level = LogMessageType.Message;
        }

        #region Methods
        /// <summary>
        /// Writes log message with LogMessageType.Message
        /// </summary>
        /// <param name="message">Message string or format pattern string</param>
        /// <param name="args">Arguments for format pattern string</param>
        public static void Message(string message, params object[] args)
        {
            AddEntry(new LogMessage(StringFormat(message, args)));
        }

        /// <summary>
        /// Writes log message with LogMessageType.Notice
        /// </summary>
        /// <param name="notice">Notice string or format pattern string</param>
        /// <param name="args">Arguments for format pattern string</param>
        public static void Notice(string notice, params object[] args)
        {
            AddEntry(new LogNotice(StringFormat(notice, args)));
        }

        /// <summary>
        /// Writes log message with LogMessageType.Warning
        /// </summary>
        /// <param name="warning">Warning string or format pattern string</param>
        /// <param name="args">Arguments for format pattern string</param>
        public static void Warning(string warning, params object[] args)
        {
            AddEntry(new LogWarning(StringFormat(warning, args)));
        }

        /// <summary>
        /// Writes log message with LogMessageType.Error
        /// </summary>
        /// <param name="error">Error string or format pattern string</param>
        /// <param name="args">Arguments for format pattern string</param>
        public static void Error(string error, params object[] args)
        {
            AddEntry(new LogError(StringFormat(error, args)));
        }

        /// <summary>
        /// Writes two entries, message then stack trace; an exception that was never thrown has no
        /// stack trace and yields an empty second entry.
        /// </summary>
        public static void Error(Exception ex)
        {
            AddEntry(new LogError(ex.Message));
            AddEntry(new LogError(ex.StackTrace));
        }

        /// <summary>
        /// Constructs formatted string from a format pattern string
        /// accounting for potential malformed string creation in
        /// String.Format() when the string has '{' or '}' characters
        /// </summary>
        /// <param name="str">Format pattern string</param>
        /// <param name="args">Arguments for format pattern string</param>
        /// <returns>Formatted string</returns>
        public static string StringFormat(string str, params object[] args)
        {
            // Text without arguments is no pattern, so its braces print as written instead of
            // making String.Format throw: "a {b}" comes out as "a {b}".
            return args.Length == 0 ? str : String.Format(str, args);
        }

        /// <summary>
        /// Flushes log messages held in memory.
        /// </summary>
        /// <param name="attemptFlushToBurnEngine">Determines whether
        ///     stored messages should be attempted to send to Log messages
        ///     ro Burn engine</param>
        /// <returns>List of messages held in memory</returns>
        public static List<LogMessage> Flush(bool attemptFlushToBurnEngine = true)
        {
            // The buffer is swapped out before sending, so the caller owns the returned list and
            // the buffer restarts empty. With no engine, or with attemptFlushToBurnEngine false,
            // these messages are only handed back and never sent later.
            List<LogMessage> messages = Messages;
            Messages = new List<LogMessage>();
            if (attemptFlushToBurnEngine && BurnEngine != null)
            {
                foreach (LogMessage message in messages)
                {
                    LogMessageToEngine(message);
                }
            }
            return messages;
        }

        private static bool LogMessageToEngine(LogMessage logMessage)
        {
            bool messageSent = false;
            // Messages whose Type compares above Level are dropped, not re-queued; every message
            // that passes goes to Burn at Verbose level whatever its type.
            if (logMessage != null && BurnEngine != null
                && logMessage.Type <= Level)
            {
                BurnEngine.Log(LogLevel.Verbose, logMessage.Message);
                messageSent = true;
            }
            return messageSent;
        }

        private static void AddEntry(LogMessage entry)
        {
            // Once an engine is set, buffered messages go out first so the engine log keeps the
            // order they were written in.
            if (BurnEngine != null)
            {
                if (Messages.Count > 0)
                {
                    Flush();
                }
                LogMessageToEngine(entry);
            }
            else
            {
                // Without an engine nothing is filtered or sent; entries wait here until an engine
                // is set and the next entry arrives, or until Flush.
                Messages.Add(entry);
            }
        }
        #endregion

        #region Static properties
        /// <summary>
        /// Any log messages that are held in memory due to 
        /// having no reference to Burn engine
        /// </summary>
        private static List<LogMessage> Messages { get; set; }
        /// <summary>
        /// Determines the log level. Any messages with greater type than
        /// the log level is skipped
        /// </summary>
        public static LogMessageType Level { get; set; }

        private static Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine BurnEngine { get; set; }
        #endregion

        #region Static methods
        /// <summary>
        /// Provides a reference to Burn engine to allow
        /// writing log messages to the Burn engine log
        /// </summary>
        /// <param name="burnEngine"></param>
        public static void SetBurnEngine(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine burnEngine)
        {
            // Setting null returns to buffering; setting an engine does not send the buffer by
            // itself.
            BurnEngine = burnEngine;
        }
        #endregion
    }
}
