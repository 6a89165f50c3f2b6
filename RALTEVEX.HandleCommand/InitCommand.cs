/*
 * Starts the background services once and then runs the legacy Init command. DoWork blocks its
 * thread on an AutoResetEvent until InitPrepareWork has run on the UI thread, then calls
 * OldCmmandExecutor.HandleInit. InitPrepareWork is guarded by StatusInfoDmn.isPreInit, which is
 * set only at its end, so later calls skip the worker, task, SDK and dispatch setup.
 */
using System;
using GalaSoft.MvvmLight.Threading;
using System.Threading;
using Common.Tools;

using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.HandleCommand
{
    public class InitCommand : AbstractCommand
    {
        public void InitPrepareWork()
        {
            // Runs on the UI thread, so the isPreInit check and set do not race with other UI-thread
            // callers. DoWork calls this on the UI thread already, where it runs inline.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (!StatusInfoDmn.Instance.isPreInit)
                {
                    CommandWorker.Instance.StartWorker();
                    Busi.Manager.BusinessWrapper.Start();
                    // 软件启动时，任务开始
                    Tasks.BgTimeTask.TimeTaskManager.Instance.Init();

                    BusinessModule.ConsultSDK.ConsultSdkInit();
                    //fdfs init
                    BusinessModule.FdfsSdk.fdfs_client_init();

                    try
                    {
                        // DispatchServer2 is read as "host:port", and a host that is not an IP
                        // address is resolved through DNS. A failure such as a missing or
                        // non-numeric port is swallowed, so initialization continues without
                        // dispatch server info.
                        string[] dispatchInfo = ConfigHelper.GetXmlConfig("NetConfig.xml", "DispatchServer2").Split(':');
                        if (dispatchInfo.Length < 2)
                            throw new Exception("调度服务配置异常", null);
                        string strDipIp = "";
                        if (!Validate.IsIPAdress(dispatchInfo[0].Trim()))
                        {
                            strDipIp = NetHelper.GetDnsIp(dispatchInfo[0].Trim());
                        }
                        else
                        {
                            strDipIp = dispatchInfo[0].Trim();
                        }
                        BusinessModule.DispatchMonitor.SetDispatchServerInfo(strDipIp, Convert.ToInt32(dispatchInfo[1]));
                    }
                    catch
                    {
                    }

                    //agora init
                    try
                    {
                        // Agora failures are logged and do not stop initialization.
                        var appId = ConfigHelper.GetXmlConfig("AgoraConfig.xml", "AppId");
                        BusinessModule.AgoraSdk.Init(appId);
                        CommandLog.GetLog().WriteLog("AgoraSdk.Init");
                    }
                    catch(Exception e)
                    {
                        CommandLog.GetLog().WriteLog("AgoraSdk.Init failed", e);
                    }

                    // Set even when dispatch or Agora setup failed, so a later call does not
                    // repeat those steps.
                    StatusInfoDmn.Instance.isPreInit = true;
                }
            });
        }

        override protected bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            var waitEvent = new AutoResetEvent(false);
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                InitPrepareWork();
                waitEvent.Set();
            });
            // The event is set only after InitPrepareWork returns, so HandleInit never starts
            // before the preparation has finished.
            waitEvent.WaitOne();

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Init;

            object _respone = null;
            return OldCmmandExecutor.Instance.HandleInit(cmd, ref _respone);
        }
    }
}
