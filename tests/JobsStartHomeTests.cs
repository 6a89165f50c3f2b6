/*
 * Drives sign-in, quit, work-status, home-page, message, drug-search and location jobs end to end
 * against a fresh LoopbackServer, whose replies each test scripts with On and whose request log it
 * reads back from server.Requests. The constructor points the NetConfig.xml entries and
 * APPMWebService's base URL at that server, and binds DispatcherHelper to the test thread. Results
 * arrive asynchronously, so WaitResult and WaitNotice hook ResultPoster's and CommandPoster's
 * callbacks before starting a job, and Wait and WaitRequest poll until something appears. Private
 * fields and methods of view models, FTFaceImp, FileChecker and LocationChecker are reached by
 * reflection to stand in for hardware threads, camera frames and timers. Dispose waits for pool
 * work to drain before it detaches view models and undoes every config and URL change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using BusinessModule;
using BusinessModule.WebService;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Busi.Poster;
using RALTEVEX.CommonUI;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.ExtDpd.SDK;
using RALTEVEX.IocFactory;
using RALTEVEX.Tasks.BgTimeTask;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// Sign-in, quit and home-page jobs from the highest point below the
    /// windows: the login view models, Business.X with the command worker running, the dispatch
    /// callbacks, FTFaceImp's camera callback and the location checker. The test thread plays the
    /// WPF thread; the platform is a loopback server.
    /// </summary>
    [Collection("NetConfig")]
    public class JobsStartHomeTests : IClassFixture<EngineWorker>, IDisposable
    {
        /// <summary>
        /// Smallest successful platform reply, result code 0 with an empty object, used for
        /// endpoints whose answer the tests never inspect.
        /// </summary>
        private const string Ok = "{\"resultCode\":\"0\",\"resultObject\":{}}";
        /// <summary>
        /// Reflection flags for private members, instance or static alike; FTFaceImp's static
        /// members and the view models' instance fields are both found with them.
        /// </summary>
        private const BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own server and an
        /// empty request log.
        /// </summary>
        private readonly LoopbackServer server = new LoopbackServer();
        /// <summary>
        /// Handles returned by LoopbackServer.SetConfig; disposing them in Dispose undoes each
        /// NetConfig.xml change.
        /// </summary>
        private readonly List<IDisposable> configs = new List<IDisposable>();
        /// <summary>
        /// View models that Dispose must detach from the static face event and from the messenger.
        /// </summary>
        private readonly List<LoginViewModel> windows = new List<LoginViewModel>();
        /// <summary>
        /// Read when the instance is built, before the constructor overwrites sBaseUrl, so Dispose
        /// can put the singleton's value back.
        /// </summary>
        private readonly string oldBaseUrl = APPMWebService.GetInstance().sBaseUrl;
        /// <summary>
        /// Worker-thread baseline taken before any test work; Dispose waits until at least this
        /// many are free again.
        /// </summary>
        private readonly int freeThreads = FreeThreads();

        public JobsStartHomeTests()
        {
            IocManager.Instance.Init();
            // The three service roots share the loopback address and differ only by path prefix,
            // which is why handlers are registered under /appm/, /int/ and /webdb/.
            configs.Add(LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"));
            configs.Add(LoopbackServer.SetConfig("NetConfig.xml", "INTConsultUrl", server.BaseUrl + "int/"));
            configs.Add(LoopbackServer.SetConfig("NetConfig.xml", "WebDBUrl", server.BaseUrl + "webdb/"));
            // The singleton's base URL is set directly as well as through the config, so its
            // requests also reach the loopback server.
            APPMWebService.GetInstance().sBaseUrl = server.BaseUrl + "appm/";
            // Reset then Initialize binds DispatcherHelper to the current test thread, so work
            // sent to the UI thread runs where the test can observe it.
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();
        }

        public void Dispose()
        {
            // a command still on the pool posts its callback through DispatcherHelper: let it finish first
            for (int i = 0; i < 50 && FreeThreads() < freeThreads; i++)
            {
                // At most 50 sleeps of 100 ms, about five seconds; after that cleanup goes on even
                // if pool threads are still busy.
                Thread.Sleep(100);
            }
            foreach (LoginViewModel vm in windows)
            {
                // Builds a delegate for the same view model and method name; delegates with equal
                // target and method compare equal, so this removes a matching handler from the
                // static event and it no longer refers to the view model.
                FTFaceImp.faceOprateResult -= (FaceOprateResultEvent)Delegate.CreateDelegate(typeof(FaceOprateResultEvent), vm, "FaceOprateResultEvent");
                Messenger.Default.Unregister(vm);
            }
            // Drops this test's own registrations, such as the face-comparison error and the
            // authorisation-success handlers.
            Messenger.Default.Unregister(this);
            DispatcherHelper.Reset();
            APPMWebService.GetInstance().sBaseUrl = oldBaseUrl;
            configs.ForEach(c => c.Dispose());
            server.Dispose();
        }

        private static int FreeThreads()
        {
            int free, freeIo;
            // Only worker threads are counted; the I/O completion count is read and ignored.
            ThreadPool.GetAvailableThreads(out free, out freeIo);
            return free;
        }

        private LoginViewModel Window(LoginViewModel vm)
        {
            // Going through here is what lets Dispose unsubscribe the view model, so any view
            // model that can receive face results should be made with it.
            windows.Add(vm);
            return vm;
        }

        private static T Wait<T>(Func<T> get, string what) where T : class
        {
            // Up to 200 polls 50 ms apart, about ten seconds; a value appearing 120 ms in is
            // missed at 0, 50 and 100 ms and returned by the fourth call at about 150 ms.
            for (int i = 0; i < 200; i++)
            {
                T got = get();
                if (got != null)
                {
                    return got;
                }
                Thread.Sleep(50);
            }
            // The message names what was awaited; WaitRequest catches it to add the paths that did
            // arrive.
            throw new Exception(what + " did not come");
        }

        private LoopbackServer.Request WaitRequest(string path)
        {
            try
            {
                // Returns the first request recorded for the exact path, which may come from an
                // earlier step of the same test.
                return Wait(() => server.Requests.FirstOrDefault(r => r.Path == path), path);
            }
            catch (Exception e)
            {
                // On timeout every received path is listed, so a wrong or missing route shows in
                // the failure text.
                throw new Exception(e.Message + " (asked: " + string.Join(", ", server.Requests.Select(r => r.Path)) + ")");
            }
        }

        private static ResultEventArgs WaitResult(OpCommandType type, Action start)
        {
            ResultEventArgs got = null;
            // Keeps the last result of the wanted operation type; results of other types posted
            // meanwhile are ignored.
            EventHandler<ResultEventArgs> handler = (s, e) => { if (e.type == type) { got = e; } };
            // Attached before start runs, so a result the worker posts at once is not missed.
            ResultPoster.Instance.ResultCallback += handler;
            try
            {
                start();
                return Wait(() => got, type.ToString());
            }
            finally
            {
                // Detached in finally, so a timed-out wait leaves no handler on the singleton
                // poster for later tests.
                ResultPoster.Instance.ResultCallback -= handler;
            }
        }

        private static ServerEventArgs WaitNotice(CbCommandType type, Action start)
        {
            ServerEventArgs got = null;
            // Unlike WaitResult this keeps the first matching notice; later ones of the same type
            // do not overwrite it.
            EventHandler<ServerEventArgs> handler = (s, e) => { if (e.type == type && got == null) { got = e; } };
            CommandPoster.Instance.CommandCallback += handler;
            try
            {
                start();
                return Wait(() => got, type.ToString());
            }
            finally
            {
                CommandPoster.Instance.CommandCallback -= handler;
            }
        }

        /// <summary>Business.Login as the old login window queues it, against the loopback platform.</summary>
        private ResultEventArgs LoginAs(string doctor, string permissions, Action<ResultEventArgs> check)
        {
            // Scripts the login chain: the login reply carrying the given doctor JSON, the service
            // URL, the heartbeat, and the permission list, which sits under result rather than
            // resultObject.
            server.On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"0\",\"resultObject\":" + doctor + "}")
                  .On("/appm/phar!getServiceUrl", Ok)
                  .On("/appm/phar!heart.ft", Ok)
                  .On("/appm/phar!getDoctorPermissionList", "{\"resultCode\":\"0\",\"result\":" + permissions + "}");
            StatusInfoDmn status = StatusInfoDmn.Instance;
            DoctorDmn doc = DoctorDmn.Instance;
            // Login changes singleton status and doctor fields; they are saved here and restored
            // in finally so later tests start from the same state.
            bool wasLogin = status.isLogin, wasPause = status.isPharPause, wasConnect = status.isConnect;
            int doctorType = doc.doctorType, jobType = doc.jobType;
            try
            {
                // Assert.True covers only Login's immediate return value; the outcome itself
                // arrives through the ResultPoster callback that WaitResult awaits.
                ResultEventArgs e = WaitResult(OpCommandType.Login, () => Assert.True(Business.GetInstance().Login("doc6", "pw6", "2.0")));
                // check runs before the finally block, while the state set by the login is still
                // in place.
                check(e);
                return e;
            }
            finally
            {
                // Sent under these messenger tokens to stop checkers that a login may have left
                // running, before the saved state is put back.
                Messenger.Default.Send<object>(null, "StopHisPresChecker");
                Messenger.Default.Send<object>(null, "StopDYReportChecker");
                status.isLogin = wasLogin;
                status.isPharPause = wasPause;
                status.isConnect = wasConnect;
                doc.doctorType = doctorType;
                doc.jobType = jobType;
                // Permissions and the other values a login sets are cleared rather than saved;
                // File.Delete does not throw when doctor.json is absent.
                doc.permissionDmn.DoctorPermissionList = new List<int>();
                doc.IsYiWangXinAuthorization = false;
                doc.serviceNoticeUrl = "";
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "doctor.json");
            }
        }

        [Fact]
        public void FingerprintLoginMatchesTheAccountsFingersAndLogsInByFinger()
        {
            // the account's finger, enrolled (FingerCollect) from what the reader gives here, and another one
            string enrolled = FingerCollectTests.Enrol(new Finger.ZZFingerSdk(), 0).TrimEnd('\0');
            string other = FingerCollectTests.Enrol(new Finger.ZZFingerSdk(), 3).TrimEnd('\0');
            // The fingerprint-login endpoint answers with a failure code; only what is sent to it
            // is checked.
            server.On("/appm/phar!getDoctorLoginType", "{\"resultCode\":\"0\",\"result\":0}")
                  .On("/appm/phar!getPharFingerprintInfo.ft", "{\"resultCode\":\"0\",\"resultObject\":[{\"fingerNo\":\"" + other + "\"},{\"fingerNo\":\"" + enrolled + "\"}]}")
                  .On("/appm/phar!fingerprintLogin.ft", "{\"resultCode\":\"-2\",\"msg\":\"x\"}");
            LoginViewModel vm = Window(new LoginViewModel { InitResult = true, IsInitSuccess = true, Account = "doc3" });
            // the reader's capture thread is played by the test (GetUserFingerFunc below)
            typeof(LoginViewModel).GetField("userFingerThread", Field).SetValue(vm, Thread.CurrentThread);

            vm.IsFingerLogin = true;   // the finger tab: login type asked, reader chosen by DeviceConfig FingerDevice
            Assert.Equal("请在指纹仪上验证登录", vm.FingerErrorTips);
            // The reader field is private; its type shows which device class the view model
            // picked.
            Assert.IsType<Finger.ZZFingerSdk>(typeof(LoginViewModel).GetField("mFingerSdk", Field).GetValue(vm));
            Assert.Contains("doc3", WaitRequest("/appm/phar!getDoctorLoginType").Text);

            vm.GetUserFingerFunc();   // a finger on the reader: the account's fingers are fetched
            Assert.Equal("正在登录中...", vm.FingerErrorTips);
            Assert.Contains("doc3", WaitRequest("/appm/phar!getPharFingerprintInfo.ft").Text);

            // the fetch's callback (as the window's OnFingersReturn gets it): matched, logged in by that finger
            BusinessWrapper.SyncExecute("WebGetPharFingers", new SimpleRequest { data = "doc3" }, vm.OnFingersReturn);
            // 1 records a match; the login request that follows must carry the matched template
            // and not the other.
            Assert.Equal(1, vm.FingerCheckResult);
            // Unescaping '\/' lets templates that contain '/' be found with a plain Contains.
            string body = WaitRequest("/appm/phar!fingerprintLogin.ft").Text.Replace("\\/", "/");
            Assert.Contains(enrolled, body);
            Assert.DoesNotContain(other, body);
            Assert.Contains("doc3", body);

            // only another finger saved: no match, the reader is read again
            server.On("/appm/phar!getPharFingerprintInfo.ft", "{\"resultCode\":\"0\",\"resultObject\":[{\"fingerNo\":\"" + other + "\"}]}");
            // Count taken before the retry; the same count afterwards shows no fingerprint login
            // was sent for a finger that did not match.
            int logins = server.Requests.Count(r => r.Path == "/appm/phar!fingerprintLogin.ft");
            BusinessWrapper.SyncExecute("WebGetPharFingers", new SimpleRequest { data = "doc3" }, vm.OnFingersReturn);
            Assert.Equal("指纹不匹配", vm.FingerErrorTips);
            Assert.Equal(logins, server.Requests.Count(r => r.Path == "/appm/phar!fingerprintLogin.ft"));

            // an account without fingers: told so, and the reader is read again
            server.On("/appm/phar!getPharFingerprintInfo.ft", "{\"resultCode\":\"0\",\"resultObject\":[]}");
            BusinessWrapper.SyncExecute("WebGetPharFingers", new SimpleRequest { data = "doc3" }, vm.OnFingersReturn);
            Assert.Equal("该用户无指纹或获取失败", vm.FingerErrorTips);
            // With no fingers saved, CanLogin is true again.
            Assert.True(vm.CanLogin);
        }

        [Fact]
        public void FaceLoginLogsInWithTheDoctorTheFaceServerReturned()
        {
            // the server configs are refused, so the login stops before dispatch
            server.On("/appm/phar!getServiceUrl", "{\"resultCode\":\"-1\"}");
            LoginViewModel vm = Window(new LoginViewModel { InitResult = true, Account = "doc4" });
            vm.CurrentMode = 2;   // the face tab
            string error = null;
            // The comparison error comes through the messenger under this token; registering with
            // this as owner lets Dispose unregister it.
            Messenger.Default.Register<string>(this, "FaceCompareError", s => error = s);

            // the camera library's comparison result: the face server's doctor as JSON
            FTFaceImp.faceOprateResult(2, true, "{\"resultCode\":\"0\",\"resultObject\":{\"loginId\":\"tok-f4\",\"account\":\"doc4\"}}");
            Assert.Contains("tok-f4", WaitRequest("/appm/phar!getServiceUrl").Text);
            Assert.DoesNotContain(server.Requests, r => r.Path == "/appm/phar!pharLogin.ft");

            // another person's face: the comparison stops and the window is told
            FTFaceImp.faceOprateResult(2, false, "比对失败");
            Assert.Equal("检测到非本人登录，请重试", error);
        }

        [Fact]
        public void FaceEnrolmentStoresAFrameOnlyAfterGatheringIsArmedAndAFrameIsComparedForLogin()
        {
            List<string> results = new List<string>();
            FaceOprateResultEvent seen = (type, ok, msg) => { lock (results) { results.Add(type + ":" + ok + ":" + msg); } };
            // The camera's frame callback is private and static; invoking it feeds frames with no
            // camera, here a 16-byte buffer, its length, and zeros and null for the rest.
            MethodInfo frame = typeof(FTFaceImp).GetMethod("myCameraInitCallback", Field);
            FieldInfo lastDetect = typeof(FTFaceImp).GetField("lastDetectTime", Field);
            // Unmanaged frame memory, freed in finally.
            IntPtr buffer = Marshal.AllocHGlobal(16);
            FTFaceImp.faceOprateResult += seen;
            try
            {
                // as FaceRegister does: the camera opens for the account, storing waits for the button
                FTFaceImp.InitFace("127.0.0.1", 9000, "2.0", "127.0.0.1");
                FTFaceImp.StartFaceGather(IntPtr.Zero, "doc5");
                // Setting lastDetectTime to DateTime.MinValue makes the next frame count as due,
                // whenever the previous one was handled.
                lastDetect.SetValue(null, DateTime.MinValue);
                frame.Invoke(null, new object[] { buffer, 16, 0, 0, IntPtr.Zero });
                // Gathering is open but not armed, so this frame stores nothing and raises no
                // result.
                Assert.Empty(results);

                FTFaceImp.StartGatherToServer();
                lastDetect.SetValue(null, DateTime.MinValue);
                frame.Invoke(null, new object[] { buffer, 16, 0, 0, IntPtr.Zero });
                // Type 1 with success and an empty message is the only result, for the frame
                // stored once gathering was armed.
                Assert.Equal(new[] { "1:True:" }, results);

                // a frame within half a second of the last is not looked at
                frame.Invoke(null, new object[] { buffer, 16, 0, 0, IntPtr.Zero });
                // No reset before this frame, so it falls inside the half-second window and
                // results still holds one entry.
                Assert.Single(results);

                // face login: LoginViewModel.FaceRecognition asks whether the account has a face,
                // then StartFaceCompare compares a frame; the answer is the face login's reply
                Assert.True(FTFaceImp.IsFaceExist("doc5"));
                FTFaceImp.StartFaceComparison(IntPtr.Zero, "doc5");
                lastDetect.SetValue(null, DateTime.MinValue);
                frame.Invoke(null, new object[] { buffer, 16, 0, 0, IntPtr.Zero });
                // The second entry, after the enrolment one, is the type-2 comparison reply naming
                // the account.
                Assert.Equal("2:True:{\"resultCode\":\"0\",\"resultObject\":{\"account\":\"doc5\"}}", results[1]);
                // a reconnect's re-login (HandleReconnect) sends the matched picture again
                string reply = "";
                // ReFaceComparison fills reply through ref and returns true on success; the
                // account must appear in what it filled.
                Assert.True(FTFaceImp.ReFaceComparison(ref reply));
                Assert.Contains("doc5", reply);
                FTFaceImp.UnInitFace();
            }
            finally
            {
                // Stopping, unsubscribing and deleting the stored frames run even when an
                // assertion fails; the recursive delete removes the FacePics folder with its
                // files.
                FTFaceImp.Stop();
                FTFaceImp.faceOprateResult -= seen;
                Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + "FacePics", true);
                Marshal.FreeHGlobal(buffer);
            }
        }

        [Fact]
        public void YiWangXinAuthorisedDoctorLogsInAndAnUnscannedCodeIsShown()
        {
            YiWangXinQrcodeAuthorizationViewModel qr = new YiWangXinQrcodeAuthorizationViewModel();
            bool told = false;
            // told turns true only if the authorisation-success message is sent during the login.
            Messenger.Default.Register<object>(this, "YiWangXinAuthorizationSuccess", o => told = true);
            // Status 1 with this message is the reply for a doctor already authorised; the
            // assertions after the login expect GetSuccess and the success message.
            server.On("/appm/phar!getCaSelfSignPic", "{\"resultCode\":\"0\",\"resultObject\":{\"status\":\"1\",\"message\":\"用户已存在自动签名授权，请退出后重新发起\"}}");
            try
            {
                // a doctor with the YiWangXin permission (8): the login asks the QR window's model
                LoginAs("{\"loginId\":\"tok-6\",\"account\":\"doc6\"}", "[8]", e => Assert.True(e.result, Convert.ToString(e.error)));
                // Single also asserts the signature picture was asked for exactly once.
                Assert.Contains("doc6", server.Requests.Single(r => r.Path == "/appm/phar!getCaSelfSignPic").Text);
                Assert.Equal(YiWangXinShowEnum.GetSuccess, qr.ShowFlag);
                Assert.True(told);

                // not yet scanned: the window's check shows the code and stays unauthorised
                server.On("/appm/phar!getCaSelfSignPic", "{\"resultCode\":\"0\",\"resultObject\":{\"status\":\"0\",\"data\":\"UVJjb2Rl\"}}");
                // The check finishes later, so the flag is polled; Wait needs a reference type,
                // hence the model or null.
                qr.VerifyAuthorizationCommand.Execute(null);
                Wait(() => qr.ShowFlag == YiWangXinShowEnum.Unauthorized ? qr : null, "Unauthorized");
                Assert.Equal("UVJjb2Rl", qr.QrcodeBase64String);
            }
            finally
            {
                // The QR model registers with the messenger itself; unregistering it keeps it from
                // receiving messages in later tests.
                Messenger.Default.Unregister(qr);
            }
        }

        [Fact]
        public void CooperateDoctorsLoginFetchesTheServiceNoticeUrl()
        {
            server.On("/appm/phar!getServiceNoticeUrl", "{\"resultCode\":\"0\",\"result\":\"http://127.0.0.1/notice/6\"}");
            // job type 1 with doctor type 1: a cooperating doctor, whose notice the home page shows
            LoginAs("{\"loginId\":\"tok-10\",\"account\":\"doc6\",\"jobType\":1,\"type\":1}", "[]",
                e => Assert.Equal("http://127.0.0.1/notice/6", DoctorDmn.Instance.serviceNoticeUrl));
            // The notice request carries the login token from the doctor JSON.
            Assert.Contains("tok-10", server.Requests.Single(r => r.Path == "/appm/phar!getServiceNoticeUrl").Text);
        }

        [Fact]
        public void QuitLogsOutAtTheServerAndWaitsOnlyForVideosStillToUpload()
        {
            server.On("/appm/phar!pharLogout.ft", Ok);
            // The logout request sends the stored account, so it is set first; isLogin starts true
            // so the flag can be seen to drop.
            DoctorDmn.Instance.account = "doc8";
            StatusInfoDmn.Instance.isLogin = true;
            ResultEventArgs e = WaitResult(OpCommandType.Logout, () => Business.GetInstance().Logout());
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.False(StatusInfoDmn.Instance.isLogin);
            Assert.Contains("doc8", WaitRequest("/appm/phar!pharLogout.ft").Text);

            // the quit waits on recorded videos (type_busi_name.mp4), not on one whose upload failed
            string dir = AppDomain.CurrentDomain.BaseDirectory + "TempVideo";
            Directory.CreateDirectory(dir);
            try
            {
                // Both names follow type_busi_name.mp4, so both count until one is marked failed.
                File.WriteAllText(Path.Combine(dir, "1_81_a.mp4"), "v");
                File.WriteAllText(Path.Combine(dir, "1_82_b.mp4"), "v");
                FileChecker checker = new FileChecker();
                Assert.Equal(2, checker.LocalVideoCount());
                // errFileList is private; adding one file's full path from the folder makes
                // LocalVideoCount skip it, so 2 becomes 1.
                List<string> failed = (List<string>)typeof(FileChecker).GetField("errFileList", Field).GetValue(checker);
                failed.Add(Directory.GetFiles(dir).Single(f => f.EndsWith("1_82_b.mp4")));
                Assert.Equal(1, checker.LocalVideoCount());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WorkStatusPauseResumeLeaveAndBackReachServerAndFlags()
        {
            StatusInfoDmn status = StatusInfoDmn.Instance;
            server.On("/appm/phar!heart.ft", Ok).On("/appm/phar!pharLogout.ft", Ok)
                  .On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"loginId\":\"tok-9\",\"account\":\"doc9\"}}");
            DoctorDmn.Instance.account = "doc9";
            DoctorDmn.Instance.password = "pw9";
            // Business flags are cleared so nothing in progress holds the pause back.
            status.IsInBusiness = status.isAssign = status.isWaitToEnd = status.isPharLeave = false;
            int oldEnd = BusinessDmn.Instance.endStatus;
            BusinessDmn.Instance.waitNum = 0;
            BusinessDmn.Instance.endStatus = 5;   // as at start and after a business whose record is uploaded
            object sender = new object();   // the home page's status menu
            try
            {
                ResultEventArgs e = WaitResult(OpCommandType.Pause, () => Business.GetInstance().Pause(sender));
                Assert.True(e.result, Convert.ToString(e.error));
                // The result carries back the sender given to Pause, so the menu that asked can
                // recognise its own answer.
                Assert.Same(sender, e.sender);
                Assert.True(status.isPharPause);
                Assert.NotEmpty(server.Requests.Where(r => r.Path == "/appm/phar!heart.ft"));

                e = WaitResult(OpCommandType.Resume, () => Business.GetInstance().Resume(sender));
                Assert.True(e.result, Convert.ToString(e.error));
                Assert.False(status.isPharPause);
                // isJustResumed marks a fresh resume; finally resets it with the other flags.
                Assert.True(status.isJustResumed);

                WaitResult(OpCommandType.Leave, () => Business.GetInstance().Leave(1));
                Assert.True(status.isPharLeave);
                // Leaving sends a logout to the server for the stored account.
                Assert.Contains("doc9", WaitRequest("/appm/phar!pharLogout.ft").Text);

                // back online: signed in again with the kept password
                e = WaitResult(OpCommandType.Back, () => Business.GetInstance().Back(sender));
                Assert.True(e.result, Convert.ToString(e.error));
                Assert.False(status.isPharLeave);
                Assert.Contains("pw9", WaitRequest("/appm/phar!pharLogin.ft").Text);

                // with a consult queued the pause waits; while a business is being sent it is refused
                BusinessDmn.Instance.waitNum = 2;
                WaitResult(OpCommandType.Pause, () => Business.GetInstance().Pause(sender));
                Assert.True(status.isPharWaitPause);
                Assert.False(status.isPharPause);
                // With endStatus USERHANDEND the pause fails at once with the submitting-business
                // message.
                BusinessDmn.Instance.endStatus = (int)EndStatus.USERHANDEND;
                e = WaitResult(OpCommandType.Pause, () => Business.GetInstance().Pause(sender));
                Assert.False(e.result);
                Assert.Equal("暂停服务失败，正在提交业务信息请稍后重试", e.error.Message);
            }
            finally
            {
                // Queue, end status, flags and password are put back even when an assertion fails.
                BusinessDmn.Instance.waitNum = 0;
                BusinessDmn.Instance.endStatus = oldEnd;
                status.isPharPause = status.isPharWaitPause = status.isJustResumed = status.isPharLeave = false;
                DoctorDmn.Instance.password = null;
            }
        }

        [Fact]
        public void HomeCountsAreAskedAgainWhileTheServerGivesNothing()
        {
            server.On("/appm/phar!getDoctorCollectInfo.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"consultCount\":5,\"auditCount\":7,\"totalTime\":3.5}}");
            // Collect info is reported under WebGetDruggistInfo, with a CollectInfoVo parsed from
            // resultObject as data.
            ResultEventArgs e = WaitResult(OpCommandType.WebGetDruggistInfo, () => Business.GetInstance().GetDoctorCollectInfo());
            Assert.True(e.result, Convert.ToString(e.error));
            CollectInfoVo info = Assert.IsType<CollectInfoVo>(e.data);
            Assert.Equal(5, info.consultCount);
            Assert.Equal(7, info.auditCount);

            // a refusal without data is asked twice more, then posted as it is
            server.On("/appm/phar!getDoctorCollectInfo.ft", "{\"resultCode\":\"-1\"}");
            // Count before the refusing round, so the spin below waits until a new request has
            // reached the server.
            int before = server.Requests.Count;
            // Each check calls GetDoctorCollectInfo; the condition holds once a call returns 0 and
            // the server has received a request since before, or five seconds pass.
            e = WaitResult(OpCommandType.WebGetDruggistInfo, () => SpinWait.SpinUntil(() => Business.GetInstance().GetDoctorCollectInfo() == 0 && server.Requests.Count > before, 5000));
            Assert.Null(e.data);
            // Total requests minus the first, successful one: 3 refusals, the first ask plus the
            // two repeats.
            Assert.Equal(3, server.Requests.Count(r => r.Path == "/appm/phar!getDoctorCollectInfo.ft") - 1);
        }

        [Fact]
        public void MessageCentreListsUnreadSessionsAndPushesReachThePoster()
        {
            server.On("/int/getDocUnreadMsg", "{\"resultCode\":\"0\",\"resultObject\":{\"total\":1,\"list\":[{\"busiId\":31}]}}");
            // Any object serves as sender; the result must hand back this same instance.
            object list = new object();   // the message list control
            // as MessageListControl asks: type 0, page 1, 20 rows
            ResultEventArgs e = WaitResult(OpCommandType.INTGetUnreadMessages, () => Business.GetInstance().GetUnreadMessages("doc11", 0, 1, 20, list));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Same(list, e.sender);
            // data is the parsed session list, holding one session with busiId 31.
            Assert.Equal(31, ((INTConsultWebService.INTSessionList)e.data).list.Single().busiId);
            string body = WaitRequest("/int/getDocUnreadMsg").Text;
            // Page, rows and type travel as JSON fields, with type sent as a string.
            Assert.Contains("\"page\":1", body);
            Assert.Contains("\"rows\":20", body);
            Assert.Contains("\"type\":\"0\"", body);

            // a message pushed by the platform (account, title, content, type, JSON lines)
            DoctorDmn.Instance.account = "doc11";
            // Newline-separated account, title, content, type and JSON body; the account is the
            // one set on DoctorDmn just above.
            byte[] push = Encoding.UTF8.GetBytes("doc11\n新消息\n您好\nint_msg\n{\"busiId\":31,\"type\":1}");
            // Unmanaged copy of the push bytes, passed as a pointer and length and freed in
            // finally.
            IntPtr buffer = Marshal.AllocHGlobal(push.Length);
            try
            {
                Marshal.Copy(push, 0, buffer, push.Length);
                // The handler is invoked on the test thread, and the notice is taken from
                // CommandPoster as PushMessage.
                ServerEventArgs posted = WaitNotice(CbCommandType.PushMessage, () => Push(buffer, push.Length));
                // busiId comes from the JSON line; title and content come from the second and
                // third lines.
                PushMessage msg = Assert.IsType<PushMessage>(posted.data);
                Assert.Equal(31, msg.busiId);
                Assert.Equal("新消息", msg.pushtitle);
                Assert.Equal("您好", msg.pushcontent);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>The push callback OldCmmandExecutor.HandleInit gives the SDK (ServerCommandHandler.CMSHandleFunc).</summary>
        private static void Push(IntPtr buffer, int length)
        {
            // Looked up by name in the assembly that holds CommandWorker and reached through its
            // static Instance property.
            Type handlerType = typeof(CommandWorker).Assembly.GetType("RALTEVEX.Busi.Manager.ServerCommandHandler");
            object handler = handlerType.GetProperty("Instance").GetValue(null, null);
            // Arguments are the pointer, the byte length of the UTF-8 data (not its character
            // count) and the account.
            handlerType.GetMethod("CMSHandleFunc").Invoke(handler, new object[] { buffer, length, "doc11" });
        }

        [Fact]
        public void HomeDrugSearchPostsTheDrugsOfTheReplyOrTheFailure()
        {
            int oldType = BusinessDmn.Instance.busiType;
            BusinessDmn.Instance.busiType = 0;   // the home page, outside any consult
            // The count endpoint is scripted too, answering 1.
            server.On("/webdb/searchDrug", "{\"resultCode\":\"0\",\"result\":[{\"id\":9,\"showName\":\"布洛芬缓释胶囊\",\"price\":\"18\"}]}")
                  .On("/webdb/searchDrugCount", "{\"resultCode\":\"0\",\"result\":1}");
            object window = new object();   // DrugCheckControl
            try
            {
                // as DrugCheckControl searches: no category, page 1 of 10, any store
                ResultEventArgs e = WaitResult(OpCommandType.DBGetDrugs, () => Assert.Equal(0, Business.GetInstance().GetChainDrugs(0, "布洛芬", 1, 10, 0, true, null, window)));
                Assert.True(e.result, Convert.ToString(e.error));
                Assert.Same(window, e.sender);
                // Assert.Single checks that exactly one DrugInfo came back and returns it; the
                // reply's id 9 shows up as drugid.
                DrugInfo drug = Assert.Single((DrugInfo[])e.data);
                Assert.Equal(9, drug.drugid);
                Assert.Contains("布洛芬", server.Requests.First(r => r.Path == "/webdb/searchDrug").Text);

                server.On("/webdb/searchDrug", "{\"resultCode\":\"-1\"}");
                // Page 2 this time; a refused search posts a failed result whose message starts
                // with the drug-data failure text.
                e = WaitResult(OpCommandType.DBGetDrugs, () => SpinWait.SpinUntil(() => Business.GetInstance().GetChainDrugs(0, "布洛芬", 2, 10, 0, true, null, window) == 0, 5000));
                Assert.False(e.result);
                Assert.StartsWith("获取药品详细数据失败", e.error.Message);
            }
            finally
            {
                BusinessDmn.Instance.busiType = oldType;
            }
        }

        [Fact]
        public void LocationCheckerFallsBackToTheNearStoreAfterThirtySeconds()
        {
            server.On("/appm/phar!getNeerByStore.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"storeid\":41,\"cnName\":\"近店\"}}");
            BusinessDmn busi = BusinessDmn.Instance;
            int oldType = busi.busiType;
            long oldStore = StoreDmn.Instance.ID;
            busi.busiType = 1;   // a phone-app consult whose user has sent no location
            // With store ID -1, phone StoreId 0 and a latitude set, the checker is expected to
            // time out, clear the latitude and ask for the near store.
            StoreDmn.Instance.ID = -1;
            UserDmn.Instance.PhoneSpecialData.StoreId = 0;
            UserDmn.Instance.PhoneSpecialData.Latitude = "30.1";
            LocationChecker checker = new LocationChecker();
            try
            {
                // WaitResult's start is itself a WaitNotice, so both handlers are attached before
                // StartCheck: the timeout notice is awaited first, then the near-store result.
                ResultEventArgs store = WaitResult(OpCommandType.WebGetNearByStores, () =>
                    WaitNotice(CbCommandType.UserPositonTimeOut, () =>
                    {
                        checker.StartCheck();
                        // Moving startTime 31 seconds back makes the checker see more than thirty
                        // seconds gone on its next pass, without waiting.
                        typeof(LocationChecker).GetField("startTime", Field).SetValue(checker, DateTime.Now.AddSeconds(-31));
                    }));
                Assert.Equal("", UserDmn.Instance.PhoneSpecialData.Latitude);
                Assert.True(store.result, Convert.ToString(store.error));
                Assert.NotNull(WaitRequest("/appm/phar!getNeerByStore.ft"));
                // Wait only stops on a non-null value, so the checker is returned once IsWork is
                // false, showing the check ended by itself.
                Wait(() => checker.IsWork() ? null : checker, "the checker's end");
            }
            finally
            {
                // Stops the checker if a wait timed out first, and restores the business type and
                // store ID.
                checker.StopCheck();
                busi.busiType = oldType;
                StoreDmn.Instance.ID = oldStore;
            }
        }
    }
}
