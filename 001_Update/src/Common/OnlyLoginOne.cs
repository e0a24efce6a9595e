/*
 * Lets only one updater run per configured cacheName, using a named system mutex whose name
 * includes that setting.
 */
using System.Configuration;
using System.Threading;

namespace Update.Common
{
    public static class OnlyLoginOne
    {
        private static Mutex _systemStartMutex;

        private static string GetMutexStr()
        {
            var appName = System.Configuration.ConfigurationManager.AppSettings["cacheName"];
            return $"jalneza_soft_tordenex_{appName}_pc_update_bb_2020_start_mutex";
        }

        public static bool CheckCanRun()
        {
            try
            {
                bool createNew;
                // createNew is false when another process already holds this name. The static
                // field keeps the mutex alive for the life of the process.
                _systemStartMutex = new Mutex(true, GetMutexStr(), out createNew);
                return createNew;
            }
            catch
            {
                return false;
            }
        }
    }
}
