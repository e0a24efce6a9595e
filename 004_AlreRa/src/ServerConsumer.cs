/*
 * Buffers event dictionaries in a locked list and posts them in batches. A background task wakes
 * once per interval and drains the list. It serializes the batch to JSON, passes the GzipAndBase64
 * result to SendToServer, and on an exception hands the whole batch to FailDataHelper. After a
 * successful send, data dequeued from FailDataHelper goes back into the list for the next cycle.
 * _isFlushSuccess decides whether Close sends the remainder or stores it as failed data.
 */
using AlreRa.LINQToJson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlreRa
{
    internal class ServerConsumer : IConsumer
    {
        /// <summary>
        /// 静默发送数据的间隔时间（单位：毫秒）
        /// </summary>
        private readonly long _requestInterval;

        /// <summary>
        /// Cleared by Close, but the loop checks it only after sleeping and flushing, so one more
        /// flush can run after Close.
        /// </summary>
        private bool _isRun;
        private object _lock = new object();
        private FailDataHelper _failDataHelper;
        /// <summary>
        /// 表示上一次请求的结果是否成功
        /// </summary>
        private bool _isFlushSuccess = true;

        /// <summary>
        /// 数据队列对象
        /// </summary>
        private List<Dictionary<string, object>> _list = new List<Dictionary<string, object>>();

        /// <summary>
        /// Values below 5 are raised to 5, so 2 becomes 5 and is stored as 5000 ms. The helper and
        /// the send task start here, so the consumer is already active when construction returns.
        /// </summary>
        public ServerConsumer(long requestIntervalSecond)
        {
            if (requestIntervalSecond < 5)
            {
                requestIntervalSecond = 5;
            }
            _requestInterval = requestIntervalSecond * 1000;

            _isRun = true;
            _failDataHelper = new FailDataHelper();
            this._failDataHelper.StartSendFailMessage();
            StartSendThread();
        }

        public void Send(Dictionary<string, object> message)
        {
            AddMessage(message);
        }

        public void AddMessage(params Dictionary<string, object>[] message)
        {
            lock (_lock)
            {
                // Appended under the same lock that GetAndClearCache takes, so a batch never loses
                // messages added during the swap.
                _list.AddRange(message);
            }
        }

        public void Flush()
        {
            // Serialization and network I/O run outside the lock on a detached copy, so callers
            // can keep adding meanwhile.
            IList<Dictionary<string, object>> messages = GetAndClearCache();

            if (messages == null || !messages.Any())
                return;
            // 服务端接口方法
            string json = GarmeNixExtensions.JsonConvert(messages);

            LogHelper.DebugMessage("提交采集的数据：\r\n" + json);

            string result = json.GzipAndBase64();

            try
            {
                result.SendToServer();
                this._isFlushSuccess = true;
            }
            catch (Exception ex)
            {
                this._isFlushSuccess = false;
                // The batch was already removed from the list, so storing it here is what keeps it
                // from being lost.
                this._failDataHelper.AddFailData(messages);
                LogHelper.Log(ex.ToString());
            }
        }

        /// <summary>
        /// 获取缓存中的数据，同时清空队列内容。
        /// </summary>
        /// <returns></returns>
        private IList<Dictionary<string, object>> GetAndClearCache()
        {
            lock (_lock)
            {
                // Returns null rather than an empty list, which is why Flush tests for both.
                if (_list.Count <= 0)
                    return null;
                // Copied before clearing so the returned batch is not emptied with the list.
                var messages = _list.ToList();
                _list.Clear();

                return messages;
            }
        }

        public void Close()
        {
            this._isRun = false;
            //结束前提交一次数据
            if (this._isFlushSuccess)
                Flush();
            else
            {
                // After a failed flush the leftovers are stored instead of sent.
                IList<Dictionary<string, object>> messages = this.GetAndClearCache();
                this._failDataHelper.AddFailData(messages);
            }

            this._failDataHelper.Close();
        }

        /// <summary>
        /// 开启数据提交线程，按设定的间隔提交一次数据。
        /// </summary>
        private void StartSendThread()
        {
            Task.Factory.StartNew(() => {
                this.RequestMessage();
            });
        }

        /// <summary>
        /// 执行请求
        /// </summary>
        private void RequestMessage()
        {
            while (_isRun)
            {
                // Sleeping first means the first send happens one full interval after
                // construction.
                Thread.Sleep(TimeSpan.FromMilliseconds(_requestInterval));
                this.Flush();

                // Stored failures are only re-queued after a success, so they are not resent while
                // sends keep failing.
                if (this._isFlushSuccess)
                {
                    IEnumerable<Dictionary<string, object>> enumerable = this._failDataHelper.DequeueData();
                    if (enumerable != null && enumerable.Any())
                        this.AddMessage(enumerable.ToArray());
                }
            }
        }
    }
}
