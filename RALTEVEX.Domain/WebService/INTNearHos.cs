namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 附近医院
    /// </summary>
    [DataContract]
    public class INTNearHos
    {
        /// <summary>
        /// 医院图片
        /// </summary>
        [DataMember]
        public string titlePic { set; get; }

        /// <summary>
        /// 中文名
        /// </summary>
        [DataMember]
        public string cnName { set; get; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string addr { set; get; }

        /// <summary>
        /// 等级
        /// </summary>
        [DataMember]
        public int grade { set; get; }

        /// <summary>
        /// 挂号
        /// </summary>
        [DataMember]
        public int apot { set; get; }

        /// <summary>
        /// 报告
        /// </summary>
        [DataMember]
        public int report { set; get; }

        /// <summary>
        /// 体检
        /// </summary>
        [DataMember]
        public int physical { set; get; }

        /// <summary>
        /// 还柜
        /// </summary>
        [DataMember]
        public int shuttle { set; get; }

        /// <summary>
        /// 经度
        /// </summary>
        [DataMember]
        public double longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        [DataMember]
        public double latitude { get; set; }

        /// <summary>
        /// 距离
        /// </summary>
        [DataMember]
        public double distance { get; set; }
    }
}
