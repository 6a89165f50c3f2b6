/*
 * Assigns integer codes to commands, grouped by numeric range: session and call-control codes from
 * 0 to 0x1C, Web query codes from 0x2710 (10000), Web upload and modify codes from 0x2AF8 (11000),
 * DB codes from 0x4E20 (20000), and INT codes from 0x7530 (30000) with a second run from 0x7918
 * (31000). Every member has an explicit value, so reordering members changes nothing, but changing
 * a value changes the int a cast of that member yields. Each run counts up by one with no gaps, so
 * the next free code of a range follows its last member.
 */
using Common;
using RALTEVEX.Domain.Common;

namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// 用户请求服务器的命令类型
    /// </summary>
    public enum OpCommandType : int
    {
        /// <summary>
        /// 空命令
        /// </summary>
        Init = 0x00000000,
        /// <summary>
        /// 用户登录
        /// </summary>
        Login = 0x00000001,
        /// <summary>
        /// 用户登出
        /// </summary>
        Logout = 0x00000002,
        /// <summary>
        /// 用户心跳
        /// </summary>
        Heart = 0x00000003,
        /// <summary>
        /// 用户签离
        /// </summary>
        Leave = 0x00000004,
        /// <summary>
        /// 重回在线状态
        /// </summary>
        Back = 0x00000005,
        /// <summary>
        /// 请求视频语音
        /// </summary>
        StartTalk = 0x00000006,
        /// <summary>
        /// 取消视频语音请求
        /// </summary>
        EndTalk=0x00000007,
        /// <summary>
        /// 接收任务
        /// </summary>
        ReceiveTask = 0x00000008,
        /// <summary>
        /// 任务完成
        /// </summary>
        EndBusiness = 0x00000009,
        /// <summary>
        /// 接受视频请求
        /// </summary>
        ReceiveTalk = 0x0000000A,
        /// <summary>
        /// 请求推荐药品
        /// </summary>
        RecommandDurg = 0x0000000B,
        /// <summary>
        /// 上报推荐结果
        /// </summary>
        UploadRecommandResult = 0x0000000C,
        /// <summary>
        /// 上传用户图片
        /// </summary>
        UploadPictures = 0x0000000D,
        /// <summary>
        /// 上传对话记录
        /// </summary>
        UploadRecord = 0x0000000E,
        /// <summary>
        /// 请求用户图片的处方信息
        /// </summary>
        AuthPicture = 0x0000000F,
        /// <summary>
        /// 开始进行药品推荐
        /// </summary>
        MaskUser = 0x00000010,
        /// <summary>
        /// 处方信息审核完成
        /// </summary>
        FinallyEnd = 0x00000011,
        /// <summary>
        /// 电子处方审核
        /// </summary>
        AuthElectPres = 0x00000012,
        /// <summary>
        /// 断开重连
        /// </summary>
        Reconnect = 0x00000013,
        /// <summary>
        /// 专用群
        /// </summary>
        SendGroupMessage = 0x00000014,
        //暂停
        Pause = 0x00000015,
        /// <summary>
        /// 药师回应视频聊天
        /// </summary>
        Resume = 0x00000016,
        /// <summary>
        /// 用户端开启视频
        /// </summary>
        OpenVideo = 0x00000017,
        /// <summary>
        /// 用户端关闭视频
        /// </summary>
        CloseVideo = 0x00000018,
        /// <summary>
        /// 每隔5秒上报udp
        /// </summary>
        RefreshUDP = 0x00000019,
        /// <summary>
        ///实时上报处方信息
        /// </summary>
        RealTimeSendPresInfo = 0x0001A,
        /// <summary>
        ///远程会诊审核
        /// </summary>
        NoticeAuthResult = 0x0001B,
        /// <summary>
        ///下一位医生
        /// </summary>
        NextDoc = 0x0001C,

        #region Web命令 2w开始
        ///药师信息
        WebGetDruggistInfo = 0x00002710,
        ///指定位置附近药房列表
        WebGetNearByStores=0x00002711,
        ///获取指定手机号的用户信息
        WebGetMobileUserInfo=0x00002712,
        ///查询指定药师的历史会话
        WebGetHistoryBusiness=0x00002713,
        ///查询指定业务的历史详情
        WebGetHistoryBusinessDetail=0x00002714,
        ///获取指定门店信息
        WebGetPcStoreInfo=0x00002715,
        ///获取指定门店编码的门店信息
        WebGetPcStoreName=0x00002716,
        ///获取指定数据测量的详情
        WebGetMeasureDetail=0x00002717,
        ///获取指定病例的详情
        WebGetCaseDetail =0x00002718,
        ///获取指定会员的健康档案
        WebGetHealthRecord =0x00002719,
        ///下载指定路径的图片
        WebDownloadPicture =0x0000271A,
        ///获取注册会员信息
        WebGetSignUserInfo =0x0000271B,
        ///获取指定会员的会员列表
        WebGetMyFans =0x0000271C,
        ///获取会员标签列表
        WebGetUserFlags =0x0000271D,
        ///获取疾病列表
        WebGetDiagnosises =0x0000271E,
        ///获取指定会员的健康评估信息
        WebGetUserHealthAssess =0x0000271F,
        ///查询指定业务的用药推荐信息
        WebGetDoctorRecommand =0x00002720,
        ///获取指定手机用户编号的用户信息
        WebGetMobileUserInfoById =0x00002721,
        ///查询指定业务的详情
        WebGetDoctorBusinessDetail =0x00002722,
        ///查询指定业务的药品使用情况
        WebGetBusinessDrugs =0x00002723,
        ///查询已完成业务的聊天记录
        WebGetConsultRecordDetail =0x00002724,
        ///查询指定会员的备忘信息
        WebGetUserRemark =0x00002725,
        ///查询指定会员编号的会员信息
        WebGetSignUserInfoById=0x00002726,
        ///查询指定业务的药品使用情况
        WebGetPcBusinessDrugs = 0x00002727,
        ///查询指定会员的会员随访情况
        WebGetUserDocVisitInfos=0x00002728,
        ///二次问诊-短信：判断手机号关联的会员
        WebGetUsersByPhone = 0x00002729,
        ///查询指定药房的合作药商
        WebGetContracts = 0x0000272A,
        ///查询健康教育资料的分类
        WebGetArticleTypes = 0x0000272B,
        ///查询指定的分类的健康教育资料
        WebGetArticles = 0x0000272C,
        ///查询随访业务上次测量数据
        WebGetMeasureDetail2 = 0x0000272D,
        ///查询排班信息
        WebGetSchedules = 0x0000272E,
        ///查询指定业务的详情(web后台)
        WebGetPcBusinessDetail = 0x0000272F,
        /// 查询是否存在指定药品编码的药品
        WebCheckIsDrugsExiest = 0x00002730,
       ///获取关键词药品
        WebGetKeywordDrugs = 0x00002731,
        ///获取预约信息
        WebGetAppointments=0x00002732,
        ///药师端获取会话列表
        WebGetRealConsults =0x00002733,
        ///查询护理问答模板信息
        WebGetPresTemplates =0x00002734,
        ///获取处方审核列表
        WebGetAuditPreses =0x00002735,
        ///获取药师指纹信息
        WebGetPharFingers =0x00002736,
        ///获取手机绑定药店信息
        WebGetPhoneUserStore =0x00002737,
        ///获取会员合作药商列表
        WebGetDrugPartners =0x00002738,
        ///获取未解析的外部报告
        WebGetUnAnalyzedReports =0x00002739,
        ///获取用户归属的业务
        WebGetSignBusinesses = 0x0000273A,
        ///获取指定门店的配送信息
        WebGetStoreExtraInfos = 0x0000273B,
        ///获取处方药品限数
        WebGetDrugLimitNumber = 0x0000273C,
        ///获取处方药品联合用药
        WebGetDrugConflicts = 0x0000273D,
        ///获取关键词药品
        WebGetFirstKeywordDrugs = 0x0000273E,
        ///获取排班列表信息
        WebGetSchedulingList = 0x0000273F,
        ///获取问诊超时列表信息
        WebGetQueryOverTimeList = 0x00002740,
        ///获取药品规格信息
        WebGetDrugDosage = 0x00002741,
        ///获取新培训资料数量信息
        WebGetNewTrainingCount = 0x00002742,
        ///查询指定会员和药师的职业信息
        WebGetPcUserCaseInfo = 0x00002743,
        ///根据基本药品Id获取中药愈方信息
        WebGetCoDrugs = 0x00002744,
        ///电商字典对照查询
        WebGetDrugInfoForThird = 0x00002745,
        ///医生端获取医生医生收入
        WebGetDoctorIncomeInfo = 0x00002746,
        ///电商字典对照查询相关库存
        WebGetDrugStockForThird = 0x00002747,
        ///获取获取用户登录方式类型
        WebGetDoctorLoginType = 0x00002748,
        ///获取门店配置信息 比如web上传图片功能是否启用
        WebGetStoreConfigInfo = 0x00002749,
        ///初诊引导鼓励话术数据
        WebGetInitDiagTips = 0x0000274A,
        ///获取单子PDF url 医疗保险 门特结算用
        WebGetPresUrl = 0x0000274B,
        ///初诊引导鼓励话术数据药品使用指导
        WebGetInitDiagDrugTips = 0x0000274C,
        ///获取患者当月用药情况
        WebGetDoctorCurrentMonthPresCount= 0x0000274D,
        #endregion

        #region Web命令 2af8开始
        /// <summary>
        /// 0x2AF8 is 11000, first code of this upload and modify run.
        /// </summary>
        WebUploadBusiEvaluation=0x00002AF8,
        /// <summary>
        /// 0x2AF9 is 11001, second code of this run.
        /// </summary>
        WebUploadAvDebugInfo=0x00002AF9,
        /// <summary>
        /// 0x2AFA is 11002, third code of this run.
        /// </summary>
        WebUploadBusiReply=0x00002AFA,
        /// <summary>
        /// 0x2AFB is 11003, fourth code of this run.
        /// </summary>
        WebUploadBusiAdvice=0x00002AFB,
        /// <summary>
        /// 0x2AFC is 11004, fifth code of this run.
        /// </summary>
        WebUploadBusiSympton=0x00002AFC,
        /// <summary>
        /// 0x2AFD is 11005, sixth code of this run.
        /// </summary>
        WebUploadUserTagInfo=0x00002AFD,
        /// <summary>
        /// 0x2AFE is 11006, seventh code of this run.
        /// </summary>
        WebUploadPcUserInfo=0x00002AFE,
        /// <summary>
        /// 0x2AFF is 11007; the next member carries over to 0x2B00.
        /// </summary>
        WebUploadUserHealthAssess=0x00002AFF,
        /// <summary>
        /// 0x2B00 is 11008, ninth code of this run.
        /// </summary>
        WebUploadDoctorRecommand=0x00002B00,
        /// <summary>
        /// 0x2B01 is 11009, tenth code of this run.
        /// </summary>
        WebUploadHealthPlan=0x00002B01,
        /// <summary>
        /// 0x2B02 is 11010, eleventh code of this run.
        /// </summary>
        WebUploadTaskInfo=0x00002B02,
        /// <summary>
        /// 0x2B03 is 11011, twelfth code of this run.
        /// </summary>
        WebUploadUserRemark=0x00002B03,
        /// <summary>
        /// 0x2B04 is 11012, thirteenth code of this run.
        /// </summary>
        WebUploadDocVisitInfo=0x00002B04,
        /// <summary>
        /// 0x2B05 is 11013, one above WebUploadDocVisitInfo.
        /// </summary>
        WebModifyDocVisitInfo=0x00002B05,
        /// <summary>
        /// 0x2B06 is 11014, fifteenth code of this run.
        /// </summary>
        WebUploadDocVisitAdvice=0x00002B06,
        /// <summary>
        /// 0x2B07 is 11015, sixteenth code of this run.
        /// </summary>
        WebUploadMobileUserInfo=0x00002B07,
        /// <summary>
        /// 0x2B08 is 11016, seventeenth code of this run.
        /// </summary>
        WebUploadOfflineBusiness=0x00002B08,
        /// <summary>
        /// 0x2B09 is 11017, eighteenth code of this run.
        /// </summary>
        WebUPloadBusinessDrugs=0x00002B09,
        /// <summary>
        /// 0x2B0A is 11018, nineteenth code of this run.
        /// </summary>
        WebModifyMobileUserInfo=0x00002B0A,
        /// <summary>
        /// 0x2B0B is 11019, twentieth code of this run.
        /// </summary>
        WebConfirmPay=0x00002B0B,
        /// <summary>
        /// 0x2B0C is 11020; the schedule add, edit and delete codes run 11020 to 11022.
        /// </summary>
        WebAddSchedule=0x00002B0C,
        /// <summary>
        /// 0x2B0D is 11021, between WebAddSchedule and WebDeleteSchedule.
        /// </summary>
        WebEditSchedule=0x00002B0D,
        /// <summary>
        /// 0x2B0E is 11022, last of the three schedule codes.
        /// </summary>
        WebDeleteSchedule=0x00002B0E,
        /// <summary>
        /// 0x2B0F is 11023, twenty-fourth code of this run.
        /// </summary>
        WebFinishService=0x00002B0F,
        /// <summary>
        /// 0x2B10 is 11024, twenty-fifth code of this run.
        /// </summary>
        WebPushUserMessage=0x00002B10,
        /// <summary>
        /// 0x2B11 is 11025, twenty-sixth code of this run.
        /// </summary>
        WebAddDrugParnter = 0x00002B11,
        /// <summary>
        /// 0x2B12 is 11026, twenty-seventh code of this run.
        /// </summary>
        WebUpdatePassword=0x00002B12,
        /// <summary>
        /// 0x2B13 is 11027, twenty-eighth code of this run.
        /// </summary>
        WebApplyForSign = 0x00002B13,
        /// <summary>
        /// 0x2B14 is 11028, twenty-ninth code of this run.
        /// </summary>
        WebSaveBlackList=0x00002B14,
        /// <summary>
        /// 0x2B15 is 11029, thirtieth code of this run.
        /// </summary>
        WebUploadPcLogInfo = 0x00002B15,
        /// <summary>
        /// 0x2B16 is 11030; the overtime add, update and delete codes run 11030 to 11032.
        /// </summary>
        WebAddOvertime=0x00002B16,
        /// <summary>
        /// 0x2B17 is 11031, between WebAddOvertime and WebDeleteOvertime.
        /// </summary>
        WebUpdateOvertime = 0x00002B17,
        /// <summary>
        /// 0x2B18 is 11032, last of the three overtime codes.
        /// </summary>
        WebDeleteOvertime = 0x00002B18,
        /// <summary>
        /// 0x2B19 is 11033, thirty-fourth code of this run.
        /// </summary>
        WebConfirmPcUserCasePic = 0x00002B19,
        /// <summary>
        /// 0x2B1A is 11034, thirty-fifth code of this run.
        /// </summary>
        WebUploadUserInfo = 0x00002B1A,
        /// <summary>
        /// 0X2B1B is 11035; the uppercase 0X prefix means the same as 0x.
        /// </summary>
        WebUpdateWxCoupon=0X00002B1B,
        /// <summary>
        /// 0X2B1C is 11036, the last code of this run, so 0x2B1D is free.
        /// </summary>
        WebSaveAppeal=0X00002B1C,
        #endregion

        #region DB命令 4e20开始
        /// <summary>
        /// 查询所有药品一级类别
        /// </summary>
        DBGetCategorys = 0x00004e20,
        /// <summary>
        /// 查询药品
        /// </summary>
        DBGetDrugs = 0x00004e21,
        //查询中药愈方
        DBGetCommonHerb=0x00004E22,
        //查询指定条件的药品名称
        DBGetMatchDrugCommonNames = 0x00004E23,
        //查询指定编号的基药信息
        DBGetBaseDrugs = 0x00004E24,
        #endregion

        #region INT命令(业务相关命令) 7530开始
        ///获取未读消息
        INTGetUnreadMessages = 0x00007530,
        ///获取会话问题
        INTGetQuestion = 0x00007531,
        ///获取历史消息
        INTGetHistoryMsgs = 0x00007532,
        ///发送消息
        INTSendMessage = 0x00007918,
        ///结束会话
        INTEndConsult = 0x00007919,
        ///回复满意度
        INTReplyEvaluation = 0x0000791A,
        ///获取已结束会话的消息记录
        INTGetEndedMessages = 0x0000791B,
        ///获取附近医院
        INTGetNearHos = 0x0000791C,
        ///保存终诊
        INTSaveDiagnose = 0x0000791D,
        ///请求回访
        ReturnVisit = 0x0000791E,
        /// <summary>
        /// 0x791F is 31007, continuing the run that starts at INTSendMessage, 0x7918 or 31000.
        /// </summary>
        HasReturnVisit = 0x0000791F,
        /// <summary>
        /// 0x7920 is 31008, one above HasReturnVisit.
        /// </summary>
        GetReVisitId = 0x00007920,
        /// <summary>
        /// 0x7921 is 31009, one below GetRVPlan at 0x7922.
        /// </summary>
        HasRVFromSignUserId = 0x00007921,
        ///会员请求更多回访方案
        GetRVPlan = 0x00007922,
        ///药店新增回访方案(用于引用Core回访方案中修改回访时长)
        AddRVPlan = 0x00007923,
        ///查询会员的指定业务的修正信息
        GetUserRevise = 0x00007924,
        ///药师获取已推荐药品
        GetConsultRcmdDrugs = 0x00007925,
        ///医护端全天视频管理接口：获取业务的回访信息
        GetDoctorVisit = 0x00007926,
        ///医护端全天视频管理接口：医生点赞患者问诊
        DocVisitReplyEval = 0x00007927,
        ///历史会话获取全天视频问诊信息
        INTGetDailyMessages = 0x00007928,
        ///新增全天视频问诊信息
        INTAddDailyMessage = 0x00007929,
        ///编辑全天视频问诊信息
        INTEditDailyMessage = 0x0000792A,
        ///删除指定全天问诊记录
        INTDeleteDailyMessage = 0x0000792B,
        ///删除医护端指定的问诊记录
        INTDeleteDocMessage = 0x0000792C,
        ///获取医护端权限列表
        GetDoctorPermissionList = 0x0000792D,
        ///取支付宝平台链接（用于写入二维码）
        GetAliPlatformUrl = 0x0000792E,
        ///取天猫处方限制判断
        GetTmallPresLimit=0x0000792F 
        #endregion
    }
}
