/*
 * Serializable data contract for one disease history entry of a user: IDs, an integer type, the
 * disease name, and the diagnosis and creation times kept as strings.
 */
namespace RALTEVEX.Domain.WebService
{
    using System;
    using System.Runtime.Serialization;

    [DataContract, Serializable]
    public class UserDiseaseHistory
    {
        [DataMember]
        public long id { get; set; }

        [DataMember]
        public long userId { get; set; }

        [DataMember]
        public int type { get; set; }

        [DataMember]
        public string diseaseName { get; set; }

        [DataMember]
        public string diagnoseTime { get; set; }

        [DataMember]
        public string createTime { get; set; }
    }
}
