/*
 * Writes timestamped log lines to one text file per day, in a folder under the application base
 * directory, through a single lazily created instance. GetLog builds that instance with
 * double-checked locking. The private constructor then swaps the static default folder for the
 * base-directory path. Every WriteLog overload ends in the string version, which holds the static
 * lock while it makes sure the folder exists and then creates or appends the day's file.
 * Exceptions raised inside that version are caught and dropped, so a logging failure does not
 * reach the caller.
 */
using System;
using System.IO;
using System.Windows.Controls;

namespace Common.Tools
{
    public class BusinessLog
    {
        /// <summary>
        /// 定义lock锁机制，保证线程安全
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Only a default value: the constructor replaces it before any instance exists, so
        /// WriteLog always sees the base-directory path.
        /// </summary>
        private static string _logFolder = @"D:\BusinessLog\";
        private static BusinessLog _log = null;

        /// <summary>
        /// 定义静态方法接口，获得handlelog句柄
        /// </summary>
        /// <returns></returns>
        public static BusinessLog GetLog()
        {
            if (_log == null)
            {
                lock (lockObj)
                {
                    // Checked again inside the lock because two threads can both pass the outer
                    // null test; only the first thread to enter creates the instance.
                    if (_log == null)
                    {
                        _log = new BusinessLog();
                    }

                }
            }
            return _log;
        }

        private BusinessLog()
        {
            LoadFileFolder();
        }

        private void LoadFileFolder()
        {
            _logFolder = GetMapPath("/BusinessLog/");
        }

        public void WriteLog(string title)
        {
            this.WriteLog(title, "");
        }

        public void WriteLog(string title, Exception E)
        {
            this.WriteLog(title, E.ToString());
        }

        /// <summary>
        /// Each entry is one line of the form "&lt;current time&gt; &lt;title&gt;:&lt;message&gt;",
        /// so an empty message leaves the line ending in the colon.
        /// </summary>
        public void WriteLog(string title, string Message)
        {
            try
            {
                lock (lockObj)
                {
                    StreamReader sr = null;
                    string newfoldername;
                    //获得存放异常信息的文件目录sgflog
                    this.SaveExceptionFolder(out newfoldername);
                    //构建存放异常信息的文件名
                    string NewFile = newfoldername + this.FileName;
                    if (!File.Exists(NewFile))  //如果文件不存在，则创建该文件
                    {
                        var sw = File.CreateText(NewFile);
                        sw.Write(System.DateTime.Now.ToString() + " " + title + ":");
                        sw.Write(Message);
                        sw.WriteLine();
                        sw.Close();
                        sw.Dispose();
                    }
                    else
                    {
                        //打开文件，将文件追加在后面
                        sr = new FileInfo(NewFile).OpenText();
                        // Both branches append in the same way; the reader only peeks at the first
                        // line and is disposed before AppendText opens the file again.
                        if (sr.ReadLine() != null)     //文件不为空
                        {
                            sr.Dispose();

                            //以append=true方式打开该文件
                            var sw = File.AppendText(NewFile);
                            sw.Write(System.DateTime.Now.ToString() + " " + title + ":");
                            sw.Write(Message);
                            sw.WriteLine();
                            sw.Close();
                            sw.Dispose();
                        }
                        else                               //为空
                        {
                            sr.Dispose();
                            var sw = File.AppendText(NewFile);
                            sw.Write(System.DateTime.Now.ToString() + " " + title + ":");
                            sw.Write(Message);
                            sw.WriteLine();
                            sw.Close();
                            sw.Dispose();
                        }
                    }
                }

            }
            catch (Exception e)
            {

            }
        }
        //获得文件名，只到日
        private string FileName
        {
            get
            {
                // The name is recomputed on every write, so entries made after midnight go to a
                // new yyyyMMdd.txt file.
                return DateTime.Now.ToString("yyyyMMdd") + ".txt";

            }
        }
        //创建存放日志信息的文件夹sgflog
        private void SaveExceptionFolder(out string Folder)
        {
            // CreateDirectory also builds missing parent folders; a failure here is rethrown and
            // ends up in WriteLog's catch block.
            if (!Directory.Exists(GetSaveFolder)) //如果目录不存在
            {
                try
                {
                    Directory.CreateDirectory(GetSaveFolder);//创建目录
                }
                catch (Exception exp)
                {
                    //获得文件夹出现异常，传递到上一级
                    throw exp;
                }
            }
            //获得指定目录的信息
            Folder = GetSaveFolder;

        }
        public string GetSaveFolder
        {
            get
            {
                return _logFolder;
            }
        }
      
        /// <summary>
        /// 返回相对路径
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        private string GetMapPath(string strPath)
        {
            // Example: "/BusinessLog/" becomes "\BusinessLog\", and the leading backslashes are
            // trimmed to give "BusinessLog\". Path.Combine then appends that to the base
            // directory; a rooted second argument would make Combine ignore the base directory.
            strPath = strPath.Replace("/", "\\");
            if (strPath.StartsWith("\\"))
            {
                strPath = strPath.Substring(strPath.IndexOf('\\', 0)).TrimStart(new char[] { '\\' });
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strPath);
        }
    }
}
