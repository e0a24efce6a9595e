/*
 * Runs a helper process that an updater launches with a parent process id and a pipe name, then
 * serves that updater's requests over a named pipe until the parent exits. Main validates the
 * arguments and starts a background watcher on the parent before opening the pipe, so a missing
 * parent ends the run before any pipe exists.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Unzip
{
    class Program
    {
        static async Task Main(string[] args)
        {
            (int? processId, string pipeName) = GetUpdateParam(args);
            if (processId == null || String.IsNullOrEmpty(pipeName))
            {
                Console.WriteLine("参数无效，退出");
                return;
            }

            if (!StartUpdateProcessCheckTask(processId.Value))
            {
                Console.WriteLine("没有查找到父进程，退出");
                return;
            }

            Console.WriteLine("启动解压程序，开始启动通讯");

            var unzipServer = new UnzipServer();
            await unzipServer.StartServer(pipeName);

            // StartServer returns once the updater disconnects; normal shutdown still comes from
            // the parent watcher.
            Console.ReadLine();
        }

        /// <summary>
        /// Reads args[0] as the process id and args[1] as the pipe name, ignoring extra arguments;
        /// "1234 UpdPipe" gives (1234, "UpdPipe"), while "abc UpdPipe" or a single argument gives
        /// (null, null).
        /// </summary>
        private static (int? processId, string pipeName) GetUpdateParam(string[] args)
        {
            if (args == null)
            {
                return (null, null);
            }

            if (args.Length < 2)
            {
                return (null, null);
            }

            if (!int.TryParse(args[0], out int processId))
            {
                return (null, null);
            }

            return (processId, args[1]);
        }

        private static bool StartUpdateProcessCheckTask(int processId)
        {
            Process pro = null;
            try
            {
                // GetProcessById throws when no process has this id, so the catch turns that case
                // into a false result.
                pro = Process.GetProcessById(processId);
            }
            catch
            {
                pro = null;
            }

            if (pro == null)
            {
                return false;
            }

            // The watcher blocks on a pool thread; Environment.Exit ends the whole process,
            // including a pipe loop still awaiting a read.
            Task.Run(() =>
            {
                pro.WaitForExit();
                Console.WriteLine("检测到父程序退出，当前程序也退出");
                Environment.Exit(0);
            });

            return true;
        }
    }
}
