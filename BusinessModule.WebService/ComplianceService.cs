/*
 * Holds the data contracts exchanged with a compliance service, plus ComplianceService, a client
 * for two of its endpoints. GetInstance creates one shared instance on first use and reads the
 * base address from ComplianceConfig.xml into the static sBaseUrl. GetUserCase and ConfirmPic each
 * append an endpoint name to that address, fill a parameter object with the token and appid held
 * by WxTokenSevice, and post it through the shared HttpWebService. Each reply is read as a
 * CSResult<T>, and a returnCode.value of "success" is the only outcome treated as success;
 * anything else reaches the caller as an exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BusinessModule.WebService
{
    /// <summary>
    /// 获取药品用法用量参数
    /// </summary>
    [DataContract]
    public class GetDosageParam
    {
        /// <summary>
        /// 药品ID（DB药品库，刷药回传给处方的）
        /// </summary>
        [DataMember]
        public Int64 drugId { get; set; }
        /// <summary>
        /// 药品类型（123/471）
        /// </summary>
        [DataMember]
        public int type { get; set; }
        /// <summary>
        /// 种族适用年龄（0~17）
        /// </summary>
        [DataMember]
        public int age { get; set; }
        /// <summary>
        /// 种族体重（体重（0~1000000）
        /// </summary>
        [DataMember]
        public int weight { get; set; }
        /// <summary>
        /// Unlike the numeric ids beside it, this id is a string, the same type that
        /// UserCaseParam.ftId uses.
        /// </summary>
        [DataMember]
        public string ftId { get; set; }
        /// <summary>
        /// 门店Id
        /// </summary>
        [DataMember]
        public Int64 initId { get; set; }
        /// <summary>
        /// 种族人群ID
        /// </summary>
        [DataMember]
        public long crowdId { get; set; }
    }

    /// <summary>
    /// 药品用法用量返回
    /// </summary>
    [DataContract]
    public class DrugDosage
    {
        /// <summary>
        /// 用法
        /// </summary>
        [DataMember]
        public string usage { get; set; }
        /// <summary>
        /// 频率
        /// </summary>
        [DataMember]
        public string rate { get; set; }
        /// <summary>
        /// 剂量
        /// </summary>
        [DataMember]
        public string dose { get; set; }
        /// <summary>
        /// 用药建议
        /// </summary>
        [DataMember]
        public string drugTip { get; set; }
        /// <summary>
        /// 处方用法
        /// </summary>
        [DataMember]
        public string presUsage { get; set; }
        /// <summary>
        /// 药品类型（123/471）
        /// </summary>
        [DataMember]
        public int type { get; set; }
        /// <summary>
        /// 可选用法
        /// </summary>
        [DataMember]
        public List<string> optionUsage { get; set; }
    }

    /// <summary>
    /// CS处方审查结果类
    /// </summary>
    [DataContract]
    public class CSResult<T>
    {
        /// <summary>
        /// 编码和描述
        /// </summary>
        [DataMember]
        public ReturnCode returnCode { get; set; }
        /// <summary>
        /// 结果内容
        /// </summary>
        [DataMember]
        public T data { get; set; }
    }
    /// <summary>
    /// Code
    /// </summary>
    [DataContract]
    public class ReturnCode
    {
        /// <summary>
        /// ComplianceService never reads this member; it checks only value and content.
        /// </summary>
        [DataMember]
        public string key { get; set; }
        /// <summary>
        /// This is the status word the client compares with "success"; any other text, or a missing
        /// value, makes GetUserCase and ConfirmPic throw.
        /// </summary>
        [DataMember]
        public string value { get; set; }
        /// <summary>
        /// This becomes the message of the exception thrown when value is not "success", so callers
        /// see it after the method's fixed prefix.
        /// </summary>
        [DataMember]
        public string content { get; set; }
    }
    /// <summary>
    /// 病历VO
    /// </summary>
    [DataContract]
    public class UserCaseVo
    {
        /// <summary>
        /// 病历ID
        /// </summary>
        [DataMember]
        public long id { get; set; }
        /// <summary>
        /// 用户自定义ftId
        /// </summary>
        [DataMember]
        public long coreUserId { get; set; }
        /// <summary>
        /// 病历名称
        /// </summary>
        [DataMember]
        public string caseName { get; set; }
        /// <summary>
        /// 病历内容
        /// </summary>
        [DataMember]
        public string caseContent { get; set; }
        /// <summary>
        /// 病历创建时间
        /// </summary>
        [DataMember]
        public string createTime { get; set; }
        /// <summary>
        /// 病历状态
        /// </summary>
        [DataMember]
        public int status { get; set; }
        /// <summary>
        /// 审核账户
        /// </summary>
        [DataMember]
        public string authAccount { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [DataMember]
        public string auth { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        [DataMember]
        public string authTime { get; set; }
        /// <summary>
        /// 病历患者姓名
        /// </summary>
        [DataMember]
        public string patientName { get; set; }
        /// <summary>
        /// 患者性别
        /// </summary>
        [DataMember]
        public int sex { get; set; }
        /// <summary>
        /// 患者体重
        /// </summary>
        [DataMember]
        public string weight { get; set; }
        /// <summary>
        /// 患者出生年月
        /// </summary>
        [DataMember]
        public string birthDate { get; set; }
        /// <summary>
        /// 患者头像
        /// </summary>
        [DataMember]
        public string headImgUrl { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string remark { get; set; }
        /// <summary>
        /// 病历包含的图片集合
        /// </summary>
        [DataMember]
        public List<CasePictureVo> casePicList { get; set; }
    }
    /// <summary>
    /// 用户病历图片Vo
    /// </summary>
    [DataContract]
    public class CasePictureVo
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public long casePicId { get; set; }
        /// <summary>
        /// 病历ID
        /// </summary>
        [DataMember]
        public long caseId { get; set; }
        /// <summary>
        /// 图片url
        /// </summary>
        [DataMember]
        public string picUrl { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public string createTime { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public int status { get; set; }
    }
    /// <summary>
    /// Compliance token Vo
    /// </summary>
    [DataContract]
    public class TokenVo
    {
        /// <summary>
        /// 过期时间
        /// </summary>
        [DataMember]
        public long expire { get; set; }
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string token { get; set; }
    }
    /// <summary>
    /// 获取用户病历参数
    /// </summary>
    [DataContract]
    public class UserCaseParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string token { get; set; }
        /// <summary>
        /// 应用ID
        /// </summary>
        [DataMember]
        public string appid { get; set; }
        /// <summary>
        /// 用户自定义Id
        /// </summary>
        [DataMember]
        public string ftId { get; set; }
    }
    /// <summary>
    /// 电子处方三方确认图片参数
    /// </summary>
    [DataContract]
    public class ConfirmPicParam
    {
        /// <summary>
        /// token
        /// </summary>
        [DataMember]
        public string token { get; set; }
        /// <summary>
        /// 应用ID
        /// </summary>
        [DataMember]
        public string appid { get; set; }
        /// <summary>
        /// 病历ID
        /// </summary>
        [DataMember]
        public long caseId { get; set; }
        /// <summary>
        /// 二维码识别状态（0无效 1有效）
        /// </summary>
        [DataMember]
        public int status { get; set; }
        /// <summary>
        /// 药师账户信息
        /// </summary>
        [DataMember]
        public string account { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string remark { get; set; }
    }

    /// <summary>
    /// Callers get the instance through GetInstance, which is also the step that loads sBaseUrl;
    /// the methods keep request state only in locals.
    /// </summary>
    public class ComplianceService
    {
        /// <summary>
        /// Because the field is static, every call through this class shares this one
        /// HttpWebService.
        /// </summary>
        static HttpWebService web = new HttpWebService();
        /// <summary>
        /// The endpoint name is appended with no separator, so the configured value has to end with
        /// whatever separator the service expects, e.g. a base ending in "/" plus "getUserCase".
        /// </summary>
        public static string sBaseUrl = "";
        private static ComplianceService instance = null;

        public static ComplianceService GetInstance()
        {
            // The first call builds the instance and reads the config file; later calls return the
            // same object and do not read the config again.
            if (instance == null)
            {
                instance = new ComplianceService();
                // This read happens after instance is assigned, so if it throws, instance is
                // already set, sBaseUrl keeps its previous value, and later calls skip the read.
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("ComplianceConfig.xml", "ComplianceUrl");
            }
            return instance;
        }

        /// <summary>
        /// 获取用户病历
        /// </summary>
        public string GetUserCase(string ftId, out List<UserCaseVo> cases)
        {
            // Every failure, including the non-success reply thrown below, is caught and rethrown
            // as a new Exception whose message is a fixed prefix plus the inner exception's
            // ToString(), so the original type and stack survive only as text.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call ComplianceService GetUserCase");
                string sUrl = sBaseUrl + "getUserCase";
                UserCaseParam param = new UserCaseParam();
                // token and appid are read from WxTokenSevice.GetInstance() on every call, so each
                // request carries whatever values that object holds at that moment.
                param.token = WxTokenSevice.GetInstance().Token;
                param.appid = WxTokenSevice.GetInstance().AppId;
                param.ftId = ftId;
                CSResult<List<UserCaseVo>> jsonResult = null;
                web.PostHttpData2(sUrl, param, ref jsonResult, 15000);
                // If the reply or its returnCode is null, the null-conditional chain yields null,
                // which is not equal to "success", so these cases also throw, with a null message
                // and therefore the default exception text.
                if (jsonResult?.returnCode?.value != "success")
                {
                    throw new Exception(jsonResult?.returnCode?.content);
                }
                // cases is assigned only on success, and every failure path throws, but it can
                // still be null when the reply carries no data.
                cases = jsonResult.data;
                // At this point the value is always "success", because any other value threw
                // above.
                return jsonResult.returnCode.value;
            }
            catch (Exception ex)
            {
                // The wrapped message reads as the prefix followed by "System.Exception: " and the
                // inner message and stack trace.
                throw new Exception("获取用户病历失败，" + ex?.ToString());
            }
        }

        /// <summary>
        /// 确认用户病历图片有效性
        /// </summary>
        public string ConfirmPic(long caseId, int status, string account, string remark)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call ComplianceService ConfirmUserCase");
                // This posts to confirmValid; caseId selects the record, and status carries the
                // validity flag (0 or 1, per ConfirmPicParam).
                string sUrl = sBaseUrl + "confirmValid";
                ConfirmPicParam param = new ConfirmPicParam();
                param.token = WxTokenSevice.GetInstance().Token;
                param.appid = WxTokenSevice.GetInstance().AppId;
                param.caseId = caseId;
                param.status = status;
                param.account = account;
                param.remark = remark;
                // The reply's data is typed as object and never read; returnCode alone decides the
                // outcome.
                CSResult<object> jsonResult = null;
                web.PostHttpData2(sUrl, param, ref jsonResult, 15000);
                // The success rule matches GetUserCase: anything but returnCode.value "success",
                // including a null reply, throws with returnCode.content as the message.
                if (jsonResult?.returnCode?.value != "success")
                {
                    throw new Exception(jsonResult?.returnCode?.content);
                }
                return jsonResult.returnCode.value;
            }
            catch (Exception ex)
            {
                // The exception is wrapped the same way as in GetUserCase, with a prefix that
                // names this operation.
                throw new Exception("确认用户病历图片有效性失败，" + ex?.ToString());
            }
        }
    }
}
