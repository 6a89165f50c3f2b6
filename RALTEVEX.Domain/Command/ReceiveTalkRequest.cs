using System;
using System.Drawing;

namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// Window handles start as IntPtr.Zero, which means no target window. The audiotype codes (0
    /// infrared, 2 Bluetooth) differ from PharmacistLoginRequest.audiotranstype.
    /// </summary>
    public class ReceiveTalkRequest : ICommandRequest
    {
        /// <summary>
        /// 摄像头索引
        /// </summary>
        public int videoindex;
        /// <summary>
        /// 本地显示屏句柄
        /// </summary>
        public IntPtr localscreen = System.IntPtr.Zero;
        /// <summary>
        /// 本地视频窗口
        /// </summary>
        public Rectangle localrect;
        /// <summary>
        /// 远程用户显示屏句柄
        /// </summary>
        public IntPtr remotescreen = System.IntPtr.Zero;
        /// <summary>
        /// 远程用户视频窗口
        /// </summary>
        public Rectangle remoterect;
        /// <summary>
        /// 音频类型
        /// 0红外
        /// 1声卡(缺省)
        /// 2蓝牙
        /// </summary>
        public string audiotype = "";
        /// <summary>
        /// 视频码率
        /// </summary>
        public int bitrates;
        /// <summary>
        /// 视频类型
        /// 100 over tcp
        /// 200 over http
        /// 300 over udp
        /// </summary>
        public int videotranstype;
        /// <summary>
        /// 角度
        /// </summary>
        public int talkangle;
        /// <summary>
        /// 视频宽度
        /// </summary>
        public int cutwidth;
        /// <summary>
        /// 视频高度
        /// </summary>
        public int cutheight;
        /// <summary>
        /// 是否启动摄像头
        /// </summary>
        public bool havevideo;
    }
}
