namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 处方限量药品Vo
    /// </summary>
    [DataContract]
    public class RestrictedDrug
    {
        /// <summary>
        /// 药品ID
        /// </summary>
        [DataMember]
        public long drugId { get; set; }

        /// <summary>
        /// 限量
        /// </summary>
        [DataMember]
        public int limitedNum { get; set; }
    }
}
