/*
 * Wraps one shared HttpClient for a GET that returns the body as text and for a streamed download
 * that writes a file and reports progress. Both methods reuse the same client, so its connections
 * are shared across calls.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Update.Common
{
    internal static class WebRequestHelper
    {
        private static readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// GET 请求，返回内容
        /// </summary>
        public static Task<string> QueryStrGetWebService(string url)
        {
            return _client.GetStringAsync(url);
        }

        /// <summary>
        /// 下载文件，每收到数据就报告已下载的字节数
        /// </summary>
        public static async Task DownloadFileAsync(string url, string filePath, Action<long> downloadProgress)
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is read in chunks
            // instead of being buffered whole.
            using var response = await _client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            // A failed status throws here, before any folder or file is created.
            response.EnsureSuccessStatusCode();
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            await using var input = await response.Content.ReadAsStreamAsync();
            await using var output = File.Create(filePath);
            var buffer = new byte[81920];
            long downloadSize = 0;
            int length;
            while ((length = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await output.WriteAsync(buffer, 0, length);
                downloadSize += length;
                // Reports the running total, not the chunk size: reads of 81920 and then 1000
                // bytes report 81920, then 82920.
                downloadProgress?.Invoke(downloadSize);
            }
        }
    }
}
