/*
 * Tests whether another process on the local machine is already serving a named pipe, and if so
 * sends it one message. Only a connect timeout of 200 ms returns false; a success or any other
 * exception returns true.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;

// ReSharper disable once CheckNamespace
namespace SelviVex.Common.NamePipe
{
    public class NamePipeClient
    {
        public static bool Connect(string pipeName, string message)
        {
            try
            {
                using (var pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous, TokenImpersonationLevel.None))
                {
                    pipeClient.Connect(200);
                    // Disposing the writer closes the pipe, which lets the server's ReadToEnd
                    // return.
                    using (var writer = new StreamWriter(pipeClient))
                    {
                        writer.Write(message);
                        writer.Flush();
                    }
                }
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }
    }
}
