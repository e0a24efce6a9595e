using System.Configuration;

namespace AlreRa
{
    internal static class GarmeNixManager
    {
        /// <summary>
        /// 数据采集服务地址，来自程序配置 appSettings 的 garmeNixServiceUrl
        /// </summary>
        public static string ServiceUrl => ConfigurationManager.AppSettings["garmeNixServiceUrl"];
    }
}
