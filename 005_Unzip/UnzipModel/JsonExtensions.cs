/*
 * Wraps Newtonsoft.Json with default settings as extension methods that serialize any object and
 * parse a string into T.
 */
using Newtonsoft.Json;

namespace UnzipModel
{
    public static class JsonExtensions
    {
        /// <summary>
        /// 对象序列化
        /// </summary>
        public static string JsonToString(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// json解析
        /// </summary>
        public static T JsonFromString<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
