/*
 * Wraps Win32 calls for window focus, user-idle time, synthetic mouse input and the local clock,
 * plus a Shell32 check on media files. GetLastInputTime measures the milliseconds since the last
 * user input. SetLastInputTime injects a zero-distance mouse move, which resets that measure.
 * SetServerTime parses text into the SYSTEMTIME struct and hands it to SetLocalTime. Failures
 * there and in IsValidMediaFile are logged through CommandLog.
 */
using Microsoft.Win32;
using Shell32;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Common.Tools;

namespace Common.Tools
{
    public class WindowsApi
    {
        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("User32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Sequential layout keeps the field order the Win32 call expects. cbSize must hold the
        /// struct's size before the call, which GetLastInputTime sets from Marshal.SizeOf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        /// <summary>
        /// 获取系统最后一次输入的时间
        /// </summary>
        /// <returns>系统最后一次输入的时间</returns>
        public static long GetLastInputTime()
        {
            LASTINPUTINFO vLastInputInfo = new LASTINPUTINFO();
            vLastInputInfo.cbSize = Marshal.SizeOf(vLastInputInfo);
            // 获取系统最后一次输入的时间

            if (!GetLastInputInfo(ref vLastInputInfo))
            {
                BusinessLog.GetLog().WriteLog("WINAPI GetLastInputInfo 执行失败");
                // A failed call is logged and reported as zero idle time.
                return 0;
            }

            // 计算出距离最后一次输入的时间

            int intLastInputTime =
                (int)(Environment.TickCount - vLastInputInfo.dwTime);

            // TickCount is a signed int that turns negative after about 24.9 days of uptime, while
            // dwTime is unsigned, so the difference can come out negative. That case is logged,
            // and the value is still returned. Example: a TickCount of 50000 and a dwTime of 20000
            // give 30000 ms idle.
            if (intLastInputTime < 0)
            {
                BusinessLog.GetLog().WriteLog(string.Format("WINAPI GetLastInputInfo 结果异常,{0}", intLastInputTime));
            }

            return intLastInputTime;
        }

        public static void SetLastInputTime()
        {
            // Move with dx and dy both zero is a relative move of no distance. The cursor stays
            // put, but the system records fresh input.
            mouse_event(MouseEventFlag.Move, 0, 0, 0, UIntPtr.Zero);
        }

        [DllImport("user32.dll")]
        static extern void mouse_event(MouseEventFlag flags, int dx, int dy,
   uint data, UIntPtr extraInfo);
        [System.Flags]
        enum MouseEventFlag : uint
        {
            Move = 0x0001,
            LeftDown = 0x0002,
            LeftUp = 0x0004,
            RightDown = 0x0008,
            RightUp = 0x0010,
            MiddleDown = 0x0020,
            MiddleUp = 0x0040,
            XDown = 0x0080,
            XUp = 0x0100,
            Wheel = 0x0800,
            VirtualDesk = 0x4000,
            Absolute = 0x8000
        }

        [DllImport("Kernel32.dll")]
        public static extern bool SetLocalTime(ref SYSTEMTIME Time);

        [DllImport("Kernel32.dll")]
        public static extern void GetLocalTime(ref SYSTEMTIME Time);

        /// <summary>
        /// The field order matches the Win32 SYSTEMTIME, and a C# struct is laid out sequentially
        /// by default. Reordering these fields would scramble the values passed to SetLocalTime and
        /// GetLocalTime.
        /// </summary>
        public struct SYSTEMTIME
        {
            public ushort wYear;

            public ushort wMonth;

            public ushort wDayOfWeek;

            public ushort wDay;

            public ushort wHour;

            public ushort wMinute;

            public ushort wSecond;

            public ushort wMilliseconds;

            public void FromDateTime(DateTime time)
            {
                wYear = (ushort)time.Year;
                wMonth = (ushort)time.Month;
                // DayOfWeek numbers Sunday as 0, the same numbering wDayOfWeek uses.
                wDayOfWeek = (ushort)time.DayOfWeek;
                wDay = (ushort)time.Day;
                wHour = (ushort)time.Hour;
                wMinute = (ushort)time.Minute;
                wSecond = (ushort)time.Second;
                wMilliseconds = (ushort)time.Millisecond;
            }

            public DateTime ToDateTime()
            {
                // wDayOfWeek is ignored here. The DateTime constructor throws
                // ArgumentOutOfRangeException for out-of-range fields, for example a zeroed struct
                // whose month is 0.
                return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds);
            }

            public static DateTime ToDateTime(SYSTEMTIME time)
            {
                return time.ToDateTime();
            }
        }

        /// <summary>
        /// 校验媒体是否有效
        /// </summary>
        /// <param name="fileName">绝对路径</param>
        /// <returns></returns>
        public static bool IsValidMediaFile(string fileName)
        {
            try
            {
                Shell shell = new Shell();
                Folder folder = shell.NameSpace(Path.GetDirectoryName(fileName));
                FolderItem item = folder.ParseName(Path.GetFileName(fileName));
                // Reads the detail column at index 27 as text. An empty string or "00:00:00"
                // counts as invalid, and any other text as valid. Any exception from the COM calls
                // is logged and reported as false.
                string typeName = folder.GetDetailsOf(item, 27);

                if (string.IsNullOrEmpty(typeName) || typeName =="00:00:00") 
                    return false;
                CommandLog.GetLog().WriteLog(string.Format("IsValidMediaFile filename:{0} timestr={1}.", fileName, typeName));
                return true;
            }
            catch (Exception ex)
            {
                CommandLog.GetLog().WriteLog("IsValidMediaFile catch exception", ex);
                return false;
            }
        }


        /// <summary>
        /// 设置服务器时间
        /// </summary>
        /// <param name="serverTime">服务器时间</param>
        public static void SetServerTime(string serverTime)
        {
            try
            {


                // Convert.ToDateTime parses with the current culture, so the accepted text format
                // depends on the machine's locale. A parse failure is logged, not rethrown.
                DateTime d = Convert.ToDateTime(serverTime);
                SYSTEMTIME sysTime = new SYSTEMTIME();
                sysTime.FromDateTime(d);

                SetLocalTime(ref sysTime);

            }
            catch (Exception ex)
            {
                CommandLog.GetLog().WriteLog("SetServerTime catch exception", ex);
            }
        }
    }
}
