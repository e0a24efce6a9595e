/*
 * Holds the injected serializer and string helpers that compress a request body and post it to the
 * server.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace AlreRa.LINQToJson
{
    internal static class GarmeNixExtensions
    {
        /// <summary>
        /// 序列化方法，由 YNDataAnalyticsManager.GetYNDataAnalytics 传入
        /// </summary>
        public static Func<object, string> JsonConvert { get; set; }

        /// <summary>
        /// gzip 压缩 UTF-8 字节后转 Base64
        /// </summary>
        public static string GzipAndBase64(this string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);
            using (var output = new MemoryStream())
            {
                // The gzip stream is disposed before ToArray, so its final block is already in the
                // buffer when it is read.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// 提交到服务端，失败时抛出异常
        /// </summary>
        public static void SendToServer(this string requestBody)
        {
            // Only forwards the body, so any exception from HttpPost reaches the caller unchanged.
            WebRequestHelper.HttpPost(requestBody);
        }
    }
}
