using System.Runtime.InteropServices;

namespace Common.Tools
{
    /// <summary>
    /// 麦克风检测
    /// </summary>
    public static class Mics
    {
        [DllImport("winmm.dll")]
        private static extern int waveInGetNumDevs();

        /// <summary>
        /// 音频输入设备(麦克风)数目
        /// </summary>
        public static int Count()
        {
            // Counts waveform input devices; 0 means none are present.
            return waveInGetNumDevs();
        }
    }
}
