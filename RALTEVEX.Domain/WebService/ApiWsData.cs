using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 返回结果
    /// </summary>
    [DataContract]
    public class Result<T>
    {
        /// <summary>
        /// 返回消息
        /// </summary>
        [DataMember]
        public string msg
        {
            get;
            set;
        }

        /// <summary>
        /// 返回结果
        /// </summary>
        [DataMember]
        public string resultCode { get; set; }

        /// <summary>
        /// 返回数据（没有成员名）
        /// </summary>
        [DataMember]
        public T resultObject
        {
            get;
            set;
        }

        /// <summary>
        /// Same type T as resultObject, so one Result&lt;T&gt; can read replies that put their data
        /// under either name. Whichever name the reply leaves out keeps default(T), so callers must
        /// check the one their endpoint fills.
        /// </summary>
        [DataMember]
        public T result { get; set; }
    }

    /// <summary>
    /// 返回结果
    /// </summary>
    [DataContract]
    public class Result<T, M>
    {
        /// <summary>
        /// 返回消息
        /// </summary>
        [DataMember]
        public string msg
        {
            get;
            set;
        }

        /// <summary>
        /// 返回结果
        /// </summary>
        [DataMember]
        public string resultCode { get; set; }

        /// <summary>
        /// 返回数据（没有成员名）
        /// </summary>
        [DataMember]
        public T resultObject
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike Result&lt;T&gt;, this gives the result member its own type M, for replies where
        /// resultObject and result carry different shapes.
        /// </summary>
        [DataMember]
        public M result { get; set; }
    }

    /// <summary>
    /// 返回结果
    /// </summary>
    [DataContract]
    public class MyResult<T>
    {
        /// <summary>
        /// 返回结果
        /// </summary>
        [DataMember]
        public int result
        {
            // An int code, unlike the string resultCode in Result<T>. MyResult and Result are not
            // interchangeable when checking for success.
            get;
            set;
        }

        /// <summary>
        /// 返回消息
        /// </summary>
        [DataMember]
        public string message { get; set; }

        /// <summary>
        /// 返回数据（没有成员名）
        /// </summary>
        [DataMember]
        public T body
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 医生
    /// </summary>
    [DataContract]
    public class Doctor
    {
        /// <summary>
        /// 执业机构类型 0 诊所 3 医院
        /// </summary>
        [DataMember]
        public int serverType = 3;

        /// <summary>
        /// 药师ID
        /// </summary>
        [DataMember]
        public string account { get; set; }

        /// <summary>
        /// 药师姓名
        /// </summary>
        [DataMember]
        public string fullName { get; set; }

        /// <summary>
        /// 药师密码
        /// </summary>
        public string password = "";

        /// <summary>
        /// 处理过的密码
        /// </summary>
        public string oriPassword = "";

        /// <summary>
        /// 药师头像
        /// </summary> 
        [DataMember]
        public string avatar { get; set; }

        /// <summary>
        /// 医师职称名
        /// </summary>
        [DataMember]
        public string title { get; set; }

        /// <summary>
        /// 医师职称ID
        /// </summary>
        [DataMember]
        public string titleId { get; set; }

        /// <summary>
        /// 科室名
        /// </summary>
        [DataMember]
        public string dpmtName { get; set; }

        /// <summary>
        /// 科室ID
        /// </summary>
        [DataMember]
        public string dpmtId { get; set; }

        /// <summary>
        /// 是否可签约
        /// </summary>
        [DataMember]
        public int signable = 1;

        /// <summary>
        /// 医师登录名
        /// </summary>
        [DataMember]
        public string loginId { get; set; }

        /// <summary>
        /// 医师中文名
        /// </summary>
        [DataMember]
        public string cnName { get; set; }

        /// <summary>
        /// 医院ID
        /// </summary>
        [DataMember]
        public int hospitalId { get; set; }

        /// <summary>
        /// 医师类型
        /// 0.专属医生
        /// 1.合作医生
        /// </summary>
        [DataMember(Name = "type")]
        public int doctorType { get; set; }

        /// <summary>
        /// 0表示非村医，1表示村医
        /// </summary>
        [DataMember]
        public int isVillage { get; set; }

        /// <summary>
        /// 是否可以查看一次不良反应
        /// </summary>
        [DataMember]
        public int isAnalyzesReport { get; set; }

        /// <summary>
        /// 门诊药品供方编码
        /// </summary>
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// 门诊药品供方名称
        /// </summary>
        [DataMember]
        public string storeName { get; set; }

        /// <summary>
        /// 当日排班序号
        /// </summary>
        [DataMember]
        public int scheduleNum { get; set; }

        /// <summary>
        /// 是否签约(0,未签约, 1 已签约,2 处理中)
        /// </summary>
        [DataMember]
        public int isSchedu { get; set; }

        /// <summary>
        /// 是否申请过签约(0,未申请, 1 已申请)
        /// </summary>
        [DataMember]
        public int signApplyStatus { get; set; }

        /// <summary>
        /// 配送地址
        /// </summary>
        [DataMember]
        public string dispatchAddr { get; set; }

        /// <summary>
        /// 医生类别（0专属 1合作 2专属外聘）
        /// </summary>
        [DataMember]
        public int jobType { get; set; }

        /// <summary>
        /// Drives loginTypeString. Only 0 to 3 have a label there, so any other value shows as an
        /// empty text.
        /// </summary>
        [DataMember]
        public int loginType { get; set; }

        [DataMember]
        public int preWay { get; set; }

        /// <summary>
        /// Has no [DataMember] and no setter, so it is never sent or read. It is derived from
        /// loginType on each access.
        /// </summary>
        public string loginTypeString
        {
            get
            {
                // Starts empty so that a loginType outside 0 to 3 returns "" rather than a stale
                // or default label.
                string result = "";
                switch (loginType)
                {
                    case 0:
                        result = "账号密码验证";
                        break;
                    case 1:
                        result = "指纹验证";
                        break;
                    case 2:
                        result = "人脸验证";
                        break;
                    case 3:
                        result = "人脸加指纹验证";
                        break;
                }
                return result;
            }
        }
        /// <summary>
        /// 药师指纹文件
        /// </summary>
        public List<FingerVO> fingers;

        /// <summary>
        /// 是否为合作医生
        /// </summary>
        /// <returns>true: 合作医生, false: 其他</returns>
        public bool IsCooperateDoctor()
        {
            // Both conditions must hold. jobType 1 or 2 alone is not enough: jobType 2 with
            // doctorType 0 returns false. doctorType is filled from the wire member "type", not
            // "doctorType".
            if (jobType == 2 || jobType == 1)
            {
                if (doctorType == 1)
                {
                    return true;
                }
            }
            // Covers jobType 0 and any other value, whatever doctorType holds.
            return false;
        }

        /// <summary>
        /// 指纹注册编号
        /// </summary>
        public string fingerCode = "";

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string version = "";

        /// <summary>
        /// 大医账户的token
        /// </summary>
        public string dytoken = "";

        /// <summary>
        /// 临时服务通知公告的url
        /// </summary>
        public string serviceNoticeUrl = "";
    }
}
