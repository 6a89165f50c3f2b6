namespace RALTEVEX.Domain.Auxiliary
{
    /// <summary>
    /// 首页左侧菜单ID(HomePageControl.Init中AddMenuItem的menuId)
    /// </summary>
    public enum MainMenuType : int
    {
        /// <summary>
        /// Callers use these values as int menu ids, e.g. (int)MainMenuType.Drug, so renumbering
        /// changes which menu item a caller selects.
        /// </summary>
        VideoConsult = 0,//视频咨询
        GraphicConsult = 1,//图文咨询
        My = 2,//我的用户
        Drug = 3,//药品查询
        PhotoConsultInworking = 4,//图文咨询-咨询中
        PhotoConsultOver = 5,//图文咨询-已结束
        MessageCenter = 6,//消息中心
        MyFan = 7,//我的粉丝
        Contract = 8,//签约用户
        RevisitPlan = 9,//回访计划
        About = 10,//关于软件
        VillageClinicUser = 11,//门诊用户
        ConsultInWorking = 12,//电子病历(咨询记录)
        ApptConsult = 13,//预约咨询订单
        OldschedulManage = 14,//排班管理
        RealConsult = 15,//实时咨询订单
        PerConsult = 16,//处方审核
        Report = 17,//健康报告
        Business = 18,//签约业务
        MySchedule = 19,//排班管理(预约)
        Training = 20,//培训学习
        SelnoTo = 21,//阿里问诊
        CyvaRiaHealth = 22,//美团问诊
        WebPresAudit = 23,//后台审方
        CyvariaWebPresAudit = 24,//美团审方
        CyvariaWebPresAudit2 = 25,//泰康审方
        PddHealth = 26,//拼多多问诊
        ElemeHealth = 27,//饿了么问诊
        ClinicalPathGuide = 28,//临床路径指南
    }
}
