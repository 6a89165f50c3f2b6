using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 标记业务已确认支付
    /// </summary>
    [DataContract]
    public class ConfirmPayParam
    {
        /// <summary>
        /// 移动医生验证ID
        /// </summary>
        [DataMember]
        public string tokenId { set; get; }

        /// <summary>
        /// 业务ID
        /// </summary>
        [DataMember]
        public long busiId { set; get; }

        /// <summary>
        /// 排队ID
        /// </summary>
        [DataMember]
        public long ticketId { set; get; }

        /// <summary>
        /// 预约ID
        /// </summary>
        [DataMember]
        public long apptId { set; get; }

        /// <summary>
        /// 0-取消,1-确认
        /// </summary>
        [DataMember]
        public int conf { set; get; }

        /// <summary>
        /// 来源类型(0:医生,1:管理员)
        /// </summary>
        [DataMember]
        public int sourceType { set; get; }

        /// <summary>
        /// 验证码
        /// </summary>
        [DataMember]
        public string code { set; get; }
    }

    /// <summary>
    /// 发送微信推送
    /// </summary>
    [DataContract]
    public class PushUserMessageParam
    {
        /// <summary>
        /// 移动医生验证ID
        /// </summary>
        [DataMember]
        public string tokenId { set; get; }

        /// <summary>
        /// 用户手机号
        /// </summary>
        [DataMember]
        public string phone { set; get; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public long userId { set; get; }

        /// <summary>
        /// 排队ID
        /// </summary>
        [DataMember]
        public long ticketId { set; get; }

        /// <summary>
        /// 预约ID
        /// </summary>
        [DataMember]
        public long apptId { set; get; }

        /// <summary>
        /// 提示类型(1:添加排队业务,2:添加预约业务,3:新健康码,4:用药不良反应)
        /// </summary>
        [DataMember]
        public int type { set; get; }
    }

    /// <summary>
    /// 检查药品
    /// </summary>
    [DataContract]
    public class CheckDrugParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 药品对照组门店
        /// </summary>
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// 查询类型, 1: 查询单店, 2: 查询门店对照组设置药店
        /// </summary>
        [DataMember]
        public int drugQueryType { get; set; }

        /// <summary>
        /// 药品列表
        /// </summary>
        [DataMember]
        public List<BusinessDrug> drugs { get; set; }
    }

    /// <summary>
    /// 药品搜索（关键词搜索）
    /// </summary>
    [DataContract]
    public class KeywordDrugParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { set; get; }

        /// <summary>
        /// 单店门店ID
        /// </summary>
        [DataMember]
        public string storeId { get; set; }

        /// <summary>
        /// 药品关键词列表
        /// </summary>
        [DataMember]
        public List<string> drugNames { get; set; }

        /// <summary>
        /// 连锁集团ID
        /// </summary>
        [DataMember]
        public long chainId { get; set; }

        /// <summary>
        /// 医生ID
        /// </summary>
        [DataMember]
        public long initId { get; set; }
    }

    /// <summary>
    /// 药品搜索（常用药品搜索）
    /// </summary>
    [DataContract]
    public class CoDrugParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 医生ID
        /// </summary>
        [DataMember]
        public long initId { get; set; }

        /// <summary>
        /// 单店药品对照组门店
        /// </summary>
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// 查询类型, 1: 查询单店, 2: 查询门店对照组设置药店
        /// </summary>
        [DataMember]
        public int drugQueryType { get; set; }
    }

    /// <summary>
    /// 获取医生个人排班
    /// </summary>
    [DataContract]
    public class GetScheduleParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 排班时间
        /// </summary>
        [DataMember]
        public string scheduleTime { get; set; }
    }

    /// <summary>
    /// 添加医生个人排班
    /// </summary>
    [DataContract]
    public class AddScheduleParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 医生账号
        /// </summary>
        [DataMember]
        public string docAcct { get; set; }

        /// <summary>
        /// 排班信息列表
        /// </summary>
        [DataMember]
        public List<Schedule> schedules { get; set; }
    }

    /// <summary>
    /// 获得预约科室子集
    /// </summary>
    [DataContract]
    public class GetApptListParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 类型（0:已预约，1:已催约）
        /// </summary>
        [DataMember]
        public string types { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        [DataMember]
        public string startTime { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        [DataMember]
        public string endTime { get; set; }

        /// <summary>
        /// 来源类型
        /// </summary>
        [DataMember]
        public int sourceType { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        [DataMember]
        public int page { get; set; }

        /// <summary>
        /// 每页几条数据
        /// </summary>
        [DataMember]
        public int rows { get; set; }
    }

    /// <summary>
    /// 查询账号下的指纹
    /// </summary>
    [DataContract]
    public class GetFingerParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { set; get; }

        /// <summary>
        /// 账号
        /// </summary>
        [DataMember]
        public string account { set; get; }
    }

    /// <summary>
    /// 查询药品对照组药品信息
    /// </summary>
    [DataContract]
    public class GetDrugPartnerParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { set; get; }

        /// <summary>
        /// 关键词搜索 （药品本地通用名）
        /// </summary>
        [DataMember]
        public string keyword { set; get; }

        /// <summary>
        /// 页码
        /// </summary>
        [DataMember]
        public int page { set; get; }

        /// <summary>
        /// 每页几条数据
        /// </summary>
        [DataMember]
        public int rows { set; get; }
    }

    /// <summary>
    /// 保存药品匹配关系
    /// </summary>
    [DataContract]
    public class AddDrugPartnerParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { set; get; }

        /// <summary>
        /// 业务ID（集中打印去业务Id无需传）
        /// </summary>
        [DataMember]
        public long busiId { set; get; }

        /// <summary>
        /// 门店ID （doctorType为0时传（专属医生））
        /// </summary>
        [DataMember]
        public long storeId { set; get; }

        /// <summary>
        /// 连锁ID （doctorType为1时传（合作医生））
        /// </summary>
        [DataMember]
        public long chainId { set; get; }

        /// <summary>
        /// 药品匹配列表
        /// </summary>
        [DataMember]
        public List<DrugPartner> matches { set; get; }
    }

    /// <summary>
    /// 修改密码
    /// </summary>
    [DataContract]
    public class UpdatePassParam
    {
        /// <summary>
        /// 账号
        /// </summary>
        [DataMember]
        public string account { set; get; }

        /// <summary>
        /// 旧密码
        /// </summary>
        [DataMember]
        public string oldPassword { set; get; }

        /// <summary>
        /// 新密码
        /// </summary>
        [DataMember]
        public string newPassword { set; get; }
    }

    /// <summary>
    /// 医生历史上报结果
    /// </summary>
    [DataContract]
    public class GetDYReportParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { set; get; }

        /// <summary>
        /// 账号
        /// </summary>
        [DataMember]
        public string account { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        [DataMember]
        public int page { set; get; }

        /// <summary>
        /// 每页几条数据
        /// </summary>
        [DataMember]
        public int rows { set; get; }
    }

    /// <summary>
    /// 申请机构签约
    /// </summary>
    [DataContract]
    public class ApplyForSignParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 业务ID列表
        /// </summary>
        [DataMember]
        public List<long> busiIds { get; set; }
    }

    /// <summary>
    /// 查询特殊人群
    /// </summary>
    [DataContract]
    public class GetAgeConditionParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public long storeId { get; set; }
    }

    /// <summary>
    /// 批量修改处方人员限制
    /// </summary>
    [DataContract]
    public class SaveBlackListParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 限制规则（1不限制、2老人、3儿童、4忧郁症患者、5精神分裂症患者、6阿尔兹海默症患者、7残障人士、8强制戒毒人员）
        /// </summary>
        [DataMember]
        public string regFlag { get; set; }
    }

    /// <summary>
    /// 查询掌医置用
    /// </summary>
    [DataContract]
    public class PcBusiLogParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 业务ID
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 叫号号码
        /// </summary>
        [DataMember]
        public int queueNumber { get; set; }

        /// <summary>
        /// （0:PC，1:手机）请求方式
        /// </summary>
        [DataMember]
        public int requestType { get; set; }

        /// <summary>
        /// 到达时间
        /// </summary>
        [DataMember]
        public string requestTime { get; set; }

        /// <summary>
        /// 分诊时间
        /// </summary>
        [DataMember]
        public string assignTime { get; set; }

        /// <summary>
        /// 受理时间
        /// </summary>
        [DataMember]
        public string acceptTime { get; set; }

        /// <summary>
        /// 处理完成时间
        /// </summary>
        [DataMember]
        public string endTime { get; set; }

        /// <summary>
        /// (1:取药,2放弃)结束类型
        /// </summary>
        [DataMember]
        public int endType { get; set; }
    }

    /// <summary>
    /// 加班
    /// </summary>
    [DataContract]
    public class AddOvertimeParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 加班列表
        /// </summary>
        [DataMember]
        public List<OverTime> overtimelist { get; set; }
    }

    /// <summary>
    /// 加班
    /// </summary>
    [DataContract]
    public class updateOvertimeParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 加班Id(有此参数则为修改,没有为保存新加班)
        /// </summary>
        [DataMember]
        public int overtimeId { get; set; }

        /// <summary>
        /// 加班日期
        /// </summary>
        [DataMember]
        public string overtimeDate { get; set; }

        /// <summary>
        /// 加班时长
        /// </summary>
        [DataMember]
        public int overtime { get; set; }
    }

    /// <summary>
    /// 加班
    /// </summary>
    [DataContract]
    public class deleteOvertimeParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 加班Id列表数组
        /// </summary>
        [DataMember]
        public List<int> overtimelist { get; set; }
    }

    /// <summary>
    /// 发卡票
    /// </summary>
    [DataContract]
    public class WxCouponParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public long userId { get; set; }

        /// <summary>
        /// 业务ID
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 发卡券门店号
        /// </summary>
        [DataMember]
        public long couponId { get; set; }

        /// <summary>
        /// 卡券码
        /// </summary>
        [DataMember]
        public string couponCode { get; set; }
    }

    /// <summary>
    /// 收入查询
    /// </summary>
    public class IncomeParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        [DataMember]
        public string startDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        [DataMember]
        public string endDate { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        [DataMember]
        public string pharAcct { get; set; }
    }

    /// <summary>
    /// 保存申诉
    /// </summary>
    public class SaveAppealParam
    {
        /// <summary>
        /// Token值
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 业务ID
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        [DataMember]
        public string content { get; set; }

        /// <summary>
        /// 申诉人账号
        /// </summary>
        [DataMember]
        public string pharmAccount { get; set; }

        /// <summary>
        /// 申诉人姓名
        /// </summary>
        [DataMember]
        public string pharmName { get; set; }

    }

    /// <summary>
    /// 单次服务体验
    /// </summary>
    public class BusiPhoneReq
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// busiId
        /// </summary>
        [DataMember]
        public long busiId { get; set; }
        /// <summary>
        /// phone
        /// </summary>
        [DataMember]
        public string phone { get; set; }
    }
    /// <summary>
    /// This class has no [DataContract], so DataContractSerializer treats it as a plain type and
    /// writes every public read/write property. The [DataMember] marks here take effect only once
    /// [DataContract] is added, and then only marked members are sent.
    /// </summary>
    public class AiKangReportReq
    {
        /// <summary>
        /// mobile
        /// </summary>
        [DataMember]
        public string mobile { get; set; }
    }

    /// <summary>
    /// 门店配置项对象
    /// </summary>
    public class StoreConfigParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public long storeId { get; set; }
    }
    /// <summary>
    /// 医生权限
    /// </summary>

    public class GetDoctorPermissionParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 医生账号
        /// </summary>
        [DataMember]
        public string account { get; set; }
    }
    /// <summary>
    /// 诊断提示
    /// </summary>
    public class DiagTipsParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// Same name and type as initNames in DiagDrugTipsParam, so both requests send the list
        /// under one wire name. Like the class, it has no [DataContract], so the member is
        /// serialized either way.
        /// </summary>
        [DataMember]
        public List<string> initNames { get; set; }
    }
    /// <summary>
    /// 诊断药品提示
    /// </summary>
    public class DiagDrugTipsParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 诊断列表
        /// </summary>
        [DataMember]
        public List<string> initNames { get; set; }

        /// <summary>
        /// 药品通用名
        /// </summary>
        [DataMember]
        public List<string> drugNames { get; set; }
    }
    /// <summary>
    /// 处方url
    /// </summary>
    public class PresUrlParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 业务id
        /// </summary>
        [DataMember]
        public long busiId { get; set; }
    }
    /// <summary>
    /// 查询医保处方审方状态
    /// </summary>
    public class BusiSignStatusParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 业务id
        /// </summary>
        [DataMember]
        public long busiId { get; set; }
    }

    /// <summary>
    /// 申报
    /// </summary>
    public class SBBusiParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 业务id
        /// </summary>
        [DataMember]
        public long busiId { get; set; }
        /// <summary>
        /// 0.挂号出票； 1. 部分确认； 2. 出票失败； 3. 已全确认 ；4.撤销
        /// </summary>
        [DataMember]
        public string flowId { get; set; }
    }

    /// <summary>
    /// 获取药品医保编码
    /// </summary>
    [DataContract]
    public class GetSdybMedicareDrugsParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 药品医保信息
        /// </summary>
        [DataMember]
        public List<SdybMedicareDrug> drugList { get; set; }
    }
    
    /// <summary>
    /// Item type of GetSdybMedicareDrugsParam.drugList. The same shape carries isMed back, so the
    /// class is used for both the request and the reply.
    /// </summary>
    [DataContract]
    public class SdybMedicareDrug
    {
        /// <summary>
        /// Must stay. Declaring the two-argument constructor removes the implicit parameterless
        /// one, and code that builds the type with new() or through reflection needs it.
        /// </summary>
        public SdybMedicareDrug()
        {

        }

        /// <summary>
        /// Fills only id and name. isMed stays null until the service answers, so a null isMed
        /// means "not yet checked", not "0".
        /// </summary>
        public SdybMedicareDrug(long id, string name)
        {
            this.id = id;
            this.name = name;
        }

        /// <summary>
        /// 药品ID
        /// </summary>
        [DataMember]
        public long id { get; set; }

        /// <summary>
        /// 药品名称
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// 是否医保药品（1是，0否）
        /// </summary>
        [DataMember]
        public string isMed { get; set; }
    }
    

    /// <summary>
    /// Marked [DataContract], so only the two [DataMember] properties go on the wire.
    /// </summary>
    [DataContract]
    public class SdybDiseaseParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 参保人个人编码
        /// </summary>
        [DataMember]
        public string grbh { get; set; }
    }

    /// <summary>
    /// One entry of the disease lookup result. jbbm and jbmc travel together as a pair, so neither
    /// is useful without the other.
    /// </summary>
    [DataContract]
    public class SdybDisease
    {
        /// <summary>
        /// 疾病代码
        /// </summary>
        [DataMember]
        public string jbbm { get; set; }

        [DataMember]
        public string jbmc { get; set; }
    }

    /// <summary>
    /// Request that carries only the token. With no [DataContract] on the class, any public
    /// property added later is serialized even without [DataMember].
    /// </summary>
    public class TokenIdParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
    }
    /// <summary>
    /// 审方上传案例
    /// </summary>
    public class PharCaseParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 业务id
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 影响人群
        /// </summary>
        [DataMember]
        public string identity { get; set; }

        /// <summary>
        /// 确认手机号
        /// </summary>
        [DataMember]
        public string phone { get; set; }

        /// <summary>
        /// 案例信息
        /// </summary>
        [DataMember]
        public CaseRecord caseRecord { get; set; }

        /// <summary>
        /// 案例详细信息
        /// </summary>          
        [DataMember]
        public CaseInfo caseInfo { get; set; }

    }
    /// <summary>
    /// 保存业务服务类型
    /// </summary>
    public class SaveBusiServiceTypeParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 排队/预约业务id
        /// </summary>
        [DataMember]
        public long busiId { get; set; }
        /// <summary>
        /// INSURANCE_TREATMENT("1","医保处方"),
        /// CARDIOLOGY_DRUGS("2","慢病处方"),
        /// OUTPATIENT_SERVICE("a","门诊服务类处方"),
        /// WAIT_PHARM("4","待发药"),
        /// AUDIT_CHECK("5","掌医帮审"),
        /// ALLERGY_CHECK("6","药品过敏审查"),
        /// IN_HOSPITAL_SERVICE("7","在院患者服务类处方"),
        /// PAY_E_PRESCRIPTION("8","医保电子处方"),
        /// CATHEPSIN_STORE("9","集中打印处方"),
        /// SIGN_APPLY("10","自助签约申请"),
        /// SELF_PAY_E_PRESCRIPTION("11","自费电子处方");
        /// </summary>
        [DataMember]
        public string serviceType { get; set; }

    }

    /// <summary>
    /// 通过手机号搜索/ 身份证搜索/ 病历号搜索
    /// </summary>
    public class PhoneParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        [DataMember]
        public string phone { get; set; }
        /// <summary>
        /// 身份证号/病历号
        /// </summary>
        [DataMember]
        public string identity { get; set; }
        /// <summary>
        /// 页码
        /// </summary>
        [DataMember]
        public int page { get; set; }
        /// <summary>
        /// 页面大小
        /// </summary>
        [DataMember]
        public int size { get; set; }
    }

    /// <summary>
    /// 药品
    /// </summary>
    public class TmallDrugInfo
    {
        /// <summary>
        /// 药品通用名
        /// </summary>
        [DataMember]
        public string drugName { get; set; }
        /// <summary>
        /// 药品剂型
        /// </summary>
        [DataMember]
        public string dosage { get; set; }
        /// <summary>
        /// 药品总量
        /// </summary>
        [DataMember]
        public int total { get; set; }
    }

    /// <summary>
    /// 检方
    /// </summary>
    public class TmallPresCheckParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        [DataMember]
        public int sex { get; set; }
        /// <summary>
        /// 年龄
        /// </summary>
        [DataMember]
        public int age { get; set; }
        /// <summary>
        /// 诊断
        /// </summary>
        [DataMember]
        public List<string> diagnosisList { get; set; }
        /// <summary>
        /// 孕乳
        /// </summary>
        [DataMember]
        public string pregnant { get; set; }
        /// <summary>
        /// 肝功能
        /// </summary>
        [DataMember]
        public string liver { get; set; }
        /// <summary>
        /// 肾功能
        /// </summary>
        [DataMember]
        public string kidney { get; set; }
        /// <summary>
        /// 过敏史
        /// </summary>
        [DataMember]
        public string allergy { get; set; }
        /// <summary>
        /// 疾病史
        /// </summary>
        [DataMember]
        public string history { get; set; }
        /// <summary>
        /// 家族史
        /// </summary>
        [DataMember]
        public string family { get; set; }
        /// <summary>
        /// 药品列表
        /// </summary>
        [DataMember]
        public List<TmallDrugInfo> drugList { get; set; }


    }

    /// <summary>
    /// 门店疾病列表请求参数
    /// </summary>
    public class DiseaseClassifyReq
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 地区ID
        /// </summary>
        [DataMember]
        public int zoneId { get; set; }
    }


    /// <summary>
    /// 验证是否已上传审方案例
    /// </summary>
    [DataContract]
    public class AuditStatusParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 业务id
        /// </summary>
        [DataMember]
        public long busiId { get; set; }
    }

    /// <summary>
    /// 获取ca签名图片
    /// </summary>
    [DataContract]
    public class GetCaSelfSignPicParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string token { get; set; }
        /// <summary>
        /// 工号
        /// </summary>
        [DataMember]
        public string account { get; set; }
    }

    /// <summary>
    /// 获取疾病列表
    /// </summary>
    [DataContract]
    public class GetRegionDiagsParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
        /// <summary>
        /// 区域ID
        /// </summary>
        [DataMember]
        public string regionId { get; set; }
    }

    /// <summary>
    /// 检查医保处方
    /// </summary>
    [DataContract]
    public class checkInsurancePresReq
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// 诊断列表
        /// </summary>
        [DataMember]
        public List<string> diags { get; set; }

        /// <summary>
        /// 药品id
        /// </summary>
        [DataMember]
        public List<long> drugIds { get; set; }
    }

    /// <summary>
    /// 模糊查询医保药品数量
    /// </summary>
    [DataContract]
    public class SearchInsurDrugCountReq
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// 搜索关键值
        /// </summary>
        [DataMember]
        public string text { get; set; }
    }

    /// <summary>
    /// 模糊查询医保药品数据
    /// </summary>
    [DataContract]
    public class SearchInsurDrugsReq
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// 搜索关键值
        /// </summary>
        [DataMember]
        public string text { get; set; }

        /// <summary>
        /// Paging index for the result set. Send the same text and storeId as
        /// SearchInsurDrugCountReq so that the page range matches the count that call returned.
        /// </summary>
        [DataMember]
        public int page { get; set; }

        /// <summary>
        /// Page size. Together with the count from SearchInsurDrugCountReq, it gives the page
        /// count: 45 matches at size 20 make 3 pages (the last holds 5).
        /// </summary>
        [DataMember]
        public int size { get; set; }
    }
}
