/*
 * Lets only the first running instance go on. CheckCanLogin returns false if a pipe server already
 * answers; otherwise it starts one itself and returns true. The check message that a later
 * instance sends then reaches this server, which raises OtherLogin.
 */
using System;

// ReSharper disable once CheckNamespace
namespace SelviVex.Common.NamePipe
{
    public class OnlyLoginOne
    {
        private const string PipeName = "YN_SelviVex_2021-06-10";
        private NamePipeServer _pipeServer = null;

        public event Action OtherLogin;

        public bool CheckCanLogin()
        {
            string message = "loginCheck";
            if (NamePipeClient.Connect(PipeName, message))
            {
                return false;
            }

            _pipeServer = new NamePipeServer();
            _pipeServer.DataReceived += (serder, receiveMessage) =>
            {
                if (receiveMessage == message)
                {
                    OtherLogin?.Invoke();
                }
            };
            _pipeServer.StartServer(PipeName);
            return true; 
        }
    }
}
