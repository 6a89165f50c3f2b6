using System.Runtime.InteropServices;
using System.Text;

namespace Common.Tools
{
    /// <summary>
    /// 摄像头检测
    /// </summary>
    public static class Camera
    {
        /// <summary>
        /// ANSI entry point, so the name and version buffers are filled as single-byte text, and
        /// the capacity passed is a character count.
        /// </summary>
        [DllImport("avicap32.dll", CharSet = CharSet.Ansi)]
        private static extern bool capGetDriverDescriptionA(short wDriverIndex, StringBuilder lpszName, int cbName, StringBuilder lpszVer, int cbVer);

        /// <summary>
        /// 已安装的视频采集驱动(摄像头)数目，系统最多登记10个(0-9)
        /// </summary>
        public static int Count()
        {
            int count = 0;
            // Every index from 0 to 9 is probed, and a gap does not stop the loop, so the result
            // counts all registered indexes.
            for (short i = 0; i < 10; i++)
            {
                StringBuilder name = new StringBuilder(100);
                StringBuilder ver = new StringBuilder(100);
                if (capGetDriverDescriptionA(i, name, name.Capacity, ver, ver.Capacity))
                {
                    count++;
                }
            }
            return count;
        }
    }
}
