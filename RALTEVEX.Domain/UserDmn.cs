/*
 * Holds the single current user for the running business as a lazily created singleton. Each
 * CopyFromXxx call takes one source (phone app, mini-program customer or PC consult request). It
 * replaces the stored PhoneUser and the display properties from that source and can pass the same
 * source on to PatientDmn. ToPhoneUser then builds an outgoing PhoneUser from a clone of the
 * stored one plus the current property values, so property edits made after a copy are what gets
 * sent.
 */
using System;
using System.Threading;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;

namespace RALTEVEX.Domain
{
    /// <summary>
    /// 当前业务的用户(发起业务的手机/微信/电脑端用户)。用户资料由CopyFromXxx填入,
    /// copyToPatient为true时同一份资料也填入病人(PatientDmn)。
    /// </summary>
    public class UserDmn
    {
        #region 单例
        private static object SyncRoot = new object();
        private static UserDmn instance = null;
        public static UserDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        Interlocked.CompareExchange(ref instance, new UserDmn(), null);
                    }
                }
                return instance;
            }
            // Setting Instance replaces the shared object; for example, setting null makes the
            // next read create a fresh, empty user.
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// 用户资料, ToPhoneUser以它为底
        /// </summary>
        private PhoneUser user = new PhoneUser();

        /// <summary>
        /// 用户编号; 没有取到用户资料时为null
        /// </summary>
        public string ID { get; set; }
        public string UserFlag { get; set; } = "";
        public string NickName { get; set; } = "";
        public string CustName { get; set; } = "";
        public string Avatar { get; set; } = "";
        /// <summary>
        /// 用户被禁用。只由取用户资料的结果设置, CopyFromXxx不改它
        /// </summary>
        public bool IsBand { get; set; }

        public PhoneSpecial PhoneSpecialData { get; set; } = new PhoneSpecial();
        public PCSpecial PCSpecialData { get; set; } = new PCSpecial();

        /// <summary>
        /// 手机用户资料; userInfo为null时资料清空(ID为null)
        /// </summary>
        public void CopyFromPhoneUser(PhoneUser userInfo, bool copyToPatient)
        {
            if (userInfo == null)
            {
                PelveNo.Instance.WriteLog("UserDmn CopyFromPhoneUser userInfo is null", PelveNoTypeEnum.None);
                // Only the identity and display fields are reset here; UserFlag, IsBand and the
                // phone and PC extra data keep their previous values.
                user = new PhoneUser();
                ID = null;
                NickName = "";
                CustName = "";
                Avatar = "";
                return;
            }
            // The caller's object is stored by reference, not copied, so later changes to userInfo
            // show up in ToPhoneUser.
            user = userInfo;
            // Either spelling of the id field may be filled; userid wins when both are present.
            ID = string.IsNullOrEmpty(userInfo.userid) ? userInfo.userId : userInfo.userid;
            NickName = userInfo.nickName;
            CustName = userInfo.userName;
            Avatar = userInfo.avatar;
            // An empty incoming flag keeps the previously known UserFlag instead of clearing it.
            if (!string.IsNullOrEmpty(userInfo.userFlag))
            {
                UserFlag = userInfo.userFlag;
            }
            PhoneSpecialData.Latitude = userInfo.latitude;
            PhoneSpecialData.Longitude = userInfo.longitude;
            PhoneSpecialData.StoreId = userInfo.storeId;
            PhoneSpecialData.AppKey = userInfo.appKey;
            PhoneSpecialData.Status = userInfo.status;
            if (copyToPatient)
            {
                PatientDmn.Instance.CopyFrom(userInfo);
            }
        }

        /// <summary>
        /// 微信小程序的就诊人; 微信用户没有编号, ID记为空串
        /// </summary>
        public void CopyFromWxCust(WxCust cust, bool copyToPatient)
        {
            if (cust == null)
            {
                PelveNo.Instance.WriteLog("UserDmn CopyFromWxCust cust is null", PelveNoTypeEnum.None);
                return;
            }
            // Starts from a new PhoneUser, so fields from an earlier user are dropped. Avatar,
            // UserFlag and the special data keep their previous values.
            user = new PhoneUser();
            user.userName = cust.custName;
            user.sex = cust.custSex;
            user.age = cust.custAge;
            user.phoneNum = cust.phone;
            user.identityCard = cust.custID;
            ID = "";
            CustName = cust.custName;
            NickName = cust.custName;
            if (copyToPatient)
            {
                PatientDmn.Instance.CopyFrom(cust);
            }
        }

        /// <summary>
        /// 电脑端业务带来的就诊人
        /// </summary>
        public void CopyFromPcConsultJson<T>(ConsultJsonReq<T> pcInfo, bool copyToPatient)
        {
            if (pcInfo == null)
            {
                PelveNo.Instance.WriteLog("UserDmn CopyFromPcConsultJson pcInfo is null", PelveNoTypeEnum.None);
                return;
            }
            user = new PhoneUser();
            user.userName = pcInfo.custName;
            user.sex = pcInfo.sex;
            user.age = pcInfo.age.ToString();
            // The cast drops any fractional part of the weight.
            user.weight = (int)pcInfo.weight;
            user.phoneNum = pcInfo.phoneNo;
            user.identityCard = pcInfo.IDCardNo;
            ID = "";
            CustName = pcInfo.custName;
            NickName = pcInfo.custName;
            PCSpecialData.cardPicUrl = pcInfo.cardPicUrl;
            if (copyToPatient)
            {
                PatientDmn.Instance.CopyFromPcConsultJson(pcInfo);
            }
        }

        /// <summary>
        /// 当前用户的一份拷贝, 带上UserFlag, 禁用标志和位置
        /// </summary>
        public PhoneUser ToPhoneUser()
        {
            // Works on a clone so callers can change the result without touching the stored user.
            // Fields not overwritten below, such as sex, age and phone number, come from the
            // stored copy.
            PhoneUser phoneUser = user.Clone() as PhoneUser;
            phoneUser.userid = ID;
            phoneUser.nickName = NickName;
            phoneUser.userName = CustName;
            phoneUser.avatar = Avatar;
            phoneUser.userFlag = UserFlag;
            phoneUser.isBaned = IsBand;
            phoneUser.latitude = PhoneSpecialData.Latitude;
            phoneUser.longitude = PhoneSpecialData.Longitude;
            phoneUser.storeId = PhoneSpecialData.StoreId;
            return phoneUser;
        }
    }
}
