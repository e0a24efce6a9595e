/*
 * Supplies an open serial port's stream to BaseTransfer, with the port set to 8 data bits, one
 * stop bit and no parity; the shorter constructor uses COM1 at 115200 baud.
 */
using System.IO;
using System.IO.Ports;

namespace HidLib
{
    public class ComTransfer : BaseTransfer
    {
        private readonly SerialPort _serialPort;
        private readonly string _portName;
        private readonly int _baudRate;

        public ComTransfer(byte startByte, byte endByte) : this("COM1", 115200, startByte, endByte)
        {

        }

        public ComTransfer(string portName, int baudRate, byte startByte, byte endByte) : base(startByte, endByte)
        {
            _portName = portName;
            _baudRate = baudRate;
            _serialPort = new SerialPort();
            Init();
        }

        private void Init()
        {
            _serialPort.PortName = _portName;
            _serialPort.BaudRate = _baudRate;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.Parity = Parity.None;
        }
        public override bool IsZk150 => true;

        /// <summary>
        /// SerialPort.Open throws when the port cannot be opened, and the base TryOpen turns that
        /// into false.
        /// </summary>
        protected override bool TryOpen(out Stream stream)
        {
            _serialPort.Open();
            stream = _serialPort.BaseStream;
            return _serialPort.IsOpen;
        }

        /// <summary>
        /// Closes the port, then lets the base stop reading and dispose the stream.
        /// </summary>
        public override void Dispose()
        {
            _serialPort.Close();
            base.Dispose();
        }
    }
}
