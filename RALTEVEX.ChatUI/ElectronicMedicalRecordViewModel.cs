/*
 * Shows a patient's consultation history and keeps it in step with the current phone number and
 * identity number. Lookups go through one ConsultRecordManager. OnGetPhone fetches by phone alone
 * and only while the view is visible. OnGetCaseRecordByIdentityOrPhone fetches by both numbers
 * unless the manager already holds the same keys. The refresh command clears the records and
 * repeats the last lookup using the stored PhoneNo and IdentityNo. A "FinallyEnd" message wipes
 * those stored numbers and the records.
 */
using System;
using GalaSoft.MvvmLight;
using RALTEVEX.UCtrl;
using RALTEVEX.Domain;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using RALTEVEX.Log;
using RALTEVEX.ExtDpd.SDK;

namespace RALTEVEX.ChatUI
{
    public class ElectronicMedicalRecordViewModel : ViewModelBase, IGetMedicalRecord
    {
        /// <summary>
        /// Visibility gates RefreshHisRecord and OnGetPhone, so queries happen only while the view
        /// is visible.
        /// </summary>
        private bool isVisible;
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        public PatientInfoDmn PatientInfo
        {
            get
            {
                // Reads and writes the shared PatientInfoDmn singleton, so setting it here changes
                // the patient seen by every other user of that instance.
                return RALTEVEX.Domain.PatientInfoDmn.Instance;
            }
            set
            {
                RALTEVEX.Domain.PatientInfoDmn.Instance = value;
                RaisePropertyChanged(() => PatientInfo);
            }
        }

        private ConsultRecordManager consultRecord;
        

        /// <summary>
        /// 咨询记录
        /// </summary>
        public ConsultRecordManager ConsultRecord
        {
            get
            {
                return consultRecord;
            }

            set
            {
                consultRecord = value;

                RaisePropertyChanged(() => ConsultRecord);
            }
        }

        public string PhoneNo{ get; set; }
        public string IdentityNo { get; set; }
        public RelayCommand RefreshHisRecordCommand { get; private set; }

        /// <summary>
        /// 电子病历ViewModel
        /// </summary>
        public ElectronicMedicalRecordViewModel()
        {
            consultRecord = new ConsultRecordManager();

            // Listens only for messages sent with the "FinallyEnd" token; any exception from
            // clearing is swallowed so the messenger callback never throws.
            Messenger.Default.Register<ResultEventArgs>(this, "FinallyEnd", (e) =>
            {
                try
                {
                    ClearConsultRecord();
                }catch(Exception)
                {
                    
                }
            });
            RefreshHisRecordCommand = new RelayCommand(RefreshHisRecord);
        }

        /// <summary>
        /// 病历突变导致历史记录回调(刷新病历)
        /// </summary>
        private void RefreshHisRecord()
        {
            if (!IsVisible)
            {//因为多人行访问，避免通知多次
                return;
            }
            PelveNo.Instance.WriteLog(string.Format("业务中 RefreshHisRecord ，phone:{0}, identity:{1}", PhoneNo, IdentityNo));
            // Existing records are dropped before the new query is issued.
            consultRecord.ClearConsultRecord();
            // Real-estate family business looks up by phone only and skips the identity-or-phone
            // lookup.
            if (BusinessDmn.Instance.IsRealEstateFamilyBusiness())
            {
                OnGetPhone(PhoneNo);
                PelveNo.Instance.WriteLog("业务中 IsRealEstateFamilyBusiness OnGetPhone");
                return;
            }
            OnGetCaseRecordByIdentityOrPhone(IdentityNo, PhoneNo);
            PelveNo.Instance.WriteLog("业务中 OnGetCaseRecordByIdentityOrPhone");
        }

        /// <summary>
        /// 清除咨询记录
        /// </summary>
        public void ClearConsultRecord()
        {
            // Blanking the stored numbers means a later refresh queries with empty values.
            PhoneNo ="";
            IdentityNo = "";
            consultRecord.ClearConsultRecord();
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="phone"></param>
        public void OnGetPhone(string phone)
        {
            if(!IsVisible)
            {//因为多人行访问，避免通知多次
                return;
            }
            PhoneNo = phone;
            consultRecord.GetCaseRecordByPhone(phone);
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="identity"></param>
        /// <param name="phone"></param>
        public void OnGetCaseRecordByIdentityOrPhone(string identity, string phone)
        {
            // Skips the query when it matches what the manager already holds: with no stored
            // phone, the same non-empty identity returns; with no stored identity, the same
            // non-empty phone returns; with both stored, both must match.
            if(string.IsNullOrEmpty(consultRecord.Phone))
            {
                if(!string.IsNullOrEmpty(identity) && consultRecord.Identity == identity)
                {
                    return;
                }
            }
            else if(string.IsNullOrEmpty(consultRecord.Identity))
            {
                if(!string.IsNullOrEmpty(phone) && phone == consultRecord.Phone)
                {
                    return;
                }
            }
            else if(phone == consultRecord.Phone && consultRecord.Identity == identity)
            {
                return;
            }
            // The numbers are stored before querying so RefreshHisRecord can repeat this lookup.
            PhoneNo = phone;
            IdentityNo = identity;
            PelveNo.Instance.WriteLog(string.Format("GetCaseRecordByIdentityOrPhone 咨询中历史列表触发，phone:{0}, identity:{1}", phone, identity));
            consultRecord.GetCaseRecordIdentityOrPhone(identity, phone, 1, 10);
        }
    }
}
