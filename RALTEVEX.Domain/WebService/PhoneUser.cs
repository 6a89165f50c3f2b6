/*
 * Holds one user's profile, contract, health and location data as a [DataContract] that can also
 * be binary-serialized. Properties marked [DataMember] take part in data-contract serialization.
 * The plain public fields, such as isBaned, userFlag, the coordinates and the store and revisit
 * ids, do not, though binary serialization still carries them. Clone makes an independent copy by
 * writing the whole object to memory and reading it back. IsZenvobex classifies the user by the
 * text of the nickname.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 用户信息
    /// </summary>
    [Serializable]
    [DataContract]
    public class PhoneUser : ICloneable, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 是否被封杀
        /// </summary>
        public bool isBaned = false;
        /// <summary>
        /// userid and userId are separate members. Data-contract names are case-sensitive, so each
        /// is written under its own name.
        /// </summary>
        [DataMember]
        public string userid { get; set; }//用户编码
        [DataMember]
        public string userId { get; set; } 
        [DataMember]
        public string nickName { get; set; }//用户昵称
        [DataMember]
        public string userName { get; set; }// 用户姓名
        [DataMember]
        public string sex { get; set; }//1男2女9其他
        [DataMember]
        public string age { get; set; }
        [DataMember]
        public int height { get; set; } // 身高
        [DataMember]
        public int weight { get; set; }  // 体重
        [DataMember]
        public string manxb { get; set; } // 满蜂险部 ：1是已购，空  否
        [DataMember]
        public string guoms { get; set; }  // 国寿门市 ：1是已购，空  否
        [DataMember]
        public string avatar { get; set; } 
        [DataMember]
        public string birthday { get; set; } // 生日
        [DataMember]
        public int status { get; set; }  // 合同状态
        [DataMember]
        public string startTime { get; set; } // 合同起止时间
        [DataMember]
        public long signId { get; set; } 
        [DataMember]
        public string phoneNum { get; set; } // 用户手机
        [DataMember]
        public string tagInfo { get; set; } 
        [DataMember]
        public string remarks { get; set; }
        [DataMember]
        public string smokeYear { get; set; } //吸烟频率0.5-3
        [DataMember]
        public string drinkRate { get; set; }//饮酒频率 1少量来访，偶尔, 2中等量饮酒，2-4次/月，3大量饮酒
        [DataMember]
        public int bloodType { get; set; } //： 血型1a2b3ab4o5rh6其他

        [DataMember]
        public int married { get; set; } //1未婚2已婚3丧偶4其他9离婚
        [DataMember]
        public string tokenId { get; set; }
        [DataMember]
        public string appKey { get; set; }
        [DataMember]
        public string flegId { get; set; }
        [DataMember]
        public long contractId { get; set; }
        [DataMember]
        public string contractCode { get; set; }
        [DataMember]
        public string contractName { get; set; }// 险种名称，分号分隔
        [DataMember]
        public string checkItem { get; set; }// 体检报告分项提示
        [DataMember]
        public int surplusDay { get; set; }
        [DataMember]
        public int consCount { get; set; }
        [DataMember]
        public int doorCount { get; set; }
        [DataMember]
        public int recomCount { get; set; }
        [DataMember]
        public int asseCount { get; set; }
        [DataMember]
        public int serviceTimes { get; set; } //上门次数?
        [DataMember]
        public string ruralNo { get; set; } //新型农村养老保险号
        [DataMember]
        public string socialNo { get; set; }//城市养老保险扣
        [DataMember]
        public string identityCard { get; set; }//身份编号
        [DataMember]
        public string account { get; set; }
        /// <summary>
        /// 推荐  是不是推荐的人 1是 0不是
        /// </summary>
        public string userFlag = "";
        [DataMember]
        public string createDate { get; set; }
        [DataMember]
        public string addr { get; set; }
        /// <summary>
        /// These fields lack [DataMember], so a data-contract round trip drops them. That
        /// serializer builds objects without running field initializers, so they come back null
        /// rather than "". Clone keeps their values because BinaryFormatter includes every field.
        /// </summary>
        public string longitude = "";
        public string latitude = "";
        public string address = "";
        /// <summary>
        /// storeId and revisitId start at -1 when built with new. For the same reason, they read 0
        /// after data-contract deserialization.
        /// </summary>
        public long storeId = -1;
        public long revisitId = -1;

        /// <summary>
        /// userAlrg科属用户过敏源 
        /// </summary>
        [DataMember]
        public List<UserAlrg> userAlrg { get; set; } 
        /// <summary>
        /// userDiseaseHistory科属自述疾病史
        /// </summary>
        [DataMember]
        public List<UserDiseaseHistory> userDiseaHistList { get; set; }
        

        /// <summary>
        /// Returns true when "XF_1001_" appears anywhere in the nickname. The null check comes
        /// first because Contains on a null nickName would throw. The match is ordinal and
        /// case-sensitive, so "XF_1001_abc" gives true and "xf_1001_abc" gives false.
        /// </summary>
        public bool IsZenvobex()
        {
            return nickName != null && nickName.Contains("XF_1001_");
        }

        #region ICloneable 成员

        public object Clone()
        {
            System.IO.MemoryStream memStream = new System.IO.MemoryStream();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter objBinaryFormatter =
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // BinaryFormatter copies every field, public or private, data member or not, so the
            // clone is fully deep. The PropertyChanged handlers are not copied, so the clone
            // starts with none. UserAlrg and UserDiseaseHistory must also be serializable, or this call throws.
            objBinaryFormatter.Serialize(memStream, this);
            // Serialize leaves the position at the end of the stream. Without rewinding,
            // Deserialize would find no data and throw.
            memStream.Seek(0, System.IO.SeekOrigin.Begin);
            object o = objBinaryFormatter.Deserialize(memStream);
            memStream.Close();
            return o;
        }

        #endregion

        #region INotifyPropertyChanged 成员

        /// <summary>
        /// The field: target puts NonSerialized on the compiler-made delegate field behind the
        /// event. BinaryFormatter then skips the subscribers, which would otherwise pull the
        /// listening objects into the copy, or throw if they are not serializable.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
