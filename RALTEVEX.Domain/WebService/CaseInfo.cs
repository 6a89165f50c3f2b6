using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 病历信息
    /// </summary>
    [DataContract]
   public class CaseInfo
    {
        /// <summary>
        /// Patient id. The lowercase member names are the wire keys, so renaming any of them
        /// changes the contract.
        /// </summary>
        [DataMember]
        public long id{get;set;}

        /// <summary>
        /// 身份证
        /// </summary>
        [DataMember]
        public string identity { get; set; }

        /// <summary>
        /// 就诊人姓名
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// 性别(female/male)
        /// </summary>
        [DataMember]
        public int gender { get; set; }

        /// <summary>
        /// 年龄
        /// </summary>
        [DataMember]
        public int age { get; set; }
        /// <summary>
        /// Not a DataMember, so it is computed on read and never serialized.
        /// </summary>
        public int displayAge
        {
            get
            {
                // Integer division treats age as months and truncates: 30 gives 2, and 11 gives 0.
                return age / 12;
            }
        }

        //民族
        [DataMember]
        public String nation { get; set; }

        /// <summary>
        /// 血型
        /// </summary>
        [DataMember]
        public string bloodType { get; set; }

        /// <summary>
        /// 婚姻
        /// </summary>
        [DataMember]
        public string marriage { get; set; }


        /// <summary>
        /// 职业
        /// </summary>
        [DataMember]
        public string career { get; set; }


        /// <summary>
        /// 电话
        /// </summary>
        [DataMember]
        public string phone { get; set; }

        /// <summary>
        /// 药物过敏
        /// </summary>
        [DataMember]
        public String ywgm { get; set; }


        /// <summary>
        /// 既往病史
        /// </summary>
        [DataMember]
        public String jwbs { get; set; }


        /// <summary>
        /// 家族史
        /// </summary>
        [DataMember]
        public string jzs { get; set; }


        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string address { get; set; }


    }
}
