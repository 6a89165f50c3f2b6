/*
 * A data-contract request for doctor login. It carries the account, password, token, client
 * version and network address fields. Property names are the serialized member names, so they must
 * match what the service expects, and any property left unset is sent as null.
 */
namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 医生登录参数对象
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class LoginParam
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string account { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string password { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string fingerNo { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ip { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tokenId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string version { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string networkIp { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string networkAddr { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string networkName { get; set; }
    }
}
