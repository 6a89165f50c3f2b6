/*
 * Reads a file's version string and compares dotted four-part version numbers numerically.
 */
using System;
using System.IO;

namespace Common.Tools
{
    public class VersionHelper
    {
        public static string GetFileVersion(string sFileName)
        {
            if (!File.Exists(sFileName))
            {
                return "0.0.0.0";
            }
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(AppDomain.CurrentDomain.BaseDirectory + sFileName).FileVersion;
        }

        
        /// <summary>
        /// 版本号比较
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static int VersionCompare(string s1, string s2)
        {
            // Null on either side, or a version that does not split into exactly four parts,
            // returns 0, the same result as equal versions.
            if (s1 == null || s2 == null)
            {
                return 0;
            }
            string[] strLeft = s1.Split('.');
            string[] strRight = s2.Split('.');
            if (strLeft.Length != 4 || strRight.Length != 4)
            {
                return 0;
            }
            if (Convert.ToInt32(strLeft[0]) > Convert.ToInt32(strRight[0]))
            {
                return 1;
            }
            else if (Convert.ToInt32(strLeft[0]) < Convert.ToInt32(strRight[0]))
            {
                return -1;
            }
            else
            {
                if (Convert.ToInt32(strLeft[1]) > Convert.ToInt32(strRight[1]))
                {
                    return 1;
                }
                else if (Convert.ToInt32(strLeft[1]) < Convert.ToInt32(strRight[1]))
                {
                    return -1;
                }
                else
                {
                    if (Convert.ToInt32(strLeft[2]) > Convert.ToInt32(strRight[2]))
                    {
                        return 1;
                    }
                    else if (Convert.ToInt32(strLeft[2]) < Convert.ToInt32(strRight[2]))
                    {
                        return -1;
                    }
                    else
                    {
                        if (Convert.ToInt32(strLeft[3]) > Convert.ToInt32(strRight[3]))
                        {
                            return 1;
                        }
                        else if (Convert.ToInt32(strLeft[3]) < Convert.ToInt32(strRight[3]))
                        {
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            }
           
        }
    }
}
