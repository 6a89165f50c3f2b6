using System.Collections.Generic;
using System.Runtime.Serialization;
namespace RALTEVEX.Domain.Command
{
    #region Core_ConsultJsonReq
    /// <summary>
    /// JSON请求对象模板
    /// </summary>
    /// 注意：该类涉及跨进程传输，其命名空间定义后，禁止二次修改
    [DataContract]
    public class ConsultJsonReq<T>
    {
        ///业务类型 2 慢病管理 3线下转诊流程
        [DataMember]
        public int busiType { get; set; }

        ///子业务类型  2 慢病管理（1,创建会话获取药品信息，2 创建会话获取药品覆盖） -1，一次处方 
        [DataMember]
        public int subBusiType { get; set; } = -1;


        ///视频方式 0 普通视频  1 云视频
        [DataMember]
        public int videoChatType { get; set; }

        ///affair表患者id
        [DataMember]
        public string ftId { get; set; }
        
        ///科室Id
        [DataMember]
        public long dept_id    {get;set;}
        
        ///会员姓名
        [DataMember]
        public string custName { get; set; }
        
        ///会员身份证
        [DataMember]
        public string IDCardNo { get; set; }
        
        ///会员社保卡
        [DataMember]
        public string SSCardNo { get; set; }
        
        ///会员身份证类型
        [DataMember]
        public int cardType { get; set; }
        
        ///会员上传的身份证图片
        [DataMember]
        public string cardPicUrl { get; set; }
        
        ///性别
        [DataMember]
        public string sex { get; set; }
        
        ///年龄
        [DataMember]
        public double age { get; set; }
        
        ///体重
        [DataMember]
        public double weight { get; set; }
        
        ///电话
        [DataMember]
        public string phoneNo { get; set; }
        
        ///疾病分类编号
        [DataMember]
        public int diseaseClassifyId { get; set; }

        ///复诊会话是否审核
        [DataMember]
        public int prescriptionAuditType { get; set; }

        /// <summary>
        /// 医保业务类型： 0：无 1 门特
        /// </summary>
        [DataMember]
        public int mInsuranceType { get; set; }

        ///商店配置信息
        [DataMember]
        public Dictionary<string, string> storeConfigDic { get; set; }
        
        ///是否咨询常用药
        [DataMember]
        public string isCommonDrug { get; set; }
        
        ///常用药查询的药店组织编号
        [DataMember]
        public string commonDrugChainId { get; set; }

        /// <summary>
        /// Carries the payload for one business type; T varies per request, so its shape is set by
        /// the caller, not by busiType.
        /// </summary>
        [DataMember]
        public T busiData { get; set; }
    }
    #endregion

    #region 请求问诊名医
    /// <summary>
    /// 请求问诊名医
    /// </summary>
    [DataContract]
    public class FamousDoctorReq
    {
        /// <summary>
        /// 问诊单Id
        /// </summary>
        [DataMember]
        public long TicketID { get; set; }
    }
    #endregion

    #region 请求复诊名医
    /// <summary>
    /// 请求复诊名医
    /// </summary>
    [DataContract]
    public class RepeatDoctorReq
    {
        /// <summary>
        /// 问诊单Id
        /// </summary>
        [DataMember]
        public string code { get; set; }
    }
    #endregion

    #region  智慧药房电商业务扩展信息
    /// <summary>
    /// 智慧药房电商业务扩展信息
    /// </summary>
    [DataContract]
    public class DtpDrugModel
    {
        /// <summary>
        /// 药品Id
        /// </summary>
        [DataMember]
        public string drug_id { get; set; }
        /// <summary>
        /// 药品名称
        /// </summary>
        [DataMember]
        public string drug_name;
        /// <summary>
        /// 生产厂商
        /// </summary>
        [DataMember]
        public string drug_compay;
        /// <summary>
        /// 购买数量
        /// </summary>
        [DataMember]
        public int drug_num;
        /// <summary>
        /// 规格
        /// </summary>
        [DataMember]
        public string spec;
        /// <summary>
        /// 药品图片路径
        /// </summary>
        [DataMember]
        public string pic_path;
        /// <summary>
        /// 药品单价
        /// </summary>
        [DataMember]
        public double drug_amt;
        /// <summary>
        /// 药品单位
        /// </summary>
        [DataMember]
        public string drug_unit;
        /// <summary>
        /// 批准文号
        /// </summary>
        [DataMember]
        public string appr_number;
        /// <summary>
        /// 剂型
        /// </summary>
        [DataMember]
        public string dosage;
        /// <summary>
        /// 处方药
        /// </summary>
        [DataMember]
        public int otc;
    }
    #endregion

}
