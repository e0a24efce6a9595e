/*
 * Runs file moves, process start and kill, directory deletes and version-file changes through a
 * separate Unzip.exe launched with elevation. Start launches the helper with this process's ID and
 * a fresh pipe name, then connects to it. Each request is then serialized to JSON, written as one
 * message, and answered by one JSON message that is read back whole. The request methods return
 * failures as an UnZipReceiveInfo carrying the request type and the exception text rather than
 * throwing. Until Start has connected, requests reach no helper.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Update.Log;
using UnzipModel;

namespace Update.Unzip
{
    public class UnzipClient
    {
        /// <summary>
        /// Set by StartNamePipeClient and shared by every request after Start.
        /// </summary>
        private NamedPipeClientStream _pipeClient;

        private async Task<bool> StartNamePipeClient(string pipeName)
        {
            // Gives the just-launched helper time to create its pipe server. With up to five
            // 1-second connect attempts after it, Start gives up after about 5.2 s.
            await Task.Delay(200);
            _pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    await _pipeClient.ConnectAsync(1000);
                }
                catch (TimeoutException)
                {
                    // Only timeouts are retried; any other connect error propagates out of Start.
                    continue;
                }
                if (_pipeClient.IsConnected)
                {
                    // The helper writes each reply as one message; reading in message mode lets
                    // SendInfo read a reply whole, however many reads it takes.
                    _pipeClient.ReadMode = PipeTransmissionMode.Message;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 启动程序
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<UnZipReceiveInfo> StartProgram(string fileName)
        {
            return HandelProgram(UnzipType.StartProgram, fileName);
        }

        /// <summary>
        /// 结束进程
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<UnZipReceiveInfo> KillProgram(string fileName)
        {
            return HandelProgram(UnzipType.KillProgram, fileName);
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public Task<UnZipReceiveInfo> DeleteDir(string dir)
        {
            return HandelProgram(UnzipType.DeleteDirectory, dir);
        }

        private async Task<UnZipReceiveInfo> HandelProgram(UnzipType type, string fileName)
        {
            // With no connection the reply carries only the request type and no error text.
            if (_pipeClient == null || !_pipeClient.IsConnected)
            {
                return new UnZipReceiveInfo { Type = type, };
            }
            UnzipSendInfo sendInfo = new UnzipSendInfo
            {
                Type = type,
                ProgramInfo = new ProgramInfo
                {
                    FileName = fileName
                }
            };
            try
            {
                return await SendInfo(sendInfo);
            }
            catch (Exception e)
            {

                return new UnZipReceiveInfo
                {
                    Type = sendInfo.Type,
                    ErrorMsg = e.ToString(),
                };
            }
        }

        public async Task<bool> Start()
        {
            // The "N" format gives 32 hex digits with no hyphens, so the name passes as a single
            // space-free command-line argument.
            string pipeName = Guid.NewGuid().ToString("N");
            //启动进程
            StartUnzipProgram(pipeName);
            return await StartNamePipeClient(pipeName);
        }

        private async Task<UnZipReceiveInfo> SendInfo(UnzipSendInfo info)
        {
            if (!_pipeClient.IsConnected)
            {
                return new UnZipReceiveInfo { Type = info.Type, };
            }
            string jsonString = info.JsonToString();
            byte[] sendBytes = Encoding.UTF8.GetBytes(jsonString);
            await _pipeClient.WriteAsync(sendBytes, 0, sendBytes.Length);
            await _pipeClient.FlushAsync();
            // Blocks until the helper has read every byte written, so the reads below wait for the
            // reply to this request.
            _pipeClient.WaitForPipeDrain();
            //等待读
            byte[] receiveBytes = new byte[10 * 1024];
            using var receiveStream = new MemoryStream();
            do
            {
                var receiveLength = await _pipeClient.ReadAsync(receiveBytes, 0, receiveBytes.Length);
                receiveStream.Write(receiveBytes, 0, receiveLength);
            } while (!_pipeClient.IsMessageComplete);
            return Encoding.UTF8.GetString(receiveStream.ToArray())
                            .JsonFromString<UnZipReceiveInfo>();
        }

        public async Task<UnZipReceiveInfo> MoveFile(string srcPath, string dstPath)
        {
            UnzipSendInfo sendInfo = new()
            {
                Type = UnzipType.MoveFile,
                FileMoveInfo = new FileMoveInfo
                {
                    SrcPath = srcPath,
                    DstPath = dstPath
                }
            };
            try
            {
                var receiveInfo = await SendInfo(sendInfo);
                if (receiveInfo.IsSuccess)
                {
                    return receiveInfo;
                }
                if (!File.Exists(dstPath))
                {
                    return receiveInfo;
                }
                // If the source file is gone, FileInfo.Length throws, and the catch below returns
                // that error instead.
                long oldLen = new FileInfo(srcPath).Length;
                long newLen = new FileInfo(dstPath).Length;
                if (oldLen != newLen)
                {
                    return receiveInfo;
                }
                var oldVersionInfo = FileVersionInfo.GetVersionInfo(srcPath);
                var newVersionInfo = FileVersionInfo.GetVersionInfo(dstPath);
                // string.Compare treats two null versions as equal, so for files with no version
                // resource only the size match decides.
                if (string.Compare(oldVersionInfo.FileVersion, newVersionInfo.FileVersion, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return receiveInfo;
                }
                LogHelper.Info($"文件{dstPath}拷贝失败，但是判断文件版本号和大小都没有变化，所以以拷贝成功处理");
                receiveInfo.IsSuccess = true;
                return receiveInfo;
            }
            catch (Exception e)
            {
                return new UnZipReceiveInfo
                {
                    Type = sendInfo.Type,
                    ErrorMsg = e.ToString(),
                };
            }
        }

        public async Task<UnZipReceiveInfo> ChangeVersionInfo(ChangeVersionInfo info)
        {
            UnzipSendInfo sendInfo = new()
            {
                Type = UnzipType.UpdateVersionFile,
                ChangeVersionInfo = info
            };
            try
            {
                // Errors from serializing, writing or reading all end in the catch and come back
                // as ErrorMsg.
                return await SendInfo(sendInfo);
            }
            catch (Exception e)
            {
                return new UnZipReceiveInfo
                {
                    Type = sendInfo.Type,
                    ErrorMsg = e.ToString(),
                };
            }
        }

        private void StartUnzipProgram(string pipeName)
        {
            var programId = Process.GetCurrentProcess().Id;
            // The helper must sit in the same base directory as this application.
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Unzip.exe");
            var processInfo = new ProcessStartInfo
            {
                UseShellExecute = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                FileName = fileName,
                Verb = "runas",
                Arguments = $"{programId} {pipeName}",
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
            };
            Process.Start(processInfo);
        }
    }
}
