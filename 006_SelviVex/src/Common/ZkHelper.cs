using System;
using System.Text;
using System.Threading.Tasks;
using CentralControlTransferLib;
using CentralControlTransferLib.Command;
using SelviVex.Extensions;

// ReSharper disable once CheckNamespace
namespace SelviVex.Common
{
    /// <summary>
    /// Matches a reply to a request only by its Cmd value, so it allows one outstanding command at
    /// a time.
    /// </summary>
    public class ZkHelper:IDisposable
    {
        private readonly HidLib.ITransfer _transfer;
        private Cmd _sendCmd;
        private TaskCompletionSource<CmdInfo> _task;

        public ZkHelper(HidLib.ITransfer transfer)
        {
            _transfer = transfer;
            _transfer.ReceiveData += TransferOnReceiveData;
        }

        private void TransferOnReceiveData(byte[] data)
        {
            bool isEntireCommand;
            // Data may arrive in pieces; until a whole command has been assembled, nothing is
            // parsed.
            var cmdStr = CentralControlTransferHelper.GetCommand(data, out isEntireCommand);
            if (!isEntireCommand)
            {
                return;
            }
            var cmdInfo = cmdStr.JsonDeserializeObject<CmdInfo>();
            // Replies for commands other than the last one sent are ignored, and so is a reply
            // after the first, or after the timeout.
            if (cmdInfo.Cmd == _sendCmd)
            {
                _task.TrySetResult(cmdInfo);
            }
        }

        public async Task<CmdInfo> SendCommandAsync(CmdInfo cmdInfo)
        {
            var writeBytes = CentralControlTransferHelper.GetBytes(cmdInfo.JsonSerializeObject());
            // Set before the write, since the reply may come before the write returns.
            _sendCmd = cmdInfo.Cmd;
            _task = new TaskCompletionSource<CmdInfo>();
            await _transfer.WriteAsync(writeBytes);
            // Whichever finishes first wins; a timeout returns null after 3 s.
            var result = await Task.WhenAny(_task.Task, CreateTimeout());
            return await result;
        }

        /// <summary>
        /// 创建默认的3s超时
        /// </summary>
        /// <returns></returns>
        private async Task<CmdInfo> CreateTimeout()
        {
            await Task.Delay(3000);
            return null;
        }

        public void Dispose()
        {
            // Only unsubscribes; the transfer itself is left open.
            _transfer.ReceiveData -= TransferOnReceiveData;
        }
    }
}
