using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Update.Log;
using Update.Model;

namespace Update.Common
{
    /// <summary>
    /// Logs an update error, then posts it with the product code and version to the error-log
    /// address. A failed post is logged, never thrown.
    /// </summary>
    public class UploadError
    {
        private UpdateConfigInfo _configInfo;

        /// <summary>
        /// 设置上传地址和产品信息
        /// </summary>
        public void InitUrl(UpdateConfigInfo configInfo)
        {
            _configInfo = configInfo;
        }

        public Task Upload(string errorMsg)
        {
            return Upload(errorMsg, null);
        }

        public async Task Upload(string errorMsg, Exception ex)
        {
            LogHelper.Error(errorMsg, ex);
            try
            {
                using var client = new HttpClient();
                var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["productCode"] = _configInfo?.ProductCode,
                    ["productVersion"] = _configInfo?.ShowVersion,
                    ["errorMsg"] = ex == null ? errorMsg : $"{errorMsg}\r\n{ex}",
                });
                using var response = await client.PostAsync(_configInfo?.ErrorLogUploadAddress, content);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception uploadEx)
            {
                LogHelper.Error("上传错误日志失败", uploadEx);
            }
        }
    }
}
