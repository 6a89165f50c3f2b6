/*
 * Runs the client's background timer threads: a heartbeat loop, a worker that pulls unreviewed
 * prescriptions, and a location-timeout check, all driven by the TimeTaskManager singleton. Each
 * worker owns one thread, a run flag and an AutoResetEvent. The loop sleeps on the event, so Stop
 * can clear the flag, Set the event to cut the wait short, and then Join. The loops do not pass
 * data to each other; they read and write the shared StatusInfoDmn, BusinessDmn and StoreDmn
 * singletons, and they act by posting commands through CommandPoster or sending Messenger
 * messages.
 */
using Common.Tools;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Common;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Threading;

namespace RALTEVEX.Tasks.BgTimeTask
{
    /// <summary>
    /// Runs a one-second loop thread that sends heartbeats, reconnects, ends stale sessions and
    /// posts NotHere after idle time.
    /// </summary>
    public class Heartor
    {
        protected Thread thHeartThread;
        private bool bHeart = true;
        /// <summary>
        /// Doubles as the loop's one-second sleep; StopHeart sets it so the thread wakes at once
        /// instead of finishing its wait.
        /// </summary>
        private AutoResetEvent autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// The idle check multiplies this by 60*1000, so the default of 20 gives a threshold of
        /// 1,200,000.
        /// </summary>
        private int nOut = 20;//代表20分钟

        public void StartHeart()
        {
            try
            {
                //读取配置文件

                try
                {
                    // A missing entry or non-numeric text throws into the empty catch below, which
                    // leaves the previous nOut in place.
                    string time = ConfigHelper.GetXmlConfig("FunctionConfig.xml", "TimeOutInterval");
                    nOut = Convert.ToInt32(time);
                }
                catch
                {

                }
                // Only the first call creates the thread; later calls only reread the timeout.
                if (thHeartThread == null)
                {
                    thHeartThread = new Thread(DoHeart);
                    thHeartThread.Start();
                }
            }
            catch (Exception err)
            {
                BusinessLog.GetLog().WriteLog("启动心跳线程失败", err.Message);
            }

        }

        public void StopHeart()
        {
            try
            {
                // The flag is cleared before the event is set, so the woken loop sees false on its
                // next check and exits; Join then blocks the caller until DoHeart returns.
                bHeart = false;
                autoEvent.Set();
                thHeartThread.Join();
            }
            catch (Exception err)
            {
                BusinessLog.GetLog().WriteLog("停止心跳线程失败", err);
            }

        }

        public void DoHeart()
        {
            // tmp counts one-second passes, and the block below runs when it exceeds 60, on the
            // 61st pass, then resets to 0. The heartbeat, reconnect and resume steps therefore run
            // about once a minute, while the end and idle checks run on every pass.
            int tmp = 0;
            while (bHeart)
            {
                try
                {
                    tmp++;
                    if (tmp > 60) //60秒一次
                    {
                        tmp = 0;

                        //检查登录状态
                        if (StatusInfoDmn.Instance.isLogin
                            && StatusInfoDmn.Instance.isConnect
                            && !StatusInfoDmn.Instance.isPharLeave
                            && !StatusInfoDmn.Instance.isPharPause)
                        {
                            // A heartbeat goes out only while logged in and connected, and neither
                            // on leave nor paused.
                            CommandWorker.Instance.SendHeart(-1);
                        }

                        //指定方式 重连处理
                        if (!StatusInfoDmn.Instance.isLogin || !StatusInfoDmn.Instance.isConnect)
                        {
                            UserLog.GetLog().WriteLog("DoHeart", "CommandWorker.Instance.ReConnect()");
                            // The reconnect attempt repeats each minute for as long as either flag
                            // stays false.
                            CommandWorker.Instance.ReConnect();
                        }

                        //刚恢复，检测是否已经设置了恢复
                        if (!StatusInfoDmn.Instance.isPharWaitPause
                            && !StatusInfoDmn.Instance.isPharPause
                            && StatusInfoDmn.Instance.isJustResumed)
                        {
                            UserLog.GetLog().WriteLog("DoHeart", $"ConsultSDK.PharmacistPauseService(false)");
                            // isJustResumed is cleared only when the SDK returns 0, so any other
                            // return makes the call repeat on the next minute.
                            if (BusinessModule.ConsultSDK.PharmacistPauseService(false) == 0)
                            {
                                StatusInfoDmn.Instance.isJustResumed = false;
                            }
                        }
                    }
                    


                    //结束检测
                    if( StatusInfoDmn.Instance.isWaitToEnd)
                    {
                        // Finalization waits until more than 300 seconds have passed since
                        // busiEndTime, and the current info is saved before FinallyEnd runs.
                        if ((DateTime.Now - BusinessDmn.Instance.busiEndTime).TotalSeconds > 300)
                        {
                            //执行终结操作
                            CommandPoster.Instance.PostCommand(CbCommandType.SaveCurrentInfo, null);
                            CommandWorker.Instance.FinallyEnd();
                        }
                    }

                    // Idle handling applies only when logged in and not assigned, and only outside
                    // a business or inside a prescription pre-review.
                    if (StatusInfoDmn.Instance.isLogin && !StatusInfoDmn.Instance.isAssign)
                    {
                        if (!StatusInfoDmn.Instance.isInBusiness || StatusInfoDmn.Instance.isInHisBusiness)
                        {
                            //检测闲置时间，实施挂起操作,
                            if (!StatusInfoDmn.Instance.isPharLeave
                                && !StatusInfoDmn.Instance.isWaitToEnd
                                && (WindowsApi.GetLastInputTime() > nOut * 60 * 1000))
                            {
                                // While a prescription pre-review is open, NotHere is wrapped in
                                // an action sent on "EndHisBusiness" so the receiver can close
                                // that review before the leave is posted.
                                if (StatusInfoDmn.Instance.isInHisBusiness) //在处方预审核状态
                                {
                                    Messenger.Default.Send<Action>(() =>
                                    {
                                        CommandPoster.Instance.PostCommand(CbCommandType.NotHere, null);
                                    }, "EndHisBusiness");
                                }
                                else
                                {
                                    CommandPoster.Instance.PostCommand(CbCommandType.NotHere, null);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                // Any exception in the pass is swallowed, so the loop keeps running; this wait
                // returns early when StopHeart sets the event.
                autoEvent.WaitOne(1000);
            }
        }
    }

    /// <summary>
    /// Asks the web service for an unreviewed prescription whenever the user is free, and sends it
    /// on "ShowHisElectPres" once SetDealHisPres succeeds. The pause between rounds, waitTime,
    /// adapts: 2 seconds while the user is not eligible, 6 after a successful claim, and 30 when
    /// nothing is pending or the claim fails.
    /// </summary>
    public class HisPresWorker
    {
        protected Thread thThread;
        private bool isInWork = true;
        private AutoResetEvent autoEvent = new AutoResetEvent(false);
        private int waitTime = 30;
        public void StartWorker()
        {
            try
            {
                // The thread starts only when IsOpenHisPres is true; otherwise thThread stays null
                // and StopWorker does nothing.
                if (DoctorDmn.Instance.IsOpenHisPres && thThread == null)
                {
                    thThread = new Thread(DoWork);
                    thThread.Start();
                    PelveNo.Instance.WriteLog("HisPresWorker 线程启动", PelveNoTypeEnum.None);
                }
            }
            catch (Exception err)
            {
                BusinessLog.GetLog().WriteLog("启动 处理未审核处方线程失败", err.Message);
            }
        }

        public void StopWorker()
        {
            try
            {
                if (thThread != null)
                {
                    // The flag is cleared before Set, so the woken loop, including the 50 ms inner
                    // poll, returns instead of starting another round.
                    isInWork = false;
                    autoEvent.Set();
                    if (thThread.IsAlive)
                    {
                        thThread.Join();
                    }
                    PelveNo.Instance.WriteLog("HisPresWorker 线程停止", PelveNoTypeEnum.None);
                }
            }
            catch (Exception err)
            {
                BusinessLog.GetLog().WriteLog("停止 处理未审核处方线程失败", err);
            }
        }
        /// <summary>
        /// Returns true only when every listed condition holds and more than 60 seconds have passed
        /// since lastOnlineBusiOverTime. For example, a business that ended 45 seconds ago yields
        /// false, and DoWork checks again in 2 seconds.
        /// </summary>
        public bool IsCanSetHisPresState()
        {
            if (BusinessDmn.Instance.waitNum == 0 //没有在等待的呼叫
                && !StatusInfoDmn.Instance.IsInBusiness //不表示忙碌 (因为在会话保留中还有把这个变量为 true)
                && StatusInfoDmn.Instance.isLogin //在登录状态
                && !StatusInfoDmn.Instance.isInHisBusiness  //不是在历史业务处理中
                && !StatusInfoDmn.Instance.isWaitToEnd  //不是等待结束
                && !StatusInfoDmn.Instance.isPharLeave //不是已经离开
                && !StatusInfoDmn.Instance.isPharPause //不是在休息状态
                && !StatusInfoDmn.Instance.isPharWaitPause//不是在申请休息状态
                )
            {
                //结束一个业务60秒后才能进行拉取未审核处方
                if (DateTime.Now.Subtract(StatusInfoDmn.Instance.lastOnlineBusiOverTime).TotalSeconds > 60)
                {
                    return true;
                }
            }
            return false;
        }
        public void  DoWork()
        {
            // The first round starts only after an initial 30-second wait, or earlier if
            // StopWorker sets the event.
            autoEvent.WaitOne(1000*waitTime);
            while (isInWork)
            {
                try
                {
                    if (IsCanSetHisPresState())
                    {
                        UserLog.GetLog().WriteLog("HisPresWorker", "DoWork");
                        //分配未审核处方业务
                        long busiId = 0;
                        string storeId = "";
                        string presUrl = "";
                        string code = "";
                        string storeName = "";
                        // All five values come back through ref parameters; an empty presUrl is
                        // taken to mean nothing was allocated.
                        BusinessModule.WebService.APPMWebService.GetInstance().AllocateAuditBusiness(ref busiId, ref storeId, ref presUrl, ref code, ref storeName);
                        Dictionary<string, object> paras = new Dictionary<string, object>();
                        paras.Add("busiId", busiId);
                        paras.Add("storeId", storeId);
                        paras.Add("presUrl", presUrl);
                        paras.Add("code", code);
                        paras.Add("storeName", storeName);

                        if (!string.IsNullOrEmpty(presUrl))
                        {
                            bool isExecuteOver = false;
                            // The callback reports through the captured isExecuteOver, which the
                            // loop below polls. On success it sets isInHisBusiness, which also
                            // makes IsCanSetHisPresState false until that flag is cleared
                            // elsewhere.
                            BusinessWrapper.SyncExecute("SetDealHisPres", null, (rsp, result, error) =>
                            {
                                if (result) // 成功了
                                {
                                    waitTime = 6;
                                    StatusInfoDmn.Instance.isInHisBusiness = true;
                                    PelveNo.Instance.WriteLog($"HisPresWorker 推送未审核处方业务，presUrl={presUrl}", PelveNoTypeEnum.None);
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Dictionary<string, object>>(paras, "ShowHisElectPres"); 
                                }
                                else
                                {
                                    waitTime = 30;
                                }
                                isExecuteOver = true;
                            });

                            // Polls every 50 ms until the callback has run and the user is
                            // eligible again, so no new prescription is requested while the
                            // previous one is still in review. A stop request returns from DoWork
                            // without touching the state.
                            while (!IsCanSetHisPresState() //过程中有其他状态变动
                                    || !isExecuteOver) //动作执行结束
                            {
                                //中间有停止或者其他状态变化
                                if (!isInWork)
                                {
                                    //立即退出，并且不改变当前状态
                                    return;
                                }
                                autoEvent.WaitOne(50);
                            }
                        }
                        else
                        {
                            waitTime = 30; //没有未审核的记录
                        }
                    }
                    else
                    {
                        waitTime = 2;//短时间检测
                    }
                }
                catch
                {

                }
                // Sleeps for whatever waitTime this round chose; StopWorker's Set cuts the wait
                // short.
                autoEvent.WaitOne(1000 * waitTime);

            }

        }
    }

    /// <summary>
    /// Watches for a store to be assigned after StartCheck. If an app business still has no store
    /// 30 seconds after the start, it clears the phone coordinates, posts UserPositonTimeOut and
    /// queries a nearby store, then ends its loop.
    /// </summary>
    public class LocationChecker
    {
        protected Thread thCheckThread;
        private bool bCheck = true;
        private AutoResetEvent autoEvent = new AutoResetEvent(false);
        private DateTime startTime = DateTime.Now;

        public void StartCheck()
        {
            //获取当前时间
            
            try
            {
                // startTime is reset here, so the 30-second window counts from this call and not
                // from construction.
                startTime = DateTime.Now;
                if (thCheckThread == null)
                {
                    thCheckThread = new Thread(DoCheck);
                    thCheckThread.Start();
                }
            }
            catch (Exception err)
            {
                BusinessLog.GetLog().WriteLog("启动位置检测线程失败", err);
            }

        }

        /// <summary>
        /// Reports false once DoCheck has left its loop, which happens after a store ID of 0 or
        /// more appears, after the timeout fallback, after an exception, or after StopCheck.
        /// </summary>
        public bool IsWork()
        {
            if (thCheckThread != null && thCheckThread.IsAlive)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void StopCheck()
        {
            try
            {
                bCheck = false;
                autoEvent.Set();
                thCheckThread.Join();
            }
            catch (Exception err)
            {
                BusinessLog.GetLog().WriteLog("停止心跳线程失败", err);
            }

        }

        public void DoCheck()
        {
            //1秒检测一次
            while (bCheck)
            {
                try
                {
                    // A store ID of 0 or above counts as assigned; a negative ID means none yet,
                    // and the check repeats each second.
                    if (StoreDmn.Instance.ID >= 0)//已经拿到了药店，结束
                    {
                        break;
                    }

                    var time = DateTime.Now - startTime;

                    //如果服务比较忙，必须在指定时间立即分配一个默认药店
                    if (BusinessDmn.Instance.IsAppBusiness()
                        && time.TotalSeconds >= 30     //30秒之后
                        && StoreDmn.Instance.ID < 0)   //业务状态，还没有拿到药店，每秒检测一次
                    {
                        //获取一个默认药店
                        UserDmn.Instance.PhoneSpecialData.Latitude = "";
                        UserDmn.Instance.PhoneSpecialData.Longitude = "";
                        //直接赋值经纬度为默认值
                        CommandPoster.Instance.PostCommand(CbCommandType.UserPositonTimeOut, null);
                        //查询得到配置文件默认药店。
                        OldDataOperator.Instance.GetNearByStore();

                        break;

                    }
                }
                catch (Exception err)
                {
                    // An exception is logged and ends the thread instead of retrying.
                    BusinessLog.GetLog().WriteLog("定位超时获取默认药店失败", err);
                    break;
                }

                autoEvent.WaitOne(1000);
            }
        }
    }

    //任务管理器
    public class TimeTaskManager
    {
        protected FileChecker fileChecker;
        protected Heartor heartor;
        protected LocationChecker locCheck;
        protected DYReportChecker reportChecker;
        protected HisPresWorker hisPresWorker;

        public FileChecker FileChecker { get { return fileChecker; } }
        private static TimeTaskManager instance;
        public static TimeTaskManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // CompareExchange stores the new object only if instance is still null, so
                    // callers that race here all return the one object that was stored.
                    System.Threading.Interlocked.CompareExchange(ref instance, new TimeTaskManager(), null);
                }
                return instance;
            }
        }

        // 禁用构造方法,防止外部调用
        private TimeTaskManager()
        {
            // The optional workers start and stop on these Messenger tokens, and the finalizer
            // unregisters the same handlers.
            Messenger.Default.Register<object>(this, "StartHisPresChecker", StartHisPresChecker);
            Messenger.Default.Register<object>(this, "StopHisPresChecker", StopHisPresChecker);


            Messenger.Default.Register<object>(this, "StartDYReportChecker", StartDYReportChecker);
            Messenger.Default.Register<object>(this, "StopDYReportChecker", StopDYReportChecker);
            

            Messenger.Default.Register<object>(this, "StartLocationChecker", OnStartLocationChecker);
            Messenger.Default.Register<object>(this, "StopLocationChecker", OnStopLocationChecker);
        }

        ~TimeTaskManager()
        {
            Messenger.Default.Unregister<object>(this, "StartHisPresChecker", StartHisPresChecker);
            Messenger.Default.Unregister<object>(this, "StopHisPresChecker", StopHisPresChecker);


            Messenger.Default.Unregister<object>(this, "StartDYReportChecker", StartDYReportChecker);
            Messenger.Default.Unregister<object>(this, "StopDYReportChecker", StopDYReportChecker);
            

            Messenger.Default.Unregister<object>(this, "StartLocationChecker", OnStartLocationChecker);
            Messenger.Default.Unregister<object>(this, "StopLocationChecker", OnStopLocationChecker);
        }

        /// <summary>
        /// Only the heartbeat and file checker start here; the prescription, report and location
        /// workers wait for their messages.
        /// </summary>
        public void Init()
        {
            if (heartor == null)
            {
                heartor = new Heartor();
            }

            if (fileChecker == null)
            {
                fileChecker = new FileChecker();
            }

            heartor.StartHeart();
            fileChecker.StartCheck();
        }
        /// <summary>
        /// Stops each worker that exists; the Heartor, HisPresWorker and LocationChecker stops
        /// block until their threads join. Only heartor and fileChecker stay referenced afterwards,
        /// while the other three fields stay set until their Stop messages clear them.
        /// </summary>
        public void UnInit()
        {
            if (heartor != null)
            {
                heartor.StopHeart();
            }
            if (fileChecker != null)
            {
                fileChecker.StopCheck();
            }
            if (hisPresWorker != null)
            {
                hisPresWorker.StopWorker();
            }
            if (reportChecker != null)
            {
                reportChecker.StopCheck();
            }
            if (locCheck != null)
            {
                locCheck.StopCheck();
            }
        }

        public void StartHisPresChecker(object obj = null)
        {
            // Repeated starts do nothing while a worker exists; StopHisPresChecker clears the
            // field, so a later start creates a fresh worker and thread.
            if (hisPresWorker == null)
            {
                hisPresWorker = new HisPresWorker();
                hisPresWorker.StartWorker();
            }
        }
        public void StopHisPresChecker(object obj = null)
        {
            if (hisPresWorker != null)
            {
                hisPresWorker.StopWorker();
                hisPresWorker = null;
            }
        }

        public void StartDYReportChecker(object obj = null)
        {
            // Same pattern as the prescription worker: a second start is ignored until
            // StopDYReportChecker has cleared the field.
            if (reportChecker == null)
            {
                reportChecker = new DYReportChecker();
                reportChecker.StartCheck();
            }
        }

        public void StopDYReportChecker(object obj = null)
        {
            if (reportChecker != null)
            {
                reportChecker.StopCheck();
                reportChecker = null;
            }
        }


        //开始检测
        public void OnStartLocationChecker(object obj = null)
        {
            // A running checker is stopped first, and a new one always replaces it, which restarts
            // the 30-second window.
            if (locCheck != null && locCheck.IsWork())
            {
                locCheck.StopCheck();
            }

            locCheck = new LocationChecker();
            locCheck.StartCheck();
        }

        //停止检测
        public void OnStopLocationChecker(object obj = null)
        {
            // Only a running checker is stopped and released; one whose loop has already ended
            // stays referenced until the next start replaces it.
            if (locCheck != null && locCheck.IsWork())
            {
                locCheck.StopCheck();
                locCheck = null;
            }
        }
    }

}
