/*
 * Keeps the state of the consultation now being handled in one shared object reached through
 * Instance, whose public fields other code fills in and reads. Predicate methods and properties
 * classify the consultation from busiType, secBusinessType, subBusinessType, onlyPictureType and
 * wxParam. Display properties combine those results with ConsultWndFactory, StoreDmn and UserDmn
 * lookups to pick a source name, a colour and an alert sound. Clear puts most fields back to their
 * declared values before the next consultation starts. SaveHeartDataToFile writes a heartbeat JSON
 * file for a watchdog from StatusInfoDmn flags and waitNum, and GetCompositions parses a
 * comma-separated list of IDs.
 */
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.IocFactory;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Tools;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Media;
using Common;

namespace RALTEVEX.Domain
{
    /// <summary>
    /// Singleton holding the current consultation; Clear() resets it between consultations.
    /// </summary>
    public class BusinessDmn : GalaSoft.MvvmLight.ObservableObject
    {
        #region 单例
        /// <summary>
        /// One lock object guards both the getter and the setter of the shared instance.
        /// </summary>
        private static object SyncRoot = new object();
        private static BusinessDmn instance = null;
        /// <summary>
        /// The setter can replace the shared object. Assigning null makes the next get build a
        /// fresh, default-valued instance.
        /// </summary>
        public static BusinessDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        // Creation happens under SyncRoot, so only one instance is built even with
                        // concurrent first calls.
                        Interlocked.CompareExchange(ref instance, new BusinessDmn(), null);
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
        #endregion

        #region 属性
        //业务ID
        public long busiId = 0;

        public long originBusiId = 0;

        /// <summary>
        /// Wraps the public _videoPayId field, so both names read and write the same value. Clear
        /// resets it through the field.
        /// </summary>
        public long videoPayId
        {
            get { return _videoPayId; }
            set { _videoPayId = value; }
        }

        public string code = "";

        /// <summary>
        /// Starts at -1 rather than 0 and is not reset by Clear, so it keeps its value from one
        /// consultation to the next.
        /// </summary>
        public long ExternalPlatformBusiId = -1;

        public string originBusiCode = "";

        //业务
        public int busicount = 0;
        /// <summary>
        /// These three type codes drive nearly every predicate below. For example, a WeChat
        /// busiType together with secBusinessType 5 makes IsModeCBusiness true.
        /// </summary>
        public int busiType = 0;
        public int secBusinessType = 0;
        public int subBusinessType = 0;
        /// <summary>
        /// Only the value 1 makes IsMInsuranceBusiness true. Any other value counts as an ordinary
        /// consultation.
        /// </summary>
        public int mInsuranceType = 0;
        public long hospitalId = 0;

        //咨询方式
        public int startType = -1;

        //支付记录ID
        public long measureId = 0;

        public long treatId = 0;
        /// <summary>
        /// These are strings whose empty value is "0", not "". Clear restores "0".
        /// </summary>
        public string checkId = "0";
        public string foxId = "0";

        public string appName = "";
        public string dyUserId = "";
        public string deviceType = "";
        public string channel = "";
        /// <summary>
        /// When true, IsPresAudit reports a prescription-audit consultation.
        /// </summary>
        public bool onlyPicture = false;
        /// <summary>
        /// 只用于处方审核，1是微店，2是纸质，3是C模式扫码开方
        /// </summary>
        public string onlyPictureType = "";

        //提交的药品
        public Common.DrugInfo[] postedDrugs = null;

        //点击计价的药品Drugs
        public Common.DrugInfo[] dtpDrugs = null;

        /// <summary>
        /// Null both by default and after Clear. Readers must handle null.
        /// </summary>
        public List<DrugPartner> drugPartners = null;

        //处方图片列表
        public List<string> pictures = new List<string>();

        //视频预约ID
        public long videoApptId = 0;

        //优惠券Id
        public long couponId = 0;

        //优惠券码
        public string couponCode = "";

        public long textPayId = 0;

        //当前等待数
        public int waitNum = 0;

        //随访ID
        public string ftId = "";

        /// <summary>
        /// Public backing field of videoPayId. Writing either one changes both.
        /// </summary>
        public long _videoPayId = 0;

        //当前音视频状态
        public int rtcStatus = 0; //0未连接 1音频 2视频

        /// <summary>
        /// 结束类型
        /// </summary>
        public int endStatus = 5;//3投诉  4黑名单  5完成

        //推送的视频呼叫数据
        public ReceiveTalkRequest talkparam = null;

        public PcBusiLogParam pcLogInfo = null;

        //录制文件名
        public string recordFile = "";

        //带走处方类型 1 表示带走处方，2 表示中药代煎购买
        public int presType = 1;

        /// <summary>
        /// Paired with taijiIsNormal. Clear resets both to false.
        /// </summary>
        public bool isTaiji = false;

        public bool taijiIsNormal = false;

        /// <summary>
        /// Initialised when the instance is built and not reset by Clear, so it holds whatever was
        /// last assigned.
        /// </summary>
        public DateTime busiEndTime = DateTime.Now;

        public MedicalInsuranceBusinessData medicalInsuranceBusinessData = null;

        public PicPresBusinessInfo picBusinessInfo = null;

        //微信扩展参数
        public WxExtendParam<object> wxParam = null;

        //后台数据保存 ##################
        //病种选择
        public int diseaseClassifyId = 0;

        /// <summary>
        /// Cleared to "" by Clear along with the other prescription fields.
        /// </summary>
        public string presUrl = "";
        //处方审核类型 0：非三方审方 1：三方审方
        public int presAuditType = 0;
        //合作方业务(结束时询问是否扣费)，是否正常扣费
        public bool isBramedex = false;
        /// <summary>
        /// Starts true. Neither isBramedex nor this flag is reset by Clear, so both carry over into
        /// the next consultation.
        /// </summary>
        public bool bramedexIsNormal = true;

        /// <summary>
        /// Auto-property defaulting to true. Clear sets it back to true.
        /// </summary>
        public bool IsWesternPrescription { get; set; } = true;

        //处方审核 外界（如微信）要求通过接口调用审核结果
        //telSrv audio sms  video 云问诊
        //ord_review_danger 处方审核风险
        public bool isAgJoining = false;
        public bool isAgJoininged = false;

        //云问诊 通道ID
        public string agChannelId = "";
        /// <summary>
        /// Reset to false by Clear together with the other cloud-consultation flags.
        /// </summary>
        public bool isAgCancelJoin = false;

        //科大讯飞业务类型 19 视频问诊 6 图文问诊
        public int zenvobexChatType = 0;
        #endregion

        #region 获取业务属性方法

        /// <summary>
        /// The medical-insurance check takes precedence, so the configured name is looked up only
        /// for ordinary consultations.
        /// </summary>
        public string BusinessTypeString
        {
            get
            {
                string sBusinessType = null;

                if (IsMInsuranceBusiness)
                {
                    sBusinessType = "医保咨询";
                }
                else
                {
                    // Display name comes from the consult window configuration keyed by type,
                    // secondary and sub type.
                    sBusinessType = ConsultWndFactory.Instance.GetSubParaName(busiType.ToString(), secBusinessType.ToString(), subBusinessType.ToString());
                }
                return sBusinessType;
            }
        }

        /// <summary>
        /// The colour lookup is keyed by busiType and secBusinessType only, unlike
        /// BusinessTypeString, which also passes subBusinessType.
        /// </summary>
        public string BusinessTypeColor
        {
            get
            {
                string sColor = "";
                if (IsMInsuranceBusiness)
                {
                    // Medical-insurance consultations always get this fixed colour, overriding the
                    // configured one.
                    sColor = "#ff445d";
                }
                else
                {
                    sColor = ConsultWndFactory.Instance.GetSubParaBusinessTypeColor(busiType.ToString(), secBusinessType.ToString());
                }
                return sColor;
            }
        }

        /// <summary>
        /// Reads the type through Instance rather than this, so it classifies the shared
        /// consultation.
        /// </summary>
        private bool IsGZTAndHaveData()
        {
            //贵州通
            if (Instance.IsGZTBusiness() && HaveData())
            {
                return true;
            }
            return false;
        }
        private bool IsPcAndHaveData()
        {
            //PC端业务且有门店数据
            if (Instance.IsPcBusiness() && HaveData())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks only at StoreDmn's current store. It does not check which consultation is active.
        /// </summary>
        private bool HaveData()
        {
            // A store counts as loaded only with a non-negative ID and a non-empty name.
            if (StoreDmn.Instance.ID >= 0 && !string.IsNullOrEmpty(StoreDmn.Instance.storeName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The branches are tried in order and the first match wins. Because &amp;&amp; binds
        /// tighter than ||, the first test reads as WxQuickPres, or (WeChat and quick
        /// prescription), or B-mode app. For example, a WeChat consultation with the fast secondary
        /// type shows the store name even when user information is present.
        /// </summary>
        public string BusinessSourceName
        {
            get
            {
                string businessSourceName = null;
                //处方审核单列表当微店名称
                if (instance.IsWxQuickPres() || BusinessDmn.Instance.IsWxBusiness() && instance.IsQuickPres() ||
                        instance.IsBModeAppBusiness())
                {
                    businessSourceName = StoreDmn.Instance.storeName;
                }
                else if (BusinessDmn.Instance.IsWxBusiness()) //微信
                {
                    //微问诊开方业务和药房网合并前的VIP医生单独处理
                    if (instance.IsModeCBusiness())
                    {
                        businessSourceName = "微问诊开方业务";
                    }
                    else if (instance.IsBravoLorBusiness())
                    {
                        businessSourceName = "药房网开方业务";
                    }
                    else if (BusinessDmn.Instance.HasUserInfo)
                    {
                        businessSourceName = UserDmn.Instance.NickName;
                    }
                    else
                    {
                        businessSourceName = StoreDmn.Instance.storeName;
                    }
                }
                else if (BusinessDmn.Instance.IsAppBusiness()) //modeB
                {
                    businessSourceName = UserDmn.Instance.NickName;
                }
                else if (IsPcAndHaveData()) //电脑端的业务
                {
                    businessSourceName = StoreDmn.Instance.storeName;
                }
                else if (IsGZTAndHaveData()) //贵州通
                {
                    businessSourceName = StoreDmn.Instance.storeName;
                }
                else
                {
                    // The fallback is the configured type name. For medical-insurance
                    // consultations that is the fixed insurance label.
                    businessSourceName = BusinessTypeString;
                }

                string businessSourceNameSub = "";
                // A null or empty name leaves the result as "".
                if (!string.IsNullOrEmpty(businessSourceName))
                {
                    // Names longer than 13 characters are cut to 13 plus an ellipsis, e.g. 20
                    // characters become 13 + "···".
                    businessSourceNameSub = businessSourceName.Length > 13 ? businessSourceName.Substring(0, 13) + "···" : businessSourceName;
                }

                return businessSourceNameSub;
            }
        }

        /// <summary>
        /// Reads the shared instance's drugs. A null array and an empty array both give false.
        /// </summary>
        public bool IsHavePostDrugs
        {
            get
            {
                if (Instance.postedDrugs != null && Instance.postedDrugs.Length > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True only when the customer-service login has both an account and a password. Any
        /// exception while reading them also gives false.
        /// </summary>
        public bool IsTelConsult()
        {
            try
            {
                // KFLoginInfo may be null; the null-conditional calls make that read as not a
                // telephone consultation.
                return !string.IsNullOrEmpty(systemDmn.Instance.KFLoginInfo?.account) && !string.IsNullOrEmpty(systemDmn.Instance.KFLoginInfo?.password);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Four alternatives, each pairing a source type with a secondary, sub or WeChat consult
        /// type. When wxParam is null, the two consultType comparisons are false.
        /// </summary>
        public bool IsMentalConsult()
        {
            return (busiType == (int)BusType.BUS_MODE_WEB && secBusinessType == (int)PcSecBusiType.PC_APPT_BUSINESS) || //PC精神心理卫生预约业务
                (busiType == (int)BusType.BUS_MODE_WECHAT_BIG && wxParam?.consultType == (int)WxSubBusiType.WECHAT_BUSINESS_MENTAL) || //微业务精神心理
                (busiType == 15 && wxParam?.consultType == (int)AppSubBusiType.APP_MENTAL) || //B模式问诊，精神心理
                (busiType == (int)BusType.BUS_MODE_WEB && subBusinessType == (int)PcSubBusiType.PC_BUSINESS_MENTAL_CONSULT); //PC精神心理卫生预约业务
        }

        /// <summary>
        /// Maps the audit codes -1 through 2 to labels. Any other value, for example 3, keeps the
        /// default unknown-status text.
        /// </summary>
        public string GetPresStatus(int status)
        {
            string str = "未知审核状态";
            switch (status)
            {
                case -1:
                    str = "未转审";
                    break;
                case 0:
                    str = "未审核";
                    break;
                case 1:
                    str = "审核通过";
                    break;
                case 2:
                    str = "审核不通过";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Tests the current busiType. The overload below accepts any type code.
        /// </summary>
        public bool IsOfflineBusiness()
        {
            return IsOfflineBusiness(this.busiType);
        }

        public bool IsOfflineBusiness(int iBusiType)
        {
            // Web, Android home and GZT sources count as offline types; IsOfflineBusType widens
            // this set.
            return iBusiType == (int)BusType.BUS_MODE_WEB
                || iBusiType == (int)BusType.BUS_MODE_MED_HOME_ANDROID
                || iBusiType == (int)BusType.BUS_MODE_GZTONG;
        }

        public bool IsPcBusiness()
        {
            return busiType == (int)BusType.BUS_MODE_WEB;
        }

        public bool IsAndroidPcBusiness()
        {
            return busiType == (int)BusType.BUS_MODE_MED_HOME_ANDROID;
        }

        public bool IsGZTBusiness()
        {
            return busiType == (int)BusType.BUS_MODE_GZTONG;
        }

        public bool IsPcQuickPres()
        {
            return busiType == (int)BusType.BUS_MODE_WEB && secBusinessType == (int)PcSecBusiType.PC_FAST_BUSINESS;
        }

        public bool IsQuickPres()
        {
            // Matches any busiType with the fast secondary type, unlike IsPcQuickPres which also
            // requires web.
            return secBusinessType == (int)PcSecBusiType.PC_FAST_BUSINESS;
        }

        /// <summary>
        /// Requires the web source. IsOutPres below matches the same secondary type from any
        /// source.
        /// </summary>
        public bool IsPCOutPres()
        {
            return busiType == (int)BusType.BUS_MODE_WEB && secBusinessType == (int)PcSecBusiType.PC_OUT_PRESCRIPTION_BUSINESS;
        }

        public bool IsOutPres()
        {
            return secBusinessType == (int)PcSecBusiType.PC_OUT_PRESCRIPTION_BUSINESS;
        }

        /// <summary>
        /// Accepts either the web or the WeChat source with the Shandong secondary type.
        /// </summary>
        public bool IsShanDongSBBusiness()
        {
            return (busiType == (int)BusType.BUS_MODE_WEB || busiType == (int)BusType.BUS_MODE_WECHAT_BIG) && secBusinessType == (int)PcSecBusiType.PC_SD_BUSINESS;
        }

        public bool IsMInsuranceBusiness
        {
            get { return mInsuranceType == 1; }
        }

        public bool IsWxBusiness()
        {
            return busiType == (int)BusType.BUS_MODE_WECHAT_BIG;
        }

        public bool IsWxPres()
        {
            return busiType == (int)BusType.BUS_MODE_WECHAT_PRESCRIBE;//微处方审核
        }

        public bool IsAppBusiness()
        {
            return busiType == (int)BusType.BUS_MODE_APP;
        }

        /// <summary>
        /// Because this also requires the fast secondary type, IsQuickPres is true whenever this is
        /// true.
        /// </summary>
        public bool IsBModeAppBusiness()
        {
            return busiType == 15 && secBusinessType == (int)PcSecBusiType.PC_FAST_BUSINESS;
        }

        public bool IsElemeBusiness()
        {
            return busiType == (int)BusType.BUS_MODE_ELEME;
        }

        public bool IsPresAudit()
        {
            return onlyPicture == true;
        }

        public bool IsWxQuickPres()
        {
            // Null wxParam yields false, as null never equals the docking-type string.
            return wxParam?.docking_type == "B00130006";
        }

        public bool HasUserInfo
        {
            get
            {
                // Null or empty hasUserInfo counts as true; otherwise only "1" is true.
                if (string.IsNullOrEmpty(wxParam?.hasUserInfo))
                {
                    return true;
                }

                return wxParam?.hasUserInfo == "1";
            }
        }

        /// <summary>
        /// Codes "2" to "6" in onlyPictureType each select one of the prescription sources below.
        /// </summary>
        public bool IsWxPaperPres()
        {
            return onlyPictureType == "2";
        }

        public bool IsWxCModePres()
        {
            return onlyPictureType == "3";
        }

        public bool IsBModeAppPres()
        {
            //B模式 通过接口上传业务
            return onlyPictureType == "4";
        }

        public bool IsGalvaRexPres()
        {
            //药房网  通过接口上传业务
            return onlyPictureType == "5";
        }

        /// <summary>
        /// Unlike its neighbours, this also requires the WeChat prescribe busiType.
        /// </summary>
        public bool IsPCPaperNoVideoPres()
        {
            return busiType == (int)BusType.BUS_MODE_WECHAT_PRESCRIBE && onlyPictureType == "6";
        }

        public bool IsDtpBusiness()
        {
            return busiType == (int)BusType.BUS_MODE_WEB && secBusinessType == (int)PcSecBusiType.PC_DTP_BUSINESS;
        }

        public bool IsZenvobexBusiness()
        {
            // Needs all three codes to match, including the literal secondary type 21.
            return busiType == (int)BusType.BUS_MODE_WEB && secBusinessType == 21 && subBusinessType == (int)PcSubBusiType.PC_ZENVOBEX_CHAT_BUSINESS;
        }

        public bool IsModeCBusiness()
        {
            // Mode C and the pharmacy-network check below differ only in the secondary type: 5 for
            // this one, 6 for the other.
            return busiType == (int)BusType.BUS_MODE_WECHAT_BIG && secBusinessType == 5;
        }

        public bool IsBravoLorBusiness()
        {
            return busiType == (int)BusType.BUS_MODE_WECHAT_BIG && secBusinessType == 6;
        }

        /// <summary>
        /// Either of two real-estate family secondary types qualifies, but only under the web
        /// source.
        /// </summary>
        public bool IsRealEstateFamilyBusiness()
        {
            return busiType == (int)BusType.BUS_MODE_WEB && (secBusinessType == (int)PcSecBusiType.PC_REAL_ESTATE_FAMILY_TRANSFERS || secBusinessType == (int)PcSecBusiType.PC_REAL_ESTATE_FAMILY_BUSINESS);
        }

        public bool IsThirdAuditPres
        {
            get { return presAuditType == 1; }
        }

        /// <summary>
        /// When wxParam is null, the lifted comparison null != 0 is true, so this returns true
        /// whenever no WeChat parameters are set.
        /// </summary>
        public bool IsWxAudioOrVideoBusiness
        {
            //微信语音视频业务
            get { return wxParam?.consultWay != 0; }
        }

        /// <summary>
        /// Unions the offline source types with the paper, quick and C-mode prescription checks.
        /// For example, busiType 15 with the fast secondary type is already matched by IsQuickPres.
        /// </summary>
        public bool IsOfflineBusiType
        {
            get
            {
                if (IsOfflineBusiness() || IsWxPaperPres() || IsWxQuickPres() || IsQuickPres() || IsWxCModePres() || IsBModeAppBusiness())
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// 清理所有业务信息
        /// </summary>
        public void Clear()
        {
            // Each field returns to its declared initial value; keep this list in step when adding
            // fields. busiEndTime, measureId, zenvobexChatType and the information items are not
            // reset here.
            busiId = 0;
            code = "";

            originBusiId = 0;
            originBusiCode = "";
            busicount = 0;
            busiType = 0;
            secBusinessType = 0;
            subBusinessType = 0;
            mInsuranceType = 0;
            hospitalId = 0;
            startType = -1;
            treatId = 0;
            // These two identifiers go back to "0", matching their declarations.
            checkId = "0";
            foxId = "0";
            appName = "";
            dyUserId = "";
            deviceType = "";
            channel = "";
            onlyPicture = false;
            onlyPictureType = "";
            postedDrugs = null;
            dtpDrugs = null;
            drugPartners = null;
            // A new list is assigned, so lists handed out earlier keep their contents.
            pictures = new List<string>();
            videoApptId = 0;
            couponId = 0;
            couponCode = "";
            textPayId = 0;
            waitNum = 0;
            ftId = "";
            // Resetting the field also resets the videoPayId property that wraps it.
            _videoPayId = 0;
            rtcStatus = 0;
            talkparam = null;
            pcLogInfo = null;
            recordFile = "";
            presType = 1;
            isTaiji = false;
            taijiIsNormal = false;
            medicalInsuranceBusinessData = null;
            picBusinessInfo = null;
            // With wxParam null, HasUserInfo reads true and IsWxQuickPres and IsTalkOnlyAudio read
            // false until new parameters arrive.
            wxParam = null;
            presUrl = "";
            //处方审核 外界（如微信）要求通过接口调用审核结果
            isAgJoining = false;
            isAgJoininged = false;
            agChannelId = ""; 
        isAgCancelJoin = false;
            
            diseaseClassifyId = 0;
            presAuditType = 0;
            // Restores the declared default of true.
            IsWesternPrescription = true;
        }

        /// <summary>
        /// Backing field, created lazily. Clear does not touch it.
        /// </summary>
        ObservableCollection<object> informationItems;
        /// <summary>
        /// The getter creates an empty collection on first read without raising a change
        /// notification. Only the setter raises PropertyChanged. Setting null makes the next read
        /// create a new empty collection.
        /// </summary>
        public ObservableCollection<object> InformationItems
        {
            get
            {
                if (informationItems == null)
                {
                    informationItems = new ObservableCollection<object>();
                }
                return informationItems;
            }
            set
            {
                informationItems = value;
                RaisePropertyChanged(() => InformationItems);
            }
        }

        #region 心跳缓存方法 （硬件监测狗用）
        /// <summary>
        /// File name joined to the application base directory when the heartbeat is saved.
        /// </summary>
        const string heartFile = "heartdata.json";

        /// <summary>
        /// -1 means derive the state from login status; any other value is written as given.
        /// </summary>
        public void SaveHeartDataToFile(int type = -1)
        {
            // All exceptions are swallowed, so a failed write leaves the earlier file in place and
            // logs nothing.
            try
            {
                // Serialises writes to the shared heartbeat file between concurrent callers.
                lock (this)
                {

                    //正常情况
                    if (type == -1 && StatusInfoDmn.Instance.isLogin)
                    {
                        //暂停接诊处理
                        if (StatusInfoDmn.Instance.isPharWaitPause || StatusInfoDmn.Instance.isPharPause)
                        {
                            // Both waiting-to-pause and paused report Stop so the watchdog can
                            // tell a rest apart from a fault.
                            type = (int)MonitorType.Stop;
                        }
                        else
                        {
                            //登录了就是正常
                            type = StatusInfoDmn.Instance.isLogin == true &&
                                    (StatusInfoDmn.Instance.isInBusiness || StatusInfoDmn.Instance.isAssign || StatusInfoDmn.Instance.isWaitToEnd) ? (int)MonitorType.Normal : (int)MonitorType.Abormal;
                        }
                    }

                    WebService.HeartData hd = new WebService.HeartData();
                    hd.heart = type;
                    // Millisecond timestamp lets the watchdog see the file is still being
                    // refreshed.
                    hd.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    // Takes the waiting count from the shared instance, not from this.
                    hd.wait = Instance.waitNum;
                    JsonHelper.SaveObjectToFile<WebService.HeartData>(
                        System.AppDomain.CurrentDomain.BaseDirectory + heartFile, hd);

                    // The log line is written inside the lock, after the save, so it shows the
                    // values just stored.
                    CommandLog.GetLog().WriteLog(string.Format("SaveHeartDataToFile BusinessInfoDmn.Instance.waitNum={0}，heart.wait={1}，heart.heart={2}， heart.time={3}",Instance.waitNum,hd.wait,hd.heart,hd.time));
                }
            }
            catch { }
        }
        #endregion
        /// <summary>
        /// Joins IDs with commas. For example, [1,2,3] gives "1,2,3", while [1,2,1] gives "12,1"
        /// because the first 1 equals the last value. An empty list gives "", and a null list lands
        /// in the catch, which also gives "".
        /// </summary>
        private string GetCompsotionsString(List<long> lComps)
        {
            try
            {
                string sComps = "";
                foreach (long comp in lComps)
                {
                    sComps += comp;
                    // Compares values, not positions, so a repeated last value also suppresses the
                    // comma after its earlier copy.
                    if (comp != lComps.Last())
                    {
                        sComps += ",";
                    }
                }
                return sComps;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Splits on commas and converts each part. long.TryParse accepts surrounding whitespace,
        /// so "3, 5" gives [3,5], and an empty string gives [0] because it splits into one empty
        /// part.
        /// </summary>
        public List<long> GetCompositions(string sComp)
        {
            try
            {
                List<long> lComps = new List<long>();
                string[] strs = sComp.Split(',');
                foreach (string str in strs)
                {
                    try
                    {
                        long lID = 0;
                        // Unparsable parts are added as 0, so "3,x,5" gives [3, 0, 5] and the
                        // count always matches the split.
                        long.TryParse(str, out lID);
                        lComps.Add(lID);
                    }
                    catch
                    {
                    }
                }
                return lComps;
            }
            catch
            {
                // A null input throws inside and ends here, returning null rather than an empty
                // list.
                return null;
            }
        }

        /// <summary>
        /// Cached player that BusiComeSoundPlayer reuses while the chosen path stays the same.
        /// </summary>
        System.Media.SoundPlayer ringer = null;

        /// <summary>
        /// Path of the cached player. It starts as "" and audioPath is never empty by the time it
        /// is compared, so the first access always builds a player.
        /// </summary>
        private string themes = "";

        /// <summary>
        /// 业务来时提示音播放器
        /// </summary>
        public SoundPlayer BusiComeSoundPlayer
        {
            get
            {
                // Starts from the sound configured for the three type codes. The lines after it
                // may override or default this choice.
                string audioPath = ConsultWndFactory.Instance.GetSoundMsgFile(busiType.ToString(), secBusinessType.ToString(), subBusinessType.ToString());

                // An enabled store notice with a file name overrides the type-specific sound.
                if (StoreDmn.Instance.IsNotice && !string.IsNullOrEmpty(StoreDmn.Instance.file))
                {
                    // A store notice file is looked up under the Sound folder relative to the base
                    // directory.
                    audioPath = "Sound\\" + StoreDmn.Instance.file;
                }

                // The medical-insurance sound is only a fallback when nothing else was chosen.
                if (string.IsNullOrEmpty(audioPath) && IsMInsuranceBusiness)
                {
                    audioPath = systemDmn.Instance.MISoundMsgFile;
                }

                if (string.IsNullOrEmpty(audioPath))
                {
                    audioPath = "Sound\\msg.wav";
                }

                // The player is rebuilt only when the chosen path changes, so repeated calls reuse
                // one instance.
                if (themes != audioPath)
                {
                    themes = audioPath;
                    // Path.Combine returns the second argument unchanged when it is rooted, so an
                    // absolute MISoundMsgFile is used as given.
                    string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, themes);
                    ringer = new SoundPlayer(path);
                }
                else
                {
                    if (ringer == null)
                    {
                        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, themes);
                        ringer = new SoundPlayer(path);
                    }
                }

                return ringer;
            }
        }

        /// <summary>
        /// 业务来时是否需要显示业务类型显示框
        /// </summary>
        public bool IsNeedShowBusiTypeDiag
        {
            get
            {
                // Only a configured value of exactly 1 shows the type dialog. Any other value
                // hides it.
                if (ConsultWndFactory.Instance.GetIsNeedShowBusiTypeDiag(busiType.ToString(), secBusinessType.ToString()) == 1)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 是否是视频问诊界面处理显示
        /// </summary>
        public bool IsVideoConsultViewDeal
        {
            get
            {
                // The pharmacy-network, Mode C and interface-uploaded C-mode consultations skip
                // video-consultation view handling. Every other consultation uses it.
                if (IsBravoLorBusiness() || IsModeCBusiness()
                    || IsGalvaRexPres() || IsWxCModePres())
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The checks run in order. For example, WeChat busiType with secondary type 6 saves as
        /// 1001, busiType 15 with the fast secondary type saves as 2, and anything else saves its
        /// own busiType.
        /// </summary>
        public int SaveVideoBusiType
        {
            get
            {
                if (IsBravoLorBusiness())
                {
                    // All pharmacy-network consultations are saved under 1001 regardless of their
                    // own type.
                    return 1001;  //药房网数据统一成 1001
                }
                if (IsQuickPres())
                {
                    // Quick prescriptions are saved as type 2 whatever their busiType.
                    return 2;
                }
                else
                {
                    return busiType;
                }
            }
        }

        /// <summary>
        /// 有使用优惠券的用户
        /// </summary>
        public bool IsNeedPayUser
        {
            get
            {
                // Both values are required, so a coupon ID with an empty code still gives false.
                return couponId != 0 && !string.IsNullOrEmpty(couponCode);
            }
        }

        public bool IsTalkOnlyAudio
        {
            get
            {
                // consultWay 1 means audio only; a null wxParam gives false.
                return (IsWxBusiness() || IsBModeAppBusiness()) && Instance.wxParam?.consultWay == 1;
            }
        }
    }
}
