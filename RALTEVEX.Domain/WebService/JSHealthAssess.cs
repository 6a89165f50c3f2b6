namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 健康测试对象
    /// </summary>
    public class JSHealthAssess
    {
        /// <summary>
        /// 签名TOKEN
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public long userId { get; set; }

        /// <summary>
        /// 账号ID
        /// </summary>
        [DataMember]
        public string doctorAcct { get; set; }

        /// <summary>
        /// 测试类型
        /// </summary>
        [DataMember]
        public int asmtType { get; set; }

        /// <summary>
        /// 测试次数
        /// </summary>
        [DataMember]
        public string asmtUnit { get; set; }

        /// <summary>
        /// 指标Tag
        /// </summary>
        [DataMember]
        public string indexTag { get; set; }

        /// <summary>
        /// 指标颜色 1红 2黄 3绿 4蓝 5黑
        /// </summary>
        [DataMember]
        public int indexColor { get; set; }

        /// <summary>
        /// 百分数阈值
        /// </summary>
        [DataMember]
        public int indexGrade { get; set; }

        /// <summary>
        /// 结果标题
        /// </summary>
        [DataMember]
        public string resultTitle { get; set; }

        /// <summary>
        /// 结果内容
        /// </summary>
        [DataMember]
        public string resultCtnt { get; set; }

        /// <summary>
        /// 明细标题
        /// </summary>
        [DataMember]
        public string detailTitle { get; set; }

        /// <summary>
        /// 明细内容
        /// </summary>
        [DataMember]
        public string detailCtnt { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public string createTime { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        [DataMember]
        public string fullName { get; set; }

        /// <summary>
        /// 测试类型
        /// </summary>
        [DataMember]
        public string asmtName { get; set; }

        /// <summary>
        /// 医师姓名
        /// </summary>
        [DataMember]
        public string doctorName { get; set; }
    }
}
