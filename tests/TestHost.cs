using System.Configuration;
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    internal static class TestHost
    {
        private static readonly object _configLock = new object();

        /// <summary>
        /// A port on 127.0.0.1 that nothing listens on now.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Sets a key of the test host's own appSettings, which ConfigurationManager reads.
        /// </summary>
        public static void SetAppSetting(string key, string value)
        {
            lock (_configLock)
            {
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings.Remove(key);
                config.AppSettings.Settings.Add(key, value);
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }
    }
}
