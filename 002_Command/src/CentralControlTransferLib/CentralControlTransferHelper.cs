using System.Text;

namespace CentralControlTransferLib
{
    /// <summary>
    /// Frames commands for the central control box: the command's UTF-8 bytes between StartByte and
    /// EndByte. Neither byte can occur in JSON text, so a frame ends at its first EndByte.
    /// </summary>
    public static class CentralControlTransferHelper
    {
        /// <summary>
        /// 帧开始字节 (STX)
        /// </summary>
        public const byte StartByte = 0x02;

        /// <summary>
        /// 帧结束字节 (ETX)
        /// </summary>
        public const byte EndByte = 0x03;

        /// <summary>
        /// 把命令封装成一帧
        /// </summary>
        public static byte[] GetBytes(string command)
        {
            var body = Encoding.UTF8.GetBytes(command ?? string.Empty);
            var data = new byte[body.Length + 2];
            data[0] = StartByte;
            body.CopyTo(data, 1);
            data[data.Length - 1] = EndByte;
            return data;
        }

        /// <summary>
        /// Takes the command out of one frame, start and end byte included. A frame that does not
        /// begin with StartByte and end with EndByte is not whole and gives null.
        /// </summary>
        public static string GetCommand(byte[] data, out bool isEntireCommand)
        {
            isEntireCommand = data != null && data.Length >= 2 && data[0] == StartByte && data[data.Length - 1] == EndByte;
            if (!isEntireCommand)
            {
                return null;
            }

            return Encoding.UTF8.GetString(data, 1, data.Length - 2);
        }
    }
}
