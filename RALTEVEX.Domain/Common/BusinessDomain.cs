/*
 * Data-contract shapes for the Wx exchange: a generic request envelope with store, coupon, drug
 * and customer details, drug and customer records, a prescription result, and the objects of a
 * prescription request. For data-contract serializers, only members marked [DataMember] in a
 * [DataContract] class belong to the contract, and WxUser carries neither attribute. Some ids are
 * Int64 in one class and strings in another, such as busiId, so moving values between these
 * classes needs conversion.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// Flat customer profile. ageMonth and weight are numeric, but custAge stays a string.
    /// </summary>
    public class WxUser
    {
        public string custName { get; set; }
        public string custSex { get; set; }
        public string custAge { get; set; }
        public int ageMonth{ get; set; }
        public double weight { get; set; }
        public string guoms { get; set; }
    }

    /// <summary>
    /// Generic envelope. Every member except data describes the order, store, coupon, customer and
    /// business. T sets the type of the data member, so each use chooses its own payload shape.
    /// </summary>
    [DataContract]
    public class WxExtendParam<T>
    {
        [DataMember]
        public string deviceId { get; set; }
        [DataMember]
        public string ticketId { get; set; }
        [DataMember]
        public string source { get; set; }
        [DataMember]
        public string orderId { get; set; }
        [DataMember]
        public Int64 storeId { get; set; }
        [DataMember]
        public int saleFlag { get; set; }
        [DataMember]
        public string couponId { get; set; }
        /// <summary>
        /// Read-only in effect. The getter parses couponId on every read, and the empty setter
        /// discards any incoming value, so deserializing never changes it. Null or "" gives 0 and
        /// "42" gives 42. A non-numeric or out-of-range string makes Convert.ToInt64 throw
        /// FormatException or OverflowException.
        /// </summary>
        [DataMember]
        public Int64 actCouponId {
            get { if (String.IsNullOrEmpty(couponId)) { return 0; } return Convert.ToInt64(couponId); }
            set { }
        }
        [DataMember]
        public string couponCode { get; set; }
        [DataMember]
        public int mode { get; set; }
        [DataMember]
        public List<WxDrug> drugList { get; set; }
        [DataMember]
        public WxCust custInfo { get; set; }

        [DataMember]
        public List<string> storeArray { get; set; }
        [DataMember]
        public int consultType { get; set; }
        [DataMember]
        public string docking_type { get; set; }//对接类型
        [DataMember]
        public int consultWay { get; set; }//咨询方式
        [DataMember]
        public int businessType { get; set; }//业务类型
        [DataMember]
        public string kLocalPharmCheck { get; set; }//是否就近药学服务 0：未签约 1：已签约
        [DataMember]
        public Int64 busiId { get; set; }
        [DataMember]
        public int busiType { get; set; }//1-图文 2-视频
        [DataMember]
        public T data { get; set; }
        /// <summary>
        /// Created with new, an instance has hasUserInfo "1" instead of null.
        /// </summary>
        [DataMember]
        public string hasUserInfo { get; set; } = "1";
        /// <summary>
        /// Created with new, an instance has chainId 1 instead of 0.
        /// </summary>
        [DataMember]
        public Int64 chainId { get; set; } = 1;

        //医保类型：“1” 职工医保 ；“2” 居民医保
        [DataMember]
        public int mInsuranceType { get; set; }

        //是否是常规药品 Y=是，N=否
        [DataMember]
        public string isCommonDrug { get; set; }
        //常规药品清单ID
        [DataMember]
        public string commonDrugChainId { get; set; }
    }

    /// <summary>
    /// One line of the envelope's drugList: the on-sale id, the unit count, and the erpId, status,
    /// batch and dosage text.
    /// </summary>
    [DataContract]
    public class WxDrug
    {
        /*微信端使用*/
        [DataMember]
        public Int64 onsellId { get; set; }
        [DataMember]
        public int count { get; set; }
        [DataMember]
        public string erpId { get; set; }
        [DataMember]
        public int status { get; set; }
        [DataMember]
        public string batchNumbe { get; set; }
        [DataMember]
        public string dosage { get; set; }
    }

    /// <summary>
    /// Customer record sent as custInfo. Every member is a string, including age, month, weight and
    /// the health-history fields, so numeric use requires parsing.
    /// </summary>
    [DataContract]
    public class WxCust
    {
        [DataMember]
        public string custName { get; set; }
        [DataMember]
        public string custAge { get; set; }
        [DataMember]
        public string custMonth { get; set; }
        [DataMember]
        public string custSex { get; set; }
        [DataMember]
        public string custWeight { get; set; }
        [DataMember]
        public string custID { get; set; }
        [DataMember]
        public string isUsed { get; set; }
        [DataMember]
        public string ADRs { get; set; }
        [DataMember]
        public string history { get; set; }
        [DataMember]
        public string allergy { get; set; }
        [DataMember]
        public string liver { get; set; }
        [DataMember]
        public string kidney { get; set; }
        [DataMember]
        public string pregnant { get; set; }
        [DataMember]
        public string desc { get; set; }
        [DataMember]
        public string phone { get; set; }
    }

    [DataContract]
    public class WxThirdPartyData
    {
        [DataMember]
        public string url { get; set; }

        [DataMember]
        public string busiId { get; set; }
    }

    //上传完处方后返回给微信端的信息
    [DataContract]
    public class WxPresInfo
    {
        /// <summary>
        /// busiId is a string here, unlike the Int64 busiId in WxExtendParam.
        /// </summary>
        [DataMember]
        public string busiId { set; get; }
        [DataMember]
        public Int64 storeId { set; get; }
        [DataMember]
        public string storeName { set; get; }
        [DataMember]
        public string presUrl { set; get; }
    }

    /// <summary>
    /// One medicine in a WxYaoFangPresReq. unitPrice is a double, while medicineAmount is text.
    /// </summary>
    [DataContract]
    public class WxYaoFangDrug
    {
        [DataMember]
        public Int64 id { get; set; }

        [DataMember]
        public string goodsID { set; get; }

        [DataMember]
        public string medicineID { set; get; }

        [DataMember]
        public string medicineName { set; get; }

        [DataMember]
        public string specification { set; get; }

        [DataMember]
        public string medicineAmount { set; get; }

        [DataMember]
        public string unit { set; get; }

        [DataMember]
        public double unitPrice { set; get; }

        [DataMember]
        public string approvalNo { set; get; }
        
        [DataMember]
        public string formType { set; get; }

        [DataMember]
        public string barcode { set; get; }

        [DataMember]
        public string usage { set; get; }

        
    }

    /// <summary>
    /// Patient block of a WxYaoFangPresReq. Sex, id type and the allergy, sickness, liver, renal
    /// and pregnancy fields are ints, and the matching detail texts are strings.
    /// </summary>
    [DataContract]
    public class WxYaoFangPatient
    {
        [DataMember]
        public string patientName { set; get; }

        [DataMember]
        public int patientSex { set; get; }

        [DataMember]
        public double patientAge { set; get; }

        [DataMember]
        public string patientPhone { set; get; }

        [DataMember]
        public int patientIdNoType { set; get; }

        [DataMember]
        public string patientIdNo { set; get; }

        [DataMember]
        public double patientWeight { set; get; }

        [DataMember]
        public string illDesc { set; get; }

        [DataMember]
        public int historyOfAllergy { set; get; }

        [DataMember]
        public string allergyDetail { set; get; }

        [DataMember]
        public int historyOfSickness { set; get; }

        [DataMember]
        public string sicknessDetail { set; get; }

        [DataMember]
        public int liver { set; get; }

        [DataMember]
        public int renal { set; get; }

        [DataMember]
        public int pregnancy { set; get; }
    }

    /// <summary>
    /// Top-level prescription request holding the business, user and provider fields, the patient
    /// block and the medicine list. totalDoses starts as "0" when the object is created with new.
    /// </summary>
    [DataContract]
    public class WxYaoFangPresReq
    {
        [DataMember]
        public string totalDoses { set; get; } = "0";

        [DataMember]
        public string bizID { set; get; }

        [DataMember]
        public string userID { set; get; }

        [DataMember]
        public string providerID { set; get; }

        [DataMember]
        public string providerName { set; get; }

        [DataMember]
        public WxYaoFangPatient patientInfo { set; get; }

        [DataMember]
        public List<WxYaoFangDrug> medicines { set; get; }
    }
}
