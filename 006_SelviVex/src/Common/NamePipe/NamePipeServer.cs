/*
 * Listens on a named pipe and raises DataReceived with each message a client sends. StartServer
 * opens four server instances in a background task, each waiting for its own connection. Callback
 * reads one message, raises the event, disconnects and then waits again on the same instance.
 * Cancel only clears the shared flag, so each instance stops at its next connection.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace SelviVex.Common.NamePipe
{
    public class NamePipeServer
    {
        private bool _start;

        public delegate void DataReceivedHandel(object serder, string receiveMessage);

        public event DataReceivedHandel DataReceived;

        public void StartServer(string pipeName)
        {
            _start = true;
            Task.Factory.StartNew(() =>
            {

                for (int i = 0; i < 4; i++)
                {
                    var pipeServer = new NamedPipeServerStream(pipeName,PipeDirection.InOut,100, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
                    pipeServer.BeginWaitForConnection(Callback, pipeServer);
                }
            });
        }

        public void Cancel()
        {
            _start = false;
        }

        private void Callback(IAsyncResult ar)
        {
            if (!_start)
            {
                return;
            }
            var pipeServer = (NamedPipeServerStream)ar.AsyncState;
            pipeServer.EndWaitForConnection(ar);
            var reader = new StreamReader(pipeServer);
            // Reads until the client closes its end, so one connection carries one message.
            var message = reader.ReadToEnd();
            OnDataReceived(message);
            pipeServer.Disconnect();
            pipeServer.BeginWaitForConnection(Callback, pipeServer);
        }

        private void OnDataReceived(string message)
        {
            if (null == DataReceived)
            {
                return ;
            }
            DataReceived(this,message);
        }
    }
}
