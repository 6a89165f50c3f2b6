namespace RALTEVEX.Domain.WebService
{
    using System.IO;
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// 门店信息
    /// </summary>
    [DataContract, Serializable]
    public class Store
    {
        /// <summary>
        /// This one field backs both storeid and storeId, so the two names always read the same
        /// value.
        /// </summary>
        private long _storeId = 0;

        /// <summary>
        /// 门店Id
        /// </summary>
        [DataMember]
        public long storeid
        {
            // Both spellings are data members. A payload carrying either name fills the store id.
            get { return _storeId; }
            set { _storeId = value; }
        }

        /// <summary>
        /// 门店Id
        /// </summary>
        [DataMember]
        public long storeId
        {
            // If a payload carries both names, the one the serializer reads last overwrites the
            // other. When serialized, the same id is written under both names.
            get { return _storeId; }
            set { _storeId = value; }
        }

        /// <summary>
        /// 所属连锁Id
        /// </summary>
        [DataMember]
        public long chainId { get; set; }

        /// <summary>
        /// 上下柜
        /// 0下柜1上柜
        /// </summary>
        [DataMember]
        public int saleFlag { get; set; }

        /// <summary>
        /// 门店类型
        /// 0 OTC门店
        /// 1 处方门店
        /// </summary>
        [DataMember]
        public int storeType { get; set; }

        /// <summary>
        /// 付款方式
        /// queue首付
        /// wholeAtFirst从开始倒扣
        /// wholeAtLast 完成才扣
        /// partAtLast  部分计费在服务结束后扣除
        /// </summary>
        [DataMember]
        public int payType { get; set; }

        /// <summary>
        /// 是否健康商城
        /// </summary>
        [DataMember]
        public int isHealthMall { get; set; }

        /// <summary>
        /// 门店显示名称
        /// </summary>
        [DataMember]
        public string cnName { get; set; }

        /// <summary>
        /// 门店地址
        /// </summary>
        [DataMember]
        public string addr { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        [DataMember]
        public string longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        [DataMember]
        public string latitude { get; set; }

        /// <summary>
        /// 开关门
        /// 0打烊1营业
        /// </summary>
        [DataMember]
        public int serviceStatus { get; set; }

        /// <summary>
        /// 类型
        /// 0 视频
        /// 1 图文
        /// 2 电话
        /// </summary>
        [DataMember]
        public int type { get; set; }

        /// <summary>
        /// 距离
        /// </summary>
        [DataMember]
        public double distance { get; set; }

        /// <summary>
        /// Makes a deep copy by a DataContractSerializer round trip. Only DataMember properties
        /// survive. It returns object, so callers must cast. Store does not declare ICloneable.
        /// </summary>
        public object Clone()
        {
            MemoryStream stream = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(GetType());
            serializer.WriteObject(stream, this);
            // Rewinds the stream so ReadObject starts at the first written byte. Without this it
            // would read at the end of the stream and fail.
            stream.Seek(0, SeekOrigin.Begin);
            object copyData = serializer.ReadObject(stream);
            stream.Close();
            return copyData;
        }
    }
}
