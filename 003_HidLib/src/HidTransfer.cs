/*
 * Wraps one HidDevice for framed, two-way messaging. TryOpen opens a stream, starts a background
 * read loop and watches the device list for removal. Writes are split into 32-byte reports, with
 * the payload length in byte 1 and the payload from byte 2, and are serialized through a
 * machine-wide named mutex. Each incoming report is trimmed to its length byte and raised raw
 * through ReadData. It is then reassembled into frames bounded by the start and end bytes, using a
 * queue of partial chunks, and each complete frame is raised through ReceiveData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using HidSharp;

namespace HidLib
{
    public class HidTransfer : ITransfer
    {
        /// <summary>
        /// 数据包长度
        /// </summary>
        private const int PacketBagLength = 32;

        /// <summary>
        /// 发送消息独占key
        /// </summary>
        private const string WriteDataKey = "TordenexHidWriteData";

        private readonly HidDevice _device;
        private readonly byte _startByte;
        private readonly byte _endByte;
        private HidStream? _stream;
        private bool _isReadData;
        /// <summary>
        /// Holds the chunks of a frame whose start byte arrived in an earlier report but whose end
        /// byte has not yet arrived; a non-empty queue means a frame is in progress.
        /// </summary>
        private readonly Queue<byte[]> _receiveQueue = new();

        public event Action<byte[]>? ReceiveData;
        public event Action<Exception>? Error;
        public event Action? DeviceRemoved;
        public event Action<byte[]>? ReadData;

        public HidTransfer(HidDevice device, byte startByte, byte endByte)
        {
            _device = device;
            _startByte = startByte;
            _endByte = endByte;
        }

        public bool TryOpen()
        {
            try
            {
                var open = _device.TryOpen(out var stream);
                if (open)
                {
                    _isReadData = true;
                    _stream = stream;
                    // Not awaited, so the loop keeps running in the background; it must start
                    // after _stream is set, because it dereferences the stream.
                    ReadAsync();
                    // Removing the handler before adding it keeps a repeated TryOpen from
                    // attaching it twice.
                    DeviceList.Local.Changed -= LocalOnChanged;
                    DeviceList.Local.Changed += LocalOnChanged;
                }
                return open;
            }
            catch (Exception e)
            {
                // Failures while opening only yield false; Error is not raised here.
                return false;
            }
        }

        private void LocalOnChanged(object sender, DeviceListChangedEventArgs e)
        {
            // Any list change re-checks this device's path against the devices with the second
            // product ID, and DeviceRemoved is raised when it is absent.
            var find = HidDeviceManager.GetNewDevice().Any(m => m.DevicePath == _device.DevicePath);
            if (find) return;
            DeviceRemoved?.Invoke();
        }

        public async Task WriteAsync(byte[] data)
        {
            Mutex mutex;
            while (true)
            {
                // The named mutex is shared machine-wide, so writers in other processes also wait;
                // polling every 50 ms is used instead of a blocking wait. It is not taken as owned,
                // as in BaseTransfer.
                mutex = new(false, WriteDataKey, out var aquired);
                if (aquired) break;
                mutex.Dispose();
                await Task.Delay(50);
            }
            try
            {
                var dataSpan = data.AsMemory();
                var sendData = new byte[PacketBagLength];
                const int maxSendLength = PacketBagLength - 2;
                // A 70-byte message goes out as three reports carrying 30, 30 and 10 bytes; empty
                // data still sends one report with length 0. Byte 0 is left zero.
                do
                {
                    var length = Math.Min(dataSpan.Length, maxSendLength);
                    sendData[1] = (byte)length;
                    Array.Copy(dataSpan.Slice(0, length).ToArray(), 0, sendData, 2, length);
                    // If TryOpen never succeeded, _stream is null and the resulting exception
                    // reaches Error through the catch.
                    await _stream!.WriteAsync(sendData);
                    dataSpan = dataSpan.Slice(length);
                    // Clearing stops a shorter final chunk from carrying bytes left over from the
                    // previous report.
                    Array.Clear(sendData, 0, sendData.Length);
                } while (dataSpan.Length > 0);
            }
            catch (Exception e)
            {
                Error?.Invoke(e);
            }
            finally
            {
                mutex.Dispose();
            }
        }

        private async Task ReadAsync()
        {
            var data = new byte[PacketBagLength];
            _stream!.ReadTimeout = Timeout.Infinite;
            while (_isReadData)
            {
                try
                {
                    // The buffer is reused for every read; AddData copies what it keeps with
                    // ToArray before the next read overwrites it.
                    var readLength = await _stream.ReadAsync(data, 0, data.Length);
                    if (readLength == 0) continue;
                    AddData(data);
                }
                catch (Exception e)
                {
                    // Errors do not end the loop; it keeps reading until Dispose clears
                    // _isReadData.
                    await Task.Yield();
                    Error?.Invoke(e);
                }
            }
        }

        private ReadOnlySpan<byte> GetValidReceiveData(ReadOnlySpan<byte> data)
        {
            // Byte 1 is the payload length, capped at 30; a length byte of 50 yields the 30 bytes
            // from index 2.
            var dataLength = data[1];
            if (dataLength > PacketBagLength - 2) dataLength = PacketBagLength - 2;
            return data.Slice(2, dataLength);
        }

        private void AddData(byte[] data)
        {
            var validData = GetValidReceiveData(data);
            ReadData?.Invoke(validData.ToArray());
            AddReceiveData(validData);
        }

        public void AddReceiveData(ReadOnlySpan<byte> validData)
        {
            while (true)
            {
                // With start S and end E, a queued chunk [S 1 2] and new data [3 E 4 S 5] give end
                // before start. The frame S 1 2 3 E is raised, and the loop resumes at [S 5],
                // which is queued as a new partial frame.
                var startIndex = validData.IndexOf(_startByte);
                var endIndex = validData.IndexOf(_endByte);

                if (startIndex < 0 && endIndex < 0)
                {
                    // Unmarked data only extends a frame in progress; otherwise it is dropped.
                    if (_receiveQueue.Count > 0)
                    {
                        _receiveQueue.Enqueue(validData.ToArray());
                    }

                    break;
                }

                if (startIndex < 0 && endIndex >= 0)
                {
                    // Bytes after the end byte are discarded, and so is the whole chunk when no
                    // frame is in progress.
                    if (_receiveQueue.Count > 0)
                    {
                        var revData = DequeueData(validData, endIndex + 1);
                        OnReceiveData(revData);
                    }

                    break;
                }

                if (startIndex >= 0 && endIndex < 0)
                {
                    // A new start byte discards any unfinished frame.
                    _receiveQueue.Clear();
                    _receiveQueue.Enqueue(validData.Slice(startIndex).ToArray());
                    break;
                }

                if (endIndex < startIndex)
                {
                    if (_receiveQueue.Count > 0)
                    {
                        var revData = DequeueData(validData, endIndex + 1);
                        OnReceiveData(revData);
                    }

                    validData = validData.Slice(startIndex);
                    continue;
                }

                // A complete frame inside one chunk replaces any queued partial frame, and the
                // loop continues with the bytes after its end.
                _receiveQueue.Clear();
                OnReceiveData(validData.Slice(startIndex, endIndex - startIndex + 1).ToArray());
                validData = validData.Slice(endIndex + 1);
            }
        }

        private void OnReceiveData(byte[] data)
        {
            try
            {
                // Subscriber exceptions go to Error, so they cannot break reassembly or the read
                // loop.
                ReceiveData?.Invoke(data);
            }
            catch (Exception e)
            {
                Error?.Invoke(e);
            }
        }

        /// <summary>
        /// Concatenates every queued chunk in order, then the first length bytes of data, leaving
        /// the queue empty.
        /// </summary>
        private byte[] DequeueData(ReadOnlySpan<byte> data, int length)
        {
            var revData = new List<byte[]>(_receiveQueue.Count);
            var totalLength = length;
            while (_receiveQueue.Count > 0)
            {
                var dequeueData = _receiveQueue.Dequeue();
                totalLength += dequeueData.Length;
                revData.Add(dequeueData);
            }

            var newData = new List<byte>(totalLength);
            foreach (var item in revData)
            {
                newData.AddRange(item);
            }

            newData.AddRange(data.Slice(0, length).ToArray());
            return newData.ToArray();
        }

        public void Dispose()
        {
            // The read loop checks this flag only between reads.
            _isReadData = false;
            _stream?.Dispose();
            DeviceList.Local.Changed -= LocalOnChanged;
        }
    }
}
