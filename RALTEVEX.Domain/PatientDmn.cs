/*
 * Holds one shared patient record for the current consultation and moves patient data between user
 * payloads, case records and display text. CopyFrom picks a converter by the payload's runtime
 * type. The converters write mostly into PatientInfoDmn.Instance, while SetAgeObj also keeps a
 * month count in this object's AgeObj. FromCaseInfo fills this object from a fetched case and
 * keeps values already present, and ToCaseInfo builds the outgoing case from it. Clear resets most
 * fields to empty strings and zeros so that a later FromCaseInfo fills them again, and the
 * remaining helpers map sex codes, relations and birth dates to display text and check a
 * prescription's required fields.
 */
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.IocFactory;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Common.Tools;
using GalaSoft.MvvmLight.Ioc;

namespace RALTEVEX.Domain
{
    public class PatientDmn
    {
        private static PatientDmn instance = null;
        private static object SyncRoot = new System.Object();

        private string _custName;        
        private string _sex;
        private ageDmn _age;
        private double _weight;

        private string _phone;
        private string _idNumber;

        private long _caseInfoId;

        inquiryDmn _inquiryDmnData = new inquiryDmn();

        /// <summary>
        /// Lazily created shared record, with creation and replacement done under SyncRoot. The
        /// setter can swap in another object or null, and after null the next read creates a new,
        /// empty one.
        /// </summary>
        public static PatientDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new PatientDmn();
                    }
                }
                return instance;
            }
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }

        /// <summary>
        /// Any exception is logged and swallowed, so fields assigned before the failing step keep
        /// their new values and later ones stay as they were. An empty guoms leaves an earlier
        /// allergy history in place.
        /// </summary>
        private void CopyFromWxUser(WxUser userInfo)
        {
            try
            {
                PatientInfoDmn.Instance.UserName = userInfo.custName;
                PelveNo.Instance.WriteLog(string.Format("CopyFromWxUser UserName:{0}", userInfo.custName), PelveNoTypeEnum.None);
                PatientInfoDmn.Instance.Sex = GetSexValue(userInfo.custSex);
                // ageMonth goes in as text, so SetAgeObj prefers it over custAge whenever it is
                // positive.
                SetAgeObj(userInfo.ageMonth.ToString(), userInfo.custAge);
                // A positive ageMonth is kept exactly; otherwise the month count SetAgeObj took
                // from the age text stays.
                if (userInfo.ageMonth > 0)
                {
                    AgeObj.AgeMonth = userInfo.ageMonth;
                }
                PatientInfoDmn.Instance.Weight = userInfo.weight;
                if (!string.IsNullOrEmpty(userInfo.guoms))
                {
                    PatientInfoDmn.Instance.AllergicHistory = userInfo.guoms;
                }
            }
            catch(Exception ex)
            {
                PelveNo.Instance.WriteLog(ex, PelveNoTypeEnum.None);
            }
        }

        /// <summary>
        /// Errors are logged and swallowed in the same way as in the other converters. Only this
        /// converter copies identityCard, and it does so even when the value is empty, overwriting
        /// any earlier ID.
        /// </summary>
        private void CopyFromPhoneUser(PhoneUser userInfo)
        {
            try
            {
                PatientInfoDmn.Instance.UserName = userInfo.userName;
                PelveNo.Instance.WriteLog(string.Format("CopyFromPhoneUser UserName:{0}", userInfo.userName), PelveNoTypeEnum.None);
                PatientInfoDmn.Instance.Sex = GetSexValue(userInfo.sex);                
                // No month value is passed, so the age comes only from the age text and this
                // object's AgeObj.AgeMonth is not updated.
                SetAgeObj("", userInfo.age);
                PatientInfoDmn.Instance.Weight =userInfo.weight;
                if (!string.IsNullOrEmpty(userInfo.phoneNum))
                {
                    PatientInfoDmn.Instance.Phone = userInfo.phoneNum;
                }
                PatientInfoDmn.Instance.IdNumber = userInfo.identityCard;
                if (!string.IsNullOrEmpty(userInfo.guoms))
                {
                    PatientInfoDmn.Instance.AllergicHistory = userInfo.guoms;
                }
                
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex, PelveNoTypeEnum.None);
            }
        }
         
        /// <summary>
        /// Copies the PC payload, including IsOwner. No ID number or allergy history is taken from
        /// this payload.
        /// </summary>
        private void CopyFromPcUser(PcUser userInfo)
        {
            try
            {
                PatientInfoDmn.Instance.UserName = userInfo.userName;
                PelveNo.Instance.WriteLog(string.Format("CopyFromPcUser UserName:{0}", userInfo.userName), PelveNoTypeEnum.None);
                PatientInfoDmn.Instance.Sex = GetSexValue(userInfo.sex);
                SetAgeObj(userInfo.ageMonth.ToString(), userInfo.age);
                PatientInfoDmn.Instance.Weight = userInfo.weight;
                if (!string.IsNullOrEmpty(userInfo.phone))
                {
                    PatientInfoDmn.Instance.Phone = userInfo.phone;
                }
                PatientInfoDmn.Instance.IsOwner = userInfo.isOwner;
                
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex, PelveNoTypeEnum.None);
            }
        }
        /// <summary>
        /// Sex is copied as given, without GetSexValue. This is the only converter that sets this
        /// object's cardType and SSCardNo, and the ID number goes to PatientInfoDmn even when it is
        /// empty.
        /// </summary>
        public void CopyFromPcConsultJson<T>(ConsultJsonReq<T> pcInfo)
        {
            try
            {
                PatientInfoDmn.Instance.UserName = pcInfo.custName;
                PelveNo.Instance.WriteLog(string.Format("CopyFromPcConsultJson UserName:{0}", pcInfo.custName), PelveNoTypeEnum.None);
                PatientInfoDmn.Instance.Sex = pcInfo.sex;
                // The age is numeric and is passed without a month, so the text branch of
                // SetAgeObj applies; an age of 0 or less sets nothing.
                SetAgeObj("", pcInfo.age.ToString());
                PatientInfoDmn.Instance.Weight = pcInfo.weight;
                this.cardType = pcInfo.cardType; 
                PatientInfoDmn.Instance.IdNumber = pcInfo.IDCardNo;
                this.SSCardNo = pcInfo.SSCardNo;

                if (!string.IsNullOrEmpty(pcInfo.phoneNo))
                {
                    PatientInfoDmn.Instance.Phone = pcInfo.phoneNo;
                }

            }
            catch (System.Exception ex)    
            {
                PelveNo.Instance.WriteLog(ex, PelveNoTypeEnum.None);
            }
        }

        /// <summary>
        /// This converter has no try/catch, so an exception reaches the caller of CopyFrom. Weight
        /// is converted only after ConvertHelper.IsNumberic accepts it, and ID, phone and allergy
        /// replace earlier values only when non-empty.
        /// </summary>
        private void CopyFromWxCust(WxCust userInfo)
        {
            PatientInfoDmn.Instance.UserName = userInfo.custName;
            PelveNo.Instance.WriteLog(string.Format("CopyFromWxCust UserName:{0}", userInfo.custName), PelveNoTypeEnum.None);
            PatientInfoDmn.Instance.Sex = GetSexValue(userInfo.custSex);            
            // custMonth is already text and wins over custAge when it is numeric and positive.
            SetAgeObj(userInfo.custMonth,userInfo.custAge);            
            if (ConvertHelper.IsNumberic(userInfo.custWeight))
            {
                PatientInfoDmn.Instance.Weight = Convert.ToDouble(userInfo.custWeight);
            }
            if (!string.IsNullOrEmpty(userInfo.custID))
            {
                PatientInfoDmn.Instance.IdNumber = userInfo.custID;
            }
            if (!string.IsNullOrEmpty(userInfo.phone))
            {
                PatientInfoDmn.Instance.Phone = userInfo.phone;
            }
            if (!string.IsNullOrEmpty(userInfo.allergy))
            {
                PatientInfoDmn.Instance.AllergicHistory = userInfo.allergy;
            }
            // MainSuit gets one labelled line per answered question. An answer other than the
            // listed value ("是" or "无") is wrapped in 【】, so ADRs "皮疹" gives "有无不良反应:【皮疹】" while
            // "无" stays plain. For liver and kidney, only "异常" is wrapped.
            StringBuilder tempMainSu=new StringBuilder();
            //显示几个来诊其它信息
            if (!string.IsNullOrEmpty(userInfo.isUsed))
                tempMainSu.Append("是否曾用过本次开具药品:" + (userInfo.isUsed != "是" ? ("【" + userInfo.isUsed + "】") : userInfo.isUsed) + Environment.NewLine);
            if (!string.IsNullOrEmpty(userInfo.ADRs))
                tempMainSu.Append("有无不良反应:" + (userInfo.ADRs != "无" ? ("【" + userInfo.ADRs + "】") : userInfo.ADRs) + Environment.NewLine);
            if (!string.IsNullOrEmpty(userInfo.history))
                tempMainSu.Append("过往病史:" + (userInfo.history != "无" ? ("【" + userInfo.history + "】") : userInfo.history) + Environment.NewLine);
            if (!string.IsNullOrEmpty(userInfo.liver))
                tempMainSu.Append("肝功能:" + (userInfo.liver == "异常" ? ("【" + userInfo.liver + "】") : userInfo.liver) + Environment.NewLine);
            if (!string.IsNullOrEmpty(userInfo.kidney))
                tempMainSu.Append("肾功能:" + (userInfo.kidney == "异常" ? ("【" + userInfo.kidney + "】") : userInfo.kidney) + Environment.NewLine);
            // The pregnancy line is skipped when this object's own Sex is "1". The check does not
            // read the PatientInfoDmn value assigned above.
            if (this.Sex != "1" && !string.IsNullOrEmpty(userInfo.pregnant))
                tempMainSu.Append("妊娠哺乳:" + (userInfo.pregnant != "无" ? ("【" + userInfo.pregnant + "】") : userInfo.pregnant) + Environment.NewLine);
            // The description comes last and gets no trailing newline.
            if (!string.IsNullOrEmpty(userInfo.desc))
                tempMainSu.Append("疾病描述:" + (userInfo.desc != "无" ? ("【" + userInfo.desc + "】") : userInfo.desc));

            // The text is cut to its first 600 characters, so for a 650-character summary the end
            // of the description is lost.
            if (tempMainSu.Length > 600)
            {
                PatientInfoDmn.Instance.MainSuit = tempMainSu.ToString().Substring(0, 600);
            }
            else
            {
                PatientInfoDmn.Instance.MainSuit = tempMainSu.ToString();
            }
        }

        /// <summary>
        /// A numeric month value takes priority. "30" gives Age "2", because integer division drops
        /// the remainder, and AgeUnit is left untouched. "8" gives Age "8" with unit "月". A numeric
        /// month of 0 or less falls back to the age text.
        /// </summary>
        private void SetAgeObj(string sMonth, string sAge)
        {
            //首先按年龄按年月设置
            if (ConvertHelper.IsNumberic(sMonth) && Convert.ToInt32(sMonth) > 0)
            {
                int ageMonth = Convert.ToInt32(sMonth);
                if (ageMonth > 0)
                {
                    // Only this month branch stores a count in this object's AgeObj; the text
                    // branch below sets PatientInfoDmn's Age alone.
                    AgeObj.AgeMonth = ageMonth;
                    if (ageMonth >= 12)
                    {
                        // The division uses the AgeMonth just stored, so every value from 12 to 23
                        // months gives "1".
                        PatientInfoDmn.Instance.Age = (AgeObj.AgeMonth / 12).ToString();
                    }
                    else
                    {
                        PatientInfoDmn.Instance.Age = ageMonth.ToString();
                        PatientInfoDmn.Instance.AgeUnit = "月";
                    }
                }
            }
            else if(!string.IsNullOrEmpty(sAge)){
                // Age text ending in a digit must be entirely numeric and positive. Otherwise its
                // last character is treated as a unit and dropped, so "35岁" gives 35. A
                // non-numeric prefix sets nothing.
                if (ConvertHelper.IsNumberic(sAge.LastOrDefault().ToString()))
                {
                    if (ConvertHelper.IsNumberic(sAge) && Convert.ToInt32(sAge) > 0)
                    {
                        PatientInfoDmn.Instance.Age = sAge;
                    }
                }
                else if(sAge.Count()>1)
                {
                    int ageYear;
                    if (int.TryParse(sAge.Substring(0,sAge.Count()-1), out ageYear) && ageYear > 0)
                    {
                        PatientInfoDmn.Instance.Age = ageYear.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Dispatches on the runtime type of userInfo, not on T. A null argument matches no
        /// is-test, so null and every unsupported type throw.
        /// </summary>
        public void CopyFrom<T>(T userInfo)
        {
            if (userInfo is WxUser)
            {
                this.CopyFromWxUser(userInfo as WxUser);
            }
            else if (userInfo is PhoneUser)
            {
                this.CopyFromPhoneUser(userInfo as PhoneUser);
            }
            else if (userInfo is PcUser)
            {
                this.CopyFromPcUser(userInfo as PcUser);
            }
            else if (userInfo is WxCust)
            {
                this.CopyFromWxCust(userInfo as WxCust);
            }
            else
            {
                throw new Exception("PatientDmn不支持拷贝的用户类型");
            }
        }
        /// <summary>
        /// Returns at once when the case has neither part. Name, sex, age, ID, phone, allergy, main
        /// complaint, remark and weight are filled only while empty (weight only while 0), so data
        /// already copied from a user payload wins. Nation, address, profession, marital status,
        /// histories and vital signs are always overwritten.
        /// </summary>
        public void FromCaseInfo( CaseBaseInfo baseInfo)
        {
            if (baseInfo.caseInfo == null && baseInfo.caseRecord == null)
            {
                return;
            }
            if (baseInfo.caseInfo != null)
            {
                // The case id is always taken, and ToCaseInfo later sends it back as caseInfo.id.
                this.caseInfoId = baseInfo.caseInfo.id;
                
                if (string.IsNullOrEmpty(this.CustName))
                {
                    this.CustName = baseInfo.caseInfo.name;
                }
                PelveNo.Instance.WriteLog(string.Format("FromCaseInfo UserName:{0}", baseInfo.caseInfo.name), PelveNoTypeEnum.None);
                if (string.IsNullOrEmpty(this.Sex))
                {
                    this.Sex = baseInfo.caseInfo.gender.ToString();
                }
                // displayAge goes into AgeObj.Age as text. AgeObj.AgeMonth, which ToCaseInfo
                // sends, is not changed here.
                if (string.IsNullOrEmpty(this.AgeObj.Age))
                {
                    this.AgeObj.Age = baseInfo.caseInfo.displayAge.ToString();
                }
                if (string.IsNullOrEmpty(IDCardNo))
                {
                    IDCardNo = baseInfo.caseInfo.identity;
                }
                this.Nation = baseInfo.caseInfo.nation;
                this.Address = baseInfo.caseInfo.address;
                // BloodType and the two histories are written to the shared Instance rather than
                // to this. The two are the same object only when FromCaseInfo is called on
                // Instance.
                PatientDmn.Instance.BloodType = baseInfo.caseInfo.bloodType;
                if (string.IsNullOrEmpty(Phone))
                {
                    Phone = baseInfo.caseInfo.phone;
                }
                this.Profession = baseInfo.caseInfo.career;
                this.MaritalStatus = baseInfo.caseInfo.marriage;
                if (string.IsNullOrEmpty(inquiryDmnData.AllergicHistory))
                {
                    inquiryDmnData.AllergicHistory = baseInfo.caseInfo.ywgm;
                }
                PatientDmn.Instance.PasyMedicalHistory = baseInfo.caseInfo.jwbs;
                PatientDmn.Instance.FamilyMedicalHistory = baseInfo.caseInfo.jzs;
            }            
            if (baseInfo.caseRecord != null)
            {
                // The vital signs are stored as text through ToString, and ToCaseInfo parses them
                // back.
                this.BodyTemperature = baseInfo.caseRecord.temperature.ToString();
                this.HeatRate = baseInfo.caseRecord.heartRate.ToString();
                if (Weight == 0)
                {
                    Weight = baseInfo.caseRecord.weight;
                }
                this.SystolicPressure = baseInfo.caseRecord.ssy.ToString();
                this.DiastolicPressure = baseInfo.caseRecord.szy.ToString();
                if (string.IsNullOrEmpty(inquiryDmnData.MainSuit))
                {
                    inquiryDmnData.MainSuit = baseInfo.caseRecord.zhusu;
                }
                this.CurrentMedicalHistory = baseInfo.caseRecord.xms;
                if (string.IsNullOrEmpty(inquiryDmnData.Remark))
                {
                    inquiryDmnData.Remark = baseInfo.caseRecord.comment;
                }
            }
        }
        /// <summary>
        /// Builds a new case record to send. The record id is always 0 and the business id comes
        /// from BusinessDmn. Sex goes through GetSexValue, so a blank or letter code gives a number.
        /// </summary>
        public CaseBaseInfo ToCaseInfo()
        {
            CaseBaseInfo res = new CaseBaseInfo();
            res.caseInfo = new CaseInfo();
            res.caseInfo.id = this.caseInfoId;
            res.caseInfo.name = this.CustName;
            // GetSexValue always returns "0", "1" or "2", so Convert.ToInt32 succeeds. A null Sex
            // is replaced by "" because GetSexValue calls Trim on its argument.
            res.caseInfo.gender = Convert.ToInt32(GetSexValue(this.Sex ?? ""));
            // The age sent is the month count from the shared Instance's AgeObj, not this object's
            // display age.
            res.caseInfo.age = PatientDmn.Instance.AgeObj.AgeMonth;
            res.caseInfo.identity = this.IDCardNo;
            res.caseInfo.nation = this.Nation;
            res.caseInfo.address = this.Address;
            res.caseInfo.bloodType = this.BloodType;
            res.caseInfo.phone = this.Phone;
            res.caseInfo.career = this.Profession;
            res.caseInfo.marriage = this.MaritalStatus;
            res.caseInfo.ywgm = this.inquiryDmnData.AllergicHistory;
            res.caseInfo.jwbs = this.PasyMedicalHistory;
            res.caseInfo.jzs = this.FamilyMedicalHistory;

            res.caseRecord = new CaseRecord();
            res.caseRecord.id = 0;
            res.caseRecord.busiId = BusinessDmn.Instance.busiId;
            // One try covers all four conversions, so the first one that fails skips the rest and
            // they keep CaseRecord's initial values. After Clear these strings are "", which
            // Convert rejects, so none of the four is set.
            try
            {
                res.caseRecord.temperature = Convert.ToDouble(this.BodyTemperature);
                res.caseRecord.heartRate = Convert.ToInt32(this.HeatRate);
                res.caseRecord.ssy = Convert.ToInt32(this.SystolicPressure);
                res.caseRecord.szy = Convert.ToInt32(this.DiastolicPressure);
            }
            catch { }
            res.caseRecord.weight = this.Weight;
            res.caseRecord.zhusu = this.inquiryDmnData.MainSuit;
            res.caseRecord.xms = this.CurrentMedicalHistory;
            res.caseRecord.comment = this.inquiryDmnData.Remark;
            // The diagnosis appears only in the outgoing record; FromCaseInfo does not read it
            // back.
            res.caseRecord.diagnose = this.inquiryDmnData.DisplayTentativeDiagnosisString;
            return res;
        }
        public string CustName
        {
            get
            {
                return _custName;
            }
            set
            {
                _custName = value;
            }
        }

        public string Sex
        {
            get
            {
                return _sex;
            }
            set
            {
                _sex = value;
            }
        }
        
        /// <summary>
        /// Never returns null: a missing or nulled _age is replaced with a new ageDmn on read.
        /// </summary>
        public ageDmn AgeObj
        {
            get
            {
                if (_age == null)
                {
                    _age = new ageDmn();
                }
                return _age;
            }
            set
            {
                _age = value;
            }
        }
        public double Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
            }
        }

        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                _phone = value;
            }
        }

        

        /// <summary>
        /// The value is uppercased on both set and get, so "ab12" reads back as "AB12". Null stays
        /// null.
        /// </summary>
        public string IDCardNo
        {
            get
            {
                return _idNumber?.ToUpper();
            }
            set
            {
                _idNumber = value?.ToUpper();
            }
        }

        public string SSCardNo { get; set; }

        public int cardType { get; set; }

        public string Address { get; set; }

        public long caseInfoId      
        {
            get
            {
                return _caseInfoId;
            }
            set
            {
                _caseInfoId = value;
            }
        }

        public string Nation { get; set; }

        public string BloodType { get; set; }

        public string Profession { get; set; }

        public string MaritalStatus { get; set; }

        public string PasyMedicalHistory { get; set; }

        public string FamilyMedicalHistory { get; set; }

        public string BodyTemperature { get; set; }

        public string HeatRate { get; set; }

        public string SystolicPressure { get; set; }

        public string DiastolicPressure { get; set; }

        public string CurrentMedicalHistory { get; set; }

        /// <summary>
        /// Recreated on read like AgeObj, so callers can use AllergicHistory, MainSuit or Remark
        /// without a null check.
        /// </summary>
        public inquiryDmn inquiryDmnData
        {
            get
            {
                if (_inquiryDmnData == null)
                {
                    _inquiryDmnData = new inquiryDmn();
                }
                return _inquiryDmnData;
            }
            set
            {
                _inquiryDmnData = value;
            }
        }

        /// <summary>
        /// Maps incoming sex codes to "1", "2" or "0". Digits are accepted after trimming, so " 2 "
        /// gives "2". The letter and code matches are exact and case-sensitive, so "m" or " M"
        /// gives "0". sex must not be null, since Trim is called on it.
        /// </summary>
        public string GetSexValue(string sex)
        {
            if( new List<string>() { "0", "1", "2" }.Contains(sex.Trim())  )
            {
                return sex.Trim();
            }
            if(sex=="W")
            {
                return "2";
            }
            if (sex == "M")
            {
                return "1";
            }
            if (sex == "S00030002")
            {
                return "2";
            }
            if (sex == "S00030001")
            {
                return "1";
            }
            return "0";
        }

        //获取展示的性别
        public string GetDisplaySex(string sexStr = "")
        {
            string tempSex = this.Sex;
            if (!string.IsNullOrEmpty(sexStr))
            {
                tempSex = sexStr;
            }
            if (tempSex == "1")
            {
                return "男";
            }
            else if (tempSex == "2")
            {
                return "女";
            }

            return "未知性别";
        }

        //获取展示的年龄
        public string GetAgeFromBirth(string birthDay)
        {
            try
            {
                if (birthDay == null)
                {
                    return "未知年龄";
                }
                DateTime birthTime = Convert.ToDateTime(birthDay);
                DateTime today = DateTime.Today;
                int years = today.Year - birthTime.Year;
                if (birthTime > today.AddYears(-years))
                {
                    years--;
                }
                return years.ToString() + "岁";
            }
            catch
            {
                return "未知年龄";
            }
        }

        //获取展示的关系
        public string GetRelation(string relate)
        {
            if (relate == "0")
            {
                return "亲朋";
            }
            else if (relate == "1")
            {
                return "本人";
            }
            return "代咨询";
        }

        /// <summary>
        /// Checks only its arguments, which shadow the same-named properties, in this order: name,
        /// sex, allergy, age in months, diagnosis. The first failure throws with its message, so
        /// the method never returns false.
        /// </summary>
        public bool CheckPatientIntegrity(string CustName, string Sex,string AllergicHistory,int AgeMonth,string TentativeDiagnosisString)
        {
            if (string.IsNullOrEmpty(CustName))
            {
                throw new Exception("患者姓名为空，不能形成有效处方");
            }
            if (string.IsNullOrEmpty(Sex))
            {
                throw new Exception("患者性别为空，不能形成有效处方");
            }
            if (string.IsNullOrEmpty(AllergicHistory))
            {
                throw new Exception("患者过敏史为空，不能形成有效处方");
            }
            if (AgeMonth <= 0)
            {
                throw new Exception("患者年龄小于等于0，不能形成有效处方");
            }
            if (string.IsNullOrEmpty(TentativeDiagnosisString))
            {
                throw new Exception("患者诊断信息为空，不能形成有效处方");
            }
            return true;
       
        }

        /// <summary>
        /// Fields are emptied with "" and 0 rather than null, so the empty checks in FromCaseInfo
        /// will refill them. BloodType and inquiryDmnData are not reset here, and a new ageDmn
        /// replaces the age.
        /// </summary>
        public void Clear()
        {
            this.CustName = "";
            this.Sex = "";
            this.Weight = 0;
            this.Phone = "";
            this.IDCardNo = "";
            this.SSCardNo = "";
            this.cardType = 0;
            this.Address = "";
            caseInfoId = 0;
            this.Nation = "";
            this.Profession = "";
            this.MaritalStatus = "";
            this.PasyMedicalHistory = "";
            this.FamilyMedicalHistory = "";
            this.BodyTemperature = "";
            this.HeatRate = "";
            this.SystolicPressure = "";
            this.DiastolicPressure = "";
            this.CurrentMedicalHistory = "";
            AgeObj = new ageDmn();
        }
    }
    public class PCSpecial
    {
        public string cardPicUrl { get; set; }
        public PCSpecial()
        {
        }
    }

    /// <summary>
    /// configs is a public field with no initialiser, so it is null until assigned.
    /// </summary>
    public class PcStoreSpecial
    {
        public List<StoreConfigRsp> configs;
        public PcStoreSpecial() { }
    }

    public class PhoneSpecial
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public long StoreId { get; set; }
        public int Status { get; set; }

        public string AppKey { get; set; }
        public PhoneSpecial()
        {
        }
    }
}
