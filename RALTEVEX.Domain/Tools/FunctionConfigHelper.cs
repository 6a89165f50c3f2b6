/*
 * Reads and writes single text values in FunctionConfig.xml in the application base directory.
 * Reads and writes take the same lock, so within this process a read never overlaps a
 * load-modify-save cycle. The integer helpers add parsing and a default value on top of GetValue.
 */
using System;
using System.IO;
using System.Xml;
using Common.Tools;

namespace RALTEVEX.Tools
{
    /// <summary>
    /// 程序目录下FunctionConfig.xml的读写: 键是根节点下的同名节点(与ConfigHelper.GetXmlConfig相同),
    /// 写入时没有该节点就在根节点下新建
    /// </summary>
    public static class FunctionConfigHelper
    {
        private const string fileName = "FunctionConfig.xml";
        private static object SyncRoot = new object();

        /// <summary>
        /// 文件或键不存在时返回空字符串
        /// </summary>
        public static string GetValue(string key)
        {
            lock (SyncRoot)
            {
                return ConfigHelper.GetXmlConfig(fileName, key);
            }
        }

        /// <summary>
        /// 写入后立即保存; 文件不存在时新建(根节点FunctionConfig)。失败只记日志
        /// </summary>
        public static void SetValue(string key, string value)
        {
            lock (SyncRoot)
            {
                try
                {
                    string path = AppDomain.CurrentDomain.BaseDirectory + fileName;
                    XmlDocument doc = new XmlDocument();
                    if (File.Exists(path))
                    {
                        doc.Load(path);
                    }
                    else
                    {
                        doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                        doc.AppendChild(doc.CreateElement("FunctionConfig"));
                    }
                    // GetElementsByTagName searches all descendants, so the first element with
                    // this name at any depth is reused. An invalid element name makes
                    // CreateElement throw, and that exception ends up in the log.
                    XmlNodeList nodeList = doc.DocumentElement.GetElementsByTagName(key);
                    XmlNode node;
                    if (nodeList.Count > 0)
                    {
                        node = nodeList[0];
                    }
                    else
                    {
                        node = doc.DocumentElement.AppendChild(doc.CreateElement(key));
                    }
                    node.InnerText = value;
                    // The whole document is rewritten on every call. Errors are logged and
                    // swallowed, so callers cannot tell when the value was not saved.
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    CommandLog.GetLog().WriteLog(string.Format("写配置文件{0}的{1}失败", fileName, key), ex);
                }
            }
        }

        /// <summary>
        /// 键的值是整数时返回true并写入value; 否则返回false, value不变
        /// </summary>
        public static bool TryGetIntValue(string key, ref int value)
        {
            int result;
            if (int.TryParse(GetValue(key), out result))
            {
                value = result;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 键的值不是整数(或没有配置)时返回defaultValue
        /// </summary>
        public static int GetIntValueOrDefault(string key, int defaultValue)
        {
            // Example: a stored value of "15" returns 15. With "abc", an empty value or a missing
            // file, the parse fails and defaultValue is returned unchanged.
            int value = defaultValue;
            TryGetIntValue(key, ref value);
            return value;
        }
    }
}
