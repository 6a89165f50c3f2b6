/*
 * Data contract that links a business id to its signStatus integer. The allowed values are listed
 * on the property, but nothing here rejects other numbers.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
     [DataContract]
    public   class BusiSignVo
    {

         /// <summary>
         /// 业务ID
         /// </summary>
         [DataMember]
         public long busiId { get; set; }

         /// <summary>
         /// 业务处方状态(0:未签名;1:已签名;2:已退回;3:商家打印;4:已上传;5:互联网医院开方未确认)
         /// </summary>
         [DataMember]
         public int signStatus { get; set; }
    }
}
