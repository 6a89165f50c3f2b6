/*
 * Static helpers that delete the .avi files in the current working directory and kill a running
 * process named UpdateUI. Both helpers swallow every exception.
 */
using System;
using System.Windows;


namespace FingerCollect
{
    public class Utility
    {
        public static System.Collections.Specialized.NameValueCollection AppSettings;

        /// <summary>
        /// 清除当前目录下的临时视频文件
        /// </summary>
        public static void ClearVideoFiles()
        {
            try
            {
                // Uses the working directory, which can differ from the base directory that OssSdk
                // reads its configuration from.
                string[] fileArray = System.IO.Directory.GetFiles(System.Environment.CurrentDirectory);
                string videoType = ".avi";
                foreach (var file in fileArray)
                {
                    string extension = System.IO.Path.GetExtension(file);
                    //只删除当前目录下的.avi文件
                    if (string.Equals(extension, videoType, StringComparison.Ordinal))
                    {
                        // If this delete throws, for example because the file is in use, the catch
                        // ends the loop and later .avi files remain.
                        System.IO.File.Delete(file);
                    }
                }
            }
            //处理所有异常,主要是处理当前文件在播放中
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 结束升级进程
        /// </summary>
        public static void KillUpdate()
        {
            try
            {
                var processes = System.Diagnostics.Process.GetProcesses();
                var pro = "UpdateUI";
                for (int i = 0; i < processes.Length; i++)
                {
                    var process = processes[i];
                    if (process.ProcessName == pro)
                    {
                        process.Kill();
                        // Only the first process with this name is killed; any others keep
                        // running.
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
