using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace AlreRa
{
    /// <summary>
    /// Keeps the batches that failed to post until a later post succeeds; Close writes what is
    /// still kept to a file under the user's application data, and the next run loads it again.
    /// </summary>
    internal class FailDataHelper
    {
        private readonly object _lock = new object();
        private readonly List<Dictionary<string, object>> _list = new List<Dictionary<string, object>>();

        internal static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElleTia", "AlreRa", "failData.json");

        /// <summary>
        /// 加载上次运行保存的失败数据
        /// </summary>
        public void StartSendFailMessage()
        {
            try
            {
                if (!File.Exists(FilePath))
                    return;
                var list = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(File.ReadAllText(FilePath));
                File.Delete(FilePath);
                AddFailData(list);
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex.ToString());
            }
        }

        /// <summary>
        /// 保存提交失败的数据
        /// </summary>
        public void AddFailData(IList<Dictionary<string, object>> messages)
        {
            if (messages == null || !messages.Any())
                return;
            lock (_lock)
            {
                _list.AddRange(messages);
            }
        }

        /// <summary>
        /// 取出并清空所有失败数据
        /// </summary>
        public IEnumerable<Dictionary<string, object>> DequeueData()
        {
            lock (_lock)
            {
                var messages = _list.ToList();
                _list.Clear();
                return messages;
            }
        }

        /// <summary>
        /// 把剩余的失败数据写入文件，下次运行再提交
        /// </summary>
        public void Close()
        {
            var messages = DequeueData().ToList();
            if (!messages.Any())
                return;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(messages));
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex.ToString());
            }
        }
    }
}
