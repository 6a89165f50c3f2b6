/*
 * JSON conversion helpers. Most of them run DataContractJsonSerializer over memory streams and
 * move the bytes to or from files or UTF-8 strings, while NewtonsoftDeserialize and GetJsonConfig
 * use Json.NET instead. The bool-returning methods log failures through BusinessLog's shared
 * instance and return false, and they assign their ref output only after a success.
 * SaveObjectToString2 returns null on failure, ObjectToString and NewtonsoftDeserialize let
 * exceptions propagate, and GetJsonConfig returns null without logging. The two serializers are
 * configured separately, so data has to match the one that reads it.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Common.Tools
{
    public class JsonHelper
    {
        /// <summary>
        /// 将对象保存到json文件保存 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool SaveObjectToFile<T>(string fileName, T data)
        {
            try
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
                MemoryStream stream = new MemoryStream();
                json.WriteObject(stream, data);
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                FileStream file = new FileStream(fileName, FileMode.Create);
                // GetBuffer exposes the whole internal buffer, which can be longer than the data;
                // passing Length writes only the serialized bytes.
                file.Write(stream.GetBuffer(), 0, (int)stream.Length);
                file.Close();
                file.Dispose();
                return true;
            }
            catch (Exception e)
            {
                BusinessLog.GetLog().WriteLog("保存对象到json文件失败：", e);
                return false;
            }
        }
        /// <summary>
        /// 从json文件读取对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool ReadObjectFromFile<T>(string fileName, ref T data)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    // A missing file goes through the same log-and-return-false path as any read
                    // or parse error.
                    throw new Exception("文件不存在");

                }
                FileStream file = File.OpenRead(fileName);
                byte[] date = new byte[file.Length];
                // The whole file is read into memory, and the int cast limits it to files below 2
                // GB.
                file.Read(date, 0, (int)file.Length);
                file.Close();
                file.Dispose();

                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
                MemoryStream stream = new MemoryStream(date);
                data = (T)json.ReadObject(stream);
                stream.Close();
                return true;
            }
            catch (Exception e)
            {
                BusinessLog.GetLog().WriteLog("从json文件读取对象失败：", e);
                return false;
            }
        }
        /// <summary>
        /// 从json字符串读取对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool ReadObjectFromStringUtf8<T>(string josnStr, ref T data)
        {
            try
            {
                // Substring over the full length gives the same text, so this behaves exactly like
                // ReadObjectFromString.
                byte[] date = Encoding.UTF8.GetBytes(josnStr.Substring(0, josnStr.Length));

                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
                MemoryStream stream = new MemoryStream(date);
                data = (T)json.ReadObject(stream);
                stream.Close();
                return true;
            }
            catch (Exception e)
            {
                BusinessLog.GetLog().WriteLog("从json字符串读取对象失败：", e);
                return false;
            }
        }

        /// <summary>
        /// 从json字符串读取对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool ReadObjectFromString<T>(string josnStr, ref T data)
        {
            try
            {
                // The text is encoded as UTF-8, which is what the serializer expects unless told
                // otherwise.
                byte[] date = Encoding.UTF8.GetBytes(josnStr);

                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
                MemoryStream stream = new MemoryStream(date);
                data = (T)json.ReadObject(stream);
                stream.Close();
                return true;
            }
            catch (Exception e)
            {
                BusinessLog.GetLog().WriteLog("从json字符串读取对象失败：", e);
                return false;
            }
        }
        /// <summary>
        ///读取对象到字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ObjectToString<T>(T data)
        {
            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));

            MemoryStream stream = new MemoryStream();
            json.WriteObject(stream, data);
            // The whole buffer is decoded, including unused capacity whose zero bytes become '\0'
            // characters, which the Replace strips. For example, 20 bytes of JSON in a 256-byte
            // buffer leave 236 trailing characters to remove.
            string strObj = Encoding.UTF8.GetString(stream.GetBuffer());
            if (!string.IsNullOrEmpty(strObj))
                strObj = strObj.Replace("\0", "");
            return strObj;
        }
        /// <summary>
        /// 保存对象为字符串 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool SaveObjectToString<T>(T data, ref string jsonStr)
        {
            try
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));

                MemoryStream stream = new MemoryStream();
                json.WriteObject(stream, data);
                // Decoding only Length bytes leaves no padding, so no stripping is needed here,
                // unlike ObjectToString.
                jsonStr = Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);

                return true;
            }
            catch (Exception e)
            {
                BusinessLog.GetLog().WriteLog("将json对象转换为字符串失败：", e);
                return false;
            }
        }
        /// <summary>
        /// 保存对象为字符串 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] SaveObjectToString2<T>(T data)
        {
            try
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));

                MemoryStream stream = new MemoryStream();
                json.WriteObject(stream, data);

                // ToArray copies only the written bytes, so the result has no unused buffer
                // capacity.
                return stream.ToArray();
            }
            catch (Exception e)
            {
                BusinessLog.GetLog().WriteLog("将json对象转换为字符串失败：", e);
                return null;
            }
        }

        /// <summary>
        /// 将JSON字符串反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text"></param>
        /// <returns></returns>
        public static T NewtonsoftDeserialize<T>(string jsonstr)
        {
            // Uses Json.NET defaults; invalid input throws to the caller instead of being logged.
            return JsonConvert.DeserializeObject<T>(jsonstr);
        }

        public static string GetJsonConfig(string fileName, string key)
        {
            try
            {
                string strObj = null;
                FileStream file = File.OpenRead(fileName);
                byte[] date = new byte[file.Length];
                file.Read(date, 0, (int)file.Length);
                file.Close();
                file.Dispose();

                string dataStr = Encoding.UTF8.GetString(date);

                // JObject.Parse needs an object at the top level; an array, other input, or a
                // missing file throws and makes the method return null.
                Newtonsoft.Json.Linq.JToken item = Newtonsoft.Json.Linq.JObject.Parse(dataStr);
                // Only top-level properties are searched. The first exact, case-sensitive name
                // match wins, and a missing key returns null.
                foreach (var obj in item.Children())
                {
                    Newtonsoft.Json.Linq.JProperty temObj = obj as Newtonsoft.Json.Linq.JProperty;
                    if (temObj.Name == key)
                    {
                        // For a string value this gives the raw text without quotes; for an object
                        // or array it gives that value's formatted JSON.
                        strObj = temObj.Value.ToString();
                        break;
                    }
                }


                return strObj;
            }
            catch
            {
                return null;
            }
        }
    }
}
