using System.Runtime.Serialization;

namespace FingerCollect
{
    /// <summary>
    /// 用户登录
    /// </summary>
    [DataContract]
    public class LoginParam
    {
        /// <summary>
        /// 账户
        /// </summary>
        [DataMember]
        public string account { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [DataMember]
        public string password { get; set; }
        /// <summary>
        /// 登录IP
        /// </summary>
        [DataMember]
        public string ip { get; set; }

        /// <summary>
        /// A DataContract type serializes only members marked DataMember, and by member name;
        /// renaming a property changes the wire name unless Name is set.
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }
    }

    /// <summary>
    /// 医生信息
    /// </summary>
    [DataContract]
    public class Doctor
    {
        /// <summary>
        /// 账户
        /// </summary>
        [DataMember]
        public string account { get; set; }
        /// <summary>
        /// 全名
        /// </summary>
        [DataMember]
        public string fullName { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        [DataMember]
        public string avatar { get; set; }
        /// <summary>
        /// 职称
        /// </summary>
        [DataMember]
        public string title { get; set; }
        /// <summary>
        /// 职称Id
        /// </summary>
        [DataMember]
        public string titleId { get; set; }
        /// <summary>
        /// 职称名
        /// </summary>
        [DataMember]
        public string dpmtName { get; set; }
        /// <summary>
        /// 登录Id
        /// </summary>
        [DataMember]
        public string loginId { get; set; }
        /// <summary>
        /// 中文名
        /// </summary>
        [DataMember]
        public string cnName { get; set; }
        /// <summary>
        /// 医院Id
        /// </summary>
        [DataMember]
        public int hospitalId { get; set; }
        /// <summary>
        /// 是否是村卫生室医生：false-乡镇医院  true-村卫生室
        /// </summary>
        [DataMember]
        public int isVillage { get; set; }
        /// <summary>
        /// 村卫生室Id
        /// </summary>
        [DataMember]
        public long storeId { get; set; }
        /// <summary>
        /// 村卫生室名
        /// </summary>
        [DataMember]
        public string storeName { get; set; }
        /// <summary>
        /// 排号数量 0 - 未排号
        /// </summary>
        [DataMember]
        public int scheduleNum { get; set; }
        /// <summary>
        /// 是否需要排班: 1- 需要 0-不需要
        /// </summary>
        [DataMember]
        public int isSchedu { get; set; }
        /// <summary>
        /// 服务端类型 3:SS3
        /// </summary>
        [DataMember]
        public int serverType = 3;
        /// <summary>
        /// 能否个性签名 1- 可以 0 - 不可以
        /// </summary>
        [DataMember]
        public int signable = 1;
        /// <summary>
        /// 登录密码
        /// </summary>
        public string password = "";
    }
}
