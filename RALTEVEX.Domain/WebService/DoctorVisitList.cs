/*
 * Wraps a list of DoctorVisit records with an integer count, as a data contract.
 */
namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// 用户上传档案列表
    /// </summary>
    [DataContract]
    public class DoctorVisitList
    {
        [DataMember]
        public List<DoctorVisit> result { set; get; }

        [DataMember]
        public int num { set; get; }
    }
}
