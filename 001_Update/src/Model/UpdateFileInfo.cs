/*
 * JSON shape of the server's description of the newest package. ConfigService compares
 * NewesProVersionCode and AttachmentId with the cached download, GetIsMustUpdate reads
 * IsMustUpdate, and FileSize feeds the download progress and the size text.
 */
using Newtonsoft.Json;
using System;

namespace Update.Model
{
    /// <summary>
    /// Nullable fields stay null when the JSON omits them, which the helpers treat as size 0 and as
    /// not forced.
    /// </summary>
    public class UpdateFileInfo
    {
        /// <summary>
        /// 附件id
        /// </summary>
        [JsonProperty(PropertyName = "attachmentId")]
        public string AttachmentId { get; set; }

        /// <summary>
        /// 更新日志
        /// </summary>
        [JsonProperty(PropertyName = "changeNote")]
        public string ChangeNote { get; set; }

        /// <summary>
        /// 最新的程序更新包版本编号
        /// </summary>
        [JsonProperty(PropertyName = "newesProVersionCode")]

        public string NewesProVersionCode { get; set; }

        /// <summary>
        /// 升级文件大小
        /// </summary>
        [JsonProperty(PropertyName = "fileSize")]
        public long? FileSize { get; set; }

        /// <summary>
        /// 是否强制升级 1=强制 2=非强制
        /// </summary>
        [JsonProperty(PropertyName = "isMustUpdate")]
        public int? IsMustUpdate { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        [JsonProperty(PropertyName = "publishTime")]
        public DateTime? PublishTime { get; set; }
    }
}
