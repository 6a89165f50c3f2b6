/*
 * Exposes the current patient's personal data, vital signs, inquiry notes and tentative diagnoses
 * as bindable properties for the doctor view. Most values live in the shared PatientDmn object and
 * its inquiryDmnData, not in fields of this class. Setters for name, sex, age, weight, owner,
 * allergy history and remark broadcast "RealTimeSendPresInfo" through the MVVM Light Messenger
 * only when the value really changed and StatusInfoDmn reports an active business. Tentative
 * diagnoses are edited through AddList and RemoveList, which log each change and publish a
 * snapshot. The insurance flags and MIDiagnosis drive that list, either replacing it with one
 * insurance-coded entry or emptying it. Clear sets every field to its default and is run by the
 * constructor.
 */
using RALTEVEX.Log;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.Domain
{
    /// <summary>
    /// 医生端病人的基本信息 观察者  在此初始化观察者的初始值
    /// </summary>
    public class PatientInfoDmn : ObservableObject, IFTClear
    {
        #region singleton
        /// <summary>
        /// Backing field for Instance; it is created on the first read or replaced through the
        /// setter.
        /// </summary>
        private static PatientInfoDmn instance;
        public static PatientInfoDmn Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // reads share one instance; the setter takes the same lock.
                lock (SyncRoot)
                {
                    if (instance == null)
                        instance = new PatientInfoDmn();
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
        /// A static initializer, so the lock object exists before the getter or setter first uses
        /// it.
        /// </summary>
        private static object SyncRoot = new Object();

        #endregion
        /// <summary>
        /// Captured once at construction, and the properties below read and write this PatientDmn
        /// object. Field initializers run before the constructor body, so Clear can already use it.
        /// </summary>
        private PatientDmn myPatient = PatientDmn.Instance;
        /// <summary>
        /// Only IsInBusiness is read from it, to decide whether real-time messages are sent.
        /// </summary>
        private StatusInfoDmn statusData = StatusInfoDmn.Instance;
        /// <summary>
        /// Public, so instances other than Instance can exist. Each one starts with Clear, which
        /// also resets the shared PatientDmn and sends "PatientInfoClear".
        /// </summary>
        public PatientInfoDmn()
        {
            Clear();
        }

        /// <summary>
        /// Resets through the public setters, so bindings get PropertyChanged for each field. While
        /// IsInBusiness is true, setters whose value really changes also send RealTimeSendPresInfo
        /// during the reset.
        /// </summary>
        public void Clear()
        {
            this.UserName = "";
            this.Sex = "0";
            this.Age = "";
            this.AgeUnit = "岁";
            this.Weight = 0;
            this.Phone = "";
            this.Advice = "";
            this.IsOwner = 1;
            this.AllergicHistory = "否认";
            this.MainSuit = "";
            // Swaps in a new empty collection instead of removing items, so this step writes no
            // per-item log lines and sends no TentativeDiagnosisListChanged messages.
            this.TentativeDiagnosisList = new ObservableCollection<TentativeDiagnosis>();
            this.Remark = "暂无";
            this.IsRiskWarn = false;
            this.IsQuickPrescription = false;
            IsRealName = false;
            LastIsRealName = false;
            this.LastIsQuickPrescription = false;
            IsHospitalDiagnose = true;
            // The assignments after this call run after PatientDmn's own reset, so their defaults
            // are the ones left in place.
            myPatient.Clear();
            // Setting IsSelectMI_NCD false, setting IsSignMI_NCD false (which sets it false again)
            // and setting MIDiagnosis to null can each run ClearAllTDList. That removes any
            // entries still present one by one, with their messages.
            IsSelectMI_NCD = false;
            IsSignMI_NCD = false;
            MIDiagnosis = null;

            // Vital signs are strings, and their reset value is "0", not an empty string.
            BodyTemperature = "0";
            HeatRate = "0";
            DiastolicPressure = "0";
            SystolicPressure = "0";
            IdNumber = "";
            CurrentMedicalHistory = "";

            PasyMedicalHistory = "";
            FamilyMedicalHistory = "";
            Nation = "";
            BloodType = "";
            Profession = "";
            UserAddress = "";
            MaritalStatus = "";

            IsSaveCase = false;
            // The tentative-diagnosis table is turned off when BusinessDmn reports a
            // medical-insurance business and turned on otherwise.
            IsUseTDTable = !BusinessDmn.Instance.IsMInsuranceBusiness;

            // Sent last, after every field holds its default, so receivers see the cleared state.
            Messenger.Default.Send<object>(null, "PatientInfoClear");
        }

        public void InitViewValue()
        {
        }

        #region 病人personal数据

        /// <summary>
        /// 身份证号终于回归了 以前因为不常用所以就先存在UserIDCard里了以后将统一从PatientInfoDmn中统一获取
        /// </summary>
        public string IdNumber
        {
            // The ID number is upper-cased on read as well as on write, so a stored "12345x" is
            // returned as "12345X"; null passes through unchanged.
            get
            {
                if (this.myPatient.IDCardNo != null)
                {
                    return myPatient.IDCardNo.ToUpper();
                }
                else
                {
                    return myPatient.IDCardNo;
                }
            }
            set
            {
                if (value != null)
                {
                    myPatient.IDCardNo = value.ToUpper();
                }
                else
                {
                    myPatient.IDCardNo = value;
                }
                RaisePropertyChanged(() => this.IdNumber);
            }
        }

        /// <summary>
        /// 民族
        /// </summary>
        public string Nation
        {
            // This property and the personal and health properties after it pass straight through
            // to PatientDmn and raise PropertyChanged, with no real-time message.
            get { return myPatient.Nation; }
            set
            {
                myPatient.Nation = value;
                RaisePropertyChanged(() => this.Nation);
            }
        }

        /// <summary>
        /// 地址
        /// </summary>
        public string UserAddress
        {
            get { return myPatient.Address; }
            set
            {
                myPatient.Address = value;
                RaisePropertyChanged(() => this.UserAddress);
            }
        }

        /// <summary>
        /// 血型
        /// </summary>
        public string BloodType
        {
            get { return myPatient.BloodType; }
            set
            {
                myPatient.BloodType = value;
                RaisePropertyChanged(() => this.BloodType);
            }
        }

        /// <summary>
        /// 职业
        /// </summary>
        public string Profession
        {
            get { return myPatient.Profession; }
            set
            {
                myPatient.Profession = value;
                RaisePropertyChanged(() => this.Profession);
            }
        }

        /// <summary>
        /// 婚姻状态
        /// </summary>
        public string MaritalStatus
        {
            get { return myPatient.MaritalStatus; }
            set
            {
                myPatient.MaritalStatus = value;
                RaisePropertyChanged(() => this.MaritalStatus);
            }
        }

        #endregion

        #region 病人健康数据
        /// <summary>
        /// 既往史
        /// </summary>
        public string PasyMedicalHistory
        {
            get { return myPatient.PasyMedicalHistory; }
            set
            {
                myPatient.PasyMedicalHistory = value;
                RaisePropertyChanged(() => this.PasyMedicalHistory);
            }
        }

        /// <summary>
        /// 家族病史
        /// </summary>
        public string FamilyMedicalHistory
        {
            get { return myPatient.FamilyMedicalHistory; }
            set
            {
                myPatient.FamilyMedicalHistory = value;
                RaisePropertyChanged(() => this.FamilyMedicalHistory);
            }
        }

        /// <summary>
        /// 体温
        /// </summary>
        public string BodyTemperature
        {
            get { return myPatient.BodyTemperature; }
            set
            {
                myPatient.BodyTemperature = value;
                RaisePropertyChanged(() => this.BodyTemperature);
            }
        }

        /// <summary>
        /// 心率 脉搏
        /// </summary>
        public string HeatRate
        {
            get { return myPatient.HeatRate; }
            set
            {
                myPatient.HeatRate = value;
                RaisePropertyChanged(() => this.HeatRate);
            }
        }

        /// <summary>
        /// 收缩压
        /// </summary>
        public string SystolicPressure
        {
            get { return myPatient.SystolicPressure; }
            set
            {
                myPatient.SystolicPressure = value;
                RaisePropertyChanged(() => this.SystolicPressure);
            }
        }

        /// <summary>
        /// 舒张压
        /// </summary>
        public string DiastolicPressure
        {
            get { return myPatient.DiastolicPressure; }
            set
            {
                myPatient.DiastolicPressure = value;
                RaisePropertyChanged(() => this.DiastolicPressure);
            }
        }

        /// <summary>
        /// 现病史
        /// </summary>
        public string CurrentMedicalHistory
        {
            get { return myPatient.CurrentMedicalHistory; }
            set
            {
                myPatient.CurrentMedicalHistory = value;
                RaisePropertyChanged(() => this.CurrentMedicalHistory);
            }
        }

        #endregion
        /// <summary>
        /// 病人个人信息
        /// </summary>
        public string UserName   // 姓名
        {
            get { return myPatient.CustName; }
            set
            {
                // needSend becomes false when the name is unchanged. PropertyChanged is still
                // raised, but no message goes out.
                bool needSend = true;
                if (myPatient.CustName == value)
                {
                    needSend = false;
                }
                else
                {
                    myPatient.CustName = value;
                }

                RaisePropertyChanged(() => this.UserName);
                if (needSend)
                {
                    if (statusData.IsInBusiness)
                    {
                        Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
                    }
                    if (!BusinessDmn.Instance.IsWxBusiness())
                    {
                        if (needSend && statusData.IsInBusiness)
                        {
                            Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same change-gated pattern as UserName: PropertyChanged is always raised, and
        /// RealTimeSendPresInfo is sent only for a real change during business.
        /// </summary>
        public string Sex   // 性别
        {
            get { return myPatient.Sex; }
            set
            {
                bool needSend = true;
                if (myPatient.Sex == value)
                {
                    needSend = false;
                }
                else
                {
                    myPatient.Sex = value;
                }
                RaisePropertyChanged(() => this.Sex);
                if (needSend)
                {
                    if (statusData.IsInBusiness)
                    {
                        Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
                    }
                }
            }
        }

        public string Age   // 岁数
        {
            get { return myPatient.AgeObj.Age; }
            set
            {
                // AgeMonth is recomputed from the raw input before any validation, even when the
                // age is unchanged. It goes through PatientDmn.Instance rather than myPatient.
                PatientDmn.Instance.AgeObj.AgeMonth = PatientDmn.Instance.AgeObj.GetAgeMonth(value);
                bool needSend = true;
                if (myPatient.AgeObj.Age == value)
                {
                    needSend = false;
                }
                else
                {
                    double tmpAge;

                    // Only a number above zero is stored: "3" or "2.5" is kept, while "0", "-1" or
                    // "abc" store "". needSend stays true in those cases because the input
                    // differed from the old age.
                    if (double.TryParse(value, out tmpAge) && tmpAge > 0)
                    {
                        myPatient.AgeObj.Age = value;
                    }
                    else
                    {
                        myPatient.AgeObj.Age = "";
                    }
                }
                RaisePropertyChanged(() => this.Age);
                if (needSend)
                {

                    if (statusData.IsInBusiness)
                    {
                        Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
                    }
                    if (statusData.IsInBusiness)
                    {
                        // AgeDataChangeEvnet carries a fixed 0 as its payload, not the age.
                        Messenger.Default.Send<int>(0, "AgeDataChangeEvnet");
                    }
                }
            }
        }

        /// <summary>
        /// A unit change raises PropertyChanged but sends no real-time message, unlike Age.
        /// </summary>
        public string AgeUnit   // 岁数 月
        {
            get { return myPatient.AgeObj.AgeUnit; }
            set
            {
                if (myPatient.AgeObj.AgeUnit != value)
                {
                    myPatient.AgeObj.AgeUnit = value;
                }
                RaisePropertyChanged(() => this.AgeUnit);
            }
        }
        public double Weight   // 体重
        {
            get { return myPatient.Weight; }
            set
            {
                bool needSend = true;

                if (myPatient.Weight == value)
                {
                    needSend = false;
                }
                else
                {
                    myPatient.Weight = value;
                }
                RaisePropertyChanged(() => this.Weight);
                if (needSend)
                {

                    if (statusData.IsInBusiness)
                    {
                        Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
                    }
                    if (statusData.IsInBusiness)
                    {
                        // The payload is the weight as stored after the write, so receivers get
                        // the new value.
                        Messenger.Default.Send<double>(myPatient.Weight, "WeightDataChangeEvnet");
                    }
                }
            }
        }

        /// <summary>
        /// A plain auto-property: it raises no PropertyChanged, and Clear does not reset it.
        /// </summary>
        public bool IsPhoneNeedValidation { get; set; }
        public string Phone   // 病人电话
        {
            get
            {
                return myPatient.Phone;
            }
            set
            {
                if (myPatient.Phone != value)
                {
                    myPatient.Phone = value;
                }
                RaisePropertyChanged(() => this.Phone);
            }
        }
        /// <summary>
        /// 问诊表
        /// </summary>
        public string Advice   //服药建议
        {
            // Advice, IsOwner, AllergicHistory, MainSuit and Remark are stored in
            // PatientDmn.inquiryDmnData. Advice, MainSuit and Phone changes raise PropertyChanged
            // only.
            get { return myPatient.inquiryDmnData.Advice; }
            set
            {
                if (myPatient.inquiryDmnData.Advice != value)
                {
                    myPatient.inquiryDmnData.Advice = value;
                }
                RaisePropertyChanged(() => this.Advice);
            }
        }

        /// <summary>
        /// IsOwner sends RealTimeSendPresInfo only when the value changes during business; Clear
        /// resets it to 1.
        /// </summary>
        public int IsOwner   // 是否该患者由医生开方
        {
            get { return myPatient.inquiryDmnData.IsOwner; }
            set
            {
                bool needSend = true;
                if (myPatient.inquiryDmnData.IsOwner == value)
                {
                    needSend = false;
                }
                else
                {
                    myPatient.inquiryDmnData.IsOwner = value;
                }
                RaisePropertyChanged(() => this.IsOwner);
                if (needSend)
                {
                    if (statusData.IsInBusiness)
                    {
                        Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
                    }

                }
            }
        }

        /// <summary>
        /// AllergicHistory uses the same change-gated message as UserName; Clear resets it to its
        /// default text.
        /// </summary>
        public string AllergicHistory   // 过敏史
        {
            get { return myPatient.inquiryDmnData.AllergicHistory; }
            set
            {
                bool needSend = true;
                if (myPatient.inquiryDmnData.AllergicHistory == value)
                {
                    needSend = false;
                }
                else
                {
                    myPatient.inquiryDmnData.AllergicHistory = value;
                }
                RaisePropertyChanged(() => this.AllergicHistory);
                if (needSend)
                {
                    if (statusData.IsInBusiness)
                    {
                        Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
                    }
                }
            }
        }
        public string MainSuit   // 主诉
        {
            get { return myPatient.inquiryDmnData.MainSuit; }
            set
            {
                if (myPatient.inquiryDmnData.MainSuit != value)
                {
                    myPatient.inquiryDmnData.MainSuit = value;
                }
                RaisePropertyChanged(() => this.MainSuit);
            }
        }

        //规则备注 不这么做的话 总是把直接输入的备注信息覆盖掉
        public string Remark
        {
            get
            {
                return myPatient.inquiryDmnData.Remark;
            }
            set
            {
                // Only a real change reaches inquiryDmnData and the real-time message, while
                // PropertyChanged is raised either way.
                if (myPatient.inquiryDmnData.Remark != value)
                {
                    myPatient.inquiryDmnData.Remark = value;
                    if (statusData.IsInBusiness)
                    {
                        //问诊信息也需要
                        Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
                    }
                }
                RaisePropertyChanged(() => this.Remark);
            }
        }

        /// <summary>
        /// 病例ID 该就是为了解决更新患者病例而新增了caseInfoId这里存储着 常用来确认该病例是新增还是更新
        /// </summary>
        public long caseInfoId
        {
            // A pass-through without PropertyChanged, so bindings do not refresh when the ID
            // changes.
            get { return myPatient.caseInfoId; }
            set { myPatient.caseInfoId = value; }
        }

        /// <summary>
        /// An auto-property without notification; Clear sets it false.
        /// </summary>
        public bool IsSaveCase { get; set; }
        private bool _isRiskWarn;
        /// <summary>
        /// 是否风险警报
        /// </summary>
        public bool IsRiskWarn
        {
            get { return _isRiskWarn; }
            set
            {
                _isRiskWarn = value;
                RaisePropertyChanged(() => this.IsRiskWarn);
            }
        }



        private bool _isQuickPrescription;
        /// <summary>
        /// 是否快捷处方
        /// </summary>
        public bool IsQuickPrescription
        {
            get { return _isQuickPrescription; }
            set
            {
                _isQuickPrescription = value;
                RaisePropertyChanged(() => this.IsQuickPrescription);
            }
        }

        /// <summary>
        /// LastIsQuickPrescription and LastIsRealName are plain fields, not raised to bindings;
        /// Clear resets both to false.
        /// </summary>
        public bool LastIsQuickPrescription;

        private bool _isRealName;
        // 实名认证  "true"：是  "false"：否";
        public bool IsRealName
        {
            get { return _isRealName; }
            set
            {
                _isRealName = value;




                RaisePropertyChanged(() => this.IsRealName);
            }
        }

        public bool LastIsRealName;

        private bool _isHospitalDiagnose = true;
        /// <summary>
        /// 轻症在线诊断
        /// </summary>
        public bool IsHospitalDiagnose
        {
            get { return _isHospitalDiagnose; }
            set
            {
                _isHospitalDiagnose = value;
                RaisePropertyChanged(() => this.IsHospitalDiagnose);
                // Copies the flag into inquiryDmnData as 1 or 0 on every set. Because Clear sets
                // the flag true, 1 is left there, although inquiryDmn itself defaults to 0.
                PatientDmn.Instance.inquiryDmnData.IntHospitalDiagnose = IntHospitalDiagnose;
            }
        }

        public int IntHospitalDiagnose
        {
            get
            {
                if (_isHospitalDiagnose == true)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }


        private bool _isSignMI_NCD = false;
        /// <summary>
        /// 医保挂钩
        /// </summary>
        public bool IsSignMI_NCD
        {
            get { return _isSignMI_NCD; }
            set
            {
                // Turning this flag off also turns IsSelectMI_NCD off, which empties the tentative
                // diagnosis list before PropertyChanged is raised for this flag. Turning it on
                // changes nothing else.
                _isSignMI_NCD = value;
                if (!_isSignMI_NCD)
                {
                    IsSelectMI_NCD = false;
                }
                RaisePropertyChanged(() => this.IsSignMI_NCD);
            }
        }
        private bool _isSelectMI_NCD = false;
        public bool IsSelectMI_NCD
        {
            get { return _isSelectMI_NCD; }
            set
            {
                _isSelectMI_NCD = value;
                RaisePropertyChanged(() => this.IsSelectMI_NCD);
                // The list is cleared after PropertyChanged, so bindings see the flag turn off
                // before the removals arrive.
                if (!_isSelectMI_NCD)
                {
                    ClearAllTDList();
                }
            }
        }
        /// <summary>
        /// Starts true; the constructor's Clear then sets it from BusinessDmn.
        /// </summary>
        private bool isUseTDTable = true;
        public bool IsUseTDTable
        {
            get { return isUseTDTable; }
            set
            {
                isUseTDTable = value;
                RaisePropertyChanged(() => this.IsUseTDTable);
            }
        }

        /// <summary>
        /// Reads and replaces the collection held in inquiryDmnData. Replacing it here sends no
        /// TentativeDiagnosisListChanged message, unlike AddList and RemoveList.
        /// </summary>
        public ObservableCollection<TentativeDiagnosis> TentativeDiagnosisList
        {
            get
            {
                return myPatient.inquiryDmnData.TentativeDiagnosisList;
            }
            set
            {
                myPatient.inquiryDmnData.TentativeDiagnosisList = value;
                RaisePropertyChanged(() => this.TentativeDiagnosisList);
            }
        }

        /// <summary>
        /// Logs the name, adds the item, sends RealTimeSendPresInfo during business, and then
        /// always publishes a List copy of the collection. Receivers therefore get a snapshot, not
        /// the live collection.
        /// </summary>
        public void AddList(TentativeDiagnosis tentative)
        {
            ObservableCollection<TentativeDiagnosis> tdList = myPatient.inquiryDmnData.TentativeDiagnosisList;

            RALTEVEX.Log.PelveNo.Instance.WriteLog(string.Format("Add 初步诊断:, {0}", tentative.DiagnosisName));
            TentativeDiagnosisList.Add(tentative);

            if (statusData.IsInBusiness)
            {
                //问诊信息也需要
                Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
            }
            Messenger.Default.Send<List<TentativeDiagnosis>>(TentativeDiagnosisList.ToList(), "TentativeDiagnosisListChanged");
        }

        public void RemoveList(TentativeDiagnosis tentative)
        {
            ObservableCollection<TentativeDiagnosis> tdList = myPatient.inquiryDmnData.TentativeDiagnosisList;

            PelveNo.Instance.WriteLog(string.Format("Remove 初步诊断:, {0}", tentative.DiagnosisName));
            // Remove returns false for an item that is not in the collection; the log line and
            // both messages are still sent.
            TentativeDiagnosisList.Remove(tentative);

            if (statusData.IsInBusiness)
            {
                //问诊信息也需要
                Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
            }
            Messenger.Default.Send<List<TentativeDiagnosis>>(TentativeDiagnosisList.ToList(), "TentativeDiagnosisListChanged");
        }

        /// <summary>
        /// Removes index 0 until the list is empty, so each entry goes through RemoveList. For
        /// example, three entries produce three log lines and three TentativeDiagnosisListChanged
        /// messages, the last carrying an empty list. A null or empty list does nothing.
        /// </summary>
        private void ClearAllTDList()
        {
            if ((TentativeDiagnosisList != null) && (TentativeDiagnosisList.Count > 0))
            {
                while (TentativeDiagnosisList.Count > 0)
                {
                    RemoveList(TentativeDiagnosisList[0]);
                }
            }
        }

        /// <summary>
        /// Leaves tentative as the only entry; receivers see the cleared list before the add.
        /// </summary>
        public void AddOnlyOneToList(TentativeDiagnosis tentative)
        {
            ClearAllTDList();
            AddList(tentative);
        }

        #region 医保相关内容
        /// <summary>
        /// Not reset by Clear; the setter swaps the whole collection and raises PropertyChanged.
        /// </summary>
        private ObservableCollection<MedicalInsuranceDiagnosis> _miDiagnosisList = new ObservableCollection<MedicalInsuranceDiagnosis>();
        public ObservableCollection<MedicalInsuranceDiagnosis> MIDiagnosisList
        {
            get { return _miDiagnosisList; }
            set
            {
                _miDiagnosisList = value;
                RaisePropertyChanged(() => MIDiagnosisList);
            }
        }

        /// <summary>
        /// 当诊断结果没有的时候，请根据第1条诊断申报医保疾病编码
        /// </summary>
        private MedicalInsuranceDiagnosis _mIDiagnosis;
        public MedicalInsuranceDiagnosis MIDiagnosis
        {
            get { return _mIDiagnosis; }
            set
            {
                // A chosen insurance diagnosis becomes the single tentative diagnosis, typed
                // ShandongMedicalInsurance, so its ToString gives "id|name"; ID "A01" with name
                // "X" serializes as "A01|X". Null empties the list instead.
                _mIDiagnosis = value;
                if (_mIDiagnosis != null)
                {
                    TentativeDiagnosis td = new TentativeDiagnosis();
                    td.DiagnosisID = _mIDiagnosis.DiagnosisID;
                    td.DiagnosisName = _mIDiagnosis.DiagnosisName;
                    td.dsType = DiagnosisType.ShandongMedicalInsurance;


                    AddOnlyOneToList(td);
                }
                else
                {
                    //不清空的话也会对后台的诊断信息带来影响
                    ClearAllTDList();
                }
                RaisePropertyChanged(() => MIDiagnosis);
            }
        }
        #endregion

        /// <summary>
        /// Loads the case straight into PatientDmn, bypassing this class's setters, so no
        /// PropertyChanged or RealTimeSendPresInfo is raised here. Receivers of
        /// OnGetAgeAndWeightByCode run after the load.
        /// </summary>
        public void FromCaseInfo(CaseBaseInfo baseInfo)
        {
            this.myPatient.FromCaseInfo(baseInfo);

            Messenger.Default.Send<object>(null, "OnGetAgeAndWeightByCode");
        }
    }
}
