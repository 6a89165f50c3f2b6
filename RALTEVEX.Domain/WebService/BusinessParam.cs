/*
 * A data-contract request for doctor-side business queries. The attributes make
 * DataContractSerializer-based serializers write each property under its own name, so renaming a
 * property changes the field name on the wire. Unset numbers go out as 0 and unset strings as
 * null.
 */
namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 业务查询参数对象
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class BusinessParam
    {
        /// <summary>
        /// 医生登录token
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tokenId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string appUserId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pharname { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int type { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int sign { get; set; }
        /// <summary>
        /// dateId, ticketId, apptId and couponId are 64-bit, so IDs above int.MaxValue fit.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long dateId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int busiType { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long ticketId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long apptId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long couponId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string couponCode { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int consultType { get; set; }
    }
}
