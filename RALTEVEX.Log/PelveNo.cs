/*
 * Writes timestamped log entries to the console and to daily files under newLog\yyyy-MM\ beside
 * the application, through one shared instance. Each public WriteLog overload funnels into
 * WriteLog(string, Exception, type). That method echoes the text to the console, then passes it
 * with any exception message to StaticWriteLog for the file. Failures to create the folder or
 * write the file are silent.
 */
using System;
using System.Linq;
using System.Text;

namespace RALTEVEX.Log
{
   public  class PelveNo
    {
        private static PelveNo _Instance;
        private PelveNo() { }
        public static PelveNo Instance
        {
            get
            {
                // CompareExchange stores a new instance only while the field is still null. Racing
                // threads may each construct one, but all of them read back the single stored
                // instance.
                if (_Instance == null)
                {
                    //多线程锁
                    System.Threading.Interlocked.CompareExchange(ref _Instance, new PelveNo(), null);
                }
                return _Instance;
            }
        }
        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="logInfo"></param>
        /// <param name="saveType">日志保存类型：0：默认保存路径，1：业务，</param>
        public void WriteLog(string logInfo, PelveNoTypeEnum saveType = PelveNoTypeEnum.None)
        {
            WriteLog(logInfo, null, saveType);
        }
        private static void StaticWriteLog(string info, PelveNoTypeEnum saveType = PelveNoTypeEnum.None)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            StringBuilder pathStr = new StringBuilder(dir, 200);
            // Adds a separator only when BaseDirectory lacks a trailing one.
            if (!dir.EndsWith("\\") && !dir.EndsWith("/"))
            {
                pathStr.Append("\\");
            }
            pathStr.Append("newLog\\");
            pathStr.Append(DateTime.Now.ToString("yyyy-MM") + "\\");
            string path = pathStr.ToString();
            if (!System.IO.Directory.Exists(path))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                catch
                {
                    // 因权限问题导致无法创建文件夹时，静默框架出现的异常，以免因此导致系统内部异常而终止
                    return;
                }
            }
            // The file name is the enum member's name, or LogInfo for None, followed by the date,
            // e.g. tradeLogyyyy-MM-dd.log. The cleanup reads its date from the digits in this
            // name.
            if (saveType != PelveNoTypeEnum.None)
            {
                pathStr.Append(saveType.ToString());
            }
            else
            {
                pathStr.Append("LogInfo");
            }
            pathStr.Append(DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            path = pathStr.ToString();
            // Each entry starts on a new line with a header of equals signs around a millisecond
            // timestamp, followed by the text.
            StringBuilder stringBuilder = new StringBuilder("\r\n====================", 500);
            stringBuilder.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            stringBuilder.Append("====================\r\n");
            stringBuilder.Append(info);
            try
            {
                // Append mode creates the file if it is missing and adds to its end, and the text
                // is encoded with Encoding.Default.
                using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Append
                                                                , System.IO.FileAccess.Write))
                {
                    //将指定字符串的字符编码成一个字节序列-加入缓冲区
                    Byte[] buffer = Encoding.Default.GetBytes(stringBuilder.ToString());
                    fs.Write(buffer, 0, buffer.Length);
                    fs.Close();
                }
            }
            catch
            {
                // 因权限问题导致无法写入文件时，静默框架出现的异常，以免因此导致系统内部异常而终止
            }
        }

        public void WriteLog(Exception e, PelveNoTypeEnum saveType = PelveNoTypeEnum.None)
        {
            WriteLog("", e, saveType);
        }
        public void WriteLog(string logInfo, Exception e, PelveNoTypeEnum saveType = PelveNoTypeEnum.None)
        {
            // The console echo happens first, whether or not the file write later succeeds.
            ConsoleToWindow(logInfo, e);
            if (e != null)
            {
                // Only the exception's Message is logged, not its type or stack trace.
                StaticWriteLog(logInfo + " \r\n 异常信息：" + e.Message, saveType);
            }
            else
            {
                StaticWriteLog(logInfo, saveType);
            }
        }

        public void ConsoleToWindow(string logInfo, Exception e)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Console lines carry only the time of day in the current culture's long format, not
            // the date.
            stringBuilder.Append(DateTime.Now.ToLongTimeString());
            stringBuilder.Append("    ");
            stringBuilder.Append(logInfo);
            if (e != null)
            {
                stringBuilder.Append(" \r\n 异常信息：");
                stringBuilder.Append(e.Message);
            }
            Console.WriteLine(stringBuilder.ToString());
        }
    }
}
