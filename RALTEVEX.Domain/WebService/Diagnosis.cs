/*
 * Carries a symptom diagnosis record through the data contract serializer and offers two
 * operations on it: Clone makes an independent copy by serializing and deserializing through
 * memory, and UpdateByRemote merges a remote record into a matching local one, rebuilding the
 * pinyin search fields from the remote name when needed.
 */
namespace RALTEVEX.Domain.WebService
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using global::Common.Tools;

    /// <summary>
    /// 症状诊断
    /// </summary>
    [DataContract, Serializable]
    public class Diagnosis : ICloneable
    {
        /// <summary>
        /// 编号
        /// </summary>
        [DataMember]
        public string id { set; get; }

        /// <summary>
        /// 编码
        /// </summary>
        [DataMember]
        public string code { set; get; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string name { set; get; }

        /// <summary>
        /// 索引 
        /// </summary>
        [DataMember]
        public string pinyin { set; get; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [DataMember]
        public string updateTime { get; set; }

        /// <summary>
        /// 字拼音
        /// </summary>
        [DataMember]
        public string allspell { set; get; }

        /// <summary>
        /// 备注信息
        /// </summary>
        [DataMember]
        public string remark { set; get; }

        /// <summary>
        /// 性别标识
        /// 0: 对女性无影响 1:男性专用; 2: 女性专用
        /// </summary>
        [DataMember]
        public int sex { set; get; }

        #region ICloneable 成员

        /// <summary>
        /// Deep copy by round trip: only [DataMember] members are carried over, which here is every
        /// property, and the result is a new Diagnosis returned as object for the caller to cast.
        /// </summary>
        public object Clone()
        {
            MemoryStream stream = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(GetType());
            serializer.WriteObject(stream, this);
            // Rewind so ReadObject starts at the beginning of what WriteObject just wrote; without
            // it the read starts at the end of the stream.
            stream.Seek(0, SeekOrigin.Begin);
            object copyData = serializer.ReadObject(stream);
            stream.Close();
            return copyData;
        }

        #endregion

        #region update

        /// <summary>
        /// Both arguments are dereferenced at once, so neither may be null; it returns false and
        /// changes nothing unless id and code both match.
        /// </summary>
        public static bool UpdateByRemote(Diagnosis local, Diagnosis remote)
        {
            if (local.id == remote.id && local.code == remote.code)
            {
                // 拼音
                if (!string.IsNullOrEmpty(remote.pinyin))
                {
                    if (local.pinyin != remote.pinyin)
                    {
                        local.pinyin = remote.pinyin;
                    }
                }
                else if (string.IsNullOrEmpty(local.pinyin) || local.name != remote.name)
                {
                    // With no remote pinyin, initials are rebuilt from the remote name only when
                    // the local record has none or the name has changed.
                    local.pinyin = PinyingHelper.GetInitials(remote.name);
                }

                // 全拼音
                if (string.IsNullOrEmpty(local.allspell) || local.name != remote.name)
                {
                    // remote.allspell is never read; the full spelling is always derived from
                    // remote.name.
                    local.allspell = PinyingHelper.GetAllSpell(remote.name);
                }

                // The name is copied only after the pinyin and allspell checks, because they need
                // the old local name to detect a change.
                if (local.name != remote.name)
                {
                    local.name = remote.name;
                }

                if (local.updateTime != remote.updateTime)
                {
                    local.updateTime = remote.updateTime;
                }

                if (local.sex != remote.sex)
                {
                    local.sex = remote.sex;
                }

                if (local.remark != remote.remark)
                {
                    local.remark = remote.remark;
                }

                return true;
            }

            return false;
        }

        #endregion
    }
}
