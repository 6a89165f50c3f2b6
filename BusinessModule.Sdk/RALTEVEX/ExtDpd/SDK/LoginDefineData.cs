/*
 * Holds the version and local IP that become each face comparison's request JSON.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.ExtDpd.SDK
{
    [DataContract]
    public class LoginDefineData
    {
        [DataMember]
        public string version;

        [DataMember]
        public string ip;
    }
}
