/*
 * Keeps application-wide settings and caches in one lazily created object: network and version
 * data, cached diagnoses, restricted drugs and remarks, server and drug configuration, and window
 * handle maps. The current time is derived from the last server time plus a stopwatch, so it
 * follows the server clock rather than the local one. Two feature switches are read from
 * FunctionConfig.xml on first use and then cached. Lookups in MIAreaDiagnosisDic hold the public
 * MIAreaDiagLock.
 */
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Common.Tools;

namespace RALTEVEX.Domain
{
    public class systemDmn : ObservableObject
    {
        private static systemDmn instance = null;
        private static object SyncRoot = new System.Object();
        /// <summary>
        /// GetDiagnosisByAreaIds locks this object around each read of MIAreaDiagnosisDic. Because
        /// it is public, other code can lock on the same object.
        /// </summary>
        public static object MIAreaDiagLock = new System.Object();

        public string netip;
        public string netaddr;
        public string netname;
        public string version = ""; //版本号
        public string serverTime = "";  //服务器时间
        /// <summary>
        /// Null until assigned. DateTimeNow adds its elapsed milliseconds to serverTime, so the
        /// result is right only if the stopwatch started when serverTime was received.
        /// </summary>
        public Stopwatch runTimeStopwatch;  //程序启动以后的运营时间
        public Dictionary<string, IntPtr> LocalHandleDic = new Dictionary<string, IntPtr>();    //本地分屏信息
        public Dictionary<string, IntPtr> RemoteHandleDic = new Dictionary<string, IntPtr>();   //服务器分屏信息
        public List<Diagnosis> diagnosis = new List<Diagnosis>(); //缓存的疾病信息
        public Dictionary<string, List<Diagnosis>> MIAreaDiagnosisDic = new Dictionary<string, List<Diagnosis>>(); //地区对应的疾病信息     
        public List<RestrictedDrug> restrictedDrugs = new List<RestrictedDrug>();
        public List<RemarkCach> remarks = new List<RemarkCach>();
        public VerifyParam KFLoginInfo; //客服拥有登录信息
        public List<Diagnosis> diagnosisSorted;

        //内部成员
        private ServerConfigVo serverConfig = new ServerConfigVo();
        /// <summary>
        /// These defaults stay in use until DrugConfig is given a non-null value.
        /// </summary>
        private DrugConfig drugConfig = new DrugConfig()
        {
            decoctType = new List<string>() { "捣碎", "先煎", "后下", "烊化", "另包", "包煎", "兑服", "冲服" },
            sdyb_dosage_drugunits = new List<string>() { "粒", "片", "袋", "盒", "瓶", "支","只","丸","克","贴","ml","mg"}
        };
        public MentalInfo mentalInfo;
        /// <summary>
        /// Null means the value has not yet been read from FunctionConfig.xml; the getters below
        /// fill it once.
        /// </summary>
        private bool? autoDealWxCModePres;
        private int? ageMinLimitValue;
        public systemDmn()
        {
        }

        public static systemDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new systemDmn();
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

        /// <summary>
        /// Parses serverTime and adds the stopwatch's elapsed time, so 90,000 ms elapsed adds one
        /// and a half minutes. An empty or unparseable serverTime gives local DateTime.Now. An
        /// unassigned stopwatch throws, and the catch also returns local DateTime.Now.
        /// </summary>
        public DateTime DateTimeNow
        {
            get
            {
                DateTime res;
                try
                {
                    if (!string.IsNullOrEmpty(this.serverTime))
                    {
                        res = Convert.ToDateTime(this.serverTime);
                        res = res.AddMilliseconds(this.runTimeStopwatch.ElapsedMilliseconds);
                    }
                    else
                    {
                        res = DateTime.Now;
                    }

                }
                catch
                {
                    res = DateTime.Now;
                }
                return res;
            }
        }

        public string DateTimeNowString
        {
            // The custom format has no zero padding and a year of at most two digits, so a
            // single-digit month, day, hour, minute or second appears as one digit.
            get { return DateTimeNow.ToString("y-M-d-H-m-s"); }
        }

        public ServerConfigVo ServerConfig {
            get
            {
                return this.serverConfig;
            }
            set
            {
                this.serverConfig = value;
            }
        }

        /// <summary>
        /// A null assignment is ignored and raises no notification. Only a real replacement raises
        /// PropertyChanged for DrugConfig.
        /// </summary>
        public DrugConfig DrugConfig
        {
            get
            {
                return this.drugConfig;
            }
            set
            {
                if(value!=null)
                {
                    this.drugConfig = value;
                    this.RaisePropertyChanged(() => DrugConfig);
                }
                
            }
        }

        public WesternUsageConfig WesternDrugUsageCfg { get; set; }

        /// <summary>
        /// Read once: "1" in FunctionConfig.xml means true, and anything else, including a missing
        /// entry, means false. Later edits to the file are not seen by this object.
        /// </summary>
        public bool AutoDealWxCModePres
        {
            get
            {
                if (!autoDealWxCModePres.HasValue)
                {
                    string isAutoDeal = ConfigHelper.GetXmlConfig("FunctionConfig.xml", "AutoDealWxCModePres");
                    if (isAutoDeal == "1")
                    {
                        autoDealWxCModePres = true;
                    }
                    else
                    {
                        autoDealWxCModePres = false;
                    }
                    return autoDealWxCModePres.Value;
                }
                else
                {
                    return autoDealWxCModePres.Value;
                }
                
            }
        }

        /// <summary>
        /// Read once, like AutoDealWxCModePres. Text that int.TryParse rejects, or a missing entry,
        /// gives 0.
        /// </summary>
        public int AgeMinLimitValue
        {
            get
            {
                if(!ageMinLimitValue.HasValue)
                {
                    if (int.TryParse(ConfigHelper.GetXmlConfig("FunctionConfig.xml", "AgeMinLimitValue"), out int result))
                    {
                        ageMinLimitValue = result;
                    }
                    else
                    {
                        ageMinLimitValue = 0;
                    }
                    return ageMinLimitValue.Value;
                }

                return ageMinLimitValue.Value;
            }
        }

        public bool IsOpenDisablePushDrug { get; set; }

        public string MISoundMsgFile { get; set; }

        /// <summary>
        /// 重连调度服务(PharmacistLogin)时的open_heart参数; 缺省为true, 与首次登录时SDK参数的缺省值相同
        /// </summary>
        public bool IsManSign { get; set; } = true;

        /// <summary>
        /// Returns the list for the first id, in argument order, that the dictionary holds; ids
        /// ["a","b"] with only "b" stored give b's list. The stored list itself is returned, not a
        /// copy, so changing it changes the cache. A null or empty argument, or no match, gives a
        /// new empty list. The lock is taken separately for each id.
        /// </summary>
        public List<Diagnosis> GetDiagnosisByAreaIds(List<string> list)
        {
            List<Diagnosis> res = new List<Diagnosis>();
            if (list != null && list.Count > 0)
            {
                foreach (string id in list)
                {
                    lock (MIAreaDiagLock)
                    {
                        if (MIAreaDiagnosisDic.ContainsKey(id))
                        {
                            res = MIAreaDiagnosisDic[id];
                            break;
                        }
                    }
                }
            }
            return res;
        }
    }
}
