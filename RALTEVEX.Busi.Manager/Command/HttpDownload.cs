using Common.Tools;
using System;
using System.IO;
using System.Net;

namespace RALTEVEX.Busi.Manager.Command
{
    /// <summary>
    /// http文件下载，升级Updater时使用
    /// </summary>
    public class HttpDownload
    {
        /// <summary>
        /// 下载url到本地文件，先写临时文件，完成后再换成目标文件；失败返回false
        /// </summary>
        /// <param name="url">文件地址</param>
        /// <param name="localFile">本地文件全路径</param>
        /// <param name="overwrite">目标文件已存在时是否覆盖</param>
        public bool DownloadFile(string url, string localFile, bool overwrite)
        {
            // The target is replaced only after a complete download, so a failed transfer never
            // leaves a partial file at localFile.
            string tempFile = localFile + ".tmp";
            try
            {
                if (File.Exists(localFile) && !overwrite)
                {
                    CommandLog.GetLog().WriteLog("DownloadFile 文件已存在", localFile);
                    return false;
                }
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, tempFile);
                }
                // File.Move throws when the destination exists, so the old file is deleted first.
                if (File.Exists(localFile))
                {
                    File.Delete(localFile);
                }
                File.Move(tempFile, localFile);
                return true;
            }
            catch (Exception ex)
            {
                CommandLog.GetLog().WriteLog("DownloadFile 下载失败 " + url, ex);
                // Removes the partial temp file so the next attempt starts clean.
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
                return false;
            }
        }
    }
}
