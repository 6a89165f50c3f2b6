namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// The audio codes here (0 Bluetooth, 240 infrared) differ from the ones in
    /// ReceiveTalkRequest.audiotype, so do not copy values between the two.
    /// </summary>
    public class PharmacistLoginRequest : ICommandRequest 
    {
        /// <summary>
        /// 音频类型
        /// 0蓝牙
        /// 1声卡(缺省)
        /// 240 红外
        /// </summary>
        public int audiotranstype;
        /// <summary>
        /// 用户名
        /// </summary>
        public string account = "";
        /// <summary>
        /// 登录密码
        /// </summary>
        public string password = "";
        /// <summary>
        /// 原始密码
        /// </summary>
        public string oriPassword = "";
        /// <summary>
        /// 指纹密码
        /// </summary>
        public string fingerCode = "";
        /// <summary>
        /// 登录设备信息
        /// </summary>
        public string version = "";
        /// <summary>
        /// Json字符串
        /// </summary>
        public string json = "";
        /// <summary>
        /// IP地址
        /// </summary>
        public string netIp;
        /// <summary>
        /// 网卡地址
        /// </summary>
        public string netAddr;
        /// <summary>
        /// 网卡名称
        /// </summary>
        public string netName;
    }
}
