/*
 * Request and reply contracts for the doctorDelay call that DisapatcherDataService makes.
 */
using System.Runtime.Serialization;

namespace BusinessModule.WebService
{
    [DataContract]
    public class GetDoctorDistinguishParam
    {
        [DataMember]
        public string account { get; set; }
    }
    /// <summary>
    /// DisapatcherDataService.GetDoctorDistinguish reads only jobType from this reply and copies it
    /// to the caller's ref argument.
    /// </summary>
    [DataContract]
    public class DoctorDistinguishVo
    {
        /// <summary>
        /// 医师类型
        /// </summary>
        [DataMember]
        public int type { get; set; }
        /// <summary>
        /// 科织ID
        /// </summary>
        [DataMember]
        public int deptId { get; set; }
        /// <summary>
        /// 药师级别
        /// </summary>
        [DataMember]
        public int level { get; set; }
        /// <summary>
        /// 药师类型
        /// </summary>
        [DataMember]
        public int jobType { get; set; }
    }
}
