/*
 * Contract for a device transport: open, asynchronous write, raw and framed incoming data, errors,
 * removal, disposal.
 */
using System;
using System.Threading.Tasks;
using HidSharp;

namespace HidLib
{
    public interface ITransfer : IDisposable
    {
        event Action<byte[]>? ReceiveData;
        event Action<Exception>? Error;

        event Action? DeviceRemoved;

        bool TryOpen();

        Task WriteAsync(byte[] data);

        event Action<byte[]>? ReadData;
    }
}
