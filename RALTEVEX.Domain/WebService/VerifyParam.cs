/*
 * Account and password pair sent to check an account; both members serialize under their property
 * names.
 */
namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 校验账号参数对象
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class VerifyParam
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string account { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string password { get; set; }
    }
}
