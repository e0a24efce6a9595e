// Stand-in for the update center and the analytics collector (servers that can't be had): a small
// HTTP server on 127.0.0.1. It answers the version query and the package download from a folder of
// packages named <productCode>_<10-digit version>.zip (an optional .txt beside a package is its
// change note), keeps the error logs posted to /errorlog, and decodes and keeps the analytics records
// posted to /collector (Base64 of gzip of a JSON array).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServers
{
    public class UpdateCenter : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _packageDir;

        public UpdateCenter(int port, string packageDir)
        {
            Address = $"http://127.0.0.1:{port}";
            _packageDir = packageDir;
            _listener.Prefixes.Add(Address + "/");
        }

        public string Address { get; }

        /// <summary>
        /// The error logs received, each as its form fields.
        /// </summary>
        public BlockingCollection<JObject> ErrorLogs { get; } = new BlockingCollection<JObject>();

        /// <summary>
        /// The analytics records received, decoded.
        /// </summary>
        public BlockingCollection<JObject> Records { get; } = new BlockingCollection<JObject>();

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    try
                    {
                        Handle(context);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        context.Response.StatusCode = 500;
                    }

                    context.Response.Close();
                }
            });
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            switch (request.Url.AbsolutePath)
            {
                case "/center/openservices/productversion/findProVersionCode":
                    Write(context, FindNewest(request.QueryString["productCode"], request.QueryString["proVersionCode"]));
                    break;
                case "/center/file/download.htm":
                    var file = Path.Combine(_packageDir, Path.GetFileName(request.QueryString["fastDFSId"] ?? ""));
                    if (!File.Exists(file))
                    {
                        context.Response.StatusCode = 404;
                        break;
                    }
                    var bytes = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    break;
                case "/errorlog":
                    var form = HttpUtility.ParseQueryString(body);
                    var log = new JObject(form.AllKeys.Select(key => new JProperty(key, form[key])));
                    Console.WriteLine("error log: " + log);
                    ErrorLogs.Add(log);
                    Write(context, "{\"status\":0}");
                    break;
                case "/collector":
                    using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(body)), CompressionMode.Decompress))
                    {
                        foreach (JObject record in JArray.Parse(new StreamReader(gzip, Encoding.UTF8).ReadToEnd()))
                        {
                            Console.WriteLine("record: " + record.ToString(Formatting.None));
                            Records.Add(record);
                        }
                    }
                    Write(context, "{\"status\":0}");
                    break;
                default:
                    context.Response.StatusCode = 404;
                    break;
            }
        }

        /// <summary>
        /// The newest package of the product that is newer than the version: status 0 with the
        /// package's fields, or status 2 when there is none.
        /// </summary>
        private string FindNewest(string productCode, string version)
        {
            long.TryParse(version, out long current);
            var newest = Directory.GetFiles(_packageDir, $"{productCode}_*.zip")
                .Select(path => (path, version: Path.GetFileNameWithoutExtension(path).Substring(productCode.Length + 1)))
                .Where(p => long.TryParse(p.version, out long v) && v > current)
                .OrderByDescending(p => long.Parse(p.version))
                .FirstOrDefault();
            if (newest.path == null)
            {
                return "{\"status\":2}";
            }

            var note = Path.ChangeExtension(newest.path, ".txt");
            return JsonConvert.SerializeObject(new
            {
                status = 0,
                result = new
                {
                    attachmentId = Path.GetFileName(newest.path),
                    changeNote = File.Exists(note) ? File.ReadAllText(note) : "",
                    newesProVersionCode = newest.version,
                    fileSize = new FileInfo(newest.path).Length,
                    isMustUpdate = 2,
                    publishTime = File.GetLastWriteTime(newest.path),
                }
            });
        }

        private static void Write(HttpListenerContext context, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
