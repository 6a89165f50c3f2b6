/*
 * Drives the mode-C consultation screen. It receives a FastPresDetail through the messenger, fills
 * the patient and drug properties from it, and sends the decision back as a FastPresAuthParam.
 * OnFastPresData clears the previous case, copies the fields, turns the drugs into CDrugItem
 * objects and parses the labelled symptom text in HandleDiseaseInfos. ConfirmBusiness (status 0)
 * and OnReject (status 2 with a reason) both build the parameter in CreateSaveParam and submit it
 * through HandleModeCTask. HandleModeCTask runs one submission at a time and, when it finishes,
 * clears the screen and broadcasts ModeCBusinessEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;

namespace RALTEVEX.ChatUI.ViewModels
{
    using RALTEVEX.Busi.Manager;
    using global::Common.Tools;
    using RALTEVEX.Domain;
    using RALTEVEX.Domain.Command;
    using RALTEVEX.Trade.OldWebService;
    using RALTEVEX.Utility;
    using System.Xml.Serialization;

    /// <summary>
    /// 模式C:智能问诊视图模型
    /// </summary>
    public class ModeCConsultViewModel : ViewModelBase
    {
        private string shopName;
        public string ShopName
        {
            get { return shopName; }
            set { Set(ref shopName, value); }
        }
        private string custName;
        public string CustName
        {
            get { return custName; }
            set { Set(ref custName, value); }
        }
        private string custSex;
        public string CustSex
        {
            get { return custSex; }
            set { Set(ref custSex, value); }
        }
        private string custAge;
        public string CustAge
        {
            get { return custAge; }
            set { Set(ref custAge, value); }
        }
        private string custWeight;
        public string CustWeight
        {
            get { return custWeight; }
            set { Set(ref custWeight, value); }
        }
        private string history;
        public string History
        {
            get { return history; }
            set { Set(ref history, value); }
        }
        private string family;
        public string Family
        {
            get { return family; }
            set { Set(ref family, value); }
        }
        private string allergy;
        public string Allergy
        {
            get { return allergy; }
            set { Set(ref allergy, value); }
        }
        private string liver;
        public string Liver
        {
            get { return liver; }
            set { Set(ref liver, value); }
        }
        private string kidney;
        public string Kidney
        {
            get { return kidney; }
            set { Set(ref kidney, value); }
        }
        private string pregnant;
        public string Pregnant
        {
            get { return pregnant; }
            set { Set(ref pregnant, value); }
        }
        private string diagnosis;
        public string Diagnosis
        {
            get { return diagnosis; }
            set { Set(ref diagnosis, value); }
        }

        private string tradDosage;
        public string TradDosage
        {
            get { return tradDosage; }
            set { Set(ref tradDosage, value); }
        }

        private int type;
        public int Type
        {
            get { return type; }
            set { Set(ref type, value); }
        }
        private List<CDrugItem> drugs;
        public List<CDrugItem> Drugs
        {
            get { return drugs; }
            set { Set(ref drugs, value); }
        }
        private List<CMessage> messages;
        public List<CMessage> Messages
        {
            get { return messages; }
            set { Set(ref messages, value); }
        }

        /// <summary>
        /// Rebuilt on every read from the cached remarks. Returns an empty list when the cache is
        /// null or empty.
        /// </summary>
        public List<string> Remarks
        {
            get
            {
                List<string> strs = new List<string>();
                if (systemDmn.Instance.remarks?.Count > 0)
                {
                    foreach (Domain.Common.RemarkCach item in systemDmn.Instance.remarks)
                    {
                        strs.Add(item.remark);
                    }
                }
                return strs;
            }
        }
        public FastPresDetail FastPresData { get; set; }
        /// <summary>
        /// Clears first, so a payload that is not a FastPresDetail leaves an empty screen. In that
        /// case the method returns before ModeCHideWait is sent.
        /// </summary>
        private void OnFastPresData(object busiParams)
        {
            ClearData();

            FastPresData = busiParams as FastPresDetail;
            if (FastPresData == null)
            {
                return;
            }
            ShopName = FastPresData.storeName;
            CustName = FastPresData.custName;
            // Only the one code compared here shows 男; any other value, null included, shows 女.
            CustSex = FastPresData.custSex == "S00030001" ? "男" : "女";
            // An age of 35 displays as "35岁".
            CustAge = $"{FastPresData.custAge}岁";
            CustWeight = FastPresData.weight;
            Diagnosis = FastPresData.syptmFlag;
            // An empty or missing allergy text displays as 否认.
            Allergy = string.IsNullOrEmpty(FastPresData.guoms) ? "否认" : FastPresData.guoms;
            Type = FastPresData.type;
            Drugs = CDrugItem.FromCDrugList(FastPresData.drugs);
            // ClearData does not reset TradDosage, so it is refreshed only here, when Type is 1.
            // It takes the first drug's dosage text.
            if (Type == 1 && FastPresData?.drugs?.Count > 0)
            {
                TradDosage = FastPresData.drugs[0].dosage;
            }
            HandleDiseaseInfos();
            Messenger.Default.Send<object>(null, "ModeCHideWait");
        }


        /// <summary>
        /// Splits the symptom text on commas and fills a field from each part that carries one of
        /// four labels. The first label matched in the order below wins, and the label and all
        /// single quotes are removed, so "过往病史:'无'" sets History to "无". A later part with the same
        /// label overwrites an earlier one, and parts without a label are ignored.
        /// </summary>
        private void HandleDiseaseInfos()
        {
            CommandLog.GetLog().WriteLog("HandleDiseaseInfos", FastPresData.symptom);
            // A null symptom is treated as empty text, so no labelled fields are filled.
            string[] disInfos = (FastPresData.symptom ?? "").Split(',');
            foreach (string disInfo in disInfos)
            {
                // An error on one part is swallowed, so the remaining parts are still processed.
                try
                {

                    if (disInfo.Contains("过往病史:"))
                    {
                        History = disInfo.Replace("过往病史:", "").Replace("'", "");
                    }
                    else if (disInfo.Contains("肝功能:"))
                    {
                        Liver = disInfo.Replace("肝功能:", "").Replace("'", "");
                    }
                    else if (disInfo.Contains("肾功能:"))
                    {
                        Kidney = disInfo.Replace("肾功能:", "").Replace("'", "");
                    }
                    else if (disInfo.Contains("妊娠哺乳:"))
                    {
                        Pregnant = disInfo.Replace("妊娠哺乳:", "").Replace("'", "");
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Resets the displayed case. TradDosage, Family and Messages are left as they are.
        /// </summary>
        private void ClearData()
        {
            ShopName = "";
            CustName = "";
            CustSex = "";
            CustAge = "";
            CustWeight = "";
            Diagnosis = "";
            Allergy = "";
            History = "";
            Liver = "";
            Kidney = "";
            Pregnant = "";
            Type = 0;
            Drugs = null;
        }
        /// <summary>
        /// Guards isHandling, so a second submission cannot start while one is pending.
        /// </summary>
        private object handleLock = new object();

        public ModeCConsultViewModel()
        {
            // Case data and reject reasons reach this view model only through these two messenger
            // tokens.
            Messenger.Default.Register<object>(this, "ShowModeCBusinessData", OnFastPresData);
            Messenger.Default.Register<string>(this, "ModeCReject", OnReject);

            // A fixed question-and-answer script for the chat area, alternating Type 1 and Type 4
            // entries.
            Messages = new List<CMessage>
            {
                new CMessage{ Type=1, Message="请问您是否已在医院确诊？"},
                new CMessage{ Type=4, Message=" 已确诊"},
                new CMessage{ Type=1, Message="您是否服用过本次开具药品？"},
                new CMessage{ Type=4, Message="是"},
                new CMessage{ Type=1, Message="服药后有无不良反应？"},
                new CMessage{ Type=4, Message=" 没有"},
                new CMessage{ Type=1, Message="是否有过往病史，家族史，过敏史？"},
                new CMessage{ Type=4, Message="没有"},
                new CMessage{ Type=1, Message="肝功能，肾功能是否都正常？"},
                new CMessage{ Type=4, Message=" 正常"},
                new CMessage{ Type=1, Message="是否为妊娠哺乳患者？"},
                new CMessage{ Type=4, Message="不是"}

            };
        }


        /// <summary>
        /// Fills the doctor account and name, then the drugs. Type 1 gives every drug the shared
        /// TradDosage; any other Type rebuilds each drug's own dosage. An exception from
        /// RebuildDosage is caught here and returned through errorMsg with a null result, so
        /// callers must check errorMsg before using the return value.
        /// </summary>
        private FastPresAuthParam CreateSaveParam(ref string errorMsg, bool isReject = false)
        {
            try
            {
                FastPresAuthParam cparam = new FastPresAuthParam
                {
                    account = DoctorDmn.Instance.account,
                    accountName = DoctorDmn.Instance.fullName
                };
                if (Type == 1)
                {
                    cparam.drugs = CDrugItem.ToCTradDrugParams(Drugs, TradDosage);
                }
                else
                {
                    cparam.drugs = CDrugItem.ToCDrugParams(Drugs, isReject);
                }
                cparam.busiId = BusinessDmn.Instance.ExternalPlatformBusiId;
                errorMsg = "";
                return cparam;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                return null;
            }
        }

        // 确认业务
        public void ConfirmBusiness()
        {
            string errorMsg = "";
            FastPresAuthParam cparam = CreateSaveParam(ref errorMsg, false);
            // 参数校验不通
            if (!string.IsNullOrEmpty(errorMsg))
            {
                Messenger.Default.Send<string>(errorMsg, "ShowNotice");
                return;
            }
            // Status 0 marks a confirmation; OnReject uses 2.
            cparam.status = 0;

            var request = new SimpleRequest();
            request.data = cparam;
            Messenger.Default.Send<string>("正在提交业务信息，请稍等...", "ModeCShowWait");
            HandleModeCTask("ModeCEndTask", request);
        }

        // 取消业务-不做业务，关闭病例
        public async void CancelBusiness()
        {
            // Runs off the UI thread. It clears the screen and ends the task with no request and
            // no callback, so no ModeCBusinessEnd is sent from here.
            await Task.Run(() =>
            {
                ClearData();
                BusinessWrapper.AsyncSerialExecute("ModeCEndTask", null, null);
            });

        }

        //驳回处方
        private void OnReject(string reason)
        {
            string errorMsg = "";

            // Passes isReject true, so incomplete dosage fields give empty dosages instead of
            // blocking the rejection.
            FastPresAuthParam cparam = CreateSaveParam(ref errorMsg, true);
            // 参数校验不通
            if (!string.IsNullOrEmpty(errorMsg))
            {
                Messenger.Default.Send<string>(errorMsg, "ShowNotice");
                return;
            }
            cparam.status = 2;
            cparam.result = reason;

            var request = new SimpleRequest();
            request.data = cparam;
            Messenger.Default.Send<string>("正在提交业务信息，请稍等...", "ModeCShowWait");
            HandleModeCTask("ModeCEndTask", request);
        }

        /// <summary>
        /// A call made while a submission is pending returns at once. The wait message its caller
        /// already sent stays up until the pending submission finishes. The callback always hides
        /// the wait overlay, clears the data and sends ModeCBusinessEnd with 1. On failure it first
        /// shows the error message.
        /// </summary>
        private void HandleModeCTask(string cmdType, SimpleRequest req)
        {
            lock (handleLock)
            {
                if (isHandling)
                {
                    return;
                }
                isHandling = true;
                BusinessWrapper.AsyncSerialExecute(cmdType, req, (resp, result, error) =>
                    {
                        // Reset in the callback, so the next submission is accepted only after
                        // this one completes.
                        isHandling = false;
                        Messenger.Default.Send<object>(null, "ModeCHideWait");
                        if (result == false)
                        {
                            Messenger.Default.Send<string>(error.Message, "ShowError");
                        }
                        // 发送结束消息
                        ClearData();

                        Messenger.Default.Send<int>(1, "ModeCBusinessEnd");
                    });

            }
        }

        /// <summary>
        /// Set under handleLock when a submission starts and cleared in its completion callback.
        /// </summary>
        private bool isHandling = false;


        /// <summary>
        /// Copies each consultation drug into a DrugItem. Number is truncated to int, so 2.7
        /// becomes 2. Dosage comes from RebuildDosage(true), so missing fields give an empty
        /// dosage. A null or empty source yields an empty list.
        /// </summary>
        private List<DrugItem> ChangeDrugItemFromCModeDrug(List<CDrugItem> src)
        {
            List<DrugItem> items = new List<DrugItem>();
            if (src != null && src.Count > 0)
            {
                foreach (CDrugItem item in src)
                {
                    DrugItem dest = new DrugItem();
                    dest.Id = item.Id;
                    dest.Name = item.Name;
                    dest.Specification = item.Spec;
                    dest.Number = (int)item.Number;
                    dest.Unit = item.Unit;
                    dest.Dosage = item.RebuildDosage(true);
                    items.Add(dest);
                }
            }
            return items;
        }
    }
}
