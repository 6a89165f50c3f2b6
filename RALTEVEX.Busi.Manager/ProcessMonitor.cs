/*
 * Forwards workstation state changes (running, working, free, closed) to an IProcessApp, writing a
 * log line before each call. One shared monitor is reached through Instance, and each monitor
 * object creates its own ProcessImp.
 */
using RALTEVEX.Log;
using RALTEVEX.Utility;
using System;

namespace RALTEVEX.Busi.Manager
{
    public class ProcessMonitor
    {

        IProcessApp processApp = new ProcessImp();
        private static ProcessMonitor instance = null;
        private static Object SyncRoot = new Object();

        /// <summary>
        /// The lock already serializes creation, so CompareExchange repeats that guard; setting
        /// Instance to null makes the next read build a fresh monitor.
        /// </summary>
        public static ProcessMonitor Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange<ProcessMonitor>(ref instance, new ProcessMonitor(), null);
                    }
                }
                return instance;
            }
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }

        public ProcessMonitor() { }
        public void SetAppRuning()
        {
            PelveNo.Instance.WriteLog("设置工作站程序正在运行");
            processApp.SetAppRuning();
        }
        public void SetAppWorking()
        {
            PelveNo.Instance.WriteLog("设置工作站程序正在工作中");
            processApp.SetAppWorking();
        }
        public void SetAppFree()
        {
            PelveNo.Instance.WriteLog("设置工作站程序处于空闲");
            processApp.SetAppFree();
        }

        public void SetAppClosed()
        {
            PelveNo.Instance.WriteLog("设置工作站程序处于关闭");
            processApp.SetAppClosed();
        }
    }
}
