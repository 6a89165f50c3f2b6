using System;
using System.Collections.Generic;
using Common;
using Common.Tools;
using System.Security.Cryptography;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using BusinessModule.WebService;
using System.Runtime.Serialization;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain;
using RALTEVEX.Tools;

namespace RALTEVEX.Trade.OldWebService
{
    /// <summary>
    /// DataContract serialization writes only the [DataMember] properties, under their exact names.
    /// The lower-case property names are therefore the wire field names, and renaming one changes
    /// the payload.
    /// </summary>
    [DataContractAttribute]
    public class BravoLorDrug
    {
        /// <summary>
        /// The id is a 64-bit integer, while drugId below is a string. The two hold different
        /// values and should not be swapped.
        /// </summary>
        [DataMember]
        public Int64 id { get; set; }

        /// <summary>
        /// 药品统一标识-对应药品的PHIS_ERP编码智能审方MIRACUNGateWay --- domain
        /// </summary>
        [DataMember]
        public string drugId { get; set; }

        /// <summary>
        /// 药品名称
        /// </summary>
        [DataMember]
        public string medicineName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [DataMember]
        public string specification { get; set; }

        /// <summary>
        /// 单次用药剂量
        /// </summary>
        [DataMember]
        public string medicineAmount { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [DataMember]
        public string unit { get; set; }

        /// <summary>
        /// 批准文号
        /// </summary>
        [DataMember]
        public string approvalNo { get; set; }

        /// <summary>
        /// 共用码
        /// </summary>
        [DataMember]
        public string barcode { get; set; }

        /// <summary>
        /// 用药方式
        /// </summary>
        [DataMember]
        public string usage { get; set; }
    }

    /// <summary>
    /// The int fields in this class carry the coded values listed in their summaries. Zero is the
    /// default for an unset int, and it also means "normal" or "none" for liver, renal, allergy and
    /// sickness history. So leaving one of these fields unset sends the normal or none state.
    /// </summary>
    [DataContractAttribute]
    public class BravoLorPresInfo
    {
        /// <summary>
        /// 患者姓名
        /// </summary>
        [DataMember]
        public string patientName { get; set; }

        /// <summary>
        /// 性别：1 女  2 男
        /// </summary>
        [DataMember]
        public int patientSex { get; set; }

        /// <summary>
        /// 患者年龄
        /// </summary>
        [DataMember]
        public double patientAge { get; set; }

        /// <summary>
        /// 患者体重
        /// </summary>
        [DataMember]
        public double patientWeight { get; set; }

        /// <summary>
        /// 患者病情描述
        /// </summary>
        [DataMember]
        public string illDesc { get; set; }

        /// <summary>
        /// 过敏史 1有   0无
        /// </summary>
        [DataMember]
        public int historyOfAllergy { get; set; }

        /// <summary>
        /// 过敏史详情
        /// </summary>
        [DataMember]
        public string allergyDetail { get; set; }

        /// <summary>
        /// 病史 1有  0无
        /// </summary>
        [DataMember]
        public int historyOfSickness { get; set; }

        /// <summary>
        /// 病史详情
        /// </summary>
        [DataMember]
        public string sicknessDetail { get; set; }

        /// <summary>
        /// 肝功能 0正常 1异常
        /// </summary>
        [DataMember]
        public int liver{ get; set; }

        /// <summary>
        /// 肾功能  0正常 1异常
        /// </summary>
        [DataMember]
        public int renal { get; set; }

        /// <summary>
        ///  孕期 no无 0 before第一次给药3个月内 1 after第一次给药后1-3个月内 2 during给药期间  3 after用药后3个月
        /// </summary>
        [DataMember]
        public int pregnancy { get; set; }

        /// <summary>
        /// 初步诊断结果
        /// </summary>
        [DataMember]
        public string primaryDiagnosis { get; set; }

        /// <summary>
        /// 病史资料链接地址，多个英文逗号分隔
        /// </summary>
        [DataMember]
        public string certificateUrl { get; set; }

        /// <summary>
        /// 处方药列表
        /// </summary>
        [DataMember]
        public List<BravoLorDrug> medicines { get; set; }
    }

    /// <summary>
    /// rpStatus here uses only 2 and 3, the outpatient doctor's pass and fail codes. The pharmacist
    /// codes 6 and 7 belong to BravoLorPharAuditPres. The two sets should not be mixed.
    /// </summary>
    [DataContractAttribute]
    public class BravoLorDoctorPres //处方实体
    {
        /// <summary>
        /// 处方ID
        /// </summary>
        [DataMember]
        public Int64 id { get; set; }

        /// <summary>
        /// 初步诊断
        /// </summary>
        [DataMember]
        public string primaryDiagnosis { get; set; }

        /// <summary>
        /// 药品列表
        /// </summary>
        [DataMember]
        public List<BravoLorDrug> medicines { get; set; }

        /// <summary>
        /// 审核结果：2 门诊医师审方通过  3 门诊医师审方不通过
        /// </summary>
        [DataMember]
        public int rpStatus { get; set; }

        /// <summary>
        /// 审核不通过的原因
        /// </summary>
        [DataMember]
        public string notPassReason { get; set; }

        /// <summary>
        /// 医生登录平台账号
        /// </summary>
        [DataMember]
        public string doctorAccount { get; set; }

        /// <summary>
        /// 医生登录平台姓名
        /// </summary>
        [DataMember]
        public string doctorName { get; set; }

        /// <summary>
        /// 病史资料链接地址，多个英文逗号分隔
        /// </summary>
        [DataMember]
        public string certificateUrl { get; set; }
    }

    /// <summary>
    /// This is the pharmacist's review result for a prescription. rpStatus is 6 for pass and 7 for
    /// fail, and notPassReason goes with the fail code.
    /// </summary>
    [DataContractAttribute]
    public class BravoLorPharAuditPres
    {
        /// <summary>
        /// 处方ID
        /// </summary>
        [DataMember]
        public Int64 id { get; set; }

        /// <summary>
        /// 审核结果：6 药师审方通过  7 药师审方不通过
        /// </summary>
        [DataMember]
        public int rpStatus { get; set; }

        /// <summary>
        /// 药师登录平台账号
        /// </summary>
        [DataMember]
        public string pharmacistAccount { get; set; }

        /// <summary>
        ///  药师登录平台姓名
        /// </summary>
        [DataMember]
        public string pharmacistName { get; set; }

        /// <summary>
        /// 审核不通过的原因
        /// </summary>
        [DataMember]
        public string notPassReason { get; set; }
    }
    /// <summary>
    /// Either barcode or approvalNo identifies the drug whose instructions are being requested.
    /// Both are sent as strings.
    /// </summary>
    [DataContractAttribute]
    public class GetDrugInstructReq //查询药品说明书的请求
    {
        /// <summary>
        /// 商品码
        /// </summary>
        [DataMember]
        public string barcode { get; set; }

        /// <summary>
        /// 文号
        /// </summary>
        [DataMember]
        public string approvalNo { get; set; }
    }
    /// <summary>
    /// medicines here is a list of WxYaoFangDrug, not BravoLorDrug. busiId and bizID differ
    /// only in case, so keep them distinct when mapping.
    /// </summary>
    [DataContractAttribute]
    public class YaoFangAddPresRes //调用人和接口用的数据结构
    {
        /// <summary>
        /// 电商系统处方ID
        /// </summary>
        [DataMember]
        public string busiId { get; set; }

        /// <summary>
        /// 人和平台处方ID
        /// </summary>
        [DataMember]
        public string bizID { get; set; }

        /// <summary>
        /// 人和平台药品ID(后续需要转为onsell药品ID)
        /// </summary>
        [DataMember]
        public List<WxYaoFangDrug> medicines { get; set; }
    }

    #region 极速问诊相关

    #region 人和科技接口用的字段

    /// <summary>
    /// 人和问诊单创建的请求
    /// </summary>
    [DataContractAttribute]
    public class FastPresRequest
    {
        /// <summary>
        /// 客户openId
        /// </summary>
        [DataMember]
        public string openId { get; set; }

        /// <summary>
        /// 问诊单id
        /// </summary>
        [DataMember]
        public Int64 busiId { get; set; }

        /// <summary>
        /// 客户姓名
        /// </summary>
        [DataMember]
        public string custName { get; set; }
    }

    /// <summary>
    /// 人和问诊单状态更新的请求
    /// </summary>
    [DataContractAttribute]
    public class FastPresUpdateRequest
    {
        /// <summary>
        /// 问诊单id
        /// </summary>
        [DataMember]
        public string busiId { get; set; }

        /// <summary>
        /// 问诊单状态:
        ///2 药师审核中
        ///3 药师审核通过
        ///4 药师审核不通过
        ///5 问诊单已抢单
        ///6 问诊单已放回
        /// </summary>
        [DataMember]
        public int status { get; set; }

        /// <summary>
        /// 药师账号
        /// </summary>
        [DataMember]
        public string pharmAcct { get; set; }

        /// <summary>
        /// 药师姓名
        /// </summary>
        [DataMember]
        public string pharmName { get; set; }


        /// <summary>
        /// 药师审核问诊结果,如果status为4(审核不通过),需要提供不通过的具体原因
        /// </summary>
        [DataMember]
        public string result { get; set; }


        /// <summary>
        /// 问诊单对应药品ID
        /// </summary>
        [DataMember]
        public Int64 pcBusiId { get; set; }
    }

    /// <summary>
    /// 人和药品结构
    /// </summary>
    [DataContractAttribute]
    public class FastPresDrug
    {
        /// <summary>
        /// 药品id  药品详情保存的用户ID，给我们自己看,对我们没有实际意义
        /// </summary>
        [DataMember]
        public Int64 id { get; set; }

        /// <summary>
        /// 药品统一标识-对应药品的PHIS_ERP编码,对应电商的DrugCommonID
        /// </summary>
        [DataMember]
        public Int64 drugId { get; set; }

        /// <summary>
        /// 药品名称
        /// </summary>
        [DataMember]
        public string drugName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [DataMember]
        public string spec { get; set; }

        /// <summary>
        /// 生产商
        /// </summary>
        [DataMember]
        public string drugCompay { get; set; }

        /// <summary>
        /// 药品总量
        /// </summary>
        [DataMember]
        public string drugNum { get; set; }

        /// <summary>
        /// 用法用量
        /// </summary>
        [DataMember]
        public string dosage { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [DataMember]
        public string drugUnit { get; set; }

        /// <summary>
        /// 是否是处方药 1 处方药 2非
        /// </summary>
        [DataMember]
        public int otc { get; set; }

        /// <summary>
        /// 购买的药品ID
        /// </summary>
        [DataMember]
        public Int64 onsellDrugId { get; set; }

        /// <summary>
        /// 药品出售类型 1. 零售 2. 处方药库 3. 处方药 6. 专柜
        /// </summary>
        [DataMember]
        public int saleFlag { get; set; }
    }

    /// <summary>
    /// 人和问诊单详情
    /// </summary>
    [DataContractAttribute]
    public class FastPresDetail
    {
        /// <summary>
        /// 问诊ID
        /// </summary>
        [DataMember]
        public Int64 busiId { get; set; }

        /// <summary>
        /// 处方抬头
        /// </summary>
        [DataMember]
        public string presTitle { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        [DataMember]
        public string startTime { get; set; }

        /// <summary>
        /// 标题  （1：发热，2：咳嗽，3：胃胀，4：便秘，5：头晕，6：头痛，7：感冒鼻塞，8：鼻炎，9：血压，10：血糖，11：消化，12：潮湿气重，13：驱虫，14：失眠，15：口臭，16：月经，17：面部问题，18：控油，19：减肥，20：腰痛，21：儿童用药，22：男科问题，23：皮肤科外用药，24：妇科阴道炎，25：眼科问题，26：口腔问题）
        /// </summary>
        [DataMember]
        public string syptmFlag { get; set; }

        /// <summary>
        /// 科室
        /// </summary>
        [DataMember]
        public string dpmtName { get; set; }

        /// <summary>
        /// 国码
        /// </summary>
        [DataMember]
        public string guoms { get; set; }

        /// <summary>
        /// 接诊状况描述
        /// </summary>
        [DataMember]
        public string symptom { get; set; }

        /// <summary>
        /// 客户微信
        /// </summary>
        [DataMember]
        public string account { get; set; }

        /// <summary>
        /// 客户昵称
        /// </summary>
        [DataMember]
        public string accountName { get; set; }

        [DataMember]
        public string accPic { get; set; }

        /// <summary>
        /// 药师账号-审核人的微信
        /// </summary>
        [DataMember]
        public string pharmAcct { get; set; }

        /// <summary>
        /// 药师姓名-审核人的昵称
        /// </summary>
        [DataMember]
        public string pharmName { get; set; }

        [DataMember]
        public string pharmPic { get; set; }

        /// <summary>
        /// 客户姓名
        /// </summary>
        [DataMember]
        public string custName { get; set; }

        /// <summary>
        /// 客户性别 1男 2女
        /// </summary>
        [DataMember]
        public string custSex { get; set; }

        /// <summary>
        /// 客户年龄
        /// </summary>
        [DataMember]
        public string custAge { get; set; }

        /// <summary>
        /// 客户体重
        /// </summary>
        [DataMember]
        public string weight { get; set; }

        /// <summary>
        /// 问诊单状态
        /// 1 客户新增问诊单
        /// 2 药师审核中
        /// 3 药师审核通过
        /// 4 药师审核不通过
        /// 5 问诊单已抢单
        /// 6 问诊单已放回
        /// </summary>
        [DataMember]
        public string status { get; set; }

        /// <summary>
        /// 门店所在区域分区路径，按id从大到小的顺序组装为路径字符串
        /// </summary>
        [DataMember]
        public string storeRegionRouting { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [DataMember]
        public string storeName { get; set; }

        /// <summary>
        /// 链ID
        /// </summary>
        [DataMember]
        public Int64 chainId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public Int64 storeId { get; set; }


        /// <summary>
        /// 诊单类型 0：电话问诊单，1：极速问诊单，2：直接购药单
        /// </summary>
        [DataMember]
        public int type { get; set; }

        /// <summary>
        /// 处方药品列表
        /// </summary>
        [DataMember]
        public List<FastPresDrug> drugs { get; set; }
    }

    /// <summary>
    /// 药师审核参数
    /// </summary>
    [DataContractAttribute]
    public class FastPresAuthParam
    {
        /// <summary>
        /// 问诊ID
        /// </summary>
        [DataMember]
        public Int64 busiId { get; set; }

        /// <summary>
        /// 审核意见
        /// </summary>
        [DataMember]
        public string result { get; set; }

        /// <summary>
        /// 药师审核结果
        /// </summary>
        [DataMember]
        public int status { get; set; }

        /// <summary>
        /// 药师账号
        /// </summary>
        [DataMember]
        public string account { get; set; }

        /// <summary>
        /// 药师姓名
        /// </summary>
        [DataMember]
        public string accountName { get; set; }

        /// <summary>
        /// 处方药品参数
        /// </summary>
        [DataMember]
        public List<FastPresAuthDrugParam> drugs { get; set; }
    }

    /// <summary>
    /// 药师审核药品参数
    /// </summary>
    [DataContractAttribute]
    public class FastPresAuthDrugParam
    {
        /// <summary>
        /// 药品ID
        /// </summary>
        [DataMember]
        public Int64 id { get; set; }

        /// <summary>
        /// 处方ID
        /// </summary>
        [DataMember]
        public Int64 busiId { get; set; }

        /// <summary>
        /// 药品数量
        /// </summary>
        [DataMember]
        public double drugNum { get; set; }

        /// <summary>
        /// 用法用量
        /// </summary>
        [DataMember]
        public string dosage { get; set; }

        /// <summary>
        /// 用量单位
        /// </summary>
        [DataMember]
        public string drugUnit { get; set; }
    }

    #endregion

    #endregion
}
