/*
 * Finds and ends processes by name, and finds another running copy of the current executable.
 * KillProcess kills every process whose name matches exactly; any exception ends the loop and is
 * discarded, so the caller gets no result or error. GetRunningInstance narrows the candidates by
 * process name, then by id and main-module path.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Reflection;

namespace RALTEVEX.Utility
{
    /// <summary>
    /// 进程处理
    /// </summary>
    public static class ProcessDeal
    {
        /// <summary>
        /// 根据进程名称强杀进程
        /// </summary>
        /// <param name="processName">进程名称</param>
        public static void KillProcess(string processName)
        {
            try
            {
                Process[] myproc = Process.GetProcesses();
                String strtemp = processName;
                foreach (Process item in myproc)
                {
                    // Exact name match: a name like "App" does not match "MyApp" or "AppHost".
                    if (item.ProcessName == strtemp)
                    {
                        item.Kill();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 获取运行的进程实例
        /// </summary>
        /// <returns>运行的进程实例</returns>
        public static Process GetRunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            // The current process is in this list too, so it is skipped by Id. A match also needs
            // the same main-module file path, so a same-named executable in another folder is not
            // returned.
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            //遍历与当前进程名称相同的进程列表
            foreach (Process process in processes)
            {
                //如果实例已经存在则忽略当前进程
                if (process.Id != current.Id)
                {
                    //保证要打开的进程同已经存在的进程来自同一文件路径
                    if (current.MainModule.FileName == process.MainModule.FileName)

                    {
                        return process;
                    }
                }
            }

            // Null means no other copy of this executable was found.
            return null;
        }
    }
}
