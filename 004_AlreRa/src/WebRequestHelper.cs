/*
 * Posts a request body to GarmeNixManager.ServiceUrl and throws on any failure, so callers can
 * treat an exception as a failed send.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace AlreRa
{
    /// <summary>
    /// 请求辅助类
    /// </summary>
    internal class WebRequestHelper
    {
        static WebRequestHelper()
        {
            // Runs before the first HttpPost and sets a process-wide callback that accepts a
            // server certificate only when validation reports no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
        }
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) => errors == SslPolicyErrors.None;

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="requestBody"></param>
        public static void HttpPost(string requestBody)
        {
            var request = (HttpWebRequest)WebRequest.Create(GarmeNixManager.ServiceUrl);

            request.Method = "POST";
            // Both limits are 15 seconds; exceeding either raises a WebException.
            request.ReadWriteTimeout =15000;
            request.Timeout = 15000;
            request.UserAgent = "SensorsAnalytics DotNET SDK";

            var data = Encoding.ASCII.GetBytes(requestBody);

            using (var stream = request.GetRequestStream())
                stream.Write(data, 0, data.Length);

            using var response = (HttpWebResponse)request.GetResponse();
            using var reader = new StreamReader(response.GetResponseStream());
            string result = reader.ReadToEnd();
            // GetResponse already throws for error statuses; this also rejects other non-200
            // replies such as 204, quoting the body.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException("Sensors Analytics SDK send response is not 200, content: " + result);
            }
        }
    }
}
