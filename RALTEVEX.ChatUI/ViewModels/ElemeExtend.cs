/*
 * Receives a consultation record through the messenger, shows it as bindable patient, drug and
 * message fields, and runs a countdown toward a configured deadline. The shown record is held in
 * ElmData. Confirm or reject builds a save request from ElmData and the current doctor, then hands
 * it to BusinessWrapper as the "ElemeEndTask" command. The isHandling flag, guarded by handleLock,
 * admits one submission at a time. A successful submission or an expired deadline stops the timer,
 * clears every displayed field and sends a messenger notice. ElmMessage and ElmDrugItem turn the
 * service's message and drug records into display rows.
 */
using Common.Tools;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.Command;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Diagnostics;

using System.Windows;
using System.Runtime.CompilerServices;

namespace RALTEVEX.ChatUI.ViewModels
{
    public class ElemeConsultViewModel : ViewModelBase
    {
        /// <summary>
        /// Cached deadline length. Zero means it is not loaded yet, so the BusinessMaxTimeSpan
        /// getter keeps reading the config until a nonzero value parses.
        /// </summary>
        private TimeSpan businessMaxTimeSpan = TimeSpan.Zero;
        /// <summary>
        /// Makes the check and set of isHandling in HandleElmTask one step, so only one of two
        /// overlapping submissions passes the check.
        /// </summary>
        private object handleLock = new object();

        public RelayCommand ConfirmCommand { get; private set; }
        /// <summary>
        /// Handlers are keyed by messenger tokens. The 500 ms DispatcherTimer is created here but
        /// only started when a record arrives in OnElmBusinessData.
        /// </summary>
        public ElemeConsultViewModel()
        {
            Messenger.Default.Register<object>(this, "ShowElmBusinessData", OnElmBusinessData);
            Messenger.Default.Register<string>(this, "ElmReject", OnElmReject);
            ConfirmCommand = new RelayCommand(OnConfirm);
            durationTimer = new DispatcherTimer();
            durationTimer.Tick += OnDurationTimer;
            durationTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
        }

        // Shop Name
        private string shopName;
        public string ShopName
        {
            get { return shopName; }
            set { Set(ref shopName, value); }
        }
        // Patient Name
        private string custName;
        public string CustName
        {
            get { return custName; }
            set { Set(ref custName, value); }
        }

        // Patient Sex
        private string custSex;
        public string CustSex
        {
            get { return custSex; }
            set { Set(ref custSex, value); }
        }

        // Patient Age
        private string custAge;
        public string CustAge
        {
            get { return custAge; }
            set { Set(ref custAge, value); }
        }

        // Patient Weight
        private string custWeight;
        public string CustWeight
        {
            get { return custWeight; }
            set { Set(ref custWeight, value); }
        }

        #region Patient Infos
        // History
        private string history;
        public string History
        {
            get { return history; }
            set { Set(ref history, value); }
        }

        // Family
        private string family;
        public string Family
        {
            get { return family; }
            set { Set(ref family, value); }
        }

        // Allergy
        private string allergy;
        public string Allergy
        {
            get { return allergy; }
            set { Set(ref allergy, value); }
        }

        // Liver
        private string liver;
        public string Liver
        {
            get { return liver; }
            set { Set(ref liver, value); }
        }

        // Kidney
        private string kidney;
        public string Kidney
        {
            get { return kidney; }
            set { Set(ref kidney, value); }
        }

        // Pregnant
        private string pregnant;
        public string Pregnant
        {
            get { return pregnant; }
            set { Set(ref pregnant, value); }
        }
        #endregion
        // ICD Name
        private string diagnosis;
        public string Diagnosis
        {
            get { return diagnosis; }
            set { Set(ref diagnosis, value); }
        }
        // Drugs
        private List<ElmDrugItem> drugs;
        public List<ElmDrugItem> Drugs
        {
            get { return drugs; }
            set { Set(ref drugs, value); }
        }

        // Message List
        private List<ElmMessage> messages;
        public List<ElmMessage> Messages
        {
            get { return messages; }
            set { Set(ref messages, value); }
        }

        /// <summary>
        /// Resets the countdown and clears the view, then sends the end command with no request and
        /// no callback. It therefore leaves isHandling untouched and sends no end or timeout
        /// notice.
        /// </summary>
        public void CancelBusiness()
        {
            ExpireTime = "00:00";
            StopDurationTimer();
            ClearData();

            BusinessWrapper.AsyncSerialExecute("ElemeEndTask", null, null);
        }

        /// <summary>
        /// Reads ElemeBusinessTime from FunctionConfig.xml and parses it as a TimeSpan; for
        /// example, "00:15:00" gives 15 minutes. A missing or unparsable value returns zero, which
        /// OnDurationTimer treats as no deadline. Because zero is not cached, each tick then reads
        /// the config again.
        /// </summary>
        private TimeSpan BusinessMaxTimeSpan
        {
            get
            {
                try
                {
                    if (businessMaxTimeSpan == TimeSpan.Zero)
                    {
                        string tStr = ConfigHelper.GetXmlConfig("FunctionConfig.xml", "ElemeBusinessTime");
                        businessMaxTimeSpan = TimeSpan.Parse(tStr);
                    }
                    return businessMaxTimeSpan;
                }
                catch
                {
                    return TimeSpan.Zero;
                }
            }
        }

        // Expire time
        private string expireTime;
        public string ExpireTime
        {
            get { return expireTime; }
            set { Set(ref expireTime, value); }
        }
        /// <summary>
        /// Copied into every save request built by CreateElemeSavePresInfo, and set back to empty
        /// by ClearData.
        /// </summary>
        public string RefuseReason { get; set; }


        /// <summary>
        /// A new Stopwatch is made on each start, so every record counts down from the full
        /// deadline.
        /// </summary>
        private void StartDurationTimer()
        {
            durationTimer?.Start();
            durationWatch = new Stopwatch();
            durationWatch.Start();
        }

        private void StopDurationTimer()
        {
            durationTimer?.Stop();
            durationWatch?.Stop();
        }

        /// <summary>
        /// Every 500 ms this shows the time left as mm:ss. For example, with a 15:00 deadline and
        /// 3:20.4 elapsed, 11:39.6 is left and "11:39" is shown. Only the Minutes and Seconds
        /// components are formatted, so any whole hours of the remaining time are not shown.
        /// </summary>
        private void OnDurationTimer(object sender, EventArgs e)
        {
            if (durationWatch == null || BusinessMaxTimeSpan == TimeSpan.Zero)
            {
                return;
            }
            if (durationWatch.Elapsed < BusinessMaxTimeSpan)
            {
                var leftTime = (BusinessMaxTimeSpan - durationWatch.Elapsed);
                ExpireTime = string.Format("{0:00}:{1:00}", leftTime.Minutes, leftTime.Seconds);
            }
            else
            {
                ExpireTime = "00:00";
                // While a submission is in flight, expiry waits. Later ticks keep showing "00:00"
                // until the submission's callback stops the timer, or until a tick finds
                // isHandling false and ends the business with a timeout notice.
                if (!isHandling)
                {
                    StopDurationTimer();
                    ClearData();
                    BusinessWrapper.AsyncSerialExecute("ElemeEndTask", null, null);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "ElmBusinessTimeout");
                }
            }
        }

        /// <summary>
        /// Shows the wait message, then refuses to submit if any drug was dropped while building
        /// the request. When no record is loaded, the request is null, the drug check is skipped
        /// and the request is still passed on with null data.
        /// </summary>
        private void OnConfirm()
        {
            Messenger.Default.Send<string>("正在提交业务信息，请稍等...", "ElmShowWait");
            ELeMeSavePresReq saveReq = CreateElemeSavePresInfo();
            // CreateElemeSaveDrugList omits drugs whose upcId does not convert to a 64-bit
            // integer. For example, 3 drugs in the record but 2 in the request hides the wait
            // message and shows an error instead.
            if (saveReq != null && saveReq.body.drugParams.Count != ElmData.drugInfos.Count)
            {
                Messenger.Default.Send<object>(null, "ElmHideWait");
                Messenger.Default.Send<string>("药品信息有误，无法提交处方", "ShowError");
                return;
            }

            SimpleRequest request = new SimpleRequest();
            request.data = saveReq;
            HandleElmTask("ElemeEndTask", request);

        }

        /// <summary>
        /// A second call made while isHandling is true returns at once without a callback, so its
        /// wait message is not hidden here. The callback clears isHandling and hides the wait
        /// message. On success it stops the timer, clears the view and sends ElmBusinessEnd; on
        /// failure it shows error.Message.
        /// </summary>
        private void HandleElmTask(string cmdType, SimpleRequest req)
        {
            lock (handleLock)
            {
                if (isHandling)
                {
                    return;
                }
                isHandling = true;

                BusinessWrapper.AsyncSerialExecute(cmdType, req, ((rsp, result, error) =>
                {
                    isHandling = false;

                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "ElmHideWait");
                    if (result)
                    {
                        StopDurationTimer();
                        ClearData();
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "ElmBusinessEnd");
                    }
                    else
                    {
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(error.Message, "ShowError");
                    }
                }));
            }
        }

        /// <summary>
        /// Turns a "years-months" string into display text; for example, "5-3" gives 5 years and 3
        /// months. A string without a dash fails on ages[1], and a null age fails on Split; both
        /// return null.
        /// </summary>
        private string GetDisplayAge(string age)
        {
            try
            {
                string[] ages = age.Split('-');
                return string.Format("{0}岁 {1}个月", ages[0], ages[1]);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// True from the start of a submission until its callback runs. OnDurationTimer reads it to
        /// hold off expiry.
        /// </summary>
        private bool isHandling = false;

        private DispatcherTimer durationTimer;
        private Stopwatch durationWatch;

        public ELeMeGetBusiInfoRsp ElmData { set; get; }
        /// <summary>
        /// Clearing first keeps the previous record from lingering. A payload of any other type
        /// returns before the timer starts and without hiding the wait message. Each health flag
        /// equal to 0 shows the denial label; any other value shows the matching message text.
        /// Gender 1 maps to the male label and any other value to the female label.
        /// </summary>
        private void OnElmBusinessData(object busiParams)
        {
            ClearData();

            ElmData = busiParams as ELeMeGetBusiInfoRsp;

            if (ElmData == null)
            {
                return;
            }

            StartDurationTimer();
            ShopName = ElmData.shopName;
            CustName = ElmData.patientInfo.patientName;
            CustSex = ElmData.patientInfo.gender == 1 ? "男" : "女";
            CustAge = GetDisplayAge(ElmData.patientInfo.age);
            CustWeight = ElmData.patientInfo.weight;
            History = ElmData.patientInfo.preExistingConditions == 0 ? "否认" : ElmData.patientInfo.preDiseaseMessage;
            Allergy = ElmData.patientInfo.allergy == 0 ? "否认" : ElmData.patientInfo.allergyMessage;
            Family = ElmData.patientInfo.familyConditions == 0 ? "否认" : ElmData.patientInfo.familyDiseaseMessage;
            Liver = ElmData.patientInfo.liverDysfunction == 0 ? "否认" : ElmData.patientInfo.liverDiseaseMessage;
            Kidney = ElmData.patientInfo.renalDysfunction == 0 ? "否认" : ElmData.patientInfo.renalDiseaseMessage;
            Pregnant = ElmData.patientInfo.preparePregnant == 0 ? "否" : "是";
            Diagnosis = ElmData.icd;
            Drugs = ElmDrugItem.FromElemeDrugList(ElmData.drugInfos);
            Messages = ElmMessage.GetMessageListFrom(ElmData.messageInfos);

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "ElmHideWait");
        }

        /// <summary>
        /// Works like OnConfirm, but puts the given reason into the request and skips the
        /// drug-count check. It sends the same "ElemeEndTask" command.
        /// </summary>
        private void OnElmReject(string reason)
        {
            Messenger.Default.Send<string>("正在提交业务信息，请稍等...", "ElmShowWait");
            ELeMeSavePresReq saveReq = CreateElemeSavePresInfo();
            if (saveReq != null)
            {
                saveReq.body.refuseReason = reason;
            }
            SimpleRequest request = new SimpleRequest();
            request.data = saveReq;
            HandleElmTask("ElemeEndTask", request);
        }

        /// <summary>
        /// A drug whose upcId cannot be converted to a 64-bit integer is left out, so the saved list
        /// can be shorter than the input; OnConfirm then refuses to submit. A null list throws.
        /// </summary>
        public List<ELeMeSaveDrugInfo> CreateElemeSaveDrugList(List<ELeMeDrugInfo> drugs)
        {
            List<ELeMeSaveDrugInfo> saveDrugList = new List<ELeMeSaveDrugInfo>();
            foreach (var item in drugs)
            {
                try
                {
                    ELeMeSaveDrugInfo saveDrugInfo = new ELeMeSaveDrugInfo
                    {
                        drugName = item.genericName,
                        drugUnit = item.unit,
                        drugUpc = Convert.ToInt64(item.upcId),
                        upcCode = item.upcCode,
                        imgURL = item.imgURL,
                        specification = item.specification,
                        total = item.amount,
                    };
                    saveDrugList.Add(saveDrugInfo);
                }
                catch
                {

                }
            }
            return saveDrugList;
        }

        /// <summary>
        /// Converts "years-months" into total months as text; for example, "5-3" gives 5*12+3 = 63,
        /// so "63". Any parse or format failure gives "0". The result is stored as patientBirthday.
        /// </summary>
        private string GetElmSaveAge(string age)
        {
            try
            {
                string[] ages = age.Split('-');
                int ageMonths = Convert.ToInt32(ages[0]) * 12 + Convert.ToInt32(ages[1]);
                return ageMonths.ToString();
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Returns null when no record is loaded. Otherwise the request combines ElmData with the
        /// account and Chinese name of DoctorDmn.Instance.
        /// </summary>
        private ELeMeSavePresReq CreateElemeSavePresInfo()
        {
            if (ElmData == null)
            {
                return null;
            }
            return new ELeMeSavePresReq
            {
                account = DoctorDmn.Instance.account,
                body = new ELeMePresInfo
                {
                    doctorName = DoctorDmn.Instance.cnName,
                    drugParams = CreateElemeSaveDrugList(ElmData.drugInfos),
                    icd = ElmData.icd,
                    openPrescriptionId = ElmData.openPrescriptionId,
                    patientBirthday = GetElmSaveAge(ElmData.patientInfo.age),
                    patientGender = ElmData.patientInfo.gender,
                    patientId = ElmData.patientInfo.patientId,
                    patientName = ElmData.patientInfo.patientName,
                    userId = ElmData.userId,
                    partnerId = ElmData.partnerId,
                    refuseReason = RefuseReason
                }
            };
        }

        /// <summary>
        /// ShopName and ExpireTime are not reset here. Setting ElmData to null makes later ticks
        /// return early and later requests null.
        /// </summary>
        private void ClearData()
        {
            CustName = "";
            CustSex = "";
            CustAge = "";
            CustWeight = "";
            History = "";
            Allergy = "";
            Family = "";
            Liver = "";
            Kidney = "";
            Pregnant = "";
            Diagnosis = "";
            Drugs = null;
            Messages = null;
            RefuseReason = "";

            ElmData = null;
        }
    }

    #region Extended Data
    /// <summary>
    /// One chat message for display. MessageTime drives the sort order and Type holds the sender
    /// type as an integer.
    /// </summary>
    public class ElmMessage
    {
        public DateTime MessageTime { set; get; }
        public string Message { set; get; }
        public int Type { set; get; }

        /// <summary>
        /// Treats the timestamp as seconds since 1970; NumberStyles.Float accepts decimals and
        /// exponents, and any fraction is truncated. Appending seven zeros multiplies by 10^7,
        /// giving 100-ns ticks. For example, "60" becomes 600000000 ticks, one minute after the
        /// epoch converted to local time. Any failure returns DateTime.MinValue.
        /// </summary>
        public static DateTime GetTime(string timeStamp)
        {
            try
            {
                long lTime = (long)(decimal.Parse(timeStamp, System.Globalization.NumberStyles.Float));
                DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                long lTimeTicks = long.Parse(lTime.ToString() + "0000000");
                TimeSpan toNow = new TimeSpan(lTimeTicks);
                return dtStart.Add(toNow);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// gmtCreated goes through DateTime.Parse, so a bad date throws out of this method.
        /// senderType goes through double and is truncated; for example, "2.0" gives 2.
        /// </summary>
        public void CopyFrom(ELeMeMessageInfo elmMessage)
        {
            if (elmMessage == null)
            {
                return;
            }
            MessageTime = DateTime.Parse(elmMessage.gmtCreated);
            this.Message = elmMessage.content;
            Type = (int)Convert.ToDouble(elmMessage.senderType);
        }

        /// <summary>
        /// A null input gives null rather than an empty list. The rows are ordered oldest first.
        /// </summary>
        public static List<ElmMessage> GetMessageListFrom(List<ELeMeMessageInfo> elmMessages)
        {
            if (elmMessages == null)
            {
                return null;
            }
            List<ElmMessage> msgList = new List<ElmMessage>();
            foreach (ELeMeMessageInfo item in elmMessages)
            {
                ElmMessage newMsg = new ElmMessage();
                newMsg.CopyFrom(item);
                msgList.Add(newMsg);
            }
            // The comparer truncates the difference in seconds to an int, so messages less than
            // one second apart compare as equal.
            msgList.Sort((e1, e2) => ((int)((e1.MessageTime - e2.MessageTime).TotalSeconds)));
            return msgList;
        }
    }

    public class ElmDrugItem
    {
        public string Name { set; get; }
        public string Spec { set; get; }
        public string Usage { set; get; }
        public string Dosage { set; get; }
        public string Frequency { set; get; }
        public int Days { set; get; }

        public int Number { set; get; }
        public string Unit { set; get; }

        public string NormalTips { set; get; }

        public string ImportantTips { set; get; }

        public bool Rx { set; get; }

        /// <summary>
        /// Dosage and Frequency join their two parts with no separator; for example, "2" and
        /// "tablets" give "2tablets". Days, NormalTips and ImportantTips are not set here.
        /// </summary>
        public void CopyFrom(ELeMeDrugInfo elmDrug)
        {
            if (elmDrug == null)
            {
                return;
            }
            Name = elmDrug.genericName;
            Spec = elmDrug.specification;
            Usage = elmDrug.usage;
            Dosage = elmDrug.everyTimeCount + elmDrug.everyTimeUnit;
            Frequency = string.Format("{0}{1}", elmDrug.frequency, elmDrug.times);
            Number = elmDrug.amount;
            Unit = elmDrug.unit;
            Rx = elmDrug.rx;
        }

        /// <summary>
        /// A null input gives null. Otherwise there is one row per drug, in input order.
        /// </summary>
        public static List<ElmDrugItem> FromElemeDrugList(List<ELeMeDrugInfo> elmDrugs)
        {
            if (elmDrugs == null)
            {
                return null;
            }
            List<ElmDrugItem> item = new List<ElmDrugItem>();
            foreach (ELeMeDrugInfo elmDrugInfo in elmDrugs)
            {
                ElmDrugItem newDrug = new ElmDrugItem();
                newDrug.CopyFrom(elmDrugInfo);
                item.Add(newDrug);
            }
            return item;
        }
    }
    #endregion
}
