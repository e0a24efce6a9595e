/*
 * Declares how collected records are handed over: send one, flush, close.
 */
using System.Collections.Generic;

namespace AlreRa
{
    /// <summary>
    /// 数据消费者：接收采集的数据并提交
    /// </summary>
    internal interface IConsumer
    {
        void Send(Dictionary<string, object> message);

        void Flush();

        void Close();
    }
}
