/*
 * Serves one updater client over a named pipe, turning each UTF-8 JSON request into a file,
 * process, directory or INI action and writing a JSON reply back on the same pipe. StartServer
 * opens the pipe and loops reading requests; HandInfo picks a handler by request type, and each
 * handler catches its own exceptions and reports them in the reply instead of throwing. The loop
 * ends when the client disconnects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Unzip;
using UnzipModel;

namespace Unzip
{
    public class UnzipServer
    {
        public async Task StartServer(string pipeName)
        {
            await StartTask(pipeName);
        }

        private async Task StartTask(string pipeName)
        {
            // Access is granted only to the account this process runs as, for reading and writing.
            PipeSecurity pipeSecurity = new PipeSecurity();
            using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
            {
                pipeSecurity.AddAccessRule(new PipeAccessRule(currentIdentity.User, PipeAccessRights.ReadWrite, AccessControlType.Allow));
            }

            // Message mode with up to 10 server instances; only this one instance is created, and
            // after its first connection no other client is accepted.
            await using NamedPipeServerStream serverPipe = NamedPipeServerStreamConstructors.New(
                  pipeName,
                  PipeDirection.InOut,
                  10,
                  PipeTransmissionMode.Message,
                  PipeOptions.WriteThrough | PipeOptions.Asynchronous,
                  0,
                  0,
                  pipeSecurity,
                  HandleInheritability.None,
                  0);

            await serverPipe.WaitForConnectionAsync();

            // Each request is parsed from a single read, so it is handled whole only when its
            // UTF-8 JSON fits in these 10240 bytes.
            byte[] receiveBytes = new byte[10240];
            while (true)
            {
                try
                {
                    int readLength = await serverPipe.ReadAsync(receiveBytes, 0, receiveBytes.Length);
                    // Zero bytes means the client has disconnected; the loop ends with it.
                    if (readLength == 0)
                    {
                        break;
                    }
                    // Any exception from parsing, handling or writing is logged below and the loop
                    // moves on to the next read without sending a reply for that request.
                    UnzipSendInfo unzipSendInfo = Encoding.UTF8.GetString(receiveBytes, 0, readLength).JsonFromString<UnzipSendInfo>();
                    string jsonString = HandInfo(unzipSendInfo).JsonToString();
                    byte[] sendBytes = Encoding.UTF8.GetBytes(jsonString);
                    await serverPipe.WriteAsync(sendBytes, 0, sendBytes.Length);
                    await serverPipe.FlushAsync();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Runs the handler for the request type, stamps that type on the reply so the client can
        /// match it, and limits ErrorMsg to 3000 characters, so a 5000-character exception text is
        /// cut to its first 3000.
        /// </summary>
        private UnZipReceiveInfo HandInfo(UnzipSendInfo info)
        {
            UnZipReceiveInfo rev;
            switch (info.Type)
            {
                case UnzipType.MoveFile:
                    rev = MoveFile(info.FileMoveInfo);
                    break;
                case UnzipType.KillProgram:
                    rev = KillProgramInfo(info.ProgramInfo);
                    break;
                case UnzipType.StartProgram:
                    rev = StartProgram(info.ProgramInfo);
                    break;
                case UnzipType.DeleteDirectory:
                    rev = DeleteDir(info.ProgramInfo);
                    break;

                // Any type without its own case, change-version included, is treated as a version
                // change.
                default:
                    rev = ChangeVersionInfo(info.ChangeVersionInfo);
                    break;
            }

            rev.Type = info.Type;

            if (!String.IsNullOrEmpty(rev.ErrorMsg) && rev.ErrorMsg.Length > 3000)
            {
                rev.ErrorMsg = rev.ErrorMsg.Substring(0, 3000);
            }

            return rev;
        }

        /// <summary>
        /// Returns without setting IsSuccess or ErrorMsg when no program info is sent.
        /// </summary>
        private UnZipReceiveInfo KillProgramInfo(ProgramInfo info)
        {
            UnZipReceiveInfo rev = new UnZipReceiveInfo();

            if (info == null)
            {
                return rev;
            }

            Console.WriteLine("接收到杀死进程：" + info.FileName);
            try
            {
                // Process names carry no folder or extension, so "C:\App\Foo.exe" looks up
                // processes named "Foo".
                Process[] pros = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(info.FileName));
                foreach (var item in pros)
                {
                    string path = null;
                    try
                    {
                        path = ProcessHelper.GetExecutablePath(item);
                    }
                    catch
                    {
                    }

                    // Only processes whose executable path equals the requested full path,
                    // ignoring case, are killed; a same-named program in another folder, or one
                    // whose path cannot be read, is left running.
                    if (String.Compare(path, info.FileName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        item.Kill();
                        // Waiting means the reply is sent only after the killed process has ended.
                        item.WaitForExit();
                    }
                }
            }
            catch (Exception ex)
            {
                rev.ErrorMsg = ex.ToString();
                return rev;
            }

            // Success is reported even when no running process matched.
            rev.IsSuccess = true;

            return rev;
        }

        /// <summary>
        /// Writes Value under Section and Key in the INI file at ConfigPath; a null request returns
        /// without setting IsSuccess or ErrorMsg.
        /// </summary>
        private UnZipReceiveInfo ChangeVersionInfo(ChangeVersionInfo info)
        {
            UnZipReceiveInfo rev = new UnZipReceiveInfo();

            if (info == null)
            {
                return rev;
            }

            Console.WriteLine("接收到修改版本号：" + info.Value);
            try
            {
                IniHelper helper = new IniHelper(info.ConfigPath);
                helper.IniWriteValue(info.Section, info.Key, info.Value);
                rev.IsSuccess = true;
                return rev;
            }
            catch (Exception ex)
            {
                rev.IsSuccess = false;
                rev.ErrorMsg = ex.ToString();
                return rev;
            }
        }

        private UnZipReceiveInfo StartProgram(ProgramInfo info)
        {
            UnZipReceiveInfo rev = new UnZipReceiveInfo();

            if (info == null)
            {
                return rev;
            }

            Console.WriteLine("接收到启动进程：" + info.FileName);

            try
            {
                // The program starts in its own folder, so "C:\App\Foo.exe" runs with "C:\App" as
                // working directory; the call does not wait for it to exit.
                Process.Start(new ProcessStartInfo(info.FileName)
                {
                    WorkingDirectory = Path.GetDirectoryName(info.FileName)
                });

                rev.IsSuccess = true;
                return rev;
            }
            catch (Exception ex)
            {
                rev.ErrorMsg = ex.ToString();
                return rev;
            }
        }

        private UnZipReceiveInfo DeleteDir(ProgramInfo info)
        {
            UnZipReceiveInfo rev = new UnZipReceiveInfo();

            if (info == null)
            {
                return rev;
            }

            Console.WriteLine("接收到删除文件夹：" + info.FileName);

            try
            {
                // A directory that does not exist counts as successfully deleted; an existing one
                // is removed with all its contents.
                if (Directory.Exists(info.FileName))
                {
                    Directory.Delete(info.FileName, true);
                }

                rev.IsSuccess = true;
                return rev;
            }
            catch (Exception ex)
            {
                rev.ErrorMsg = ex.ToString();
                return rev;
            }
        }

        /// <summary>
        /// Copies SrcPath to DstPath, overwriting any existing file and leaving the source in
        /// place; a null request returns without setting IsSuccess or ErrorMsg.
        /// </summary>
        private UnZipReceiveInfo MoveFile(FileMoveInfo info)
        {
            UnZipReceiveInfo rev = new UnZipReceiveInfo();

            if (info == null)
            {
                return rev;
            }

            Console.WriteLine("接收到移动文件：" + info.DstPath);

            try
            {
                // The destination folder is created first, including any missing parents, so a
                // copy into a new subfolder does not fail; an existing folder is left as is.
                Directory.CreateDirectory(Path.GetDirectoryName(info.DstPath));
                File.Copy(info.SrcPath, info.DstPath, true);
                rev.IsSuccess = true;
                return rev;
            }
            catch (Exception ex)
            {
                rev.IsSuccess = false;
                rev.ErrorMsg = ex.ToString();
                return rev;
            }
        }
    }
}
