/*
 * Resolves IP addresses through DNS. On any exception both methods log through BusinessLog and
 * return an empty string.
 */
using Common.Tools;
using System;
using System.Net;
using System.Net.Sockets;

namespace Common.Tools
{
    public class NetHelper
    {
        /// <summary>
        /// 获取本机ip
        /// </summary>
        /// <returns>ip</returns>
        public static string GetIpAddress()
        {
            try
            {
                string ip = "";

                IPHostEntry IpEntry = Dns.GetHostEntry(Dns.GetHostName());

                for (int i = 0; i < IpEntry.AddressList.Length; i++)
                {
                    // Only IPv4 entries count. The loop breaks at the first one, so the result is
                    // the first IPv4 address in resolver order, or "" when there is none.
                    if (IpEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {

                        if (ip.Length == 0)
                        {
                            ip = IpEntry.AddressList[i].ToString();
                            break;
                        }

                    }
                }

                return ip;
            }
            catch (Exception e)
            {
                BusinessLog.GetLog().WriteLog("获取本机ip失败", e);
                return "";
            }
        }


        /// <summary>
        /// 获取域名对应的ip
        /// </summary>
        /// <param name="sDns">域名</param>
        /// <returns>ip</returns>
        public static string GetDnsIp(string sDns)
        {
            try
            {

                // Takes the first resolved address of any family. A failed lookup, or no address
                // at index 0, is caught and turned into "".
                return Dns.GetHostEntry(sDns).AddressList[0].ToString();

            }
            catch (Exception e)
            {
                BusinessLog.GetLog().WriteLog("获取本机ip失败", e);
                return "";
            }
        }
    }
}
