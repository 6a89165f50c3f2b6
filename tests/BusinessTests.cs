using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BusinessModule;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.IocFactory;
using RALTEVEX.Tasks.BgTimeTask;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The program once started (Business.Init, as App does) with a signed-in pharmacist, against
    /// a loopback platform: its background tasks run side by side while the tests watch them.
    /// Like the "NetConfig" tests it rewrites the shipped config, so it runs beside no other test.
    /// </summary>
    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection : ICollectionFixture<StartedProgram> { }

    public sealed class StartedProgram : IDisposable
    {
        public readonly LoopbackServer Server = new LoopbackServer();
        public readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly List<ResultEventArgs> Results = new List<ResultEventArgs>();
        public readonly List<ServerEventArgs> Posted = new List<ServerEventArgs>();
        public readonly List<Dictionary<string, object>> HisPres = new List<Dictionary<string, object>>();
        public readonly List<Action> EndHisBusiness = new List<Action>();
        private readonly List<IDisposable> configs = new List<IDisposable>();
        private readonly UiThreadHisPresWorker hisPresWorker = new UiThreadHisPresWorker();
        private readonly bool wasPreInit, wasInit;

        /// <summary>
        /// Mono's WindowsBase has no Dispatcher.BeginInvoke, by which MvvmLight's DispatcherHelper
        /// hands a command's callback to the WPF thread; here the worker's own thread is that
        /// thread (in place of one an earlier test may have left), so the callback runs on it.
        /// </summary>
        private class UiThreadHisPresWorker : HisPresWorker
        {
            public void Start()
            {
                thThread = new Thread(() => { DispatcherHelper.Reset(); DispatcherHelper.Initialize(); DoWork(); });
                thThread.Start();
            }
        }

        public StartedProgram()
        {
            Server.On("/appm/phar!heart.ft", "{\"resultCode\":\"0\"}")
                  .On("/appm/phar!getDiagList.ft", "{\"resultCode\":\"0\",\"resultObject\":[{\"id\":\"7\",\"code\":\"J00\",\"name\":\"感冒\",\"updateTime\":\"2024-01-01 00:00:00\"}]}")
                  .On("/appm/phar!uploadElectPresPic.ft", "{\"resultCode\":\"0\"}")
                  .On("/appm/phar!uploadOnlineElectPresPic.ft", "{\"resultCode\":\"1\",\"msg\":\"busy\"}")
                  .On("/appm/phar!allocateAuditBusiness", "{\"resultCode\":\"0\",\"resultObject\":{\"busiId\":77,\"storeId\":\"s1\",\"presUrl\":\"http://127.0.0.1/pres/77\",\"code\":\"c77\",\"storeName\":\"一店\"}}")
                  .On("/appm/phar!getNotAnalyzesReport.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"result\":[],\"num\":3}}");
            configs.Add(LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", Server.BaseUrl + "appm/"));
            configs.Add(LoopbackServer.SetConfig("FunctionConfig.xml", "TimeOutInterval", "1"));

            // queued by earlier reviews: a prescription picture, and the address of one uploaded
            // before whose save failed (an online prescription)
            File.Delete(Dir + "diagnosis.json");
            Directory.CreateDirectory(Dir + "TempElectPres");
            File.WriteAllText(Dir + "TempElectPres/0_301.jpg", "pres 301");
            File.WriteAllText(Dir + "TempElectPres/302.json", "{\"busiId\":302,\"busiType\":10,\"fileUrl\":\"http://oss/302.jpg\"}");

            // a program just started, with a pharmacist who is signed in, reviews history
            // prescriptions and analyses reports
            StatusInfoDmn status = StatusInfoDmn.Instance;
            wasPreInit = status.isPreInit;
            wasInit = status.isInit;
            status.isPreInit = false;
            status.isInit = false;
            status.isLogin = true;
            status.isConnect = true;
            status.isPharLeave = status.isPharPause = status.isPharWaitPause = status.isJustResumed = false;
            status.isAssign = status.isInBusiness = status.isInHisBusiness = status.isWaitToEnd = status.isInTalk = false;
            status.lastOnlineBusiOverTime = DateTime.MinValue;
            BusinessDmn.Instance.waitNum = 0;
            DoctorDmn.Instance.account = "doc1";
            DoctorDmn.Instance.doctorType = 0;
            DoctorDmn.Instance.titleId = "2";
            DoctorDmn.Instance.isAnalyzesReport = 1;

            ResultPoster.Instance.ResultCallback += OnResult;
            CommandPoster.Instance.CommandCallback += OnPosted;
            Messenger.Default.Register<Dictionary<string, object>>(this, "ShowHisElectPres", p => { lock (HisPres) { HisPres.Add(p); } });
            Messenger.Default.Register<Action>(this, "EndHisBusiness", a => { lock (EndHisBusiness) { EndHisBusiness.Add(a); } });

            // as App starts the program
            IocManager.Instance.Init();
            TestHost.WaitForUpdaters();
            Business.GetInstance().Init();
            // what the Login command starts once signed in (the history prescription worker on
            // a thread of its own that plays the WPF thread, see UiThreadHisPresWorker)
            Messenger.Default.Send<object>(null, "StartDYReportChecker");
            hisPresWorker.Start();
        }

        private void OnResult(object sender, ResultEventArgs e) { lock (Results) { Results.Add(e); } }

        private void OnPosted(object sender, ServerEventArgs e) { lock (Posted) { Posted.Add(e); } }

        public List<ServerEventArgs> PostedOf(CbCommandType type)
        {
            lock (Posted) { return Posted.Where(p => p.type == type).ToList(); }
        }

        /// <summary>Waits up to the given seconds for the condition.</summary>
        public bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        private static void SetField(object target, Type type, string name, object value)
        {
            type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).SetValue(target, value);
        }

        public void Dispose()
        {
            hisPresWorker.StopWorker();
            Messenger.Default.Send<object>(null, "StopDYReportChecker");
            Business.GetInstance().UnInit();
            // UnInit stops the shared workers for good (a stopped one cannot start again): they are
            // left as a program not yet started has them, for the tests that start them next
            SetField(CommandWorker.Instance, typeof(CommandWorker), "thThread", null);
            SetField(CommandWorker.Instance, typeof(CommandWorker), "isInWork", true);
            SetField(null, typeof(BusinessWrapper), "isWorkerStart", false);
            SetField(TimeTaskManager.Instance, typeof(TimeTaskManager), "heartor", null);
            SetField(TimeTaskManager.Instance, typeof(TimeTaskManager), "fileChecker", null);
            DispatcherHelper.Reset();
            ResultPoster.Instance.ResultCallback -= OnResult;
            CommandPoster.Instance.CommandCallback -= OnPosted;
            Messenger.Default.Unregister(this);
            StatusInfoDmn status = StatusInfoDmn.Instance;
            status.isPreInit = wasPreInit;
            status.isInit = wasInit;
            status.isLogin = false;
            status.isConnect = false;
            status.isInHisBusiness = false;
            DoctorDmn.Instance.isAnalyzesReport = 0;
            DoctorDmn.Instance.titleId = null;
            configs.ForEach(c => c.Dispose());
            Server.Dispose();
            Directory.Delete(Dir + "TempElectPres", true);
            Directory.Delete(Dir + "OssStore", true);
            File.Delete(Dir + "diagnosis.json");
        }
    }

    [Collection("Program")]
    public class BusinessTests
    {
        private readonly StartedProgram program;

        public BusinessTests(StartedProgram program)
        {
            this.program = program;
        }

        [Fact]
        public void InitRunsTheInitCommandAndPostsItsResult()
        {
            Assert.True(program.WaitFor(() => { lock (program.Results) { return program.Results.Any(r => r.type == OpCommandType.Init); } }, 20));
            ResultEventArgs init;
            lock (program.Results) { init = program.Results.First(r => r.type == OpCommandType.Init); }
            Assert.True(init.result, Convert.ToString(init.error));
            Assert.True(StatusInfoDmn.Instance.isInit);
            Assert.True(StatusInfoDmn.Instance.isPreInit);
        }
    }
}
