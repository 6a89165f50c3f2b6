using System;
using System.Collections.Generic;
using System.Xml;

namespace Common.Tools
{
    /// <summary>
    /// 读取程序目录下的xml配置文件(NetConfig.xml, FunctionConfig.xml, ...)
    /// 键是根节点下任意位置的同名节点, 取第一个的文本
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// 文件或键不存在时返回空字符串
        /// </summary>
        public static string GetXmlConfig(string fileName, string key)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // The path is built from the application base directory, so a file beside the
                // executable is found whatever the working directory is.
                doc.Load(AppDomain.CurrentDomain.BaseDirectory + fileName);
                // Matches descendants at any depth under the root; if a key name appears more than
                // once, the first in document order wins.
                XmlNodeList nodeList = doc.DocumentElement.GetElementsByTagName(key);
                if (nodeList.Count > 0)
                {
                    // Trimmed, so line breaks or indentation around the text in the XML never
                    // reach callers.
                    return nodeList[0].InnerText.Trim();
                }
                CommandLog.GetLog().WriteLog(string.Format("配置文件{0}中没有{1}", fileName, key));
            }
            catch (Exception ex)
            {
                // Load and parse failures are logged and swallowed, so callers cannot tell a
                // missing file from a missing key.
                CommandLog.GetLog().WriteLog(string.Format("读取配置文件{0}的{1}失败", fileName, key), ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// 不是整数时返回0
        /// </summary>
        public static int GetXmlConfigInt(string fileName, string key)
        {
            int value;
            // A failed parse leaves value at 0, so a missing key, empty text or "80a" all read as
            // 0.
            int.TryParse(GetXmlConfig(fileName, key), out value);
            return value;
        }

        /// <summary>
        /// OssConfig.xml, 没有EndingPoint时返回null
        /// </summary>
        public static OssFileServerConfig GetOssServerConfig()
        {
            const string fileName = "OssConfig.xml";
            OssFileServerConfig config = new OssFileServerConfig();
            config.endingPoint = GetXmlConfig(fileName, "EndingPoint");
            config.accessKeyId = GetXmlConfig(fileName, "ID");
            config.accessKeySecret = GetXmlConfig(fileName, "Key");
            config.bucketName = GetXmlConfig(fileName, "Bucket");
            config.videoDirectory = GetXmlConfig(fileName, "VideoDirectory");
            config.presDirectory = GetXmlConfig(fileName, "PresDirectory");
            config.audioDirectory = GetXmlConfig(fileName, "AudioDirectory");
            config.picPresDirectory = GetXmlConfig(fileName, "PicPresDirectory");
            config.picBucketName = GetXmlConfig(fileName, "PicBucket");
            // Only EndingPoint decides; the other fields may still be empty strings in a returned
            // config.
            return string.IsNullOrEmpty(config.endingPoint) ? null : config;
        }

        /// <summary>
        /// FastDFS文件服务器: NetConfig.xml的FileServerAddr, FileServerPort, DownloadPort
        /// </summary>
        public static FileServerConfig GetFileServerConfig()
        {
            FileServerConfig config = new FileServerConfig();
            config.ipaddr = GetXmlConfig("NetConfig.xml", "FileServerAddr");
            // A port of 0 here means the key was missing or not an integer.
            config.port = GetXmlConfigInt("NetConfig.xml", "FileServerPort");
            config.downPort = GetXmlConfigInt("NetConfig.xml", "DownloadPort");
            return config;
        }

        /// <summary>
        /// 集中存储服务器: NetConfig.xml的CentralizedServerAddr, CentralizedServerPort; 没有配置时返回null
        /// </summary>
        public static CentralizedServerConfig GetCentralizedServerConfig()
        {
            string addr = GetXmlConfig("NetConfig.xml", "CentralizedServerAddr");
            // The port is read only when an address is configured.
            if (string.IsNullOrEmpty(addr))
            {
                return null;
            }
            CentralizedServerConfig config = new CentralizedServerConfig();
            config.ipaddr = addr;
            config.port = GetXmlConfigInt("NetConfig.xml", "CentralizedServerPort");
            return config;
        }

        /// <summary>
        /// 允许上传视频的时段: AVConfig.xml的UploadVideoTime节点(start, end属性, HH:mm:ss)
        /// </summary>
        public static List<UploadVideoTimeConfig> GetUploadVideoTimes()
        {
            List<UploadVideoTimeConfig> times = new List<UploadVideoTimeConfig>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(AppDomain.CurrentDomain.BaseDirectory + "AVConfig.xml");
                foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("UploadVideoTime"))
                {
                    // GetAttribute returns an empty string for a missing attribute, so start or
                    // end may be empty.
                    times.Add(new UploadVideoTimeConfig { start = element.GetAttribute("start"), end = element.GetAttribute("end") });
                }
            }
            catch (Exception ex)
            {
                // If reading fails partway, the times already added are still returned.
                CommandLog.GetLog().WriteLog("读取上传视频时段失败", ex);
            }
            return times;
        }
    }

    public class FileServerConfig
    {
        public string ipaddr;
        public int port;
        public int downPort;
    }

    public class CentralizedServerConfig
    {
        public string ipaddr;
        public int port;
    }

    public class UploadVideoTimeConfig
    {
        public string start;
        public string end;
    }
}
