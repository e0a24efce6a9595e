/*
 * Static wrapper over one log4net logger, configured from log4net.config by the assembly attribute
 * below. It can prefix each entry with the calling file, member and line.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Appender;

[assembly: log4net.Config.XmlConfigurator(ConfigFile = "log4net.config")]

namespace Update.Log
{
    public class LogHelper
    {
        static LogHelper()
        {
            // The logger is named after LogHelper itself, so every entry shares one logger name
            // whichever class calls.
            _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        private static readonly ILog _log;

        /// <summary>
        /// The Caller attributes fill in the member, file and line at each call site. Info leaves
        /// them out unless asked, while both Error overloads include them by default.
        /// </summary>
        public static void Info(string message, bool isWriteCaller = false,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (isWriteCaller)
            {
                // Entry layout: file path, then member and line on the next line, then the
                // message.
                _log.Info($"{sourceFilePath}\r\n{memberName}  {sourceLineNumber}\r\n{message}");
            }
            else
            {
                _log.Info(message);
            }
        }

        public static void Error(System.Exception ex, bool isWriteCaller = true,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)

        {
            if (isWriteCaller)
            {
                _log.Error($"{sourceFilePath}\r\n{memberName}  {sourceLineNumber}\r\n{ex}");
            }
            else
            {
                // Passes the exception object itself, so the configured layout decides how it is
                // rendered.
                _log.Error(ex);
            }
        }

        public static void Error(string message, Exception ex, bool isWriteCaller = true,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (isWriteCaller)
            {
                _log.Error($"{sourceFilePath}\r\n{memberName}  {sourceLineNumber}\r\n{message}\r\n{ex}");
            }
            else
            {
                _log.Error($"{message}\r\n{ex}");
            }
        }
    }
}
