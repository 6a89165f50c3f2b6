/*
 * Returns the application domain's base directory, adding a trailing backslash on request when the
 * path ends in neither '/' nor '\'.
 */
using System;

namespace RALTEVEX.Utility
{
    /// <summary>
    /// 应用程序目录
    /// </summary>
    public static class AppDirectory
    {
        /// <summary>
        /// 获取应用程序的当前工作目录。
        /// 1.不适用于Windows应用商店应用程序。
        /// </summary>
        /// <param name="isContainLastBackslash">最后的反斜杠</param>
        /// <returns>应用程序的当前工作目录</returns>
        public static string GetBaseDir(bool isContainLastBackslash = true)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;

            //目录末尾处理
            if (!baseDir.EndsWith("/") && !baseDir.EndsWith(@"\"))
            {
                // The flag can only add a separator: a path already ending in '/' or '\' is
                // returned unchanged, even when the flag is false.
                if (isContainLastBackslash)
                {
                    baseDir += @"\";
                }
            }

            return baseDir;
        }
    }
}
