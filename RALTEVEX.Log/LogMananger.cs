/*
 * Deletes log files and monthly log folders under the application's newLog directory once they are
 * more than 90 days old. ClearHistoryLogFile walks each month folder, and CheckAndDeleteDir dates
 * each one from its yyyy-MM name. Only for folders past the limit does DeleteFile recurse into the
 * folder, dating each file from the digits in its name and removing folders left without files.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RALTEVEX.Log
{
    /// <summary>
    /// 清理日志工具类
    /// </summary>
    public class LogMananger
    {
        /// <summary>
        /// 保存天数
        /// </summary>
        private const double saveDays = 90;
        /// <summary>
        /// 清理历史日志
        /// </summary>
        public static void ClearHistoryLogFile()
        {
            // This must match the "newLog" folder that PelveNo writes to.
            String basePath = AppDomain.CurrentDomain.BaseDirectory + "\\newLog";
            // Nothing has been logged yet if the folder is absent, so there is nothing to clean.
            if (System.IO.Directory.Exists(basePath))
            {
                //日志文件夹
                String[] fileArr = System.IO.Directory.GetDirectories(basePath);
                if (fileArr != null)
                {
                    foreach (String file in fileArr)
                    {
                        CheckAndDeleteDir(file);//日志文件夹检测
                    }
                }
            }
        }
        private static void CheckAndDeleteDir(String dir)
        {
            DateTime date;
            System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(dir);
            int year, month;
            // The name is read as yyyy-MM: four digits at offset 0 and two at offset 5, skipping
            // the separator between them.
            int.TryParse(info.Name.Substring(0, 4), out year);
            int.TryParse(info.Name.Substring(5, 2), out month);
            // The day is today's day clamped to the month's length. For example, on the 30th a
            // February folder in a non-leap year is dated the 28th, so a folder's age is measured
            // in roughly whole months.
            date = new DateTime(year, month, Math.Min(DateTime.Now.Day, DateTime.DaysInMonth(year, month)));
            if (DateTime.Now.Subtract(date).TotalDays > saveDays)
            {
                DeleteFile(dir);
            }
        }

        /// <summary>
        /// 通过文件名获取日期
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static DateTime GetDateFromFileName(String fileName)
        {
            // Only the last path segment is used, and the pattern drops every run of characters
            // other than digits and parentheses, so a name like tradeLogyyyy-MM-dd.log collapses
            // to yyyyMMdd.
            String dateStr = Regex.Replace(fileName.Split('\\').Last(), "[^(0-9)]+", "");//去掉非数字字符
            DateTime date;
            int year = 0, month = 0, day = 0;
            if (!String.IsNullOrEmpty(dateStr) && dateStr.Length >= 8)
            {
                int.TryParse(dateStr.Substring(0, 4), out year);
                int.TryParse(dateStr.Substring(4, 2), out month);
                int.TryParse(dateStr.Substring(6, 2), out day);
                date = new DateTime(year, month, day);
            }
            else
            {
                // With fewer than eight digits the file is dated now, which gives it an age of
                // zero, so it is kept.
                date = DateTime.Now;
            }
            return date;
        }
        private static void DeleteFile(String dirPath)
        {
            String[] arr = System.IO.Directory.GetFiles(dirPath);
            if (arr != null)
            {
                foreach (String file in arr)
                {
                    DateTime date = GetDateFromFileName(file);
                    if (DateTime.Now.Subtract(date).TotalDays > saveDays)
                    {
                        System.IO.File.Delete(file);
                    }
                }
            }
            String[] dirs = System.IO.Directory.GetDirectories(dirPath);
            if (dirs != null)
            {
                foreach (String dir in dirs)
                {
                    // Recurses depth-first into subfolders before deciding on this folder.
                    DeleteFile(dir);
                }
            }

            // Files are listed again after the deletions, and the folder is removed only when no
            // files remain directly in it.
            arr = System.IO.Directory.GetFiles(dirPath);
            if (arr == null || arr.Count() == 0)
            {
                System.IO.Directory.Delete(dirPath);
            }
        }

        private static void CheckAndDeleteFile(String file)
        {
            DateTime date;
            System.IO.FileInfo info = new System.IO.FileInfo(file);
            int year, month, day;
            // Expects a name starting with yyyyMMdd, and leaves the file untouched when any of
            // those three parts is not numeric.
            if (!int.TryParse(info.Name.Substring(0, 4), out year))
            {
                return;
            }
            if (!int.TryParse(info.Name.Substring(4, 2), out month))
            {
                return;
            }
            if (!int.TryParse(info.Name.Substring(6, 2), out day))
            {
                return;
            }
            date = new DateTime(year, month, day);
            if (DateTime.Now.Subtract(date).TotalDays > saveDays)
            {
                System.IO.File.Delete(file);
            }
        }
    }
}
