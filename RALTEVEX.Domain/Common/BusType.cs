namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// 业务来源(BusinessDmn.busiType)。数值与调度推送的业务类型一致: 0远程触屏记为2, 5安卓PC, 7线下(贵州通),
    /// 9/13微信小程序, 10微处方审核, 17饿了么, 其余为APP(1)
    /// </summary>
    public enum BusType : int
    {
        /// <summary>
        /// 不显示
        /// </summary>
        BUS_MODE_DO_NOT_DISPLAY = 0,
        /// <summary>
        /// APP
        /// </summary>
        BUS_MODE_APP = 1,
        /// <summary>
        /// 电脑端(远程触屏)
        /// </summary>
        BUS_MODE_WEB = 2,
        /// <summary>
        /// 安卓PC
        /// </summary>
        BUS_MODE_MED_HOME_ANDROID = 5,
        /// <summary>
        /// 贵州通(线下)
        /// </summary>
        BUS_MODE_GZTONG = 7,
        /// <summary>
        /// 微信小程序
        /// </summary>
        BUS_MODE_WECHAT_BIG = 9,
        /// <summary>
        /// 微处方审核
        /// </summary>
        BUS_MODE_WECHAT_PRESCRIBE = 10,
        /// <summary>
        /// 饿了么
        /// </summary>
        BUS_MODE_ELEME = 17,
    }
}
