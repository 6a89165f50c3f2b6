/*
 * Writes a minidump of the running process to a file through dbghelp's MiniDumpWriteDump and
 * reports whether it succeeded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace RALTEVEX.Tools
{
    /// <summary>
    /// 程序崩溃时写dump文件(dbghelp.dll MiniDumpWriteDump)
    /// </summary>
    public static class MiniDump
    {
        /// <summary>
        /// MiniDumpWithDataSegs | MiniDumpWithHandleData | MiniDumpWithThreadInfo
        /// </summary>
        private const int MiniDumpType = 0x00000001 | 0x00000004 | 0x00001000;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, IntPtr hFile, int dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>
        /// 写当前进程的dump到fileName，失败返回false
        /// </summary>
        public static bool Write(string fileName)
        {
            try
            {
                // FileMode.Create overwrites an existing file. The stream stays open for the
                // native call, and its handle is closed when the using block ends.
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Write))
                {
                    Process process = Process.GetCurrentProcess();
                    // The raw file handle is valid only while fs is open, which the using block
                    // ensures. Zero exception, user-stream and callback pointers mean no exception
                    // record or extra streams are written. A false native result is returned
                    // without being logged.
                    return MiniDumpWriteDump(process.Handle, (uint)process.Id, fs.SafeFileHandle.DangerousGetHandle(), MiniDumpType, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions, such as an invalid path or a file that cannot be opened, are
                // logged here.
                global::Common.Tools.UILog.GetLog().WriteLog("MiniDump 写dump失败：" + ex.Message);
                return false;
            }
        }
    }
}
