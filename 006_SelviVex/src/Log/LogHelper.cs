/*
 * Static wrappers over one log4net logger, configured from log4net.config by the assembly
 * attribute above. Each method can put the caller's file path, member name and line number before
 * the entry; the Caller attributes fill these in when the caller leaves them out. Info leaves the
 * header out by default, and both Error overloads include it.
 */
using log4net;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: log4net.Config.XmlConfigurator(ConfigFile = "log4net.config")]

namespace SelviVex.Log
{
    public class LogHelper
    {
        /// <summary>
        /// The logger is named after LogHelper itself, so every entry shares one logger name,
        /// whichever class called.
        /// </summary>
        static readonly ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// 普通日志输出
        /// </summary>
        /// <param name="message">日志信息</param>
        public static void Info(string message,bool isWriteCaller=false,[CallerMemberName]string memberName="",[CallerFilePath]string sourceFilePath="",[CallerLineNumber]int sourceLineNumber=0)
        {

            if(isWriteCaller)
            {
                // The entry holds the file path, then a line with the member name, two spaces and
                // the line number, then the message.
                _log.Info($"{sourceFilePath}\r\n{memberName}  {sourceLineNumber}\r\n{message}");
                return;
            }
            
            _log.Info(message);  
        }


        /// <summary>
        ///  错误日志输出
        /// </summary>
        /// <param name="ex">异常错误</param>
        public static void Error(Exception ex, bool isWriteCaller = true, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {

            if (isWriteCaller)
            {
                _log.Error($"{sourceFilePath}\r\n{memberName}  {sourceLineNumber}\r\n{ex}");
                return;
            }
            _log.Error(ex);
        }

        /// <summary>
        /// 错误日志输出
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public static void Error(string message, Exception ex, bool isWriteCaller = true, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {

            if (isWriteCaller)
            {
                _log.Error($"{sourceFilePath}\r\n{memberName}  {sourceLineNumber}\r\n{message}\r\n{ex}");
                return;
            }
            // Without the caller header, the message and the exception text are still put on
            // separate lines.
            _log.Error($"{message}\r\n{ex}");
        }
    }
}
