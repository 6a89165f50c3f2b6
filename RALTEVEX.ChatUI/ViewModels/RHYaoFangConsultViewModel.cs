/*
 * Drives the pharmacy consultation side panel. It takes prescription requests from the messenger
 * and fills the patient, diagnosis, drug and certificate fields, either from a picture-and-text
 * request (PresData) or from an audio/video request (VideoPresData). Each request first passes
 * through ClearData. Confirming or rejecting builds a BravoLorDoctorPres in CreateSaveParam, ends
 * any running talk, and then sends one BravoLorEndTask command guarded by handleLock and
 * isHandling. Hang-up, pharmacist-leave and disconnect messages all go through SpecialBusiEnd.
 * LoadCommand and UnLoadCommand attach and detach the diagnosis-add handler and close the business
 * when the view goes away.
 */
using CommonServiceLocator;
using RALTEVEX.Busi.Manager;
using RALTEVEX.ChatUI.Models;
using RALTEVEX.ChatUI.Views;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.IocFactory;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using RALTEVEX.Trade.OldWebService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RALTEVEX.ChatUI.ViewModels
{
    /// <summary>
    /// 药房患者信息
    /// </summary>
    public class RHYaoFangConsultViewModel : ViewModelBase
    {
        /// <summary>
        /// Snapshot of the diagnosis list taken by OnAlterDiagnosis. OnCancleDiagnosisChange
        /// rebuilds Diagnosis from it to undo edits made since then.
        /// </summary>
        private List<TentativeDiagnosis> diagnosisBackup = new List<TentativeDiagnosis>();
        /// <summary>
        /// Backing collection for Diagnosis. Several methods change it in place and then assign
        /// Diagnosis to itself, only so that the setter raises the change notification.
        /// </summary>
        private ObservableCollection<TentativeDiagnosis> diagnosis = new ObservableCollection<TentativeDiagnosis>();

        #region 通用属性
        public string CustName
        {
            get { return custName; }
            // MvvmLight's Set stores the value and raises PropertyChanged only when the new value
            // differs from the stored one; the other Set-based properties below behave the same
            // way.
            set { Set<string>("CustName", ref custName, value); }
        }
        public string CustSex
        {
            get { return custSex; }
            set { Set<string>("CustSex", ref custSex, value); }
        }
        public string CustAge
        {
            get { return custAge; }
            set { Set<string>("CustAge", ref custAge, value); }
        }
        public string CustWeight
        {
            get { return custWeight; }
            set { Set<string>("CustWeight", ref custWeight, value); }
        }
        public bool IsHistorySickness
        {
            get { return isHistorySickness; }
            set
            {
                // Unlike the Set-based properties, this setter raises the notification even when
                // the value is unchanged.
                isHistorySickness = value;
                this.RaisePropertyChanged(() => this.IsHistorySickness);
            }
        }
        public string HistorySickness
        {
            get { return historySickness; }
            set { Set<string>("HistorySickness", ref historySickness, value); }
        }
        public string MainSuit
        {
            get { return mainSuit; }
            set { Set<string>("MainSuit", ref mainSuit, value); }
        }
        public bool IsAllergy
        {
            get { return isAllergy; }
            set { Set<bool>("IsAllergy", ref isAllergy, value); }
        }
        public string Allergy
        {
            get { return allergy; }
            set { Set<string>("Allergy", ref allergy, value); }
        }
        public string Liver
        {
            get { return liver; }
            set { Set<string>("Liver", ref liver, value); }
        }
        public string Renal
        {
            get { return renal; }
            set { Set<string>("Renal", ref renal, value); }
        }
        public string Pregnant
        {
            get { return pregnant; }
            set { Set<string>("Pregnant", ref pregnant, value); }
        }
        public ObservableCollection<TentativeDiagnosis> Diagnosis
        {
            get { return diagnosis; }
            // The setter always raises PropertyChanged. That is why code that edits the collection
            // in place reassigns it to itself afterwards.
            set
            {
                diagnosis = value;
                this.RaisePropertyChanged(() => this.Diagnosis);
            }
        }
        public string DiagnosisString
        {
            // Joins the diagnosis names with '、', the separator SetPicAndWordBusiInfo splits
            // primaryDiagnosis on. For example, names A, B and C give "A、B、C", and a null or empty
            // list gives "". Confirm and reject send this string as primaryDiagnosis.
            get
            {
                var ret = "";
                if (null == diagnosis)
                {
                    return ret;
                }
                foreach (var item in diagnosis)
                {
                    // While ret is still empty, the next name starts the string with no separator.
                    // So an item with an empty name at the front adds nothing.
                    if (string.IsNullOrEmpty(ret))
                    {
                        ret = item.DiagnosisName;
                    }
                    else
                    {
                        ret = ret + "、" + item.DiagnosisName;
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// Stays null when a request carries no medicines, because ClearData sets it to null.
        /// CheckDrug refuses a null list.
        /// </summary>
        public List<YaoFangDrugItem> Drugs
        {
            get { return drugs; }
            set { Set<List<YaoFangDrugItem>>("Drugs",ref drugs, value); }
        }
        /// <summary>
        /// Filled by the background task in SetPicAndWordBusiInfo, with items numbered from 1.
        /// ClearData resets it to an empty list.
        /// </summary>
        public List<CertificateItem> CertificateUrlList
        {
            get { return certificateUrlList; }
            set
            {
                certificateUrlList = value;
                this.RaisePropertyChanged(() => this.CertificateUrlList);
            }
        }
        #endregion

        #region 图文
        /// <summary>
        /// Picture-and-text request, set when a ShowBravoLorBusi message arrives with ftDataType 1.
        /// </summary>
        public BravoLorPresInfo PresData { get; set; }
        #endregion

        #region 视频音频
        /// <summary>
        /// Selects the path taken by SpecialBusiEnd, CreateSaveParam, HandleBravoLorTask,
        /// YaoFangEndTaskImp and OnUnLoad. True means an audio/video request is active, so talks
        /// and channel resources must be ended as well.
        /// </summary>
        public bool IsUseVideo
        {
            get { return isUseVideo; }
            set
            {
                isUseVideo = value;
                this.RaisePropertyChanged(() => this.IsUseVideo);
            }
        }
        public VideoViewModel videoView
        {
            // Fetched from the ServiceLocator on first read and then kept. SpecialBusiEnd reads
            // its IsInTalking to decide whether an EndTalk command must run first.
            get
            {
                if (null == _videoView)
                {
                    _videoView = ServiceLocator.Current.GetInstance<VideoViewModel>();
                }
                return _videoView;
            }
        }
        /// <summary>
        /// Audio/video request, set when a ShowBravoLorBusi message arrives with ftDataType 2.
        /// </summary>
        public WxYaoFangPresReq VideoPresData { get; set; }
        public double SoundSize
        {
            // The cast to int drops the fraction, so a master volume of 37.8 reads back as 37.
            get { return (int)(SystemVolumeCtrl.MasterVolume); }
            set
            {
                // Clamps to 0..100 and ties mute to the value. Setting -5 stores 0 and mutes, 150
                // stores 100 and unmutes, and 40 stores 40 and unmutes. Both properties are then
                // notified, because mute changes with the volume.
                if (value <= 0)
                {
                    SystemVolumeCtrl.MasterVolume = 0;
                    IsSoundEnabled = false;
                }
                else if (value >= 100)
                {
                    SystemVolumeCtrl.MasterVolume = 100;
                    IsSoundEnabled = true;
                }
                else
                {
                    SystemVolumeCtrl.MasterVolume = value;
                    IsSoundEnabled = true;
                }
                this.RaisePropertyChanged(() => SoundSize);
                this.RaisePropertyChanged(() => IsSoundEnabled);
            }
        }
        public bool? IsSoundEnabled
        {
            // Reads as the inverse of the system mute flag.
            get { return !SystemVolumeCtrl.IsMute; }
            set
            {
                // A null value is treated like false and mutes the sound.
                if (value == false || !value.HasValue)
                {
                    SystemVolumeCtrl.IsMute = true;
                }
                else if (value == true)
                {
                    SystemVolumeCtrl.IsMute = false;
                }
                else
                {
                    return;
                }
                this.RaisePropertyChanged(() => IsSoundEnabled);
            }
        }
        public double AudioSpeed
        {
            // Audio bitrate, updated by SetAVBitrats from AVBitrats messages.
            get { return audioSpeed; }
            set
            {
                audioSpeed = value;
                this.RaisePropertyChanged(() => this.AudioSpeed);
            }
        }
        public double VideoSpeed
        {
            // Video bitrate, updated together with AudioSpeed by SetAVBitrats.
            get { return videoSpeed; }
            set
            {
                videoSpeed = value;
                this.RaisePropertyChanged(() => this.VideoSpeed);
            }
        }
        #endregion
        /// <summary>
        /// 移除诊断item
        /// </summary>        
        public RelayCommand<TentativeDiagnosis> RemoveDiagnosisItemCommand
        {
            get;
            private set;
        }
        /// <summary>
        ///  修改诊断
        /// </summary>        
        public RelayCommand AlterDiagnosisCommand
        {
            get;
            private set;
        }
        /// <summary>
        ///  保存诊断修改
        /// </summary>        
        public RelayCommand SaveDiagnosisChangeCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// Restores the list saved by AlterDiagnosisCommand through OnCancleDiagnosisChange.
        /// </summary>
        public RelayCommand CancleDiagnosisChangeCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// Run when the view loads; attaches the AddDiagnosisToYaoFangVM handler.
        /// </summary>
        public RelayCommand LoadCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// Run when the view unloads; detaches that handler and closes any business still running.
        /// </summary>
        public RelayCommand UnLoadCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// Lock for isHandling, which lets only one BravoLorEndTask submission be pending at a
        /// time. The completion callback of that command clears the flag.
        /// </summary>
        object handleLock = new object();
        bool isHandling = false;

        /// <summary>
        /// 右边面板
        /// </summary>
        public RHYaoFangConsultViewModel()
        {
            // These handlers are registered once, here. The AddDiagnosisToYaoFangVM handler is
            // different: OnLoad and OnUnLoad attach and detach it.
            Messenger.Default.Register<FTMessengerData>(this, "ShowBravoLorBusi", OnRHYaoFangPresData);
            Messenger.Default.Register<string>(this, "RHYaoFangReject", OnReject);
            Messenger.Default.Register<ResultEventArgs>(this, "SpecialBusiEnd", SpecialBusiEnd);
            // Pharmacist leave and disconnect are turned into codes 4 and 5. They then take the
            // same SpecialBusiEnd path as a hang-up message.
            Messenger.Default.Register<object>(this, "PharmacistLeave", (busiData) => {
                var args = new ResultEventArgs();
                args.data = 4;//药师离开
                SpecialBusiEnd(args);
            });             
            // AVBitrats messages must carry a double array; SetAVBitrats casts the payload
            // directly.
            Messenger.Default.Register<object>(this, "AVBitrats", SetAVBitrats);
            Messenger.Default.Register<object>(this, "Disconnect", (busiData) => {
                var args = new ResultEventArgs();
                args.data = 5;//网络中断,客户端退出
                SpecialBusiEnd(args);
            });
            // SaveDiagnosisChangeCommand is not assigned in this constructor.
            RemoveDiagnosisItemCommand = new RelayCommand<TentativeDiagnosis>(OnRemoveDiagnosisItem);
            AlterDiagnosisCommand = new RelayCommand(OnAlterDiagnosis);
            CancleDiagnosisChangeCommand = new RelayCommand(OnCancleDiagnosisChange);
            LoadCommand = new RelayCommand(OnLoad);
            UnLoadCommand = new RelayCommand(OnUnLoad);
        }

        #region 通用
        /// <summary>
        /// 新药房信息
        /// </summary>
        /// <param name="busiParams"></param>
        private void OnRHYaoFangPresData(FTMessengerData busiParams)
        {
            // Clears the previous consultation before anything else. If any step below fails, the
            // panel shows empty fields rather than the last patient's data.
            ClearData();
            try
            {
                var data = busiParams;
                // A null message ends the task through EndTask, which also hides the wait
                // indicator, and then returns.
                if (null == data)
                {
                    EndTask("药房网");
                    return;
                }
                PelveNo.Instance.WriteLog(string.Format("药房网业务数据到达,type={0}", data.ftDataType));
                // ftDataType 1 selects picture-and-text and 2 selects audio/video. Any other type
                // is ended the same way as a payload that fails to cast to the expected request
                // type.
                if (data.ftDataType == 1)
                {
                    PresData = data.ftData as BravoLorPresInfo;
                    if (null == PresData)
                    {
                        EndTask("药房网图文业务");
                        return;
                    }
                    SetPicAndWordBusiInfo();
                }
                else if(data.ftDataType == 2)
                {
                    VideoPresData = data.ftData as WxYaoFangPresReq;
                    if(null == VideoPresData)
                    {
                        EndTask("药房网视频业务");
                        return;
                    }
                    SetAudioOrVideoBusiInfo();
                }
                else
                {
                    EndTask("药房网未知业务");
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; execution goes on and hides the wait indicator
                // below.
                PelveNo.Instance.WriteLog("OnRHYaoFangPresData 转换数据出现异常",ex);
            }
            // Reached after a successful fill or a caught exception. The early-return branches
            // hide the indicator through EndTask instead.
            Messenger.Default.Send<object>(null, "YaoFangWHideWait");
        }
        /// <summary>
        /// 药房网音视频服务
        /// </summary>
        private void SetAudioOrVideoBusiInfo()
        {
            try
            {
                // patientInfo is read with ?. so a missing block does not throw here. Sex then
                // falls to 女 because null never equals 1, and the age becomes just 岁.
                IsUseVideo = true;
                CustName = VideoPresData.patientInfo?.patientName;
                CustSex = (VideoPresData.patientInfo?.patientSex == 1) ? "男" : "女";
                CustAge = string.Format("{0}岁", VideoPresData.patientInfo?.patientAge);
                CustWeight = (VideoPresData.patientInfo?.patientWeight).ToString() + "kg";
                MainSuit = VideoPresData.patientInfo?.illDesc;
                IsAllergy = ((VideoPresData.patientInfo?.historyOfAllergy == 1) ? true : false);
                Allergy = VideoPresData.patientInfo?.allergyDetail;
                IsHistorySickness = ((VideoPresData.patientInfo?.historyOfSickness == 1) ? true : false);
                HistorySickness = VideoPresData.patientInfo?.sicknessDetail;
                // Liver and renal map 0 to 正常 and anything else to 异常, including a missing value.
                Liver = (VideoPresData.patientInfo?.liver == 0) ? "正常" : "异常";
                Renal = (VideoPresData.patientInfo?.renal == 0) ? "正常" : "异常";
                // Pregnancy codes 0 to 3 each have a label. Any other value leaves Pregnant as
                // ClearData set it, an empty string.
                if (VideoPresData.patientInfo?.pregnancy == 0)
                {
                    Pregnant = "否";
                }
                else if (VideoPresData.patientInfo?.pregnancy == 1)
                {
                    Pregnant = "备孕中";
                }
                else if (VideoPresData.patientInfo?.pregnancy == 2)
                {
                    Pregnant = "怀孕中";
                }
                else if (VideoPresData.patientInfo?.pregnancy == 3)
                {
                    Pregnant = "正在哺乳";
                }
                // Drugs is set only for a non-empty medicine list; otherwise it stays null from
                // ClearData.
                if (VideoPresData.medicines != null && VideoPresData.medicines.Count > 0)
                {
                    Drugs = ConvertVideoDrugsToViewDrugs(VideoPresData.medicines);
                }
            }catch(Exception)
            {
            }
        }

        /// <summary>
        /// 药房网图文服务
        /// </summary>
        private void SetPicAndWordBusiInfo()
        {
            // Applies the same field mapping as SetAudioOrVideoBusiInfo, reading PresData's fields
            // directly instead of a nested patient block.
            IsUseVideo = false;
            CustName = PresData.patientName;
            CustSex = (PresData.patientSex == 1) ? "男" : "女";
            CustAge = string.Format("{0}岁", PresData.patientAge);
            CustWeight = (PresData.patientWeight).ToString() + "kg";
            MainSuit = PresData.illDesc;
            IsAllergy = ((PresData.historyOfAllergy == 1) ? true : false);
            Allergy = PresData.allergyDetail;
            IsHistorySickness = ((PresData.historyOfSickness == 1) ? true : false);
            HistorySickness = PresData.sicknessDetail;
            Liver = (PresData.liver == 0) ? "正常" : "异常";
            Renal = (PresData.renal == 0) ? "正常" : "异常";
            if (PresData.pregnancy == 0)
            {
                Pregnant = "否";
            }
            else if (PresData.pregnancy == 1)
            {
                Pregnant = "备孕中";
            }
            else if (PresData.pregnancy == 2)
            {
                Pregnant = "怀孕中";
            }
            else if (PresData.pregnancy == 3)
            {
                Pregnant = "正在哺乳";
            }
            // Certificate URLs are parsed off the calling thread. The string is split on "||" with
            // empty pieces dropped, so "a||||b" gives two items numbered 1 and 2. CreateSaveParam
            // joins uploaded file names with the same separator.
            var task = new Task(()=> {
                try
                {
                    if (!string.IsNullOrEmpty(PresData.certificateUrl) && PresData.certificateUrl.Count() > 0)
                    {
                        var urls = PresData.certificateUrl.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                        if (null != urls && urls.Count() > 0)
                        {
                            CertificateUrlList = ConvertCertificateUrlsToCertificateItems(urls.ToList());
                        }
                    }
                }
                catch
                {

                }
            });
            task.Start();

            // ClearData has just set a fresh collection, so this only matters if Diagnosis was
            // nulled elsewhere.
            if (null == Diagnosis)
            {
                Diagnosis = new ObservableCollection<TentativeDiagnosis>();
            }
            if (!string.IsNullOrEmpty(PresData.primaryDiagnosis))
            {
                // Each piece becomes a new TentativeDiagnosis that carries only a name, added
                // unless Contains finds an equal item. No three-item limit applies here, unlike
                // AddDiagnosisItem; CheckDiagnosis enforces the limit when the prescription is
                // checked.
                var items = PresData.primaryDiagnosis.Split('、');
                foreach (var item in items)
                {
                    var diagnosisItem = new TentativeDiagnosis();
                    diagnosisItem.DiagnosisName = item;
                    if (!Diagnosis.Contains(diagnosisItem))
                    {
                        Diagnosis.Add(diagnosisItem);
                    }
                }
                // Self-assignment raises the Diagnosis change notification after the in-place
                // additions.
                Diagnosis = this.Diagnosis;
            }
            // A request without medicines leaves Drugs null, so CheckDrug will refuse it.
            if (PresData.medicines != null && PresData.medicines.Count > 0)
            {
                Drugs = ConvertServiceDrugsToViewDrugs(PresData.medicines);
            }
        }

        /// <summary>
        /// Shows a notice naming the stage that failed, ends the pharmacist task with code 2 and
        /// hides the wait indicator.
        /// </summary>
        private void EndTask(string str)
        {
            Messenger.Default.Send<string>(string.Format("{0},获取药房网开方数据失败!", str), "ShowNotice");
            BusinessModule.ConsultSDK.PharmacistEndTask(2);
            Messenger.Default.Send<object>(null, "YaoFangWHideWait");
        }

        private List<CertificateItem> ConvertCertificateUrlsToCertificateItems(List<string> urls)
        {
            // Numbers only the non-empty URLs, consecutively from 1, so ["a", "", "b"] gives a as
            // 1 and b as 2.
            var items = new List<CertificateItem>();
            var i = 0;
            foreach (var url in urls)
            {
                if (!string.IsNullOrEmpty(url))
                {
                    i++;
                    var item = new CertificateItem();
                    item.SerialNumber = i;
                    item.Url = url;
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// 视图药品列表转药房网处方药品列表,用于提交处方时
        /// </summary>
        /// <param name="viewDrugs"></param>
        /// <returns></returns>
        private List<BravoLorDrug> ConvertViewDrugsToServiceDrugs(List<YaoFangDrugItem> viewDrugs)
        {
            // Null or empty input gives an empty list. The id fields are crossed: view DrugId
            // becomes service id and view Id becomes service drugId, the reverse of
            // ConvertServiceDrugsToViewDrugs. The amount comes from DrugNumber, whereas the
            // reverse conversion writes Number.
            List<BravoLorDrug> serviceDrugs = new List<BravoLorDrug>();
            if (viewDrugs != null && viewDrugs.Count > 0)
            {
                foreach (var drug in viewDrugs)
                {
                    BravoLorDrug serviceDrug = new BravoLorDrug();
                    serviceDrug.id = drug.DrugId;
                    serviceDrug.drugId = drug.Id.ToString();
                    serviceDrug.medicineAmount = drug.DrugNumber.ToString();
                    serviceDrug.medicineName = drug.Name;
                    serviceDrug.specification = drug.Specification;
                    serviceDrug.unit = drug.Unit;
                    serviceDrug.usage = drug.Usage;
                    serviceDrug.approvalNo = drug.apprNumber;
                    serviceDrug.barcode = drug.barcode;
                    serviceDrugs.Add(serviceDrug);
                }
            }
            return serviceDrugs;
        }
        /// <summary>
        /// 药房网处方药品列表转视图药品列表,用于显示药品列表时
        /// </summary>
        /// <param name="sourceDrugs"></param>
        /// <returns></returns>
        private List<YaoFangDrugItem> ConvertServiceDrugsToViewDrugs(List<BravoLorDrug> sourceDrugs)
        {
            var viewDrugs = new List<YaoFangDrugItem>();
            // sourceDrugs must not be null; the only caller checks for a non-empty list first.
            foreach (var item in sourceDrugs)
            {
                YaoFangDrugItem viewDrugItem = new YaoFangDrugItem();
                long drugId = -1;
                // Id is assigned only when drugId parses as a long; otherwise it keeps the item's
                // default.
                if (long.TryParse(item.drugId, out drugId))
                {
                    viewDrugItem.Id = drugId;
                }
                viewDrugItem.DrugId = item.id;
                viewDrugItem.Name = item.medicineName;
                viewDrugItem.Specification = item.specification;
                double number = 0;
                // TryParse leaves 0 on failure, so "2" gives 2 and "two" gives 0.
                double.TryParse(item.medicineAmount, out number);
                viewDrugItem.Number = number;
                viewDrugItem.Unit = item.unit;
                viewDrugItem.Usage = item.usage;
                viewDrugItem.apprNumber = item.approvalNo;
                viewDrugItem.barcode = item.barcode;
                viewDrugs.Add(viewDrugItem);
            }
            return viewDrugs;
        }

        /// <summary>
        /// 药房网视频处方药品列表转视图药品列表
        /// </summary>
        /// <param name="sourceDrugs"></param>
        private List<YaoFangDrugItem> ConvertVideoDrugsToViewDrugs(List<WxYaoFangDrug> sourceDrugs)
        {
            // Same mapping as ConvertServiceDrugsToViewDrugs, except that no drugId is copied into
            // Id.
            var viewDrugs = new List<YaoFangDrugItem>();
            foreach (var item in sourceDrugs)
            {
                YaoFangDrugItem viewDrugItem = new YaoFangDrugItem();
                viewDrugItem.DrugId = item.id;
                viewDrugItem.Name = item.medicineName;
                viewDrugItem.Specification = item.specification;
                double number = 0;
                double.TryParse(item.medicineAmount, out number);
                viewDrugItem.Number = number;
                viewDrugItem.Unit = item.unit;
                viewDrugItem.Usage = item.usage;
                viewDrugItem.apprNumber = item.approvalNo;
                viewDrugItem.barcode = item.barcode;
                viewDrugs.Add(viewDrugItem);
            }
            return viewDrugs;
        }

        private void ClearData()
        {
            // Resets the patient, diagnosis, drug and certificate fields. Drugs goes to null
            // rather than empty. MainSuit, IsUseVideo, PresData and VideoPresData are not reset
            // here.
            CustName = "";
            CustSex = "";
            CustAge = "";
            CustWeight = "";
            Diagnosis = new ObservableCollection<TentativeDiagnosis>();
            IsAllergy = false;
            Allergy = "";
            IsHistorySickness = false;
            HistorySickness = "";
            Liver = "";
            Renal = "";
            Pregnant = "";
            Drugs = null;
            CertificateUrlList = new List<CertificateItem>();
        }

        /// <summary>
        /// This handles hang-up, pharmacist leave (4) and disconnect (5) alike. It acts only while
        /// a AlmeDor pharmacy business is running, so messages meant for other businesses pass
        /// through untouched.
        /// </summary>
        private void SpecialBusiEnd(ResultEventArgs obj)
        {
            if (!BusinessDmn.Instance.IsBravoLorBusiness())
            {
                return;
            }
            // iErr stays 0 when data is null or not a boxed int, because the unboxing cast then
            // throws and the exception is swallowed.
            var iErr = 0;
            try
            {
                iErr = (int)(obj?.data);
            }catch
            {
            }
            // When isAssign is set, CommandWorker.FinallyEndImp handles the ending, and none of
            // the talk cleanup below runs.
            if (StatusInfoDmn.Instance.isAssign)
            {
                CommandWorker.Instance.FinallyEndImp();
                return;
            }
            try
            {
                // For audio/video, a live talk is first ended with EndTalk and cleanup runs in its
                // callback. Code 1 means the user ended the talk and only shows a message. Any
                // other code, such as 4 or 5, ends the business through ErrorEndBusi.
                if (IsUseVideo)
                {
                    if (videoView.IsInTalking)
                    {
                        SimpleRequest endReq = new SimpleRequest();
                        BusinessWrapper.AsyncSerialExecute("EndTalk", endReq, (rsp1, result1, error1) =>
                        {
                            EndTalkDeal();
                            if (iErr == 1)//主动结束
                            {
                                Messenger.Default.Send<string>("用户结束对讲!", "ShowSysMessage");
                            }
                            else//非主动结束
                            {
                                ErrorEndBusi(iErr);
                            }
                        });
                    }
                    else
                    {
                        EndTalkDeal();
                        if (iErr == 1)//主动结束
                        {
                            Messenger.Default.Send<string>("用户结束对讲!", "ShowSysMessage");
                        }
                        else//非主动结束
                        {
                            ErrorEndBusi(iErr);
                        }
                    }
                }
                else
                {
                    // For picture-and-text every code, including 1, goes straight to ErrorEndBusi.
                    ErrorEndBusi(iErr);
                }
            }
            catch
            {
            }finally
            {
                // Logged in finally, so the code is recorded even when the cleanup throws.
                PelveNo.Instance.WriteLog(string.Format("药房网视频业务 SpecialBusiEnd iErr:{0}",iErr));
            } 
        }
        /// <summary>
        /// 挂断结束
        /// </summary>
        /// <param name="iErr"></param>
        static private void ErrorEndBusi(int iErr)
        {
            // Clears the assignment and in-business flags, ends the pharmacist task with code 2
            // and broadcasts the code on YaoFangWBusinessEnd.
            StatusInfoDmn.Instance.isAssign = false;
            StatusInfoDmn.Instance.IsInBusiness = false;
            BusinessModule.ConsultSDK.PharmacistEndTask(2);
            Messenger.Default.Send<int>(iErr, "YaoFangWBusinessEnd");
        }

        #endregion

        /// <summary>
        /// 生成开方提交参数
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <param name="isReject"></param>
        /// <returns></returns>
        private BravoLorDoctorPres CreateSaveParam(ref string errorMsg, bool isReject = false)
        {
            try
            {
                // The id defaults to the external platform business id; an audio/video business
                // replaces it with busiId below.
                var pres = new BravoLorDoctorPres()
                {
                    doctorAccount = DoctorDmn.Instance.account,
                    doctorName = DoctorDmn.Instance.fullName,
                    id = BusinessDmn.Instance.ExternalPlatformBusiId
                };
                if (IsUseVideo)
                {
                    pres.id = BusinessDmn.Instance.busiId;
                    // Collects the uploaded images of every image item and joins their file names
                    // with "||". Files x and y give "x||y", and no images leave certificateUrl
                    // unset.
                    var imageItems = InformationUpLoadImageItem.GetUpLoadImageItemList();
                    if (imageItems != null && imageItems.Count > 0)
                    {
                        var images = new List<UpLoadImage>();
                        foreach (var imageItem in imageItems)
                        {
                            if (imageItem.ImageUrls != null && imageItem.ImageUrls.Count > 0)
                            {
                                images.AddRange(imageItem.ImageUrls);
                            }
                        }
                        if (images != null && images.Count > 0)
                        {
                            pres.certificateUrl = "";
                            foreach (var image in images)
                            {
                                if (string.IsNullOrEmpty(pres.certificateUrl))
                                {
                                    pres.certificateUrl += image.fileName;
                                }
                                else
                                {
                                    pres.certificateUrl = pres.certificateUrl + "||" + image.fileName;
                                }
                            }
                        }
                    }
                }
                errorMsg = "";
                return pres;
            }
            catch (Exception ex)
            {
                // On an exception, errorMsg carries the message and null is returned. Callers test
                // errorMsg to decide whether to go on.
                errorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// 确定开方
        /// </summary>
        public void ConfirmBusiness()
        {
            var errorMsg = "";
            var req = CreateSaveParam(ref errorMsg);
            if(!string.IsNullOrEmpty(errorMsg))
            {
                Messenger.Default.Send<string>(errorMsg, "ShowNotice");
                return;
            }
            req.medicines = ConvertViewDrugsToServiceDrugs(Drugs);
            req.primaryDiagnosis = DiagnosisString;
            // rpStatus 1 marks the prescription as approved; OnReject sends 2 together with a
            // reason.
            req.rpStatus = 1;
            SimpleRequest reqData = new SimpleRequest();
            reqData.data = req;
            // The wait indicator is shown here and hidden in the completion callback of
            // YaoFangEndTaskImp.
            Messenger.Default.Send<string>("正在提交业务信息，请稍等...", "YaoFangWShowWait");
            HandleBravoLorTask("BravoLorEndTask", reqData);
        }

        /// <summary>
        /// 取消业务
        /// </summary>
        public async void CancelBusiness()
        {
            // Runs on a pool thread. It clears the panel and sends BravoLorEndTask with no request
            // and no callback, so neither handleLock nor the wait indicator is involved.
            await Task.Run(()=> {
                ClearData();
                BusinessWrapper.AsyncSerialExecute("BravoLorEndTask", null, null);
            });
        }

        /// <summary>
        /// 作废开方
        /// </summary>
        private void OnReject(string reason)
        {
            // Triggered by RHYaoFangReject messages; the message text becomes notPassReason.
            var errorMsg = "";
            var req = CreateSaveParam(ref errorMsg, true);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                Messenger.Default.Send<string>(errorMsg, "ShowNotice");
                return;
            }
            req.medicines = ConvertViewDrugsToServiceDrugs(Drugs);
            req.primaryDiagnosis = DiagnosisString;
            req.rpStatus = 2;
            req.notPassReason = reason;
            SimpleRequest reqData = new SimpleRequest();
            reqData.data = req;
            Messenger.Default.Send<string>("正在提交业务信息，请稍等...", "YaoFangWShowWait");
            HandleBravoLorTask("BravoLorEndTask", reqData);
        }

        private void YaoFangEndTaskImp(string cmdType, SimpleRequest req)
        {
            lock (handleLock)
            {
                // A second submission that arrives while one is pending is dropped. isHandling is
                // set under the lock and cleared when the command completes.
                if (isHandling)
                {
                    return;
                }
                isHandling = true;
                BusinessWrapper.AsyncSerialExecute(cmdType, req, (rsp, result, error) =>
                {
                    // On completion, channel resources are released for video and the wait
                    // indicator is hidden. An error is shown on failure, the panel is cleared, and
                    // YaoFangWBusinessEnd is sent with 0 whatever the result.
                    isHandling = false;
                    if (IsUseVideo)
                    {
                        ClearAgoraRes();
                    }
                    Messenger.Default.Send<object>(null, "YaoFangWHideWait");
                    if (!result)
                    {
                        Messenger.Default.Send<string>(error.Message, "ShowError");
                    }
                    ClearData();
                    Messenger.Default.Send<int>(0,"YaoFangWBusinessEnd");
                });
            }
        }
        private void HandleBravoLorTask(string cmdType, SimpleRequest req)
        {
            // When a video talk is running, EndTalk must finish before the task is submitted.
            // EndTalkDeal(false) skips channel cleanup here, because the callback of
            // YaoFangEndTaskImp releases the channel after the task command.
            if (IsUseVideo && StatusInfoDmn.Instance.IsTalk())
            {
                SimpleRequest endReq = new SimpleRequest();
                BusinessWrapper.AsyncSerialExecute("EndTalk", endReq, (rsp1, result1, error1) =>
                {
                    EndTalkDeal(false);
                    YaoFangEndTaskImp(cmdType, req);
                });
            }
            else
            {
                YaoFangEndTaskImp(cmdType, req);
            }
        }
        public void ClearAgoraRes()
        {
            // Leaves the channel if it is already joined. If a join is still in progress, it only
            // sets isAgCancelJoin instead of leaving. With neither flag set, nothing happens.
            if (BusinessDmn.Instance.isAgJoininged)
            {
                try
                {
                    BusinessModule.AgoraSdk.LeaveChannel();
                    BusinessDmn.Instance.isAgJoininged = false;
                    Common.Tools.CommandLog.GetLog().WriteLog(" isAgJoininged = false");
                    Common.Tools.CommandLog.GetLog().WriteLog(string.Format("AgoraSdk.LeaveChannel"));
                }
                catch
                {
                }
            }
            else if (BusinessDmn.Instance.isAgJoining)
            {
                BusinessDmn.Instance.isAgCancelJoin = true;
                Common.Tools.CommandLog.GetLog().WriteLog("isAgCancelJoin = true");
            }
        }
        public void EndTalkDeal(bool isClearAgora = true)
        {
            // Uploads the record file and announces EndTalkComplete. It releases channel resources
            // too, unless the caller passes false.
            PelveNo.Instance.WriteLog(string.Format("GalvaRexConsultWindow EndTalkDeal"));
            CommandWorker.Instance.UploadRecordFile();
            Messenger.Default.Send<ResultEventArgs>(null, "EndTalkComplete");
            if (isClearAgora)
            {
                ClearAgoraRes();
            }
        }

        #region 诊断
        /// <summary>
        /// 移除诊断
        /// </summary>
        /// <param name="removeedDiagnosis"></param>
        private void OnRemoveDiagnosisItem(TentativeDiagnosis removeedDiagnosis)
        {
            // A null collection is only logged. Otherwise the item is removed if present and the
            // self-assignment raises the change notification.
            if (null == Diagnosis)
            {
                PelveNo.Instance.WriteLog("RHYaoFangConsultViewModel OnRemoveDiagnosisItem Diagnosis == null");
                return;
            }
            if (Diagnosis.Contains(removeedDiagnosis))
            {
                Diagnosis.Remove(removeedDiagnosis);
            }
            Diagnosis = this.diagnosis;
        }
        /// <summary>
        /// 修改诊断
        /// </summary>
        private void OnAlterDiagnosis()
        {
            // The backup holds the same item references as the live list, so a cancel restores
            // which items are listed and their order.
            if(null == diagnosisBackup)
            {
                diagnosisBackup = new List<TentativeDiagnosis>();
            }
            diagnosisBackup.Clear();
            diagnosisBackup.AddRange(Diagnosis);
        }
        /// <summary>
        /// 取消诊断修改
        /// </summary>
        private void OnCancleDiagnosisChange()
        {
            if (null == diagnosisBackup)
            {
                PelveNo.Instance.WriteLog("RHYaoFangConsultViewModel OnCancleDiagnosisChange diagnosisBackup == null");
                return;
            }
            // Clearing the old collection first also empties it for any view still bound to it,
            // before the new collection replaces it.
            Diagnosis.Clear();
            Diagnosis = new ObservableCollection<TentativeDiagnosis>(diagnosisBackup);
        }

        /// <summary>
        /// 用id判断是否有诊断列表添加诊断
        /// </summary>
        /// <param name="selectedDiagnosis"></param>
        private void AddDiagnosisItem(TentativeDiagnosis selectedDiagnosis)
        {
            if (null == Diagnosis)
            {
                Diagnosis = new ObservableCollection<TentativeDiagnosis>();
            }
            // At most three diagnoses. A fourth shows a notice and is not added, which matches the
            // limit CheckDiagnosis applies at submit time.
            if (Diagnosis.Count >= 3)
            {
                Messenger.Default.Send<string>("最多只能选择三种诊断", "ShowNotice");
                return;
            }
            if (!Diagnosis.Contains(selectedDiagnosis))
            {
                Diagnosis.Add(selectedDiagnosis);
            }
            else
            {
                Messenger.Default.Send<string>("已选择该诊断", "ShowNotice");
            }
            // Self-assignment raises the change notification after an addition.
            Diagnosis = this.diagnosis;
        }
        #endregion
        /// <summary>
        /// 加载事件
        /// </summary>
        private void OnLoad()
        {
            // Unregistering before registering keeps repeated loads from attaching the handler
            // twice.
            Messenger.Default.Unregister<TentativeDiagnosis>(this, "AddDiagnosisToYaoFangVM", AddDiagnosisItem);
            Messenger.Default.Register<TentativeDiagnosis>(this, "AddDiagnosisToYaoFangVM", AddDiagnosisItem);
        }
        private void OnUnLoad()
        {
            Messenger.Default.Unregister<TentativeDiagnosis>(this, "AddDiagnosisToYaoFangVM", AddDiagnosisItem);
            // A running video talk is ended first. Then, if the business is still in progress or
            // waiting to end, ErrorEndBusi(2) closes it.
            if (IsUseVideo && StatusInfoDmn.Instance.IsTalk())
            {
                SimpleRequest endReq = new SimpleRequest();
                BusinessWrapper.AsyncSerialExecute("EndTalk", endReq, (rsp1, result1, error1) =>
                {
                    EndTalkDeal();
                    if (BusinessDataMng.Instance.IsInBusiness())
                    {
                        ErrorEndBusi(2);
                    }
                    else if (BusinessDataMng.Instance.IsWaitToEnd())
                    {
                        //处方过程中挂断，完结
                        ErrorEndBusi(2);
                    }
                });
            }
            else
            {
                if (BusinessDataMng.Instance.IsInBusiness())
                {
                    ErrorEndBusi(2);
                }
                else if (BusinessDataMng.Instance.IsWaitToEnd())
                {
                    //处方过程中挂断，完结
                    ErrorEndBusi(2);
                }
            }
            // This call runs on every unload, whether or not a business was ended above.
            ConsultWndFactory.Instance.GetInstance("ConsultWindow", "9", "6", true);
        }
        #region 新处方

        /// <summary>
        /// 检测药品处方是否合法
        /// </summary>
        /// <param name="noPrescriptionReason"></param>
        /// <returns></returns>
        public bool CheckPrescription(out string noPrescriptionReason)
        {
            // Diagnosis is checked before drugs, so when both are invalid only the diagnosis
            // reason comes back.
            if (!CheckDiagnosis(this.Diagnosis, out noPrescriptionReason))
            {
                return false;
            }
            if (!CheckDrug(Drugs, out noPrescriptionReason))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 单独检测诊断
        /// </summary>
        /// <param name="someDiagnosis">需要检测的诊断内容</param>
        /// <param name="noPrescriptionReason">输出错误信息</param>
        /// <returns></returns>
        private bool CheckDiagnosis(ObservableCollection<TentativeDiagnosis> someDiagnosis, out string noPrescriptionReason)
        {
            noPrescriptionReason = "";
            // Accepts one to three diagnoses; null or empty fails, and so does a count of four or
            // more.
            if (someDiagnosis == null || someDiagnosis.Count == 0)
            {
                noPrescriptionReason = "诊断为空，至少需要一个诊断";
                return false;
            }
            if (someDiagnosis.Count > 3)
            {
                noPrescriptionReason = "最多只能选择三种诊断";
                return false;
            }
            return true;
        }
        /// <summary>
        /// 单独检测药品信息
        /// </summary>
        /// <param name="prescriptionDrugs">需要检测的药品信息</param>
        /// <param name="noPrescriptionReason"></param>
        /// <returns></returns>
        private bool CheckDrug(List<YaoFangDrugItem> prescriptionDrugs, out string noPrescriptionReason)
        {
            bool ret = true;
            var builder = new StringBuilder();
            // A null Drugs, for example when the request had no medicines, is refused with a reason.
            if (prescriptionDrugs == null)
            {
                noPrescriptionReason = "药品为空，至少需要一个药品";
                return false;
            }
            // Checks in order: quantity above zero, quantity within a positive limit (a limit of 0
            // or less means no limit), usage not blank, and trimmed usage of at most 99
            // characters. For example, DrugNumber 5 with limit 3 fails with the limit text.
            foreach (var drug in prescriptionDrugs)
            {
                builder.Append("药品");
                builder.Append("\"");
                builder.Append(drug?.Name);
                builder.Append("\" ");
                if (drug.DrugNumber <= 0)
                {
                    builder.Append("数量不能为零");
                    ret = false;
                }
                else if (drug.limit > 0 && drug.DrugNumber > drug.limit)
                {
                    builder.Append(string.Format("数量超出限制({0})", drug.limit));
                    ret = false;
                }
                else if (string.IsNullOrEmpty(drug.Usage?.Trim()))
                {
                    builder.Append("用法用量为空");
                    ret = false;
                }
                else if (drug.Usage.Trim().Length > 99)
                {
                    builder.Append("用法用量长度超过限制（99个字符）");
                    ret = false;
                }
                // Stops at the first failing drug and reports only that drug. For a passing drug
                // the builder is cleared, so an all-valid or empty list returns true with an empty
                // reason.
                if (!ret)
                {
                    break;
                }
                else
                {
                    builder.Clear();
                }

            }

            noPrescriptionReason = builder.ToString();
            return ret;
        }
        #endregion

        #region 音视频

        /// <summary>
        /// 是否使用音视频
        /// </summary>
        private bool isUseVideo;
        /// <summary>
        /// 视频业务处理
        /// </summary>
        private VideoViewModel _videoView;

        /// <summary>
        /// Audio bitrate backing AudioSpeed.
        /// </summary>
        private double audioSpeed;
        /// <summary>
        /// 视频码流 kbps
        /// </summary>
        private double videoSpeed;

        /// <summary>
        /// 设置视频音频码流
        /// </summary>
        /// <param name="data"></param>
        private void SetAVBitrats(object data)
        {
            // The payload must be a double array with the audio bitrate at index 0 and the video
            // bitrate at index 1.
            var speeds = (double[])data;
            AudioSpeed = speeds[0];
            VideoSpeed = speeds[1];
        }
        #endregion

        #region 右边面板新增属性
        /// <summary>
        /// Backing fields for the panel's general properties; ClearData resets most of them through
        /// their setters.
        /// </summary>
        string custName;
        string custSex;
        string custAge;
        string custWeight;
        bool isHistorySickness;
        string historySickness;
        string mainSuit;
        bool isAllergy;
        string allergy;
        string liver;
        string renal;
        string pregnant;
        List<YaoFangDrugItem> drugs;
        List<CertificateItem> certificateUrlList;
        #endregion
    }
}
