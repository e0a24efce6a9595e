/*
 * Newtonsoft.Json shortcuts for turning objects into JSON text or files and back. The static
 * constructor installs process-wide default settings that every JsonConvert call and
 * JsonSerializer.CreateDefault here picks up, so dates are written as "yyyy-MM-dd HH:mm:ss" unless
 * a call passes its own format. Null input yields null or default(T) instead of an exception, and
 * a missing or empty file reads as default(T).
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.IO;

namespace SelviVex.Extensions
{
    public static class JsonExtensions
    {

        /// <summary>
        /// Runs before the first use of any member here and replaces JsonConvert.DefaultSettings
        /// for the whole process, including code outside this class. The lambda returns the same
        /// settings object on every call.
        /// </summary>
        static JsonExtensions()
        {
            var setting = new JsonSerializerSettings();
            JsonConvert.DefaultSettings = () =>
            {
                setting.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                // When DateFormatString is set, it decides how DateTime values are written, so it
                // takes precedence over IsoDateFormat.
                setting.DateFormatString = "yyyy-MM-dd HH:mm:ss";
                return setting;
            };

        }


        /// <summary>
        /// 对象序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string JsonSerializeObject(this object obj)
        {
            if (obj == null)
                return null;

            return JsonConvert.SerializeObject(obj);            
        }

        /// <summary>
        /// 对象序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string JsonSerializeObject(this object obj,string datetimeFormat)
        {
            if (obj == null)
                return null;

            // The converter writes DateTime values in this format instead of the default format
            // set in the static constructor.
            var timeConvert = new IsoDateTimeConverter()
            {
                DateTimeFormat = datetimeFormat
            };
            return JsonConvert.SerializeObject(obj, timeConvert);

        }

        

        /// <summary>
        /// 对象序列化到文件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public static void JsonSerializeObjectToFile(this object obj, string filePath)
        {
            if (obj == null)
                return;

            // Creates any missing parent folders of the full path, so a plain file name goes to
            // the current folder. An existing file is overwritten, not appended to.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            using (var sw = new StreamWriter(filePath))
            {
                JsonToStreamWriter(obj, sw);
            }

        }
        private static void JsonToStreamWriter(this object obj,StreamWriter sw)
        {
            if (obj == null || sw == null)
                return;

            // CreateDefault applies JsonConvert.DefaultSettings, so file output uses the same date
            // format as JsonSerializeObject.
            var serializer = JsonSerializer.CreateDefault();
            serializer.Serialize(sw, obj);
        }

        

        /// <summary>
        /// json对象解析
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T JsonDeserializeObject<T>(this string json)
        {
            if (json == null)
                return default(T);

            return JsonConvert.DeserializeObject<T>(json);
        }


        /// <summary>
        /// 解析流
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sr"></param>
        /// <returns></returns>
        private static T JsonFromStreamReader<T>(this StreamReader sr)
        {
            if (sr == null)
                return default(T);

            // Disposing the JsonTextReader closes sr as well, since CloseInput is true by default.
            using (JsonReader reader = new JsonTextReader(sr))
            {
                var serializer = JsonSerializer.CreateDefault();
                return serializer.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// json文件解析
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>

        public static T  JsonDeserializeObjectFromFile<T>(this string filePath)
        {
            if (!File.Exists(filePath))
                return default(T);

            // A zero-length file is treated like a missing one and returns default(T).
            if (new FileInfo(filePath).Length == 0)
                return default(T);

            using (var sr = new StreamReader(filePath))
            {
                return JsonFromStreamReader<T>(sr);
            }
            
        }


        /// <summary>
        /// 通过json对象转换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T JsonDeserializeObjectFromObject<T>(this object obj)
        {
            if (obj == null)
                return default(T);

            var serializer= JsonSerializer.CreateDefault();

            // Converts one type into another by way of JSON. obj is serialized to a JObject and
            // then read back as T, so properties with matching names carry over.
            // JObject.FromObject throws when obj serializes to something other than a JSON object,
            // such as a collection or a number.
            var jobj= JObject.FromObject(obj,serializer);

            return jobj.ToObject<T>(serializer);
        }

    }
}
