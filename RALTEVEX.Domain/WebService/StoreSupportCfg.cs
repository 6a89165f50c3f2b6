/*
 * Data contract that lists a store's supported consultation codes as strings, with a
 * virtualChainId that is 0 when absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
    public class StoreSupportCfg
    {
        /// <summary>
        /// 药店支持的问诊问方式
        /// 0航信问诊平台
        /// </summary>
        [DataMember]
        public List<string> codeList { get; set; }

        /// <summary>
        /// 虚拟连锁ID
        /// </summary>
        [DataMember]
        public long virtualChainId { get; set; }

    }
}
