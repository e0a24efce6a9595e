using Newtonsoft.Json;

namespace Update.Model
{
    /// <summary>
    /// response请求基类
    /// </summary>
    public class ResponseBase<T>
    {
        /// <summary>
        /// 请求返回code
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int? Status { get; set; }
        /// <summary>
        /// 请求返回结果
        /// </summary>
        [JsonProperty(PropertyName = "result")]
        public T Result { get; set; }
        /// <summary>
        /// 请求错误返回信息
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
