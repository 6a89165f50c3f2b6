namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// 电脑端启动业务(PcStartBusiness)的业务类型
    /// </summary>
    public enum PCBusiType : int
    {
        /// <summary>
        /// 查看处方
        /// </summary>
        ViewPres = 1,
        /// <summary>
        /// 打印处方
        /// </summary>
        ViewPrint = 2,
        /// <summary>
        /// 院外处方
        /// </summary>
        ViewPresOut = 3,
        /// <summary>
        /// 微信快处方
        /// </summary>
        WxQuickPres = 4,
        /// <summary>
        /// 操作记录
        /// </summary>
        OperateLog = 5,
        /// <summary>
        /// 饮片切制, 与PCBusiTypeDic中的9相同
        /// </summary>
        饮片切制 = 9,
    }

    /// <summary>
    /// 上传用户信息时的业务类型(BusiSymptonRequest.busiType)
    /// </summary>
    public enum BusinessType : int
    {
        /// <summary>
        /// 轻问诊
        /// </summary>
        Mild_Therapy = 1,
        /// <summary>
        /// 咨询
        /// </summary>
        COUNSEL = 2,
        /// <summary>
        /// 预筛查
        /// </summary>
        PRESCREEN = 3,
        /// <summary>
        /// 筛查
        /// </summary>
        SCREEN = 4,
        /// <summary>
        /// 门诊(体检), 上传时记为门诊
        /// </summary>
        MEDICALCHECK = 7,
        /// <summary>
        /// 线下微信
        /// </summary>
        OFFLINE_WX = 9,
        /// <summary>
        /// 慢病管理(DTP)
        /// </summary>
        DTP = 9,
    }
}
