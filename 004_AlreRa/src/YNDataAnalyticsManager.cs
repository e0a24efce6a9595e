/*
 * Creates the analytics object with a server consumer and installs the caller's serializer for the
 * extension methods.
 */
using System;
using AlreRa.LINQToJson;

namespace AlreRa
{
    public static class YNDataAnalyticsManager
    {
        /// <summary>
        /// 数据提交间隔（秒）
        /// </summary>
        private const long RequestIntervalSecond = 30;

        /// <summary>
        /// 创建数据分析，serializer 用于把采集的数据转成 json
        /// </summary>
        public static YNDataAnalytics GetYNDataAnalytics(Func<object, string> serializer, ProductLine productLine, string productCode, string productVersion)
        {
            // This is a static setting, so a later call replaces the serializer for every existing
            // instance too.
            GarmeNixExtensions.JsonConvert = serializer;
            return new YNDataAnalytics(new ServerConsumer(RequestIntervalSecond), productLine, productCode, productVersion);
        }
    }
}
