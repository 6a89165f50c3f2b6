/*
 * Data contract for a store as shown on the home page, holding names, phone numbers, sale and mall
 * flags, the chain ID and the region, plus a Clone that copies it through the data contract
 * serializer.
 */
namespace RALTEVEX.Domain.WebService
{
    using System.IO;
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// 首页看到的门店
    /// </summary>
    [DataContract, Serializable]
    public class PcStore
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        [DataMember]
        public string storeName { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string storeAddr { get; set; }

        /// <summary>
        /// 连锁名称
        /// </summary>
        [DataMember]
        public string orgName { get; set; }

        /// <summary>
        /// 门店客服电话
        /// </summary>
        [DataMember]
        public string telPhone { get; set; }

        /// <summary>
        /// 门店电话
        /// </summary>
        [DataMember]
        public string tel { get; set; }

        /// <summary>
        /// 门店上下柜
        /// 0：下柜 1：上柜
        /// </summary>
        [DataMember]
        public int saleFlag { get; set; }

        /// <summary>
        /// 连锁ID
        /// </summary>
        [DataMember]
        public long chainId { get; set; }

        /// <summary>
        /// 是否健康商城
        /// </summary>
        [DataMember]
        public int isHealthMall { get; set; }

        /// <summary>
        /// 门店区域
        /// </summary>
        [DataMember]
        public string storeRegionRouting { get; set; }

        /// <summary>
        /// Deep copy made by serializing into memory and reading back; only [DataMember] members
        /// are carried, which here covers every property. The class does not declare ICloneable, so
        /// callers reach this through PcStore itself and cast the object result.
        /// </summary>
        public object Clone()
        {
            MemoryStream stream = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(GetType());
            serializer.WriteObject(stream, this);
            // Rewind before reading, or ReadObject starts at the end of the written data.
            stream.Seek(0, SeekOrigin.Begin);
            object copyData = serializer.ReadObject(stream);
            stream.Close();
            return copyData;
        }
    }
}
