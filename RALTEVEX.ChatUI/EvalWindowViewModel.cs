/*
 * View model for a feedback window that offers three option lists (business, audio/video and
 * service statistics) read once from FeedbackConfig.xml into template collections. On each load it
 * clones the templates into the bound collections, and on submit it checks that every list has at
 * least one checked item. It then uploads the choices asynchronously, also saves the service type
 * for offline business (falling back to a JSON file if that fails), and may push a user message.
 * The business id, business type and user flag come from the "ReceiveTask" message. OnLoad must
 * run before each submit, because the result strings are appended to rather than reset there.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace RALTEVEX.ChatUI
{
    public class EvalWindowViewModel : ViewModelBase
    {
        Business business = Business.GetInstance();

        /// <summary>
        /// Display names of options whose seventh config field is "1"; selecting any of them clears
        /// bSave on submit. Filled only while the config is read.
        /// </summary>
        List<string> noSaves = new List<string>();

        /// <summary>
        /// Stays -1 until a "ReceiveTask" message arrives. It is sent with the upload and also
        /// names the fallback file.
        /// </summary>
        long busiId = -1;

        /// <summary>
        /// Set on "ReceiveTask": 2 when the current business is an offline type, otherwise 9.
        /// </summary>
        int busiType = -1;

        /// <summary>
        /// Sent as phoneNum in the push message; when it is null or empty, no push is made.
        /// </summary>
        string userFlag = "";

        /// <summary>
        /// Bound list; OnLoad refills it with clones of InitialBusiEvals, so checking items in the
        /// window never alters the templates.
        /// </summary>
        public ObservableCollection<EvalInfo> BusiEvals
        {
            get { return busiEvalsList; }
            set
            {
                Set(ref busiEvalsList, value);
            }
        }

        ObservableCollection<EvalInfo> busiEvalsList = new ObservableCollection<EvalInfo>();

        /// <summary>
        /// Collects the selected business display names joined by ";", for example "A;B". Only
        /// OnLoad clears it.
        /// </summary>
        string busiEvalString = "";



        public ObservableCollection<EvalInfo> AvEvals
        {
            get { return avEvalsList; }
            set
            {
                Set(ref avEvalsList, value);
            }
        }

        ObservableCollection<EvalInfo> avEvalsList = new ObservableCollection<EvalInfo>();

        /// <summary>
        /// Same as busiEvalString, built from the audio/video selections.
        /// </summary>
        string avEvalString = "";



        public ObservableCollection<EvalInfo> ServiceEvals
        {
            get { return serviceEvalsList; }
            set
            {
                Set(ref serviceEvalsList, value);
            }
        }

        ObservableCollection<EvalInfo> serviceEvalsList = new ObservableCollection<EvalInfo>();

        /// <summary>
        /// Holds only the first non-empty selected service name. CallSaveBusiServiceType reads it
        /// as well as the upload.
        /// </summary>
        string serviceEvalString = "";

        public RelayCommand LoadCommand
        {
            get;
            private set;
        }

        public RelayCommand SubmitCommand
        {
            get;
            private set;
        }

        public RelayCommand CheckCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// OnLoad resets this to true; any selected option listed in noSaves sets it to false. It
        /// travels as the second element of every "UploadBusiEvaluationOver" message.
        /// </summary>
        public bool bSave = true;//是否保存业务反馈 默认可以保存

        public EvalWindowViewModel()
        {
            LoadCommand = new RelayCommand(OnLoad);
            SubmitCommand = new RelayCommand(OnSubmit);
            // Runs once, so the template lists are fixed from here on. The bound lists stay empty
            // until OnLoad runs.
            LoadXmlConfig();
            // The message payload is ignored; the handler copies the current business and user
            // state from the singletons.
            Messenger.Default.Register<ResultEventArgs>(this, "ReceiveTask", (busiData) =>
            {
                busiId = BusinessDmn.Instance.busiId;
                if (BusinessDmn.Instance.IsOfflineBusiType)
                {
                    busiType = 2;
                }
                else
                {
                    busiType = 9;
                }
                userFlag = UserDmn.Instance.UserFlag;
            });
        }

        /// <summary>
        /// Templates built from the config; only ever copied, never shown directly.
        /// </summary>
        ObservableCollection<EvalInfo> InitialBusiEvals = new ObservableCollection<EvalInfo>();

        ObservableCollection<EvalInfo> InitialAvEvals = new ObservableCollection<EvalInfo>();

        ObservableCollection<EvalInfo> InitialServiceEvals = new ObservableCollection<EvalInfo>();

        //重置各项列表
        void ResetEvalCollection()
        {
            BusiEvals.Clear();
            foreach (EvalInfo item in InitialBusiEvals)
            {
                BusiEvals.Add(item.Clone());
            }

            AvEvals.Clear();
            foreach (EvalInfo item in InitialAvEvals)
            {
                AvEvals.Add(item.Clone());
            }

            ServiceEvals.Clear();
            foreach (EvalInfo item in InitialServiceEvals)
            {
                ServiceEvals.Add(item.Clone());
            }
        }

        //提交正作风反馈
        public void OnSubmit()
        {
            var selectedBusiEvalList = BusiEvals.Where(p => p.ItemIsChecked == true).ToList();
            var selectedAvEvalList = AvEvals.Where(p => p.ItemIsChecked == true).ToList();
            var selectedServiceList = ServiceEvals.Where(p => p.ItemIsChecked == true).ToList();
            string msg = "";
            if (selectedBusiEvalList.Count == 0)
            {
                msg = "业务相关反馈没有选择任何选项";
            }
            else if (selectedAvEvalList.Count == 0)
            {
                msg = "音视频相关反馈没有选择任何选项";
            }
            else if (selectedServiceList.Count == 0)
            {
                msg = "服务统计反馈没有选择任何选项";
            }

            if (!string.IsNullOrEmpty(msg))
            {
                Messenger.Default.Send(msg, "ShowSysMessage");
                Messenger.Default.Send(msg, "ShowError");
                Messenger.Default.Send(new object[2] { false, bSave }, "UploadBusiEvaluationOver");
                return;
            }


            if (selectedBusiEvalList != null)
            {
                foreach (var item in selectedBusiEvalList)
                {
                    if (noSaves.Contains(item.DisplayName))
                    {
                        bSave = false;
                    }
                    // Separators are placed by reference comparison with the last item, so two
                    // items checked give "A;B".
                    busiEvalString += item?.DisplayName;
                    if (item != selectedBusiEvalList.Last())
                    {
                        busiEvalString += ";";
                    }
                }
            }

            if (selectedAvEvalList != null)
            {
                foreach (var item in selectedAvEvalList)
                {
                    if (noSaves.Contains(item.DisplayName))
                    {
                        bSave = false;
                    }
                    avEvalString += item?.DisplayName;
                    if (item != selectedAvEvalList.Last())
                    {
                        avEvalString += ";";
                    }
                }
            }


            // Counts selected business and audio/video items whose sixth config field was "1"; for
            // example, two flagged and one plain item give 2. A nonzero count allows the push
            // message.
            int count = selectedBusiEvalList.Where(p => p.ItemForeground == 1).Count() + selectedAvEvalList.Where(p => p.ItemForeground == 1).Count();

            // The service list contributes a single name, even when several items are checked.
            serviceEvalString = GetSelectedServiceType(selectedServiceList);

            SimpleRequest sr = new SimpleRequest();
            sr.paras.Add("busiId", busiId);
            sr.paras.Add("busiType", busiType);
            sr.paras.Add("busiEvalString", busiEvalString);
            sr.paras.Add("avEvalString", avEvalString);
            sr.paras.Add("serviceType", serviceEvalString);
            //专业反馈
            BusinessWrapper.AsyncExecute("WebUploadBusiEvaluation", sr, OnWebUploadBusiEvaluationComplete);

            //网点反馈
            if (BusinessDmn.Instance.IsOfflineBusiType)
            {
                // The save works from serviceEvalString, not from its argument, so this call must
                // stay after that field is assigned above.
                SaveBusiServiceType(selectedServiceList);
            }


            // Push only when the business is not offline, at least one flagged item was selected
            // and a user flag is known. No callback is given, so its result is not observed.
            if (!BusinessDmn.Instance.IsOfflineBusiness(busiType) && count > 0 && userFlag != null && userFlag.Length > 0)
            {
                SimpleRequest simpleRequest = new SimpleRequest();
                simpleRequest.paras.Add("phoneNum", userFlag);
                simpleRequest.paras.Add("userId", 0);
                simpleRequest.paras.Add("ticketId", 0);
                simpleRequest.paras.Add("apptId", 0);
                simpleRequest.paras.Add("type", 1);
                BusinessWrapper.AsyncExecute("WebPushUserMessage", simpleRequest, null);
            }
        }


        /// <summary>
        /// The first element is true whether the upload succeeded or failed; false is sent only by
        /// the validation in OnSubmit. bSave is read at completion time.
        /// </summary>
        private void OnWebUploadBusiEvaluationComplete(ICommandRespone rsp, bool res, Exception error)
        {
            object[] obj = new object[2] { true, bSave };
            if (res)
            {
                PelveNo.Instance.WriteLog("OnWebUploadBusiEvaluationComplete Success", PelveNoTypeEnum.None);
            }
            else
            {
                string msg = "反馈提交失败!";
                Messenger.Default.Send(msg, "ShowError");
                PelveNo.Instance.WriteLog("OnWebUploadBusiEvaluationComplete failure", PelveNoTypeEnum.None);
            }
            Messenger.Default.Send(obj, "UploadBusiEvaluationOver");
        }

        //获取选择的服务种类
        public string GetSelectedServiceType(List<EvalInfo> selectedServiceList)
        {
            string serviceEvalString = null;
            if (selectedServiceList != null)
            {
                foreach (var item in selectedServiceList)
                {
                    if (!string.IsNullOrEmpty(item?.DisplayName))
                    {
                        serviceEvalString = item?.DisplayName;
                        break;
                    }
                }
            }
            return serviceEvalString;
        }

        /// <summary>
        /// Only exceptions thrown while starting the call are caught here and logged; failures
        /// reported later go to OnSaveBusiServiceTypeComplete.
        /// </summary>
        public void SaveBusiServiceType(List<EvalInfo> selectedServiceList)
        {
            try
            {
                CallSaveBusiServiceType();
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog("保存反馈信息ServiceType 失败 SaveBusiServiceType", e, PelveNoTypeEnum.None);
                return;
            }
        }

        /// <summary>
        /// When no service name was chosen, nothing is sent and only a log entry is written.
        /// </summary>
        public void CallSaveBusiServiceType()
        {
            //保存网点接口
            if (!string.IsNullOrEmpty(serviceEvalString))
            {
                SimpleRequest sr = new SimpleRequest();
                SaveBusiServiceTypeParam saveBusiServiceTypeParam = GetSaveBusiServiceTypeParam();
                sr.data = saveBusiServiceTypeParam;
                BusinessWrapper.AsyncExecute("SaveBusiServiceType", sr, OnSaveBusiServiceTypeComplete);
            }
            else
            {
                PelveNo.Instance.WriteLog("保存反馈信息ServiceType 失败 CallSaveBusiServiceType", PelveNoTypeEnum.None);
            }
        }

        /// <summary>
        /// Built from the current fields, so the upload and the fallback file carry the same busiId
        /// and service type.
        /// </summary>
        private SaveBusiServiceTypeParam GetSaveBusiServiceTypeParam()
        {
            var saveBusiServiceTypeParam = new SaveBusiServiceTypeParam
            {
                busiId = busiId,
                serviceType = serviceEvalString
            };
            return saveBusiServiceTypeParam;
        }



        /// <summary>
        /// On failure the parameters are written to disk through SaveParamToFile.
        /// </summary>
        private void OnSaveBusiServiceTypeComplete(ICommandRespone rsp, bool res, Exception error)
        {
            if (res)
            {
                PelveNo.Instance.WriteLog("OnSaveBusiServiceTypeComplete Success", PelveNoTypeEnum.None);
            }
            else
            {
                PelveNo.Instance.WriteLog(string.Format("OnSaveBusiServiceTypeComplete failure error.message={0}", error?.Message), PelveNoTypeEnum.None);
                SaveParamToFile();
            }
        }

        /// <summary>
        /// The relative path resolves against the process's working directory. There is one file
        /// per busiId; busiId 123 gives TempEval\ServiceEval\123.json.
        /// </summary>
        private void SaveParamToFile()
        {
            string dirPath = @"TempEval\ServiceEval";
            if (!System.IO.Directory.Exists(dirPath))
            {
                System.IO.Directory.CreateDirectory(dirPath);
            }
            string filePath = @"TempEval\ServiceEval\" + busiId + ".json";
            SaveBusiServiceTypeParam saveBusiServiceTypeParam = GetSaveBusiServiceTypeParam();
            JsonHelper.SaveObjectToFile<SaveBusiServiceTypeParam>(filePath, saveBusiServiceTypeParam);
        }

        /// <summary>
        /// Clears the accumulated strings and bSave before refilling the lists, so each submit
        /// starts from a fresh state.
        /// </summary>
        public void OnLoad()
        {
            busiEvalString = "";
            avEvalString = "";
            serviceEvalString = null;
            bSave = true;
            ResetEvalCollection();
        }


        //Load xml config
        void LoadXmlConfig()
        {
            // Any exception is swallowed, leaving whatever lists were filled before it. Each of
            // the three sections holds "选项" option elements under the FeedbackConfig root.
            try
            {
                var xml = XmlDeal.GetXDocument(AppDirectory.GetBaseDir(true) + @"FeedbackConfig.xml");
                var root = XmlDeal.GetXElement(xml, "FeedbackConfig");

                var child_business = root.Elements("业务相关").FirstOrDefault();
                if (child_business != null)
                {
                    var childOptions = child_business.Elements("选项");
                    foreach (XElement x in childOptions)
                    {
                        ReadXmlToList(x, InitialBusiEvals);
                    }
                }

                var child_av = root.Elements("音视频相关").FirstOrDefault();
                if (child_av != null)
                {
                    var childOptions = child_av.Elements("选项");
                    foreach (XElement x in childOptions)
                    {
                        ReadXmlToList(x, InitialAvEvals);
                    }
                }

                var child_service = root.Elements("服务统计").FirstOrDefault();
                if (child_service != null)
                {
                    var childOptions = child_service.Elements("选项");
                    foreach (XElement x in childOptions)
                    {
                        ReadXmlToList(x, InitialServiceEvals);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Option text is split on "|" and needs at least four fields; fields 0 and 1 are not read.
        /// "a|b|code|Name|1|0|1" gives DisplayName "Name", SubmmitName "code", pre-checked, not
        /// flagged and added to noSaves.
        /// </summary>
        void ReadXmlToList(XElement x, ObservableCollection<EvalInfo> list)
        {
            if (x == null || x.Value == null)
            {
                return;
            }
            var strs = x.Value.Split('|');
            if (strs != null && strs.Count() > 3)
            {
                EvalInfo item = new EvalInfo();
                item.DisplayName = strs[3];
                item.SubmmitName = strs[2];

                if (strs.Length >= 5 && strs[4].Trim() == "1")
                {
                    item.ItemIsChecked = true;
                }
                if (strs.Length >= 6 && strs[5].Trim() == "1")
                {
                    item.ItemForeground = 1;
                }
                if (strs.Length >= 7 && strs[6].Trim() == "1")
                {
                    noSaves.Add(strs[3]);
                }
                list.Add(item);
            }
        }
    }


    /// <summary>
    /// Only ItemIsChecked raises change notifications; the other properties are plain.
    /// </summary>
    public class EvalInfo : GalaSoft.MvvmLight.ObservableObject
    {
        public string DisplayName { get; set; }

        public string SubmmitName { get; set; }

        /// <summary>
        /// Submit counts only the value true, so null is treated like unchecked.
        /// </summary>
        public bool? ItemIsChecked
        {
            get { return itemIsChecked; }
            set
            {
                itemIsChecked = value;
                this.RaisePropertyChanged(() => ItemIsChecked);
            }
        }

        private bool? itemIsChecked = false;

        public int ItemForeground { get; set; }

        /// <summary>
        /// Copies all four properties into a new instance; ResetEvalCollection uses it to keep the
        /// templates untouched.
        /// </summary>
        public EvalInfo Clone()
        {
            var evalInfo = new EvalInfo()
            {
                DisplayName = this.DisplayName,
                SubmmitName = this.SubmmitName,
                ItemIsChecked = this.ItemIsChecked,
                ItemForeground = this.ItemForeground
            };
            return evalInfo;
        }
    }
}
