/*
 * Data contract holding a user ID, a business ID, an integer data type and a time string, with no
 * logic.
 */
namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    [DataContract]
    public class MyFans
    {
        [DataMember]
        public long userId { set; get; }

        [DataMember]
        public long busiId { set; get; }

        [DataMember]
        public int dataType { set; get; }

        [DataMember]
        public string time { set; get; }
    }
}
