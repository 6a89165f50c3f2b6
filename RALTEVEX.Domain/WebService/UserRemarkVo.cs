namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 会员服务药师备注
    /// </summary>
    [DataContract]
    public class UserRemarkVo
    {
        /// <summary>
        /// 药师服务记录
        /// </summary>
        [DataMember]
        public string remark { set; get; }

        /// <summary>
        /// 药师姓名
        /// </summary>
        [DataMember]
        public string doctorName { set; get; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public string time { set; get; }
    }
}
