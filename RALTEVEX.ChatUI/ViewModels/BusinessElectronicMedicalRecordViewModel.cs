/*
 * Holds a phone number and an identity number for a consultation-record lookup and passes the
 * queries to a ConsultRecordManager, which it exposes for binding. The phone-only path runs only
 * while IsVisible is true. The identity-or-phone path skips the query when the values repeat what
 * the manager already holds. A "FinallyEnd" message clears both numbers and the manager.
 * RefreshHisRecordCommand reruns the lookup with the stored numbers, taking the phone-only path
 * when BusinessDmn.Instance.IsRealEstateFamilyBusiness() is true.
 */
using RALTEVEX.Domain;
using RALTEVEX.UCtrl;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace RALTEVEX.ChatUI.ViewModels
{
    public class BusinessElectronicMedicalRecordViewModel : ViewModelBase, IGetMedicalRecord
    {
        private ConsultRecordManager consultRecord;
        public ConsultRecordManager ConsultRecord
        {
            get { return consultRecord; }
            set { consultRecord = value; this.RaisePropertyChanged(() => this.ConsultRecord); }
        }
        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; this.RaisePropertyChanged(() => this.IsVisible); }
        }
        public string PhoneNo
        {
            get;
            set;
        }
        public string IdentityNo
        {
            get;
            set;
        }
        public RelayCommand RefreshHisRecordCommand { get; private set; }

        public BusinessElectronicMedicalRecordViewModel()
        {
            consultRecord = new ConsultRecordManager();
            // Each "FinallyEnd" message resets the lookup state, and any exception from the reset
            // is caught so the messenger callback never throws.
            Messenger.Default.Register<ResultEventArgs>(this, "FinallyEnd", e =>
                {
                    try
                    {
                        ClearConsultRecord();
                    }
                    catch { }

                });

            RefreshHisRecordCommand = new RelayCommand(RefreshHisRecord);
        }

        private void RefreshHisRecord()
        {
            if (!IsVisible)
                return;

            RALTEVEX.Log.PelveNo.Instance.WriteLog(string.Format("首页历史 RefreshHisRecord ，phone:{0}, identity:{1}", PhoneNo, IdentityNo));

            consultRecord.ClearConsultRecord();
            if (BusinessDmn.Instance.IsRealEstateFamilyBusiness())
            {
                OnGetPhone(PhoneNo);
                RALTEVEX.Log.PelveNo.Instance.WriteLog("首页历史 IsRealEstateFamilyBusiness OnGetPhone");
            }
            else
            {
                OnGetCaseRecordByIdentityOrPhone(IdentityNo, PhoneNo);
                RALTEVEX.Log.PelveNo.Instance.WriteLog("首页历史 OnGetCaseRecordByIdentityOrPhone");
            }
        }

        /// <summary>
        /// Leaves both numbers as empty strings, so a refresh before the next lookup queries with
        /// empty values.
        /// </summary>
        public void ClearConsultRecord()
        {
            this.PhoneNo = "";
            this.IdentityNo = "";
            consultRecord.ClearConsultRecord();
        }
        public void OnGetPhone(string phone)
        {
            // PhoneNo is recorded only while visible, so a hidden view keeps its previous number
            // for a later refresh.
            if (!IsVisible)
                return;

            this.PhoneNo = phone;
            consultRecord.GetCaseRecordByPhone(phone);
        }
        /// <summary>
        /// Unlike OnGetPhone, this makes no IsVisible check. With no stored phone, a non-empty
        /// identity equal to the stored one returns early. With no stored identity, a matching
        /// non-empty phone returns early. With both stored, both must match. Example: stored phone
        /// empty and identity "A", call ("A", "123") returns without querying.
        /// </summary>
        public void OnGetCaseRecordByIdentityOrPhone(string identity, string phone)
        {
            if (string.IsNullOrEmpty(consultRecord.Phone))
            {
                if (!string.IsNullOrEmpty(identity) && consultRecord.Identity == identity)
                    return;
            }
            else if (string.IsNullOrEmpty(consultRecord.Identity))
            {
                if (!string.IsNullOrEmpty(phone) && phone == consultRecord.Phone)
                    return;
            }
            else
            {
                if (phone == consultRecord.Phone && consultRecord.Identity == identity)
                    return;
            }

            // The numbers change only when a query runs, so RefreshHisRecord reuses the last
            // queried pair.
            this.PhoneNo = phone;
            this.IdentityNo = identity;
            RALTEVEX.Log.PelveNo.Instance.WriteLog(string.Format("GetCaseRecordByIdentityOrPhone 首页历史列表触发，phone:{0}, identity:{1}", phone, identity));
            consultRecord.GetCaseRecordIdentityOrPhone(identity, phone, 1, 10);
        }
    }
}
