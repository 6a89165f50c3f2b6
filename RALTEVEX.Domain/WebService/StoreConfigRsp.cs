/*
 * Holds one site dictionary entry, an ID, name, parent ID, key, value and remark, and Clone copies
 * it through a data contract serializer round trip in memory.
 */
namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    using System;
    using System.IO;

    /// <summary>
    /// 站点字典返回 
    /// </summary>
    [Serializable]
    [DataContract]
    public class StoreConfigRsp
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public long id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// 上级ID
        /// </summary>
        [DataMember]
        public long supId { get; set; }

        /// <summary>
        /// KEY
        /// </summary>
        [DataMember]
        public string key { get; set; }

        /// <summary>
        /// VALUE
        /// </summary>
        [DataMember]
        public string value { get; set; }

        /// <summary>
        /// 备注说明
        /// </summary>
        [DataMember]
        public string remark { get; set; }


        public object Clone()
        {
            MemoryStream stream = new MemoryStream();
            // Using GetType rather than the declared class lets a derived instance come back as
            // its own type.
            DataContractSerializer serializer = new DataContractSerializer(GetType());
            serializer.WriteObject(stream, this);
            // Rewinding is required because WriteObject leaves the stream at its end, where
            // ReadObject would find no data.
            stream.Seek(0, SeekOrigin.Begin);
            object dateTest = serializer.ReadObject(stream);
            stream.Close();

            return dateTest;
        }

    }
}
