/*
 * Data contract describing one drug line for display, with text fields for naming, packaging and
 * approval details, plus an integer count and a double unit price.
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// count and unitPrice are kept separately and no line total is computed here. unitPrice is a
    /// double, so totals built from it can drift; for example, 0.1 + 0.2 gives 0.30000000000000004.
    /// </summary>
    [DataContract]
    public class JSDrugInfo
    {
        //药品ID
        [DataMember]
        public long id { get; set; }

        //药品名
        [DataMember]
        public String cnName { get; set; }

        //规格
        [DataMember]
        public String specification { get; set; }
        
        //生产公司
        [DataMember]
        public String companyName { get; set; }

       // 药品数量
        [DataMember]
        public int count { get; set; }

        //图片URL
        [DataMember]
        public String pictureUrl { get; set; }

        //药品单价
        [DataMember]
        public double unitPrice { get; set; }

       // 处方药类型1为处方药，2为甲类非处方药，3为乙类非处方药
        [DataMember]
        public int otc { get; set; }

        //剂型
        [DataMember]
        public String dosage { get; set; }

        //批准文章
        [DataMember]
        public String apprcode { get; set; }

        //规格单位
        [DataMember]
        public String unit { get; set; }
    }
}
