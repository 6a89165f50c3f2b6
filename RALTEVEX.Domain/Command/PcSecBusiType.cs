namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// 二级业务类型(BusinessDmn.secBusinessType)。代码里直接写的值: 1远程视频开药, 2纯图片问诊, 5微问诊开方,
    /// 6药房网, 7复诊开药, 8太极, 21众保
    /// </summary>
    public enum PcSecBusiType : int
    {
        /// <summary>
        /// 精神心理卫生预约业务
        /// </summary>
        PC_APPT_BUSINESS = 3,
        /// <summary>
        /// 山东医保业务
        /// </summary>
        PC_SD_BUSINESS = 4,
        /// <summary>
        /// 慢病管理(DTP), 见PCBusiTypeDic
        /// </summary>
        PC_DTP_BUSINESS = 9,
        /// <summary>
        /// 家庭医生转诊
        /// </summary>
        PC_REAL_ESTATE_FAMILY_TRANSFERS = 12,
        /// <summary>
        /// 家庭医生业务
        /// </summary>
        PC_REAL_ESTATE_FAMILY_BUSINESS = 13,
        /// <summary>
        /// 院外处方
        /// </summary>
        PC_OUT_PRESCRIPTION_BUSINESS = 50,
        /// <summary>
        /// 快处方业务
        /// </summary>
        PC_FAST_BUSINESS = 101,
    }

    /// <summary>
    /// 电脑端三级业务类型(BusinessDmn.subBusinessType)
    /// </summary>
    public enum PcSubBusiType : int
    {
        PC_BUSINESS_MENTAL_CONSULT = 1,
        PC_ZENVOBEX_CHAT_BUSINESS = 2,
    }

    /// <summary>
    /// 微信小程序业务的consultType(4合理用药, 5服务外购且包含视频咨询, 6药房网)
    /// </summary>
    public enum WxSubBusiType : int
    {
        WECHAT_BUSINESS_MENTAL = 3,
    }

    /// <summary>
    /// B模式APP业务的consultType
    /// </summary>
    public enum AppSubBusiType : int
    {
        APP_MENTAL = 3,
    }

    /// <summary>
    /// 二级业务类型的常量
    /// </summary>
    public static class SecondBusiTypeEnu
    {
        /// <summary>
        /// 没有二级业务
        /// </summary>
        public const int None = 0;
    }
}
