/*
 * Holds a prescription template and deep-copies it by writing each data member to memory with a
 * data contract serializer and reading it back.
 */
namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System;
    using System.IO;

    /// <summary>
    /// 处方模板Vo
    /// </summary>
    [Serializable]
    [DataContract]
    public class PresTemplateVo : ICloneable
    {
        /// <summary>
        /// 模板ID
        /// </summary>
        [DataMember]
        public long templateId { get; set; }

        /// <summary>
        /// 初始化诊断ID
        /// </summary>
        [DataMember]
        public long initId { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        [DataMember]
        public string templateName { get; set; }

        /// <summary>
        /// 模板药品名称集合
        /// </summary>
        [DataMember]
        public List<string> drugName { get; set; }

        public object Clone()
        {
            MemoryStream stream = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(GetType());
            // Serializing the runtime type gives the copy its own drugName list, so edits to
            // either list leave the other untouched.
            serializer.WriteObject(stream, this);
            // Rewind, since writing leaves the position at the end and reading from there would
            // fail.
            stream.Seek(0, SeekOrigin.Begin);
            object dateTest = serializer.ReadObject(stream);
            stream.Close();

            return dateTest;
        }
    }
}
