/*
 * Turns a byte stream opened by a subclass into framed messages, and sends writes to it one at a
 * time. TryOpen gets the stream from TryOpen(out Stream) and starts a read loop. Each chunk goes
 * raw to ReadData, then through GetValidReceiveData into AddReceiveData. AddReceiveData raises
 * ReceiveData for each frame running from a start byte to an end byte, and queues partial frames
 * between chunks. WriteAsync sends under a named mutex, and read failures raise Error and then
 * DeviceRemoved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace HidLib
{
    public abstract class BaseTransfer : ITransfer, IDisposable
    {
        protected const int PacketBagLength = 33;
        private const string WriteDataKey = "TordenexHidWriteData";
        /// <summary>
        /// Frame delimiters: a frame runs from the first start byte through the next end byte, both
        /// included.
        /// </summary>
        private readonly byte _startByte;
        private readonly byte _endByte;
        /// <summary>
        /// Holds the chunks of a frame whose start byte has arrived but whose end byte has not; it
        /// is empty when no frame is open.
        /// </summary>
        private readonly Queue<byte[]> _receiveQueue = new Queue<byte[]>();
        private Stream _stream;
        private bool _isReadData;

        public BaseTransfer(byte startByte, byte endByte)
        {
            _startByte = startByte;
            _endByte = endByte;
        }

        public abstract bool IsZk150 { get; }

        protected abstract bool TryOpen(out Stream stream);

        protected void OnDeviceRemoved()
        {
            DeviceRemoved?.Invoke();
        }

        /// <summary>
        /// Returns false instead of throwing when the subclass cannot open. The flag is set before
        /// the loop starts, since ReadAsync exits at once while it is false; the loop is not
        /// awaited, so this returns while reading goes on.
        /// </summary>
        public bool TryOpen()
        {
            try
            {
                bool isOk = TryOpen(out Stream stream);
                if (isOk)
                {
                    _isReadData = true;
                    _stream = stream;
                    ReadAsync().ConfigureAwait(false);
                }
                return isOk;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public event Action<byte[]> ReceiveData;

        /// <summary>
        /// By default the data goes out as one write, and null or empty data sends nothing;
        /// subclasses may override this to split or wrap it.
        /// </summary>
        protected virtual IEnumerable<byte[]> GetWriteDataList(byte[] data)
        {
            if (data != null && data.Any())
            {
                yield return data;
            }
        }

        public async Task WriteAsync(byte[] data)
        {
            Mutex mutex;
            while (true)
            {
                // The named mutex is system-wide, so writes from every process using this library
                // go out one at a time. While another writer's mutex exists, this retries every 50
                // ms until it can create it fresh. It is not taken as owned: the await may end on
                // another thread, and an owned mutex outlives Dispose until its owner thread ends.
                mutex = new Mutex(false, WriteDataKey, out bool createdNew);
                if (createdNew)
                    break;
                mutex.Dispose();
                await Task.Delay(50);
            }
            // Write failures are raised through Error rather than thrown, so the awaited task ends
            // normally; the mutex is released either way.
            try
            {
                foreach (var writeData in GetWriteDataList(data))
                {
                    await _stream.WriteAsync(writeData, 0, writeData.Length);
                }
            }
            catch (Exception ex)
            {
                Error?.Invoke(ex);
            }
            finally
            {
                mutex.Dispose();
            }
        }

        public event Action<Exception> Error;
        public event Action DeviceRemoved;
        public event Action<byte[]> ReadData;

        private async Task ReadAsync()
        {
            var data = new byte[PacketBagLength];
            _stream.ReadTimeout = Timeout.Infinite;
            while (_isReadData)
            {
                try
                {
                    int readed = await _stream.ReadAsync(data, 0, data.Length);
                    if (readed == 0)
                    {
                        continue;
                    }
                    // Only the bytes read are passed on: the buffer is reused on every pass, so
                    // its tail still holds bytes of an earlier, longer read.
                    AddData(data.Take(readed).ToArray());
                }
                catch (Exception ex)
                {
                    await Task.Yield();
                    Error?.Invoke(ex);
                    // A read that fails while reading is still wanted means the line is gone:
                    // reading stops and DeviceRemoved is raised once, so the owner can link again.
                    // After Dispose the flag is already clear.
                    if (_isReadData)
                    {
                        _isReadData = false;
                        OnDeviceRemoved();
                    }
                }
            }
        }

        protected virtual byte[] GetValidReceiveData(byte[] data)
        {
            return data;
        }

        /// <summary>
        /// ReadData is raised before GetValidReceiveData runs, so that event sees every chunk
        /// unchanged.
        /// </summary>
        private void AddData(byte[] data)
        {
            ReadData?.Invoke(data);
            var validData = GetValidReceiveData(data);
            AddReceiveData(validData);
        }

        /// <summary>
        /// Loops until the remaining bytes hold no whole frame, taking the first start and end byte
        /// on each pass. With start S and end E, the chunk [x,S,a,E,S,b] emits [S,a,E], and the
        /// queue is then reset to [S,b]. A later chunk [c,E,y] has only an end, so the queued bytes
        /// are joined to it to give [S,b,c,E], and y is dropped.
        /// </summary>
        public void AddReceiveData(IList<byte> validData)
        {
            while (true)
            {
                int startIndex = validData.IndexOf(_startByte),
                    endIndex = validData.IndexOf(_endByte);
                // A chunk with no delimiter is a middle piece of an open frame, and it is dropped
                // when no frame is open.
                if (startIndex < 0 && endIndex < 0)
                {
                    if (_receiveQueue.Count > 0)
                        _receiveQueue.Enqueue(validData.ToArray());
                    return;
                }

                if (startIndex < 0)
                {
                    if (_receiveQueue.Count > 0)
                    {
                        var bytes = DequeueData(validData, endIndex + 1);
                        OnReceiveData(bytes);
                    }
                    return;
                }

                // A start with no end drops any unfinished frame and opens a new one from the
                // start byte.
                if (endIndex < 0)
                {
                    _receiveQueue.Clear();
                    _receiveQueue.Enqueue(validData.Skip(startIndex).ToArray());
                    return;
                }

                // An end before the start closes the open frame, if there is one; the loop then
                // goes on from the start byte.
                if (endIndex < startIndex)
                {
                    if (_receiveQueue.Count > 0)
                    {
                        var bytes = DequeueData(validData, endIndex + 1);
                        OnReceiveData(bytes);
                    }
                    validData = validData.Skip(startIndex).ToArray();
                }
                else
                {
                    _receiveQueue.Clear();
                    OnReceiveData(validData.Skip(startIndex).Take(endIndex - startIndex + 1).ToArray());
                    validData = validData.Skip(endIndex + 1).ToArray();
                }
            }
        }

        /// <summary>
        /// Exceptions from subscribers go to Error, so they do not break off framing or the read
        /// loop.
        /// </summary>
        private void OnReceiveData(byte[] data)
        {
            try
            {
                ReceiveData?.Invoke(data);
            }
            catch (Exception ex)
            {
                Error?.Invoke(ex);
            }
        }

        /// <summary>
        /// Joins all queued chunks in order with the first length bytes of data, which empties the
        /// queue; callers pass the end index plus one, so the end byte is included.
        /// </summary>
        private byte[] DequeueData(IList<byte> data, int length)
        {
            var receivedDataList = new List<byte[]>(_receiveQueue.Count);
            int listLength = length;
            while (_receiveQueue.Count > 0)
            {
                byte[] bytes = _receiveQueue.Dequeue();
                listLength += bytes.Length;
                receivedDataList.Add(bytes);
            }
            var newData = new List<byte>(listLength);
            foreach (byte[] receivedDatum in receivedDataList)
            {
                newData.AddRange(receivedDatum);
            }
            newData.AddRange(data.Take(length).ToArray());

            return newData.ToArray();
        }

        /// <summary>
        /// Because the flag is cleared before the stream is disposed, the read that then fails
        /// stops the loop without raising DeviceRemoved.
        /// </summary>
        public virtual void Dispose()
        {
            _isReadData = false;
            _stream?.Dispose();
        }
    }
}
