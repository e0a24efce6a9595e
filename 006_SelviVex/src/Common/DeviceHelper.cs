using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CentralControlTransferLib;
using CentralControlTransferLib.Command;
using HidLib;
using SelviVex.Extensions;
using SelviVex.Log;

namespace SelviVex.Common
{
    /// <summary>
    /// Links to the central control box: the new-model HID devices first, then the old one, else the
    /// serial line on ComTransfer's default port. Until one opens it tries again every few seconds,
    /// and after the device is removed it starts over.
    /// </summary>
    public class DeviceHelper
    {
        /// <summary>
        /// 重新连接的间隔
        /// </summary>
        private static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(3);

        /// <summary>
        /// ZkHelper matches a reply only by its command, so commands go out one at a time.
        /// </summary>
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private ITransfer _transfer;
        private ZkHelper _zkHelper;
        private SelfCheckInfo _selfCheckInfo;

        /// <summary>
        /// 中控请求关机，isMust 为 true 时必须关机
        /// </summary>
        public event Action<DeviceHelper, bool> ShutDown;

        public void Start()
        {
            Task.Run(async () =>
            {
                while (!TryOpenDevice())
                {
                    await Task.Delay(RetryInterval);
                }
            });
        }

        private bool TryOpenDevice()
        {
            foreach (var transfer in GetTransfers())
            {
                if (!transfer.TryOpen())
                {
                    transfer.Dispose();
                    continue;
                }

                LogHelper.Info("中控连接成功：" + transfer.GetType().Name);
                transfer.ReceiveData += TransferOnReceiveData;
                transfer.DeviceRemoved += TransferOnDeviceRemoved;
                _transfer = transfer;
                _zkHelper = new ZkHelper(transfer);
                if (_selfCheckInfo != null)
                {
                    SendSelfCheck(_selfCheckInfo);
                }
                return true;
            }

            return false;
        }

        private static IEnumerable<ITransfer> GetTransfers()
        {
            foreach (var device in HidDeviceManager.GetNewDevice())
            {
                yield return new HidTransfer(device, CentralControlTransferHelper.StartByte, CentralControlTransferHelper.EndByte);
            }

            var oldDevice = HidDeviceManager.GetOldDevice();
            if (oldDevice != null)
            {
                yield return new HidTransfer(oldDevice, CentralControlTransferHelper.StartByte, CentralControlTransferHelper.EndByte);
            }

            yield return new ComTransfer(CentralControlTransferHelper.StartByte, CentralControlTransferHelper.EndByte);
        }

        private void TransferOnDeviceRemoved()
        {
            LogHelper.Info("中控已断开，重新连接");
            var transfer = _transfer;
            _zkHelper?.Dispose();
            _zkHelper = null;
            _transfer = null;
            transfer?.Dispose();
            Start();
        }

        /// <summary>
        /// Only the box's shut-down request is handled here; answers to the program's commands go to
        /// ZkHelper.
        /// </summary>
        private void TransferOnReceiveData(byte[] data)
        {
            var cmdStr = CentralControlTransferHelper.GetCommand(data, out bool isEntireCommand);
            if (!isEntireCommand)
            {
                return;
            }

            var cmdInfo = cmdStr.JsonDeserializeObject<CmdInfo>();
            if (cmdInfo?.Cmd == Cmd.ShutDown)
            {
                bool.TryParse(cmdInfo.Data, out bool isMust);
                ShutDown?.Invoke(this, isMust);
            }
        }

        /// <summary>
        /// 告诉中控是否关机，中控应答或超时后返回
        /// </summary>
        public async Task ShutDownZk(bool isShutDown)
        {
            var info = await SendCommandAsync(new CmdInfo { Cmd = Cmd.ShutDownResult, Data = isShutDown.ToString().ToLower() });
            LogHelper.Info($"发送关机结果：{isShutDown}，中控应答：{info != null}");
        }

        /// <summary>
        /// 上报自检信息；中控未连接时保留，连接后再发送
        /// </summary>
        public async void SendSelfCheck(SelfCheckInfo info)
        {
            _selfCheckInfo = info;
            var result = await SendCommandAsync(new CmdInfo { Cmd = Cmd.SelfCheck, Data = info.JsonSerializeObject() });
            LogHelper.Info($"发送自检信息，中控应答：{result != null}");
        }

        private async Task<CmdInfo> SendCommandAsync(CmdInfo cmdInfo)
        {
            await _sendLock.WaitAsync();
            try
            {
                var zkHelper = _zkHelper;
                if (zkHelper == null)
                {
                    LogHelper.Info("中控未连接，不发送：" + cmdInfo.Cmd);
                    return null;
                }

                return await zkHelper.SendCommandAsync(cmdInfo);
            }
            finally
            {
                _sendLock.Release();
            }
        }
    }
}
