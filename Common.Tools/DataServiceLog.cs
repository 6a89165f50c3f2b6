/*
 * Appends timestamped title-and-message lines to one text file per day in a DataServiceLog folder
 * under the application base directory. GetLog hands out a single process-wide instance, and its
 * constructor resolves the folder, overwriting the static default path. The two convenience
 * overloads funnel into the two-string WriteLog, which holds the shared lock while it ensures the
 * folder, builds the file name and writes. Exceptions raised while writing are swallowed.
 */
using System;
using System.IO;

namespace Common.Tools
{
    /// <summary>
    /// Dataservice日志
    /// </summary>
    public class DataServiceLog
    {
        private DataServiceLog()
        {
            LoadFileFolder();
        }

        /// <summary>
        /// 获取日志实例，进程单例
        /// </summary>
        /// <returns>日志实例</returns>
        public static DataServiceLog GetLog()
        {
            // The outer null test avoids locking after startup; the inner test keeps two racing
            // threads from both constructing an instance.
            if (null == _log)
            {
                lock (lockObj)
                {
                    if (null == _log)
                    {
                        _log = new DataServiceLog();
                    }
                }
            }

            return _log;
        }

        /// <summary>
        /// 加载文件夹路径
        /// </summary>
        private void LoadFileFolder()
        {
            // "/DataServiceLog/" becomes the base directory plus "DataServiceLog\". The trailing
            // backslash lets WriteLog append the file name directly.
            _logFolder = GetMapPath("/DataServiceLog/");
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="title">日志标题</param>
        public void WriteLog(string title)
        {
            WriteLog(title, "");
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="E">异常</param>
        public void WriteLog(string title, Exception E)
        {
            // The full E.ToString() text, stack trace included, becomes the message. A null E
            // throws here, before the protected write.
            WriteLog(title, E.ToString());
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="Message">日志消息</param>
        public void WriteLog(string title, string Message)
        {
            try
            {
                // lockObj also guards singleton creation. Sharing it serializes all writes in the
                // process, so two entries never interleave.
                lock (lockObj)
                {
                    StreamReader sr = null;
                    string exceptionPath = null;

                    SaveExceptionFolder(out exceptionPath);

                    // The daily name is recomputed per call, so entries after midnight go to a new
                    // file.
                    string fileFullName = exceptionPath + FileName;

                    if (!File.Exists(fileFullName))
                    {
                        var sw = File.CreateText(fileFullName);
                        sw.Write(DateTime.Now.ToString() + " " + title + ":");
                        sw.Write(Message);
                        sw.WriteLine();
                        sw.Close();
                        sw.Dispose();
                    }
                    else
                    {
                        // Reading one line only tells whether the file is empty, and both branches
                        // append identically. Disposing the reader first is required, because its
                        // open handle would make AppendText fail with a sharing violation.
                        sr = new FileInfo(fileFullName).OpenText();

                        if (sr.ReadLine() != null)
                        {
                            sr.Dispose();

                            var sw = File.AppendText(fileFullName);
                            sw.Write(DateTime.Now.ToString() + " " + title + ":");
                            sw.Write(Message);
                            sw.WriteLine();
                            sw.Close();
                            sw.Dispose();
                        }
                        else
                        {
                            sr.Dispose();

                            var sw = File.AppendText(fileFullName);
                            sw.Write(DateTime.Now.ToString() + " " + title + ":");
                            sw.Write(Message);
                            sw.WriteLine();
                            sw.Close();
                            sw.Dispose();

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
       

        /// <summary>
        /// 日志文件名
        /// </summary>
        private string FileName
        {
            get
            {
                // Yields an eight-digit local date stamp followed by .txt, one file per calendar
                // day.
                return DateTime.Now.ToString("yyyyMMdd") + ".txt";
            }
        }

        /// <summary>
        /// 获取日志文件夹
        /// </summary>
        /// <param name="Folder"></param>
        private void SaveExceptionFolder(out string Folder)
        {
            // Creates the folder when it is missing. A failure is rethrown to WriteLog's catch and
            // lost there.
            if (!Directory.Exists(GetSaveFolder))
            {
                try
                {
                    Directory.CreateDirectory(GetSaveFolder);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            Folder = GetSaveFolder;
        }

        /// <summary>
        /// 获取日志文件夹，可用于构建文件路径
        /// </summary>
        private string GetSaveFolder
        {
            get
            {
                return _logFolder;
            }
        }

        
        /// <summary>
        /// 获取文件存储路径
        /// </summary>
        /// <param name="strPath">启动路径</param>
        /// <returns>存储路径</returns>
        private string GetMapPath(string strPath)
        {
            strPath = strPath.Replace("/", "\\");
            if (strPath.StartsWith("\\"))
            {
                // For a path starting with a backslash, IndexOf returns 0, so Substring changes
                // nothing and TrimStart removes the leading separators. That keeps Path.Combine
                // from treating the path as rooted and ignoring the base directory.
                strPath = strPath.Substring(strPath.IndexOf('\\', 0)).TrimStart('\\');
            }

            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strPath);
        }


        //单件锁
        private static object lockObj = new object();
        //日志文件夹
        private static string _logFolder = @"D:\DataServiceLog\";

        /// <summary>
        /// Singleton slot, written only by GetLog under lockObj.
        /// </summary>
        private static DataServiceLog _log = null;



    }
}
