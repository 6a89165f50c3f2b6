/*
 * Turns UI requests of a pharmacist consultation client into OldCommand objects and dispatches
 * them. Session and call actions such as login, talk, video, pause and ending go onto the
 * CommandWorker queue, while web and database lookups and uploads go straight to
 * OldDataOperator.DataOperate. Nearly every request method first checks the singleton and
 * BusinessDataMng's init state, returning 1 or doing nothing when uninitialized. It returns 0 once
 * the command is handed over, so 0 does not mean the remote operation succeeded. State lives in
 * the shared StatusInfoDmn, BusinessDmn, PatientDmn and DoctorDmn singletons. InitPrepareWork
 * starts the worker and SDKs, and small helpers turn codes into display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using Common.Tools;
using RALTEVEX.Log;
using System.Drawing;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Domain.Model;
using RALTEVEX.Tasks.BgTimeTask;

namespace BusinessModule
{
    /// <summary>
    /// Single shared facade. The constructor is private, so the one instance is the object
    /// GetInstance creates.
    /// </summary>
    public class Business
    {
        /// <summary>
        /// Ordered queue for session commands, taken from CommandWorker.Instance in the constructor
        /// and also exposed through the Worker property. InitPrepareWork is what starts it.
        /// </summary>
        protected CommandWorker worker;
        /// <summary>
        /// Direct dispatcher for data requests. Methods call DataOperate on it instead of queueing
        /// on worker, some passing true as a second argument. A few turn its bool result into -1 or
        /// 1.
        /// </summary>
        protected OldDataOperator oldOperator;
        /// <summary>
        /// Assigned only inside GetInstance. The guards at the top of the request methods compare
        /// it with null.
        /// </summary>
        protected static Business instance = null;
        /// <summary>
        /// Taken only by UnInit, around the consult SDK shutdown call.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Reference to the StatusInfoDmn singleton that the status queries read and FinallyPause
        /// writes. InitPrepareWork reaches the same object through StatusInfoDmn.Instance for its
        /// isPreInit flag.
        /// </summary>
        public StatusInfoDmn statusdata = StatusInfoDmn.Instance;

        /// <summary>
        /// Only looks up the existing worker and data-operator singletons. No threads or SDKs start
        /// here; that is left to InitPrepareWork.
        /// </summary>
        private Business()
        {
            worker = CommandWorker.Instance;
            oldOperator = OldDataOperator.Instance;
        }

        public FileChecker FileChecker
        {
            get
            {
                // Reads TimeTaskManager's checker on every access instead of caching it. The value
                // therefore follows whatever TimeTaskManager holds before Init, after Init and
                // after UnInit.
                return TimeTaskManager.Instance.FileChecker;
            }
        }

        public static Business GetInstance()
        {
            // Lazily creates the instance on the first call. Every later call returns the same
            // object.
            if (instance == null)
            {
                instance = new Business();
            }
            return instance;
        }

        /// <summary>
        /// Exposes the CommandWorker captured in the constructor. Commands a caller adds through it
        /// share the queue with the methods below.
        /// </summary>
        public CommandWorker Worker
        {
            get
            {
                return this.worker;
            }
        }

        /// <summary>
        /// Accepts two code sets for the same meaning. The letters W and M and the digits 2 and 1
        /// map to the female and male text, so 'M' and '1' each give 男. Null, empty, lowercase or
        /// any other value give the unknown-sex text. ConvertSex goes the other way for the
        /// letters.
        /// </summary>
        public String GetSexStr(String sex)
        {
            if (sex == null)
            {
                return "未知性别";
            }
            if (sex == "W")
            {
                return "女";
            }
            if (sex == "M")
            {
                return "男";
            }
            if (sex == "2")
            {
                return "女";
            }
            if (sex == "1")
            {
                return "男";
            }
            return "未知性别";
        }

        /// <summary>
        /// Returns the age in whole years as text with the 岁 suffix. Null or unparseable input
        /// gives the unknown-age text instead, because the whole body sits inside the try.
        /// </summary>
        public String GetAgeFromBirth(String birthDay)
        {
            try
            {
                if (birthDay == null)
                {
                    return "未知年龄";
                }
                // Convert.ToDateTime parses using the current culture, so the accepted formats
                // depend on the machine's settings. Text it rejects throws and lands in the catch
                // below.
                DateTime dtBirthday = Convert.ToDateTime(birthDay);
                DateTime dtNow = DateTime.Today;
                // Starts from the plain year difference, which is one too high whenever this
                // year's birthday has not come yet.
                int age = dtNow.Year - dtBirthday.Year;
                // Moving today back by age years puts both dates in the birth year for the
                // comparison. Someone born in June and checked in March, with a year difference of
                // 24, has a birthday later than the shifted date, so age drops to 23. A birthday
                // that falls exactly today is not later, so the full difference stands.
                if (dtBirthday > dtNow.AddYears(-age))
                {
                    age--;
                }
                return age.ToString() + "岁";
            }
            catch
            {
                // Catches parse failures and out-of-range year arithmetic alike, so callers always
                // get text rather than an exception.
                return "未知年龄";
            }
        }

        /// <summary>
        /// Only the exact strings '0' (relative or friend) and '1' (self) are recognised.
        /// Everything else, null included, becomes the consulting-on-behalf text. FormatParam never
        /// passes null or empty here and maps those to self instead.
        /// </summary>
        public String GetRelation(String relate)
        {
            if (relate == "0")
            {
                return "亲朋";
            }
            if (relate == "1")
            {
                return "本人";
            }
            return "代咨询";
        }

        /// <summary>
        /// Builds display text per field. Name, sex, age and phone pass through unchanged when
        /// non-empty and otherwise become their unknown placeholder. Weight gets a ' kg' suffix and
        /// Relate is translated through GetRelation. Sex is not translated here, so 'M' comes back
        /// as 'M'.
        /// </summary>
        public String FormatParam(String str, ParamType type)
        {
            // Stays empty for any ParamType not listed in the switch, since the default case
            // leaves it untouched.
            String result = "";
            switch (type)
            {
                case ParamType.Name:
                    if (!String.IsNullOrEmpty(str))
                    {
                        result = str;
                    }
                    else
                    {
                        result = "未知姓名";
                    }
                    break;
                case ParamType.Sex:
                    if (!String.IsNullOrEmpty(str))
                    {
                        result = str;
                    }
                    else
                    {
                        result = "未知性别";
                    }
                    break;
                case ParamType.Age:
                    if (!String.IsNullOrEmpty(str))
                    {
                        result = str;
                    }
                    else
                    {
                        result = "未知年龄";
                    }
                    break;
                case ParamType.Weight:
                    // Besides empty text, the exact string '0.0' counts as no weight. '62.5' gives
                    // '62.5 kg' and '0.0' gives the unknown-weight text, but '0' is not equal to
                    // '0.0' and becomes '0 kg'.
                    if (!String.IsNullOrEmpty(str)&&!str.Equals("0.0"))
                    {
                        result = str + " kg";
                    }
                    else
                    {
                        result = "未知体重";
                    }
                    break;
                case ParamType.Phone:
                    if (!String.IsNullOrEmpty(str))
                    {
                        result = str;
                    }
                    else
                    {
                        result = "未知手机";
                    }
                    break;
                // Relate is the one field whose value gets translated. Missing text counts as the
                // person themself rather than as unknown.
                case ParamType.Relate:
                    if (!String.IsNullOrEmpty(str))
                    {
                        result = GetRelation(str);
                    }
                    else
                    {
                        result = "本人";
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Normalises sex to the numeric form: W gives '2', M gives '1' and null gives '0'. Any
        /// other value, including an already numeric '1' or '2', is returned as is, so converting a
        /// converted value again changes nothing.
        /// </summary>
        public String ConvertSex(String sex)
        {
            if (sex == null)
            {
                return "0";
            }
            if (sex == "W")
            {
                return "2";
            }
            if (sex == "M")
            {
                return "1";
            }
            return sex;
        }

        /// <summary>
        /// Maps review status codes -1 through 2 to not forwarded, not reviewed, approved and
        /// rejected. Any other number keeps the unknown-review-status text set first.
        /// </summary>
        public String GetPresStatus(int status)
        {
            String str = "未知审核状态";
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
        /// Colour for the same status codes as GetPresStatus: approved (1) is green, rejected (2)
        /// is red, and everything else, including -1 and 0, is black. The WPF types are written out
        /// in full because System.Drawing, imported for Rectangle, also has Brush and Brushes
        /// types.
        /// </summary>
        public System.Windows.Media.Brush GetPresStatusColor(int status)
        {
            System.Windows.Media.Brush brush = System.Windows.Media.Brushes.Black;
            switch (status)
            {
                case 1:
                    brush = System.Windows.Media.Brushes.Green;
                    break;
                case 2:
                    brush = System.Windows.Media.Brushes.Red;
                    break;
            }

            return brush;
        }

        /// <summary>
        /// Parses a comma-separated id list, dropping any item Convert.ToInt64 rejects. '12,x, 7'
        /// gives [12, 7], since surrounding spaces parse but 'x' does not, and an empty string
        /// gives an empty list. A null argument fails at Split and returns null, so callers must
        /// handle both null and empty results.
        /// </summary>
        public List<long> GetCompositions(String sComp)
        {
            try
            {
                List<long> compositions = new List<long>();
                String[] comps = sComp.Split(',');
                foreach (String comp in comps)
                {
                    try
                    {
                        // The per-item catch skips one bad id without abandoning the rest. Values
                        // beyond the range of long also land here.
                        long id = Convert.ToInt64(comp);
                        compositions.Add(id);
                    }
                    catch
                    {
                    }
                }
                return compositions;
            }
            catch 
            {
                // Reached when sComp itself is null, because Split is the first call that can
                // throw.
                return null;
            }
        }

        /// <summary>
        /// Inverse of GetCompositions: [12, 7] gives '12,7' and an empty list gives ''. A null list
        /// throws at the foreach and returns '' through the catch, so null and empty look the same
        /// to callers.
        /// </summary>
        private String GetCompsotionsString(List<long> lComps)
        {
            try
            {
                String sComps = "";
                foreach (long lcomp in lComps)
                {
                    sComps += lcomp.ToString();
                    // No comma follows a value equal to the final element, which ends the string
                    // without a trailing separator.
                    if (lcomp != lComps.Last<long>())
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
        /// These three ask BusinessDataMng, which holds the init, login and connection state.
        /// IsInit is the test in the guard at the top of nearly every request method.
        /// </summary>
        public bool IsInit()
        {
            return BusinessDataMng.Instance.IsInit();
        }

        public bool IsLogin()
        {
            return BusinessDataMng.Instance.IsLogin();
        }

        public bool IsConnect()
        {
            return BusinessDataMng.Instance.IsConnect();
        }

        /// <summary>
        /// The following queries read StatusInfoDmn fields as they stand at the moment of the call.
        /// Of the methods here, only FinallyPause writes any of them.
        /// </summary>
        public bool IsAssign()
        {
            return statusdata.isAssign;
        }

        public bool IsInBusiness()
        {
            return statusdata.IsInBusiness;
        }

        public bool IsInHisBusiness()
        {
            return statusdata.isInHisBusiness;
        }

        public bool IsWaitToEnd()
        {
            return statusdata.isWaitToEnd;
        }

        /// <summary>
        /// Unlike its neighbours, this reads the per-business BusinessDmn rather than
        /// StatusInfoDmn.
        /// </summary>
        public bool IsOnlyPicture()
        {
            return BusinessDmn.Instance.onlyPicture;
        }

        public bool IsLeave()
        {
            return statusdata.isPharLeave;
        }

        public bool IsWaitPause()
        {
            return statusdata.isPharWaitPause;
        }

        public bool IsPause()
        {
            return statusdata.isPharPause;
        }

        public bool IsJustResumed()
        {
            return statusdata.isJustResumed;
        }

        /// <summary>
        /// Both permission checks for the His states are answered by BusinessDataMng rather than by
        /// a flag here.
        /// </summary>
        public bool IsCanSetHisPresState()
        {
            return BusinessDataMng.Instance.IsCanSetHisPresState();
        }

        public bool IsCanSetHisFreeState()
        {
            return BusinessDataMng.Instance.IsCanSetHisFreeState();
        }

        /// <summary>
        /// Turns a pending pause into an actual one. The wait-pause flag is cleared before the
        /// paused flag is set, each change preceded by a log line, and then the account goes to the
        /// regulator log. Afterwards IsWaitPause returns false and IsPause returns true. Nothing is
        /// queued on the worker.
        /// </summary>
        public void FinallyPause()
        {
            PelveNo.Instance.WriteLog("FinallyPause set ispharwaitpause false", (PelveNoTypeEnum)PelveNoTypeEnum.None);
            statusdata.isPharWaitPause = false;
            PelveNo.Instance.WriteLog("FinallyPause set ispharpause true", (PelveNoTypeEnum)PelveNoTypeEnum.None);
            statusdata.isPharPause = true;
            // The log text reads DoctorDmn's account at the time of the call.
            RegulatorLog.GetLog().WriteLog(String.Format("账号\"{0}\"已处于暂停服务状态 。", DoctorDmn.Instance.account));
        }

        /// <summary>
        /// Returns BusinessDmn's current id without checking that a business is running, so it is
        /// whatever value BusinessDmn last held.
        /// </summary>
        public long GetBusinessId()
        {
            return BusinessDmn.Instance.busiId;
        }

        /// <summary>
        /// Stores the tentative diagnosis text, the diagnosis id and the chief-complaint detail in
        /// the shared inquiry data. It then asks for a real-time push so the change leaves at once
        /// for PC and B-mode app businesses.
        /// </summary>
        public void SetSympton(long diagId, String keyWord, String detail)
        {
            PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString = keyWord;
            // The id narrows from long to int. In the default unchecked context, a value above
            // int.MaxValue keeps only its low 32 bits instead of throwing.
            PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID = (int)diagId;
            PatientDmn.Instance.inquiryDmnData.MainSuit = detail;
            // RealTimeSendPresInfo returns 1 without queueing for other business kinds or before
            // init. That result is ignored, so in those cases the fields are only stored locally.
            RealTimeSendPresInfo();
        }

        /// <summary>
        /// Same store-then-push pattern as SetSympton, for the remark alone.
        /// </summary>
        public void SetRemark(String remark)
        {
            PatientDmn.Instance.inquiryDmnData.Remark = remark;
            RealTimeSendPresInfo();
        }

        public void SetGuomus(String guoms)
        {
            // Null or empty allergy text leaves the previous value in place, yet the push below
            // still runs.
            if (!String.IsNullOrEmpty(guoms))
            {
                PatientDmn.Instance.inquiryDmnData.AllergicHistory = guoms;
            }
            RealTimeSendPresInfo();
        }

        /// <summary>
        /// Only records the prescription type. Unlike most setters here, it triggers no real-time
        /// push.
        /// </summary>
        public void SetPresType(int type)
        {
            BusinessDmn.Instance.presType = type;
        }

        /// <summary>
        /// Packs the PC patient fields into a PcUser, copies them into PatientDmn through CopyFrom,
        /// then pushes. The PcUser object itself is not kept.
        /// </summary>
        public void SetPcUser(String userName, String sex, String age, int ageMonth, double userWeight, String userPhone, int isOwner)
        {
            PcUser user = new PcUser();
            user.age = age;
            user.userName = userName;
            user.sex = sex;
            user.ageMonth = ageMonth;
            user.weight = userWeight;
            user.phone = userPhone;
            user.isOwner = isOwner;
            PatientDmn.Instance.CopyFrom(user);
            RealTimeSendPresInfo();
        }

        /// <summary>
        /// Fills a WxUser and copies it into PatientDmn like SetPcUser, but sends nothing. The
        /// allergy text travels inside the user object rather than through SetGuomus.
        /// </summary>
        public void SetWxUser(String custName, String custSex, String custAge, int ageMonth, double weight, String guoms)
        {
            WxUser user = new WxUser();
            user.custName = custName;
            user.custSex = custSex;
            user.custAge = custAge;
            user.ageMonth = ageMonth;
            user.weight = weight;
            user.guoms = guoms;
            PatientDmn.Instance.CopyFrom(user);
        }

        /// <summary>
        /// Stores the advice only; no real-time push follows.
        /// </summary>
        public void SetAdvice(String advice)
        {
            PatientDmn.Instance.inquiryDmnData.Advice = advice;
        }

        /// <summary>
        /// Uses DateTime.MinValue to mean 'not set'. Started and not ended gives the running
        /// duration, so a start of 10:00:00 read at 10:03:20 gives 3 min 20 s. Started and ended
        /// gives the fixed length end minus start. Not started gives zero, even if an end time is
        /// set.
        /// </summary>
        public TimeSpan GetTalkTime()
        {
            try
            {
                if (statusdata.talkStartTime != DateTime.MinValue && statusdata.talkEndTime == DateTime.MinValue)
                {
                    return DateTime.Now - statusdata.talkStartTime;
                }
                else if (statusdata.talkStartTime != DateTime.MinValue && statusdata.talkEndTime != DateTime.MinValue)
                {
                    return statusdata.talkEndTime - statusdata.talkStartTime;
                }
                else
                {
                    return TimeSpan.Zero;
                }
            }
            catch
            {
                return TimeSpan.Zero;
            }
        }

        public void AddDrugPartner(DrugPartner partner)
        {
            // Creates the list on first use.
            if (BusinessDmn.Instance.drugPartners == null)
            {
                BusinessDmn.Instance.drugPartners = new List<DrugPartner>();
            }
            // Appends without checking for an existing code, so the same partner can be added
            // twice.
            BusinessDmn.Instance.drugPartners.Add(partner);
        }

        /// <summary>
        /// Removes the first entry whose code equals the given partner's code. A null list or no
        /// match does nothing.
        /// </summary>
        public void RemoveDrugPartner(DrugPartner partner)
        {
            if (BusinessDmn.Instance.drugPartners == null)
            {
                return;
            }
            foreach (DrugPartner p in BusinessDmn.Instance.drugPartners)
            {
                if (p.code == partner.code)
                {
                    // Returning right after Remove matters: continuing the foreach over a List
                    // that just changed would throw InvalidOperationException on the next step.
                    // Only one match is removed per call.
                    BusinessDmn.Instance.drugPartners.Remove(p);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs the one-time preparation and then queues Init. Repeated calls skip the preparation
        /// but each still queues another Init command.
        /// </summary>
        public void Init()
        {
            InitPrepareWork();

            // Init is queued only after InitPrepareWork, because that method is what starts the
            // worker on the first call.
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Init;
            worker.AddCommand(cmd);
        }

        /// <summary>
        /// One-time startup guarded by StatusInfoDmn.isPreInit. It starts the command worker and
        /// BusinessWrapper, then the timed tasks, the consult SDK, the fdfs client, the dispatch
        /// monitor settings and the Agora SDK. The flag is set only at the end. If an unguarded
        /// step throws, the flag stays false and the next call starts over from the worker.
        /// </summary>
        public void InitPrepareWork()
        {
            if (StatusInfoDmn.Instance.isPreInit == false)
            {
                worker.StartWorker();
                RALTEVEX.Busi.Manager.BusinessWrapper.Start();

                TimeTaskManager.Instance.Init();
                ConsultSDK.ConsultSdkInit();

                // start fdfs client 
                FdfsSdk.fdfs_client_init();
                // init dispatch thread monitor parameter
                try
                {
                    // Reads the DispatchServer2 entry of NetConfig.xml as 'host:port'. A value
                    // such as 'dispatch-host:8000' has its host resolved through
                    // NetHelper.GetDnsIp and uses port 8000. An IP literal is used as it stands.
                    String dispatchConfig = ConfigHelper.GetXmlConfig("NetConfig.xml", "DispatchServer2");
                    String[] configs = dispatchConfig.Split(':');

                    // Fewer than two parts throws into the catch below, so the dispatch monitor
                    // receives no server info. Extra colon-separated parts are ignored.
                    if (configs.Length < 2)
                    {
                        throw new Exception("调度服务配置异常");
                    }

                    String ip = "";
                    if (!Validate.IsIPAdress(configs[0].Trim()))
                    {
                        ip = NetHelper.GetDnsIp(configs[0].Trim());
                    }
                    else
                    {
                        ip = configs[0].Trim();
                    }

                    // Convert.ToInt32 accepts surrounding whitespace in the port. A non-numeric or
                    // out-of-range port throws and is swallowed just like a missing entry.
                    DispatchMonitor.SetDispatchServerInfo(ip, Convert.ToInt32(configs[1]));
                }
                catch
                {
                    // use default dispatch server
                }

#region Agora实时音视频通信系统初始化
                // An Agora failure is logged with its exception and does not stop the preparation.
                // isPreInit is still set even when this step failed.
                try
                {
                    AgoraSdk.Init(ConfigHelper.GetXmlConfig("AgoraConfig.xml", "AppId"));
                    CommandLog.GetLog().WriteLog("AgoraSdk.Init");
                }
                catch (Exception ex)
                {
                    CommandLog.GetLog().WriteLog("AgoraSdk.Init failed", ex);
                }
#endregion

                StatusInfoDmn.Instance.isPreInit = true;
            }
        }

        /// <summary>
        /// Stops the wrapper, the timed tasks, the consult SDK and the light SDK. It does not clear
        /// isPreInit, so a later InitPrepareWork call skips the whole startup.
        /// </summary>
        public void UnInit()
        {
            RALTEVEX.Busi.Manager.BusinessWrapper.Stop();
            TimeTaskManager.Instance.UnInit();
            // The consult SDK shutdown runs under lockObj, which no other method in this class
            // takes.
            lock (lockObj)
            {
                ConsultSDK.ConsultSdkUnit();
            }
            // The light thread is stopped before the light SDK is uninitialised.
            LightSdk.GetInstance().StopLightThread();
            LightSdk.GetInstance().UnInitLight();
        }

        public bool Login(String account, String password, String version)
        {
            try
            {
                // This throws, rather than returning a code, when the class is not initialized. A
                // return of true only means the Login command was queued, not that the login
                // succeeded.
                if (Business.instance == null || !IsInit())
                {
                    throw new Exception("尚未初始化");
                }

                // Bundles the credentials with the machine's network identity (IP, address and
                // name from systemDmn). The result is the request the worker receives as command
                // data.
                PharmacistLoginRequest request = new PharmacistLoginRequest();
                request.account = account;
                request.password = password;
                request.version = version;
                request.netIp = systemDmn.Instance.netip;
                request.netAddr = systemDmn.Instance.netaddr;
                request.netName = systemDmn.Instance.netname;

                OldCommand cmd = new OldCommand();
                cmd.type = OpCommandType.Login;
                cmd.data = request;
                worker.AddCommand(cmd);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
            
        }

        //指纹登陆
        public bool LoginByFinger(String account, String fingerCode, String version)
        {
            try
            {
                // Same guard as Login: it throws rather than returning false when the class is not
                // initialized.
                if (Business.instance == null || !IsInit())
                {
                    throw new Exception("尚未初始化");
                }
                // The fingerprint login sends the same Login command as Login. It fills fingerCode
                // and leaves password unset.
                PharmacistLoginRequest request = new PharmacistLoginRequest();
                request.account = account;
                request.fingerCode = fingerCode;
                request.version = version;
                request.netIp = systemDmn.Instance.netip;
                request.netAddr = systemDmn.Instance.netaddr;
                request.netName = systemDmn.Instance.netname;

                OldCommand cmd = new OldCommand();
                cmd.type = OpCommandType.Login;
                cmd.data = request;
                worker.AddCommand(cmd);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Queues ReceiveTask stamped with BusinessDmn's busicount as it is at this moment.
        /// </summary>
        public int ReceiveTask()
        {
            // Returning 1 instead of throwing is the convention of the int request methods. Login
            // and LoginByFinger throw, while void methods such as EndBusiness just return.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.ReceiveTask;
            cmd.busicount = BusinessDmn.Instance.busicount;
            worker.AddCommand(cmd);

            return 0;
        }

        /// <summary>
        /// Queues ReceiveTalk with the window handles and rectangles for the local and remote
        /// video. The request object is the one stored on BusinessDmn, created on first use and
        /// overwritten on each call.
        /// </summary>
        public int ReceiveTalk(IntPtr local, IntPtr remote, Rectangle localRect, Rectangle remoteRect, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.ReceiveTalk;
            cmd.busicount = BusinessDmn.Instance.busicount;
            if (BusinessDmn.Instance.talkparam == null)
            {
                BusinessDmn.Instance.talkparam = new ReceiveTalkRequest();
            }
            BusinessDmn.Instance.talkparam.localscreen = local;
            BusinessDmn.Instance.talkparam.remotescreen = remote;
            BusinessDmn.Instance.talkparam.localrect = localRect;
            BusinessDmn.Instance.talkparam.remoterect = remoteRect;
            // The command holds a reference to that shared request, not a copy. A later
            // ReceiveTalk or OpenVideo call that runs before the worker handles this command
            // changes what it sees.
            cmd.data = BusinessDmn.Instance.talkparam;
            cmd.sender = sender;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Queues OpenVideo with only the notify flag as data. The window handles go into the
        /// shared talk request on BusinessDmn, whose rectangles stay as the last ReceiveTalk left
        /// them.
        /// </summary>
        public int OpenVideo(IntPtr local, IntPtr remote, bool notify = false) {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.OpenVideo;
            cmd.data = notify;
            if (BusinessDmn.Instance.talkparam == null)
            {
                BusinessDmn.Instance.talkparam = new ReceiveTalkRequest();
            }
            BusinessDmn.Instance.talkparam.localscreen = local;
            BusinessDmn.Instance.talkparam.remotescreen = remote;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Queues CloseVideo with no data and leaves the shared talk request untouched.
        /// </summary>
        public int CloseVideo()
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.CloseVideo;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Queues EndBusiness with the end type as data, stamped with busicount, then records input
        /// activity. StopTalk and DisConnect call this as well.
        /// </summary>
        public void EndBusiness(int endtype)
        {
            if (Business.instance == null || !IsInit())
            {
                return;
            }

            OldCommand cmd = new OldCommand();
            cmd.data = endtype;
            cmd.type = OpCommandType.EndBusiness;
            cmd.busicount = BusinessDmn.Instance.busicount;
            // EndBusiness is queued through the two-argument form of AddCommand with true. AuthPicture,
            // AuthElectPres and RefreshUDP are queued the same way.
            worker.AddCommand(cmd, true);
            // Records user activity through WindowsApi right after queueing. FinallyEndImp does
            // the same after its command.
            Common.Tools.WindowsApi.SetLastInputTime();
        }

        /// <summary>
        /// Queues an offline-business upload on the worker, with the pieces in a fixed array:
        /// [user, symptonFlag, sympton, advice, drugs, busiId]. busiId, the first parameter, sits
        /// at index 5.
        /// </summary>
        public int SaveOffileBusiness(  long busiId, PhoneUser user, String symptonFlag, 
                                        String sympton, String advice, 
                                        List<DrugInfo> drugs, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadOfflineBusiness;
            object[] arr = new object[6];
            arr[0] = user;
            arr[1] = symptonFlag;
            arr[2] = sympton;
            arr[3] = advice;
            arr[4] = drugs;
            arr[5] = busiId;
            cmd.data = arr;
            cmd.sender = sender;
            worker.AddCommand(cmd);
            
            return 0;
        }

        /// <summary>
        /// Queues a drug upload with the array [busiId, storeId, storeName, drugs, busiType].
        /// busiType, the second parameter, moves to the last slot.
        /// </summary>
        public int UploadBusinessDrugs(long busiId, int busiType, long storeId, String storeName,
                                       List<DrugInfo> drugs, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUPloadBusinessDrugs;
            object[] arr = new object[5];
            arr[0] = busiId;
            arr[1] = storeId;
            arr[2] = storeName;
            arr[3] = drugs;
            arr[4] = busiType;
            cmd.data = arr;
            cmd.sender = sender;
            worker.AddCommand(cmd);

            return 0;
        }

        public void StopTalk(int endtype)
        {
            // Returns without queueing anything when not initialized, so neither EndTalk nor the
            // follow-up commands are sent.
            if (Business.instance == null || !IsInit())
            {
                return;
            }

            OldCommand cmd = new OldCommand();
            cmd.data = endtype;
            cmd.type = OpCommandType.EndTalk;
            cmd.busicount = BusinessDmn.Instance.busicount;
            worker.AddCommand(cmd);

            // For every end type except a pharmacist transfer, this method ends the whole business
            // as well as the talk. It resets endStatus, queues UploadRecommandResult, and then queues EndBusiness
            // through EndBusiness, so the commands are added in the order EndTalk, UploadRecommandResult,
            // EndBusiness. On a transfer, only EndTalk is queued and the business stays open.
            if (endtype != (int)ConstParam.PharEndTalkType.pharTransfer)
            {
                BusinessDmn.Instance.endStatus = 0;
                UploadRecommandResult();
                EndBusiness(endtype);
            }
        }

        public void Logout()
        {
            // Before init, neither the Logout command nor the checker stop messages are sent.
            if (Business.instance == null || !IsInit())
            {
                return;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Logout;
            cmd.type = OpCommandType.Logout;
            worker.AddCommand(cmd);
            // Both checker stop messages are sent right after Logout is queued, without waiting
            // for the logout to finish.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "StopHisPresChecker");
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "StopDYReportChecker");
        }

        /// <summary>
        /// Queues the drug list for recommendation on the worker, with the optional sender
        /// attached.
        /// </summary>
        public int DrugRecommand(List<DrugInfo> drugs, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.RecommandDurg;
            cmd.data = drugs;
            cmd.sender = sender;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Two gates return 1 before anything is queued. First the current business must be a PC or
        /// B-mode app business, then the class must be initialized. The 1 does not tell callers
        /// which gate failed.
        /// </summary>
        public int RealTimeSendPresInfo(Object sender = null)
        {
            if (!BusinessDmn.Instance.IsPcBusiness() && !BusinessDmn.Instance.IsBModeAppBusiness())
            {
                return 1;
            }

            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.RealTimeSendPresInfo;
            cmd.sender = sender;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Queues UploadRecommandResult with no data. StopTalk places it between EndTalk and
        /// EndBusiness.
        /// </summary>
        public int UploadRecommandResult()
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.UploadRecommandResult;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Fetches a picture by id and URL into saveLoc. It goes through DataOperate with true, not
        /// through the worker queue like the other picture commands.
        /// </summary>
        public int DownloadPicture(long picId, String picUrl, String saveLoc)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            // 使用信息管理线程调用会导致无法并行下载图片
            PictureRequest request = new PictureRequest();
            request.picId = picId;
            request.picUrl = picUrl;
            request.location = saveLoc;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebDownloadPicture;
            cmd.data = request;
            oldOperator.DataOperate(cmd, true);
            return 0;
        }

        /// <summary>
        /// Queues UploadPictures with no arguments on the worker, as UploadRecordFile does for
        /// UploadRecord.
        /// </summary>
        public int UploadPictures()
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.UploadPictures;
            worker.AddCommand(cmd);
            return 0;
        }

        public int UploadRecordFile()
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.UploadRecord;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Queues a picture review decision (id, operation type, reason) through the two-argument
        /// AddCommand form with true.
        /// </summary>
        public int AuthPicture(String picId, int opType, String reason)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            AuthPictureRequest request = new AuthPictureRequest();
            request.picId = picId;
            request.opType = opType;
            request.reason = reason;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.AuthPicture;
            cmd.data = request;
            worker.AddCommand(cmd, true);
            return 0;
        }

        /// <summary>
        /// Reuses AuthPictureRequest for prescription review. The string business id goes into
        /// picId and the audit id into auditId.
        /// </summary>
        public int AuthElectPres(long auditId, string busiId,int opType, String reason)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            AuthPictureRequest request = new AuthPictureRequest();
            request.auditId = auditId;
            request.picId = busiId;
            request.opType = opType;
            request.reason = reason;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.AuthElectPres;
            cmd.data = request;
            worker.AddCommand(cmd, true);
            return 0;
        }

        /// <summary>
        /// Queues MaskUser with the user id string as data.
        /// </summary>
        public int MaskUser(String userId)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.MaskUser;
            cmd.data = userId;
            worker.AddCommand(cmd);

            return 0;
        }

        /// <summary>
        /// Queues a heartbeat carrying the status. When no status is given, the default -1 is sent
        /// as is.
        /// </summary>
        public int SendHeart(int status = -1)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Heart;
            cmd.data = status;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Queues Leave with the leave type as data. StatusInfoDmn's leave flag is not set here, so
        /// IsLeave stays as it was.
        /// </summary>
        public int Leave(int type)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Leave;
            cmd.data = type;
            worker.AddCommand(cmd);
            return 0;
        }

        public int Back(Object sender = null)
        {
            // Back only queues Back. The leave and pause flags in StatusInfoDmn are not touched
            // here.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Back;
            cmd.sender = sender;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Queues Pause. Unlike Back and Resume, sender has no default and must be passed, possibly
        /// as null.
        /// </summary>
        public int Pause(Object sender)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Pause;
            cmd.sender = sender;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Queues Resume. Neither the pause flags nor isJustResumed are changed here.
        /// </summary>
        public int Resume(Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Resume;
            cmd.sender = sender;
            worker.AddCommand(cmd);
            return 0;
        }

        /// <summary>
        /// Reads the in-talk flag that DisConnect uses to choose between ending the talk and ending
        /// the business.
        /// </summary>
        public bool IsTalk()
        {
            return statusdata.isInTalk;
        }

        /// <summary>
        /// Ends whatever is running with the error end type. A talk goes through StopTalk, which
        /// then follows its own rules for that type. A business with no talk goes straight to
        /// EndBusiness. With neither running, or before init, nothing is queued.
        /// </summary>
        public void DisConnect()
        {
            if (Business.instance == null || !IsInit())
            {
                return;
            }
            if (IsTalk())
            {
                StopTalk((int)ConstParam.PharEndTalkType.error);
            }
            else if (IsInBusiness())
            {
                EndBusiness((int)ConstParam.PharEndTalkType.error);
            }

            return;
        }

        /// <summary>
        /// Reconnecting only queues Reconnect. The flags stay as they are until the worker handles
        /// it.
        /// </summary>
        public void ReConnect()
        {
            if (Business.instance == null || !IsInit())
            {
                return;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Reconnect;
            worker.AddCommand(cmd);
        }

        public int FinallyEnd()
        {
            // Queues FinallyEnd first and keeps its return code, which is returned unchanged after
            // the message step.
            int ret = FinallyEndImp();
            // The window type is computed from the current business state after FinallyEnd has
            // been queued, not from the result of that command.
            var wndType = RALTEVEX.IocFactory.ConsultWndFactory.Instance.GetWndType(BusinessDmn.Instance.busiType.ToString(),
                                BusinessDmn.Instance.secBusinessType.ToString(),
                                DoctorDmn.Instance?.doctorType);
            // A window type of 0 sends no FinallyEnd message. Any other value sends it, even when
            // FinallyEndImp returned 1 because the class was not initialized.
            if (wndType != 0)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "FinallyEnd");
            }
            return ret;
        }

        /// <summary>
        /// Queues FinallyEnd and records input activity. FinallyEnd calls this and adds the
        /// window-message step.
        /// </summary>
        public int FinallyEndImp()
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.FinallyEnd;
            worker.AddCommand(cmd);
            Common.Tools.WindowsApi.SetLastInputTime();
            return 0;
        }

        /// <summary>
        /// Queues RefreshUDP with no data through the two-argument AddCommand form with true.
        /// </summary>
        public int RefreshUDP()
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.RefreshUDP;
            worker.AddCommand(cmd, true);
            return 0;
        }

        // 获取会员用户资料
        public int WebGetMobileUserInfo(String userId)
        {
            // Fetches a member's profile by string id through DataOperate, without a sender. The
            // return is 0 regardless of DataOperate's result.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetMobileUserInfo;
            cmd.data = userId;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 添加会员用户资料
        public int WebAddMobileUserInfo(PhoneUser user, Object sender = null)
        {
            // Uploads a new member profile. The PhoneUser goes as data and the sender is carried
            // on the command unchanged.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadMobileUserInfo;
            cmd.data = user;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 编辑会员用户资料
        public int WebEditMobileUserInfo(PhoneUser user, Object sender = null)
        {
            // Same shape as the add call, but with the modify command type.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebModifyMobileUserInfo;
            cmd.data = user;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }


        #region 新接口会员资料相关接口
        // 获取会员用户资料
        public int WebGetMobileUserInfoById(long userId, Object sender = null)
        {
            // Id-based lookup: takes a long id and a sender and passes true to DataOperate, unlike
            // the string-id WebGetMobileUserInfo.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetMobileUserInfoById;
            cmd.data = userId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd,true);
            return 0;
        }

        /// <summary>
        /// Search by phone with paging; the data is [page, rows, phone].
        /// </summary>
        public int WebGetUsersByPhone(int page, int rows, String phone, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            Object[] arr = new Object[3];
            arr[0] = page;
            arr[1] = rows;
            arr[2] = phone;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetUsersByPhone;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        /// <summary>
        /// Has no init guard, unlike most request methods. The command is dispatched even before
        /// init, and the method returns 0 in every case.
        /// </summary>
        public int WebGetSchedulingList(String startTime, String endTime, Object sender = null)
        {
            Object[] arr = new Object[2];
            arr[0] = startTime;
            arr[1] = endTime;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetSchedulingList;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);
            return 0;
        }

        /// <summary>
        /// Same as WebGetSchedulingList with its own command type, and likewise without an init
        /// guard.
        /// </summary>
        public int WebGetQueryOverTimeList(String startTime, String endTime, Object sender = null)
        {
            Object[] arr = new Object[2];
            arr[0] = startTime;
            arr[1] = endTime;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetQueryOverTimeList;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);
            return 0;
        }

        // 获取签约用户资料
        public int WebGetSignUserInfoById(long userId, Object sender = null)
        {
            // Signed-user profile by id, with DataOperate's second argument true.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetSignUserInfoById;
            cmd.data = userId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);
            return 0;
        }

        // 获取签约用户列表
        public int WebGetSignUserInfo(int page, int rows, int type, String contractCode, Object sender = null)
        {
            // Signed-user list with the data [page, rows, type, contractCode].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            Object[] arr = new Object[4];
            arr[0] = page;
            arr[1] = rows;
            arr[2] = type;
            arr[3] = contractCode;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetSignUserInfo;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        // 获取收藏用户列表
        public int WebGetMyFans(int page, int rows, Object sender = null)
        {
            // Favourite-user list with the data [page, rows].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            Object[] arr = new Object[2];
            arr[0] = page;
            arr[1] = rows;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetMyFans;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        #endregion

        /// <summary>
        /// Store info by string id through DataOperate with true and no sender.
        /// </summary>
        public int WebGetPcStoreInfo(String storeId)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetPcStoreInfo;
            cmd.data = storeId;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 获取最近门店
        public int GetNearByStore()
        {
            // Nearest-store lookup with no data or sender.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetNearByStores;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Store lookup keyed by appKey.
        /// </summary>
        public int GetPhoneUserStore(String appKey, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetPhoneUserStore;
            cmd.data = appKey;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取药品分类
        public int GetDrugCategorys(Object sender = null)
        {
            // Drug categories, with no parameters apart from sender.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.DBGetCategorys;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        // 获取药品列表
        public int GetChainDrugs(long cateId, String searchText, int page, int countPerPage,
                            int click, bool bVirtual, Store store, Object sender, bool IsGroupByNS = false)
        {
            // Packs the search into a GetDrugsRequest. A null store sets storeId and chainId to -1
            // and leaves saleFlag at its default. Returns 1 when not initialized, -1 when
            // DataOperate reports false, and 0 otherwise.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            GetDrugsRequest request = new GetDrugsRequest();
            request.cateId = cateId;
            request.searchText = searchText;
            request.page = page;
            request.countPerPage = countPerPage;
            request.click = click;
            request.bVirtual = bVirtual;
            if (store != null)
            {
                request.storeId = store.storeId;
                request.chainId = store.chainId;
                request.saleFlag = store.saleFlag;
            }
            else
            {
                request.storeId = -1;
                request.chainId = -1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.DBGetDrugs;
            cmd.data = request;
            cmd.sender = sender;
            if (!oldOperator.DataOperate(cmd))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Common herb list with the data [page, countPerPage, bVirtual, store]. The store is
        /// passed whole, possibly null, rather than unpacked as in GetChainDrugs. Returns -1 on a
        /// false DataOperate result.
        /// </summary>
        public int GetCommonHerbs(int page, int countPerPage, bool bVirtual, Store store, Object sender)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] objs = new Object[4];
            objs[0] = page;
            objs[1] = countPerPage;
            objs[2] = bVirtual;
            objs[3] = store;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.DBGetCommonHerb;
            cmd.data = objs;
            cmd.sender = sender;
            if (!oldOperator.DataOperate(cmd))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Common-name matching with the data [keyword, limit], and the keyword also goes into
        /// userdata. Clone on a string returns the same instance. A null keyword throws
        /// NullReferenceException at Clone instead of returning a code.
        /// </summary>
        public int GetMatchedDrugCommonNames(String keyword, int limit, Object sender)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = keyword;
            arr[1] = limit;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.DBGetMatchDrugCommonNames;
            cmd.data = arr;
            cmd.sender = sender;
            cmd.userdata = keyword.Clone();
            if (!oldOperator.DataOperate(cmd))
            {
                return -1;
            }
            return 0;
        }

        // 获取历史业务列表
        public int GetHistoryBusinesses(String startTime, String endTime, int type, int presType, int deductType, int operateType, int page, int countPerPage)
        {
            // History list with the data [startTime, endTime, page, countPerPage, type, presType,
            // deductType, operateType]. The paging values move ahead of the four filters.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[8];
            arr[0] = startTime;
            arr[1] = endTime;
            arr[2] = page;
            arr[3] = countPerPage;
            arr[4] = type;
            arr[5] = presType;
            arr[6] = deductType;
            arr[7] = operateType;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetHistoryBusiness;
            cmd.data = arr;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取会员已审处方列表
        public int WebGetAuditPreses(String startTime, String endTime, int page, int countPerPage) {
            // Reviewed-prescription list with the data [startTime, endTime, page, countPerPage].
            if (Business.instance == null || !IsInit()) {
                return 1;
            }

            Object[] arr = new Object[4];
            arr[0] = startTime;
            arr[1] = endTime;
            arr[2] = page;
            arr[3] = countPerPage;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetAuditPreses;
            cmd.data = arr;
            oldOperator.DataOperate(cmd);

            return 0;
        }


        /// <summary>
        /// PC business detail with the data [busiId, code], through DataOperate with true.
        /// </summary>
        public int GetPcHistoryBusinessDetail(long busiId, String code, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = busiId;
            arr[1] = code;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetPcBusinessDetail;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 获取历史业务详细信息
        public int GetHistoryBusinessDetail(long busiId, Object sender = null)
        {
            // History business detail keyed by id alone, with DataOperate's second argument true.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetHistoryBusinessDetail;
            cmd.data = busiId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Business drug list by id. GetPCBusinessDrugs below differs only in its command type.
        /// </summary>
        public int GetBusinessDrugs(long busiId, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetBusinessDrugs;
            cmd.data = busiId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        public int GetPCBusinessDrugs(long busiId, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetPcBusinessDrugs;
            cmd.data = busiId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Measurement detail by id. GetManualMeasureDetail below sends the same data under
        /// WebGetMeasureDetail2.
        /// </summary>
        public int GetMeasureDetail(long measureId, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetMeasureDetail;
            cmd.data = measureId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        public int GetManualMeasureDetail(long measureId, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetMeasureDetail2;
            cmd.data = measureId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        // 获取历史病例详细信息
        public int GetCaseDetail(long caseId, Object sender = null)
        {
            // Case detail by id.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetCaseDetail;
            cmd.data = caseId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取业务详细信息
        public int GetConsultDetail(long busiId, Object sender = null)
        {
            // Consultation record detail by business id.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetConsultRecordDetail;
            cmd.data = busiId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取历史病历
        public int GetHealthRecords(long userId, String startTime, String type, int rows, int page, Object sender)
        {
            // Health records with the data [userId, startTime, type, rows, page]. rows comes ahead
            // of page, the reverse of most paged calls here.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[5];
            arr[0] = userId;
            arr[1] = startTime;
            arr[2] = type;
            arr[3] = rows;
            arr[4] = page;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetHealthRecord;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取用户标签
        public int GetUserFlags(Object sender = null)
        {
            // User flags, with no data.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetUserFlags;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取常见疾病
        public int GetDiagnosises(Object sender = null)
        {
            // Common diagnoses, with no data.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetDiagnosises;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取用户的健康评估
        public int GetUserHealthAssess(long userId, int page, int rows, Object sender = null)
        {
            // Health assessments with the data [userId, page, rows].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[3];
            arr[0] = userId;
            arr[1] = page;
            arr[2] = rows;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetUserHealthAssess;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取医生推荐
        public int GetDoctorRecommands(long userId, int page, int rows, Object sender = null)
        {
            // Doctor recommendations with the data [userId, page, rows], the same layout as the
            // assessments call.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[3];
            arr[0] = userId;
            arr[1] = page;
            arr[2] = rows;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetDoctorRecommand;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取咨询消息
        public int GetUnreadMessages(String account, int type, int page, int rows, Object sender = null)
        {
            // Unread messages with the data [account, page, rows, type]. type moves from second
            // parameter to last slot. Dispatched with true.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[4];
            arr[0] = account;
            arr[1] = page;
            arr[2] = rows;
            arr[3] = type;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTGetUnreadMessages;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 获取已结束消息
        public int GetEndedMessages(String account, int type, int page, int rows, Object sender = null)
        {
            // Ended messages use the same layout as unread messages, but DataOperate is called
            // without the second argument.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[4];
            arr[0] = account;
            arr[1] = page;
            arr[2] = rows;
            arr[3] = type;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTGetEndedMessages;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取药师预问诊
        public int GetINTQuestion(String account, long busiId, Object sender = null)
        {
            // Pre-consultation questions with the data [account, busiId].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = account;
            arr[1] = busiId;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTGetQuestion;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 获取历史消息
        public int GetHistoryMessages(String account, long busiId, String msgId, int rows, Object sender = null)
        {
            // History messages with the data [account, busiId, msgId, rows].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[4];
            arr[0] = account;
            arr[1] = busiId;
            arr[2] = msgId;
            arr[3] = rows;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTGetHistoryMsgs;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 获取会员备注信息
        public int GetUserRemark(long userId, String account, Object sender = null)
        {
            // Member remark with the data [userId, account].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = userId;
            arr[1] = account;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetUserRemark;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

		public int GetUserDoctorVisitInfos(long userId, long signId, String account, int page, int rows, Object sender = null)
		{
            // Doctor visit records with the data [userId, signId, account, page, rows], in
            // parameter order.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[5];
            arr[0] = userId;
            arr[1] = signId;
            arr[2] = account;
            arr[3] = page;
            arr[4] = rows;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetUserDocVisitInfos;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取配伍禁忌
        public int GetDrugConflicts(List<WebService.Drug> drugArrays, Object sender = null)
        {
            // Drug conflict check; the drug list goes as data as is.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetDrugConflicts;
            cmd.data = drugArrays;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取药品剂量参考
        public int GetDrugDosage(long drugId, int type, int age, int weight, string ftId, long diagId, Object sender = null)
        {
            // Dosage reference with the data [drugId, type, age, weight, ftId, diagId], in
            // parameter order.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[6];
            arr[0] = drugId;
            arr[1] = type;
            arr[2] = age;
            arr[3] = weight;
            arr[4] = ftId;
            arr[5] = diagId;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetDrugDosage;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 获取会员病例信息
        public int GetPcUserCaseInfo(string ftId, Object sender = null)
        {
            // The one request here that maps DataOperate's result into its return value. false
            // gives 1, the same code as the not-initialized case.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetPcUserCaseInfo;
            cmd.data = ftId;
            cmd.sender = sender;
            return oldOperator.DataOperate(cmd) ? 0 : 1;
        }

        // 获取新继续教育课程
        public int GetNewTrainingCount(string account, Object sender = null)
        {
            // New training count for the account, with DataOperate's second argument true.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetNewTrainingCount;
            cmd.data = account;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Evaluation upload in a BusiEvaluationRequest, with the five fields copied one to one.
        /// </summary>
        public int UploadBusiEvaluation(long busiId, int type, String busiType, String rvQuality, String serviceType, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            BusiEvaluationRequest request = new BusiEvaluationRequest();
            request.busiId = busiId;
            request.type = type;
            request.busiType = busiType;
            request.rvQuality = rvQuality;
            request.serviceType = serviceType;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadBusiEvaluation;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }
    
        /// <summary>
        /// Audio and video byte counters and duration for a business. No sender is attached.
        /// </summary>
        public int UploadAvDebugInfo(long busiId, long audioRecvTotal, long videoRecvTotal, 
                                        long audioSendTotal, long videoSendTotal, int duringTime)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            AVDebugInfoRequest request = new AVDebugInfoRequest();
            request.busiId = busiId;
            request.audioRecvTotal = audioRecvTotal;
            request.audioSendTotal = audioSendTotal;
            request.videoRecvTotal = videoRecvTotal;
            request.videoSendTotal = videoSendTotal;
            request.duringTime = duringTime;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadAvDebugInfo;
            cmd.data = request;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Reply text for a business evaluation, in a BusiReplyRequest.
        /// </summary>
        public int UploadBusiReply(long busiId, String reply,Object sender)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            BusiReplyRequest request = new BusiReplyRequest();
            request.busiId = busiId;
            request.reply = reply;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadBusiReply;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Advice upload in a BusiAdviceRequest, with business id and type.
        /// </summary>
        public int UploadBusiAdvice(long busiId, int busiType, String advice, Object sender)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            BusiAdviceRequest request = new BusiAdviceRequest();
            request.busiId = busiId;
            request.busiType = busiType;
            request.advice = advice;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadBusiAdvice;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Symptom upload. The remark is not a parameter; it is read from PatientDmn's inquiry data
        /// at call time, so SetRemark must run first for it to be included.
        /// </summary>
        public int UploadBusiSympton(long busiId, int busiType, String symptonFlag, String sympton,
            Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            BusiSymptonRequest request = new BusiSymptonRequest();
            request.busiId = busiId;
            request.busiType = busiType;
            request.symptonFlag = symptonFlag;
            request.sympton = sympton;
            request.remark = PatientDmn.Instance.inquiryDmnData.Remark;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadBusiSympton;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// User tag upload with the data [userId, tagInfo].
        /// </summary>
        public int UploadUserTagInfo(long userId, String tagInfo, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = userId;
            arr[1] = tagInfo;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadUserTagInfo;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// User remark upload with the data [account, userId, remark, isOpen].
        /// </summary>
        public int UploadUserRemarkInfo(String account, long userId, String remark, int isOpen, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[4];
            arr[0] = account;
            arr[1] = userId;
            arr[2] = remark;
            arr[3] = isOpen;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadUserRemark;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// User info upload reusing BusiSymptonRequest for the customer fields. Its symptom fields
        /// stay at their defaults.
        /// </summary>
        public int UploadUserInfo(long busiId, int busiType, String custName, String custSex, String custAge, int ageMonth, double custWeight, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            BusiSymptonRequest request = new BusiSymptonRequest();
            request.busiId = busiId;
            request.busiType = busiType;
            request.custName = custName;
            request.custAge = custAge;
            request.custSex = custSex;
            request.custAgeMonth = ageMonth;
            request.custWeight = custWeight;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadUserInfo;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// PC user info upload using the same request type, with phone, owner flag, type and
        /// limitPass added.
        /// </summary>
        public int UploadPcUserInfo(long busiId, int busiType, String custName, String custSex, 
                                    String custAge, int ageMonth, double custWeight, 
                                    string phone, int isOwner, int type, int limitPass, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            BusiSymptonRequest request = new BusiSymptonRequest();
            request.busiId = busiId;
            request.busiType = busiType;
            request.custName = custName;
            request.custAge = custAge;
            request.custSex = custSex;
            request.custAgeMonth = ageMonth;
            request.custWeight = custWeight;
            request.type = type;
            request.phone = phone;
            request.isOwner = isOwner;
            request.limitPass = limitPass;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadPcUserInfo;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// PC business log upload. The times go as strings in a PcBusiLogParam, together with the
        /// end type and queue number.
        /// </summary>
        public int UploadPcLogInfo(long busiId, int requestType, string requestTime, string assignTime,
                                         string acceptTime, string endTime, int endType, int queueNumber, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            PcBusiLogParam request = new PcBusiLogParam();
            request.busiId = busiId;
            request.requestType = requestType;
            request.requestTime = requestTime;
            request.assignTime = assignTime;
            request.acceptTime = acceptTime;
            request.endTime = endTime;
            request.endType = endType;
            request.queueNumber = queueNumber;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadPcLogInfo;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }
        
        /// <summary>
        /// Coupon update, with business, user, coupon id and code in a WxCouponParam.
        /// </summary>
        public int UpdateWxCoupon(long busiId, long userId, long couponId, String couponCode, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            WxCouponParam request = new WxCouponParam();
            request.busiId = busiId;
            request.userId = userId;
            request.couponId = couponId;
            request.couponCode = couponCode;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUpdateWxCoupon;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Prescription appeal with the data [busiId, content, pharAcct, pharName].
        /// </summary>
        public int SavePresAppeal(long busiId, String content, String pharAcct, String pharName, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[4];
            arr[0] = busiId;
            arr[1] = content;
            arr[2] = pharAcct;
            arr[3] = pharName;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebSaveAppeal;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Health assessment upload, with fourteen fields copied into a JSHealthAssess one to one.
        /// </summary>
        public int UploadUserHealthAssess(long userId, String doctorAcct, int asmtType, String asmtUnit,
            String indexTag, int indexColor, int indexGrade, String resultTitle, String resultCtnt,
            String detailTitle, String detailCtnt, String createTime, String fullName, String asmtName, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            JSHealthAssess request = new JSHealthAssess();
            request.userId = userId;
            request.doctorAcct = doctorAcct;
            request.asmtType = asmtType;
            request.asmtUnit = asmtUnit;
            request.indexTag = indexTag;
            request.indexColor = indexColor;
            request.indexGrade = indexGrade;
            request.resultTitle = resultTitle;
            request.resultCtnt = resultCtnt;
            request.detailTitle = detailTitle;
            request.detailCtnt = detailCtnt;
            request.createTime = createTime;
            request.fullName = fullName;
            request.asmtName = asmtName;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadUserHealthAssess;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Article recommendation upload in a JSDoctorRecommand.
        /// </summary>
        public int UploadDoctorRecommand(long userId, string titleName, string titlePicUrl,
            string brief, string articleUrl, string articleTag, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            JSDoctorRecommand request = new JSDoctorRecommand();
            request.userId = userId;
            request.titleName = titleName;
            request.titlePicUrl = titlePicUrl;
            request.brief = brief;
            request.articleUrl = articleUrl;
            request.articleTag = articleTag;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadDoctorRecommand;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Health plan upload in a JSHealthPlan, with dates passed as strings.
        /// </summary>
        public int UploadHealthPlan(long userId, String createTime, String startDate,
                                String endDate, int execDays, String planName, String planBrief, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            JSHealthPlan request = new JSHealthPlan();
            request.userId = userId;
            request.createTime = createTime;
            request.startDate = startDate;
            request.endDate = endDate;
            request.execDays = execDays;
            request.planName = planName;
            request.planBrief = planBrief;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadHealthPlan;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Task upload. The caller's JSTaskInfo is sent as is, with true.
        /// </summary>
        public int UploadTaskInfo(JSTaskInfo request, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadTaskInfo;
            cmd.data = request;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Sends a consultation message with the data [busiId, type, account, content, tokenId,
        /// appKey, flegId, timeLong, intStore, channel]. The account is not a parameter; it is read
        /// from DoctorDmn into index 2.
        /// </summary>
        public int SendINTMessage(long busiId, int type, Object content, String tokenId,
                                  String appKey, String flegId, int timeLong,
                                  Store intStore, int channel, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[10];
            arr[0] = busiId;
            arr[1] = type;
            arr[2] = DoctorDmn.Instance.account;
            arr[3] = content;
            arr[4] = tokenId;
            arr[5] = appKey;
            arr[6] = flegId;
            arr[7] = timeLong;
            arr[8] = intStore;
            arr[9] = channel;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTSendMessage;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Deletes a message. Slots 0 to 5 hold [id, busiId, account, tokenId, appKey, flegId],
        /// with the account read from DoctorDmn.
        /// </summary>
        public int DeleteINTMessage(long id, long busiId, String tokenId,
                                  String appKey, String flegId, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[9];
            arr[0] = id;
            arr[1] = busiId;
            arr[2] = DoctorDmn.Instance.account;
            arr[3] = tokenId;
            arr[4] = appKey;
            arr[5] = flegId;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTDeleteDocMessage;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Ends a consultation with the data [busiId, account, tokenId, appKey, flegId, channel].
        /// Here the account is a parameter, and channel moves to the end.
        /// </summary>
        public int EndINTConsult(long busiId, String account, int channel, String tokenId, String appKey, String flegId, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[6];
            arr[0] = busiId;
            arr[1] = account;
            arr[2] = tokenId;
            arr[3] = appKey;
            arr[4] = flegId;
            arr[5] = channel;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTEndConsult;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Evaluation reply with the data [busiId, replyContent, account, tokenId, appKey, flegId],
        /// in parameter order.
        /// </summary>
        public int ReplyINTEvaluation(long busiId, String replyContent, String account, 
            String tokenId, String appKey, String flegId, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[6];
            arr[0] = busiId;
            arr[1] = replyContent;
            arr[2] = account;
            arr[3] = tokenId;
            arr[4] = appKey;
            arr[5] = flegId;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTReplyEvaluation;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);
            return 0;
        }

        /// <summary>
        /// Collected doctor info, with no data or sender.
        /// </summary>
        public int GetDoctorCollectInfo()
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetDruggistInfo;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        /// <summary>
        /// Return visit; the ReVisitParam goes as data.
        /// </summary>
        public int ReturnVisit(WebService.INTConsultWebService.ReVisitParam rvParam, Object sender)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.ReturnVisit;
            cmd.data = rvParam;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Return-visit check with the data [id, type].
        /// </summary>
        public int HasReturnVisit(long id, int type, Object sender)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = id;
            arr[1] = type;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.HasReturnVisit;
            cmd.data = arr; ;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;

        }

        /// <summary>
        /// Return-visit id lookup with the data [account, userId, type].
        /// </summary>
        public int GetReVisitId(String account, long userId, int type, Object sender)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[3];
            arr[0] = account;
            arr[1] = userId;
            arr[2] = type;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.GetReVisitId;
            cmd.data = arr; ;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }


        /// <summary>
        /// Signed-user return-visit check with the data [account, userId].
        /// </summary>
        public int HasRVSignUser(String account, long userId, Object sender)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = account;
            arr[1] = userId;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.HasRVFromSignUserId;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Nearby hospitals with the data [longitude, latitude], longitude first.
        /// </summary>
        public int INTGetNearHos(double longitude, double latitude, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = longitude;
            arr[1] = latitude;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTGetNearHos;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Adding and getting plans both send the caller's request object as is, with true.
        /// </summary>
        public int AddRVPlan(WebService.INTConsultWebService.AddRVPlanReq req, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.AddRVPlan;
            cmd.data = req;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        public int GetRVPlan(WebService.INTConsultWebService.getRVPlanReq req, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.GetRVPlan;
            cmd.data = req;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        //保存诊断结果
        public int INTSaveDiagnose(long busiId, String account, String content, Object sender = null)
        {
            // Diagnosis save with the data [busiId, account, content].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[3];
            arr[0] = busiId;
            arr[1] = account;
            arr[2] = content;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTSaveDiagnose;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        //获取复诊信息
        public int GetUserRevise(String account, long userId, Object sender = null)
        {
            // Revisit info with the data [account, userId].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = account;
            arr[1] = userId;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.GetUserRevise;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        //查询对应的医生会诊药师推荐药品列表
        public int GetDocConsultRcmdDrugs(long busiId, Object sender = null)
        {
            // Recommended drugs for a consultation, keyed by business id.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.GetConsultRcmdDrugs;
            cmd.data = busiId;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        //添加续方信息
        public int AddDocVisitInfo(long userId, DoctorVisit visit, Object sender = null)
        {
            // Adds a visit record with the data [userId, visit].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = userId;
            arr[1] = visit;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadDocVisitInfo;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// 修改续方数据
        /// </summary>
        /// <param name="apotId">id</param>
        /// <param name="userId"></param>
        /// <param name="visit">附方数据</param>
        /// <param name="sender"></param>
        /// <returns></returns>
        public int EidtDocVisitInfo(long apotId, long userId, DoctorVisit visit, Object sender = null)
        {
            // Edits a visit record with the data [apotId, userId, visit], the record id first.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[3];
            arr[0] = apotId;
            arr[1] = userId;
            arr[2] = visit;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebModifyDocVisitInfo;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        /// <summary>
        /// Advice on a visit record with the data [apotId, advice].
        /// </summary>
        public int AddDocVisitAdvice(long apotId, String advice, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = apotId;
            arr[1] = advice;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUploadDocVisitAdvice;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        /// <summary>
        /// Reply to a visit evaluation with the data [id, advice].
        /// </summary>
        public int DocVisitReplyEval(long id, String advice, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = id;
            arr[1] = advice;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.DocVisitReplyEval;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取合同信息
        public int WebGetContracts(Object sender = null)
        {
            // Contracts, with no data.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetContracts;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取文章分类
        public int WebGetArticleTypes(Object sender = null)
        {
            // Article types, with no data.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetArticleTypes;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取文章信息
        public int WebGetArticles(long channelId, String searchText, int page, int rows, Object sender = null)
        {
            // Articles with the data [channelId, searchText, page, rows].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            Object[] arr = new Object[4];
            arr[0] = channelId;
            arr[1] = searchText;
            arr[2] = page;
            arr[3] = rows;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetArticles;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd);
            return 0;
        }

        // 获取关键词药品
        public int WebGetKeywordDrugs(String storeId, List<String> keywords, Object sender = null, Object userdata = null)
        {
            // Keyword drugs. storeId and keywords fill the first two data slots, and the caller's
            // userdata is carried on the command as is.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[4];
            arr[0] = storeId;
            arr[1] = keywords;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetKeywordDrugs;
            cmd.sender = sender;
            cmd.userdata = userdata;
            cmd.data = arr;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 获取第一次匹配关键词药品
        public int WebGetFirstKeywordDrugs(String storeId, List<String> keywords, Object sender = null, Object userdata = null)
        {
            // First-match variant: the same data as WebGetKeywordDrugs in a two-element array,
            // under its own command type.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = storeId;
            arr[1] = keywords;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetFirstKeywordDrugs;
            cmd.sender = sender;
            cmd.userdata = userdata;
            cmd.data = arr;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 获取联合用药
        public int WebGetCoDrugs(long storeId, long initId, Object sender = null)
        {
            // Co-medication drugs with the data [storeId, initId].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = storeId;
            arr[1] = initId;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetCoDrugs;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取历史处方
        public int WebGetPresTemplates(long initId, Object sender=null, Object verify=null) {
            // Prescription templates for initId, with verify carried in userdata.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetPresTemplates;
            cmd.sender = sender;
            cmd.userdata = verify;
            cmd.data = initId;
            oldOperator.DataOperate(cmd,true);

            return 0;
        }

        // 获取当天排班情况
        public int WebGetSchedules(String checkDate, Object sender = null)
        {
            // Schedules for one day, passed in a one-element array rather than as a plain string.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[1];
            arr[0] = checkDate;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetSchedules;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd,true);

            return 0;
        }

        // 获取药品第三方信息
        public int WebGetThirdDrugInfos(long chainId, long storeId, int saleFlage,List<long> drugIds, Object sender = null)
        {
            // Third-party drug info with the data [chainId, storeId, saleFlage, drugIds].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[4];
            arr[0] = chainId;
            arr[1] = storeId;
            arr[2] = saleFlage;
            arr[3] = drugIds;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetDrugInfoForThird;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 增加或者修改排版计划
        public int WebAddOrUpdateSchedules(String account, List<Schedule> schedules, Object sender = null)
        {
            // Schedule add or update with the data [account, schedules].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = account;
            arr[1] = schedules;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebAddSchedule;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 修改密码
        public int WebUpdatePassword(String account, String oldPass, String newPass, Object sender = null)
        {
            // Password change with the data [oldPass, newPass, account]. The account moves from
            // first parameter to last slot.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            Object[] arr = new Object[3];
            arr[0] = oldPass;
            arr[1] = newPass;
            arr[2] = account;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUpdatePassword;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Signing request for a list of business ids.
        /// </summary>
        public int WebApplyForSign(List<long> busiIds, Object sender=null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebApplyForSign;
            cmd.sender = sender;
            cmd.data = busiIds;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Blacklist save, with the user flag as data.
        /// </summary>
        public int WebSaveBlackList(String userFlag, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebSaveBlackList;
            cmd.sender = sender;
            cmd.data = userFlag;
            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 获取预约单.由于预约单是隔段时间刷新,因此只需要启用线程到线程内部队列即可
        public int WebGetAppointments(String endTime, String types,int sourceType, int page, int rows, Object sender = null)
        {
            // Appointments with the data [endTime, types, page, rows, sourceType]; sourceType
            // moves to the end.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[5];
            arr[0] = endTime;
            arr[1] = types;
            arr[2] = page;
            arr[3] = rows;
            arr[4] = sourceType;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetAppointments;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Real-time consultations with the data [startTime, endTime, types, page, rows].
        /// </summary>
        public int WebGetRealConsults(String startTime, String endTime, String types, int page, int rows, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[5];
            arr[0] = startTime;
            arr[1] = endTime;
            arr[2] = types;
            arr[3] = page;
            arr[4] = rows;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetRealConsults;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 查询药师绑定的指纹
        public int WebGetPharFingers(String account, Object sender = null)
        {
            // Fingerprints bound to an account, looked up with true.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetPharFingers;
            cmd.sender = sender;
            cmd.data = account;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 获取配药商信息
        public int WebGetDrugPartners(String keyword, int page, int rows, Object sender = null)
        {
            // Drug partners with the data [keyword, page, rows].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[3];
            arr[0] = keyword;
            arr[1] = page;
            arr[2] = rows;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetDrugPartners;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        // 查询未解析检测报告
        public int WebGetUnAnalyzedReports(String account, int page, int rows, Object sender = null)
        {
            // Unanalysed reports with the data [account, page, rows].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[3];
            arr[0] = account;
            arr[1] = page;
            arr[2] = rows;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetUnAnalyzedReports;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        //获取签约业务
        public int WebGetSignBusinessList(String types, int page, int rows, Object sender = null)
        {
            // Signed businesses with the data [types, page, rows].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[3];
            arr[0] = types;
            arr[1] = page;
            arr[2] = rows;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetSignBusinesses;
            cmd.sender = sender;
            cmd.data = arr;
            oldOperator.DataOperate(cmd, true);

            return 0;
        }

        /// <summary>
        /// Store extra info. Returns 1 before init, -1 when DataOperate reports false, and 0
        /// otherwise.
        /// </summary>
        public int GetStoreExtraInfos(long storeId,Object sender=null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetStoreExtraInfos;
            cmd.sender = sender;
            cmd.data = storeId;
            if (!oldOperator.DataOperate(cmd))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Income info. startTime and endTime fill the first two slots of a four-element array.
        /// Returns -1 on a false DataOperate result.
        /// </summary>
        public int WebDocotorIncomeInfo(String startTime, String endTime, Object sender=null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[4];
            arr[0] = startTime;
            arr[1] = endTime;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetDoctorIncomeInfo;
            cmd.sender = sender;
            cmd.data = arr;

            if (!oldOperator.DataOperate(cmd))
            {
                return -1;
            }
            return 0;
        }

        // 获取到当天的处方量和当月处方量
        public int WebGetCMonthPresCount(Object sender = null)
        {
            // Current-month prescription counts. The data is a one-element array whose slot stays
            // null. Returns -1 on a false DataOperate result.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[1];

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebGetDoctorCurrentMonthPresCount;
            cmd.sender = sender;
            cmd.data = arr;

            if (!oldOperator.DataOperate(cmd))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Group message with the data [users, article, textMessage]. It is queued on the worker
        /// rather than sent through DataOperate like the other web requests.
        /// </summary>
        public int SendGroupMessage(List<PhoneUser> users, ArticleVo article, String textMessage, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[3];
            arr[0] = users;
            arr[1] = article;
            arr[2] = textMessage;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.SendGroupMessage;
            cmd.sender = sender;
            cmd.data = arr;

            worker.AddCommand(cmd);

            return 0;
        }

        //保存视频提醒支付信息
        public void SetPayId(long ticketId, long apptId)
        {
            // Stores the ticket and appointment ids on BusinessDmn. Nothing is sent, and there is
            // no init guard.
            BusinessDmn.Instance.videoPayId = ticketId;
            BusinessDmn.Instance.videoApptId = apptId;
        }

        // 由药师确认支付情况
        public int WebConfirmPay(long busiId, long ticketId, long apptId, 
            int bPay, int sourceType, String code, Object sender = null)
        {
            // Payment confirmation with the data [busiId, ticketId, apptId, bPay, sourceType,
            // code]. The ids stored by SetPayId are not read here; the caller passes them.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[6];
            arr[0] = busiId;
            arr[1] = ticketId;
            arr[2] = apptId;
            arr[3] = bPay;
            arr[4] = sourceType;
            arr[5] = code;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebConfirmPay;
            cmd.sender = sender;
            cmd.data = arr;

            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 手动处理预约时,发送可预约的信息给客户
        public int WebPushUserMessage(String phoneNum,long userId,
             long ticketId, long apptId, int type, Object sender = null)
        {
            // Availability push with the data [phoneNum, userId, ticketId, apptId, type].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[5];
            arr[0] = phoneNum;
            arr[1] = userId;
            arr[2] = ticketId;
            arr[3] = apptId;
            arr[4] = type;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebPushUserMessage;
            cmd.sender = sender;
            cmd.data = arr;

            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 校验在线药品是否都存在
        public int WebCheckIsDrugsExist(long storeId,List<BusinessDrug> drugs,Object sender =null)
        {
            // Drug existence check with the data [storeId, drugs].
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            Object[] arr = new Object[2];
            arr[0] = storeId;
            arr[1] = drugs;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebCheckIsDrugsExiest;
            cmd.sender = sender;
            cmd.data = arr;

            oldOperator.DataOperate(cmd);

            return 0;
        }

        // 查询药师每日必做信息
        public int INTGetDailyMessages(Object sender = null)
        {
            // Daily items for the account read from DoctorDmn at call time.
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTGetDailyMessages;
            cmd.sender = sender;
            cmd.data = DoctorDmn.Instance.account;

            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Adding, editing and deleting daily items each send the message object as data, under
        /// their own command types.
        /// </summary>
        public int INTAddDailyMessages(WebService.INTConsultWebService.DailyMessageVo message, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTAddDailyMessage;
            cmd.sender = sender;
            cmd.data = message;

            cmd.sender = sender;

            oldOperator.DataOperate(cmd);

            return 0;
        }

        public int INTEditDailyMessages(WebService.INTConsultWebService.DailyMessageVo message, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTEditDailyMessage;
            cmd.sender = sender;
            cmd.data = message;

            cmd.sender = sender;

            oldOperator.DataOperate(cmd);

            return 0;
        }

        public int INTDeleteDailyMessages(WebService.INTConsultWebService.DailyMessageVo message, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.INTDeleteDailyMessage;
            cmd.sender = sender;
            cmd.data = message;

            cmd.sender = sender;

            oldOperator.DataOperate(cmd);

            return 0;
        }

        /// <summary>
        /// Starts audio recording directly through the consult SDK, with no init guard. The SDK's
        /// own return code is passed back instead of the 0/1 convention.
        /// </summary>
        public int StartAudioRecord(string audioFile, VolumCallback callback, IntPtr userData)
        {
            return ConsultSDK.PharmacistAudioRecordStart(audioFile, callback, userData);
        }

        /// <summary>
        /// Stops recording the same way, returning the SDK code.
        /// </summary>
        public int StopAudioRecord()
        {
            return ConsultSDK.PharmacistAudioRecordStop();
        }

        /// <summary>
        /// Overtime add; the list goes as data.
        /// </summary>
        public int WebAddOvertime(List<OverTime> overTimeList, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebAddOvertime;
            cmd.data = overTimeList;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;

        }
        /// <summary>
        /// Overtime update with the data [overtimeId, overtimeDate, overtime].
        /// </summary>
        public int WebUpdateOvertime(int  overtimeId, String overtimeDate, int overtime, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            Object[] arr = new Object[3];
            arr[0] = overtimeId;
            arr[1] = overtimeDate;
            arr[2] = overtime;
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebUpdateOvertime;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;

        }

        /// <summary>
        /// Overtime delete sends the list as data, like the add call but under its own command
        /// type.
        /// </summary>
        public int WebDeleteOvertime(List<OverTime> overTimeList, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebDeleteOvertime;
            cmd.data = overTimeList;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);
            return 0;

        }

        /// <summary>
        /// Case picture confirmation with the data [caseId, status, account, remark]. The account
        /// is read from DoctorDmn.
        /// </summary>
        public int ConfirmPcUserCasePic(long caseId, int status, String remark, Object sender = null)
        {
            if (Business.instance == null || !IsInit())
            {
                return 1;
            }
            Object[] arr = new Object[4];
            arr[0] = caseId;
            arr[1] = status;
            arr[2] = DoctorDmn.Instance.account;
            arr[3] = remark;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.WebConfirmPcUserCasePic;
            cmd.data = arr;
            cmd.sender = sender;
            oldOperator.DataOperate(cmd);

            return 0;
        }
    }
}
