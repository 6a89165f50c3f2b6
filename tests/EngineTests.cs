using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using BusinessModule;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.IocFactory;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// Has the command worker running for the engine tests, as the program keeps it from Init on.
    /// It is left running for later tests; its thread is made a background one so that the test
    /// process can end.
    /// </summary>
    public sealed class EngineWorker : IDisposable
    {
        private const BindingFlags Field = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly bool wasInit = StatusInfoDmn.Instance.isInit;

        public EngineWorker()
        {
            StatusInfoDmn.Instance.isInit = true;
            FieldInfo threadField = typeof(CommandWorker).GetField("thThread", Field);
            Thread thread = (Thread)threadField.GetValue(CommandWorker.Instance);
            if (thread == null || !thread.IsAlive)
            {
                // a worker stopped by an earlier test is set back to unstarted first
                threadField.SetValue(CommandWorker.Instance, null);
                typeof(CommandWorker).GetField("isInWork", Field).SetValue(CommandWorker.Instance, true);
                CommandWorker.Instance.StartWorker();
                ((Thread)threadField.GetValue(CommandWorker.Instance)).IsBackground = true;
            }
        }

        public void Dispose()
        {
            // let queued commands run now, not against a later test's server
            System.Collections.ICollection queue = (System.Collections.ICollection)typeof(CommandWorker).GetField("commandQueue", Field).GetValue(CommandWorker.Instance);
            SpinWait.SpinUntil(() => queue.Count == 0, 10000);
            StatusInfoDmn.Instance.isInit = wasInit;
        }
    }

    /// <summary>
    /// The command engine as the program joins it: commands queued on CommandWorker run in
    /// OldCmmandExecutor / OldDataOperator and come back through ResultPoster; dispatch-server events
    /// reach ServerCommandHandler through the DataCallBack2 the program hands to the SDK and come
    /// out of CommandPoster. The consultation platform is a loopback server.
    /// </summary>
    [Collection("NetConfig")]
    public class EngineTests : IClassFixture<EngineWorker>
    {
        private const string Ok = "{\"resultCode\":\"0\",\"resultObject\":{}}";

        private static ResultEventArgs WaitResult(OpCommandType type, Action start)
        {
            ResultEventArgs got = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            EventHandler<ResultEventArgs> handler = (s, e) => { if (e.type == type) { got = e; done.Set(); } };
            ResultPoster.Instance.ResultCallback += handler;
            try
            {
                start();
                Assert.True(done.Wait(20000), type + " posted no result");
                return got;
            }
            finally
            {
                ResultPoster.Instance.ResultCallback -= handler;
            }
        }

        private static ServerEventArgs WaitNotice(CbCommandType type, Action start)
        {
            ServerEventArgs got = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            EventHandler<ServerEventArgs> handler = (s, e) => { if (e.type == type) { got = e; done.Set(); } };
            CommandPoster.Instance.CommandCallback += handler;
            try
            {
                start();
                Assert.True(done.Wait(20000), type + " was not raised");
                return got;
            }
            finally
            {
                CommandPoster.Instance.CommandCallback -= handler;
            }
        }

        private static void WaitRequest(LoopbackServer server, string path)
        {
            for (int i = 0; i < 200 && !server.Requests.Any(r => r.Path == path); i++)
            {
                Thread.Sleep(50);
            }
            Assert.Contains(server.Requests, r => r.Path == path);
        }

        /// <summary>The callback OldCmmandExecutor.HandleInit gives the dispatch SDK, made the same way.</summary>
        private static void RaiseDispatchEvent(int cmd, int intvalue, string str)
        {
            Type handlerType = typeof(CommandWorker).Assembly.GetType("RALTEVEX.Busi.Manager.ServerCommandHandler");
            object handler = handlerType.GetProperty("Instance").GetValue(null, null);
            DataCallBack2 callback = (DataCallBack2)Delegate.CreateDelegate(typeof(DataCallBack2), handler, "DisaptcherServerHandleFunc");
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length + 1);
            try
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                callback(cmd, intvalue, buffer, bytes.Length, IntPtr.Zero, 0, IntPtr.Zero);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        [Fact]
        public void LoginQueuedOnWorkerLogsInAtAppmAndDispatchAndPostsLoginResult()
        {
            using (LoopbackServer server = new LoopbackServer())
            using (LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"))
            {
                server.On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"loginId\":\"tok-9\",\"account\":\"doc9\",\"fullName\":\"张药师\"}}")
                      .On("/appm/phar!getServiceUrl", Ok)
                      .On("/appm/phar!getDoctorPermissionList", "{\"resultCode\":\"0\",\"result\":[]}");
                try
                {
                    // as Business.Login queues it
                    OldCommand cmd = new OldCommand { type = OpCommandType.Login, data = new PharmacistLoginRequest { account = "doc9", password = "pw", version = "2.0" } };
                    ResultEventArgs e = WaitResult(OpCommandType.Login, () => Assert.True(CommandWorker.Instance.AddCommand(cmd)));
                    Assert.True(e.result, e.error?.ToString());
                    Assert.Null(e.error);
                    Assert.Equal("doc9", DoctorDmn.Instance.account);
                    Assert.Equal("张药师", DoctorDmn.Instance.fullName);
                    Assert.True(StatusInfoDmn.Instance.isLogin);   // the dispatch login (stand-in) succeeded
                    Assert.Contains("\"password\":\"pw\"", server.Requests.First(r => r.Path == "/appm/phar!pharLogin.ft").Text);
                    Assert.Contains("tok-9", server.Requests.First(r => r.Path == "/appm/phar!getServiceUrl").Text);

                    // a refused account: the server's code becomes the message, no dispatch login
                    StatusInfoDmn.Instance.isLogin = false;
                    server.On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"-2\",\"msg\":\"x\"}");
                    cmd = new OldCommand { type = OpCommandType.Login, data = new PharmacistLoginRequest { account = "doc9", password = "bad" } };
                    e = WaitResult(OpCommandType.Login, () => Assert.True(CommandWorker.Instance.AddCommand(cmd)));
                    Assert.False(e.result);
                    Assert.Equal("用户名或密码错误", e.error.Message);
                    Assert.False(StatusInfoDmn.Instance.isLogin);

                    // a login without a request is refused before any server is asked
                    int asked = server.Requests.Count;
                    e = WaitResult(OpCommandType.Login, () => Assert.True(CommandWorker.Instance.AddCommand(new OldCommand { type = OpCommandType.Login })));
                    Assert.Equal("登录参数异常", e.error.Message);
                    Assert.Equal(asked, server.Requests.Count);
                }
                finally
                {
                    System.IO.File.Delete(AppDomain.CurrentDomain.BaseDirectory + "doctor.json");
                }
            }
        }

        [Fact]
        public void DataOperatorPostsMonthPresCountAndServerRefusal()
        {
            using (LoopbackServer server = new LoopbackServer())
            using (LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"))
            {
                server.On("/appm/phar!getAuditPresCount", "{\"resultCode\":\"0\",\"resultObject\":{\"quickPresNotAuditCount\":4,\"quickPresAuditYesCount\":7}}");
                object sender = new object();
                // as Business.WebGetCMonthPresCount queues it
                OldCommand cmd = new OldCommand { type = OpCommandType.WebGetDoctorCurrentMonthPresCount, data = new object[1], sender = sender };
                ResultEventArgs e = WaitResult(cmd.type, () => Assert.True(OldDataOperator.Instance.DataOperate(cmd)));
                Assert.True(e.result);
                Assert.Same(sender, e.sender);
                Assert.Equal(7, ((RALTEVEX.Domain.WebService.CurrentMonthPresInfo)e.data).quickPresAuditYesCount);

                // the first stays in flight until just after its result is posted: the same type is dropped till then
                server.On("/appm/phar!getAuditPresCount", "{\"resultCode\":\"-1\"}");
                cmd = new OldCommand { type = OpCommandType.WebGetDoctorCurrentMonthPresCount, data = new object[1] };
                e = WaitResult(cmd.type, () => Assert.True(SpinWait.SpinUntil(() => OldDataOperator.Instance.DataOperate(cmd), 5000)));
                Assert.False(e.result);
                Assert.StartsWith("获取医生当月处方数量信息失败:", e.error.Message);
                Assert.Null(e.data);
            }
        }

        [Fact]
        public void DispatchAssignmentBecomesNewTaskAndLogoutEventForcesExit()
        {
            using (LoopbackServer server = new LoopbackServer())
            using (LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"))
            {
                server.On("/appm/phar!heart.ft", Ok).On("/appm/phar!pharLogout.ft", Ok);
                StatusInfoDmn.Instance.isPharPause = false;
                StatusInfoDmn.Instance.isPharWaitPause = false;
                DoctorDmn.Instance.doctorType = 0;   // no dedicated consult window: the task goes to the to-do list

                // PE_BUSINESS_ASSIGNNED, remote touch screen: "store|hospital|onlyPicture|originBusiId";
                // the store is looked up on the side (here the server does not know it)
                WaitResult(OpCommandType.WebGetPcStoreInfo, () => WaitNotice(CbCommandType.NewTask, () => RaiseDispatchEvent(0, 0, "12|34|0|56")));
                Assert.True(StatusInfoDmn.Instance.isAssign);
                Assert.Equal(2, BusinessDmn.Instance.busiType);
                Assert.Equal(34, BusinessDmn.Instance.hospitalId);
                Assert.Equal(56, BusinessDmn.Instance.originBusiId);
                Assert.Equal(12, StoreDmn.Instance.ID);
                WaitRequest(server, "/appm/phar!heart.ft");   // the consult heartbeat, sent by the worker

                // PE_USERLOGOUT: logged in elsewhere
                StatusInfoDmn.Instance.IsInBusiness = false;
                WaitNotice(CbCommandType.DisServerLoginFailed, () => RaiseDispatchEvent(9, 0, ""));
                WaitRequest(server, "/appm/phar!pharLogout.ft");   // the worker's leave logs out
                Assert.True(StatusInfoDmn.Instance.isPharLeave);
            }
        }

        [Fact]
        public void BusinessWrapperUnknownCommandFailsWithoutThrowing()
        {
            IocManager.Instance.Init();
            bool called = false;
            BusinessWrapper.SyncExecuteEx("NoSuchCommand", new SimpleRequest(), (rsp, ok, error) =>
            {
                called = true;
                Assert.Null(rsp);
                Assert.False(ok);
                Assert.Null(error);
            });
            Assert.True(called);
            Assert.False(CommandWorker.Instance.AddCommand("NoSuchCommand", new SimpleRequest(), null));
            BusinessWrapper.AsyncSerialExecute("NoSuchCommand", new SimpleRequest(), null);
        }
    }
}
