// Stand-in for the classroom central control box (a device): speaks the device side of the command
// protocol over a serial line. It reads framed commands, answers each with the same command, keeps
// what it received, and sends the box's shut-down request on demand.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading.Tasks;
using CentralControlTransferLib;
using CentralControlTransferLib.Command;
using Newtonsoft.Json;

namespace StandInServers
{
    public class CentralControlBox : IDisposable
    {
        private readonly SerialPort _port;
        private readonly List<byte> _frame = new List<byte>();

        public CentralControlBox(string portName)
        {
            _port = new SerialPort(portName, 115200);
        }

        /// <summary>
        /// The commands received, in order.
        /// </summary>
        public BlockingCollection<CmdInfo> Received { get; } = new BlockingCollection<CmdInfo>();

        public void Start()
        {
            _port.Open();
            Task.Run(ReadLoop);
        }

        /// <summary>
        /// Sends the box's shut-down request; isMust says whether the computer must shut down.
        /// </summary>
        public void SendShutDown(bool isMust)
        {
            Send(new CmdInfo { Cmd = Cmd.ShutDown, Data = isMust.ToString().ToLower() });
        }

        private void Send(CmdInfo info)
        {
            var data = CentralControlTransferHelper.GetBytes(JsonConvert.SerializeObject(info));
            lock (_port)
            {
                _port.BaseStream.Write(data, 0, data.Length);
            }
        }

        private async Task ReadLoop()
        {
            var buffer = new byte[256];
            while (_port.IsOpen)
            {
                int length;
                try
                {
                    length = await _port.BaseStream.ReadAsync(buffer, 0, buffer.Length);
                }
                catch (Exception)
                {
                    return;
                }

                for (int i = 0; i < length; i++)
                {
                    OnByte(buffer[i]);
                }
            }
        }

        private void OnByte(byte b)
        {
            if (b == CentralControlTransferHelper.StartByte)
            {
                _frame.Clear();
                _frame.Add(b);
                return;
            }

            if (_frame.Count == 0)
            {
                return;
            }

            if (b != CentralControlTransferHelper.EndByte)
            {
                _frame.Add(b);
                return;
            }

            _frame.Add(b);
            var info = JsonConvert.DeserializeObject<CmdInfo>(CentralControlTransferHelper.GetCommand(_frame.ToArray(), out _));
            _frame.Clear();
            Console.WriteLine($"box received: {info.Cmd} {info.Data}");
            Received.Add(info);
            Send(new CmdInfo { Cmd = info.Cmd });
        }

        public void Dispose()
        {
            _port.Close();
        }
    }
}
