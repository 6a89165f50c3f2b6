/*
 * Keeps the most recent case-record search for data binding: the phone and identity last queried
 * and the returned records. Each public query method stores these conditions, wraps its parameters
 * in a SimpleRequest and passes it to BusinessWrapper.AsyncExecute under a command name. The
 * callback then either replaces CaseRecords or reports the error through the messenger.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// 咨询记录（电子处方病历记录）管理：按手机号或身份证号查询，保存最近一次查询的条件与结果
    /// </summary>
    public class ConsultRecordManager : ObservableObject
    {
        private string phone;
        /// <summary>
        /// 已查询的手机号
        /// </summary>
        public string Phone
        {
            get { return phone; }
            // Each setter raises PropertyChanged, so bound views update whenever a query or a
            // clear replaces a value.
            set { phone = value; RaisePropertyChanged(() => this.Phone); }
        }

        private string identity;
        /// <summary>
        /// 已查询的身份证号/病历号
        /// </summary>
        public string Identity
        {
            get { return identity; }
            set { identity = value; RaisePropertyChanged(() => this.Identity); }
        }

        private List<CaseRecordItem> caseRecords = new List<CaseRecordItem>();
        /// <summary>
        /// 病历记录列表
        /// </summary>
        public List<CaseRecordItem> CaseRecords
        {
            get { return caseRecords; }
            set { caseRecords = value; RaisePropertyChanged(() => this.CaseRecords); }
        }

        /// <summary>
        /// 清空查询条件和记录
        /// </summary>
        public void ClearConsultRecord()
        {
            Phone = "";
            Identity = "";
            CaseRecords = new List<CaseRecordItem>();
        }

        /// <summary>
        /// 按手机号查询病历记录
        /// </summary>
        public void GetCaseRecordByPhone(string phone)
        {
            Phone = phone;
            // Identity is cleared so the stored conditions describe only this phone search.
            Identity = "";
            PhoneParam param = new PhoneParam();
            param.phone = phone;
            Query("GetCaseRecordByPhone", param);
        }

        /// <summary>
        /// 按身份证号或手机号分页查询病历记录
        /// </summary>
        public void GetCaseRecordIdentityOrPhone(string identity, string phone, int page, int size)
        {
            // The conditions are stored before the request is sent, so they show what was asked
            // for even if the call fails.
            Phone = phone;
            Identity = identity;
            PhoneParam param = new PhoneParam();
            param.identity = identity;
            param.phone = phone;
            param.page = page;
            param.size = size;
            Query("GetCaseRecordByIdentityOrPhone", param);
        }

        private void Query(string cmd, PhoneParam param)
        {
            SimpleRequest request = new SimpleRequest();
            request.data = param;
            BusinessWrapper.AsyncExecute(cmd, request, (rsp, result, error) =>
            {
                if (result)
                {
                    // A failed cast or missing data yields an empty list rather than null. If two
                    // queries are in flight, the one that finishes last sets the list.
                    CaseRecords = ((rsp as SimpleRespone)?.data as List<CaseRecordItem>) ?? new List<CaseRecordItem>();
                }
                else
                {
                    // On failure CaseRecords keeps its previous contents, and the message goes to
                    // recipients registered for the "ShowError" token.
                    PelveNo.Instance.WriteLog(string.Format("ConsultRecordManager {0} 失败:{1}", cmd, error?.Message));
                    Messenger.Default.Send<string>(string.Format("获取病历记录失败，{0}", error?.Message), "ShowError");
                }
            });
        }
    }
}
