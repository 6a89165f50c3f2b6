namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 接口返回值
    /// </summary>
    public enum ResultEnum : int
    {
        SUCCESS = 0,
    }

    /// <summary>
    /// 业务结束状态(BusinessDmn.endStatus): 0非正常结束, 1药师结束, 2已上传推荐结果, 3投诉, 4黑名单, 5完成, 6已清理
    /// 也是结束对讲的原因: 用户取消等待时ServerCommandHandler以0结束对讲; 5/6之后再结束对讲不回退状态, 也不挡暂停
    /// </summary>
    public enum EndStatus : int
    {
        USERCANCELWAIT = 0,
        USERHANDEND = 1,
        USERNETEXCEPTION = 5,
        USERBREAKAVAILABLE = 6,
        CAPP_NODEAL = 10,
    }

    /// <summary>
    /// 药师工作状态, 随心跳上报(APPMWebService.Heart)
    /// </summary>
    public enum OldWorkStatus : int
    {
        /// <summary>
        /// 待分配
        /// </summary>
        READYTOASSIGN = 0,
        /// <summary>
        /// 业务中
        /// </summary>
        BUSINESS = 1,
        /// <summary>
        /// 暂停(休息)
        /// </summary>
        BREAK = 2,
    }

    /// <summary>
    /// 药师登录方式
    /// </summary>
    public enum DoctorLoginTypeEnum : int
    {
        AccountLogin = 0,
        FingerLogin = 1,
        FaceLogin = 2,
        MixFaceFingerLogin = 3,
    }

    /// <summary>
    /// 药师权限(DoctorDmn.DoctorPermissionList中的值)
    /// </summary>
    public enum DoctorPermissionEnum : int
    {
        SELNOTO = 1,
        CYVARIA = 2,
        WEB_PRES_AUDIT = 3,
        PINGA_WEB_PRES_AUDIT = 4,
        CYVARIA_WEB_PRES_AUDIT = 5,
        PIN_DUO_DUO = 6,
        ELE_ME_THIRD_DATA = 7,
        YWX_AUTHORIZATION = 8,
        CLINICAL_PATH_WAY = 9,
    }
}
