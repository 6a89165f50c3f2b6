/*
 * Runs the program's named commands end to end through BusinessWrapper.SyncExecute against a
 * loopback platform, whose replies each test sets per path with server.On. Each test then checks
 * the callback's outcome, the requests the server received and the shared singletons the command
 * changed. xUnit builds a fresh instance for every test, so the constructor points the config at a
 * new server and marks the program initialised, and Dispose undoes both. Tests that change
 * singletons (StatusInfoDmn, BusinessDmn, StoreDmn, worker fields) put them back in finally
 * blocks, reaching private fields through Get and Set. The last test checks the shipped module XML
 * against every command name the program uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.IocFactory;
using RALTEVEX.Tasks.BgTimeTask;
using RALTEVEX.Tools;
using RALTEVEX.Trade.OldWebService;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The commands the windows run by name: BusinessWrapper -> CommandIocFactory (the shipped
    /// module files) -> the class in RALTEVEX.HandleCommand / RALTEVEX.DataCommand. The test thread
    /// plays the WPF thread, so the callback comes back on it (Mono's Dispatcher cannot post to
    /// another thread). The platform is a loopback server.
    /// </summary>
    [Collection("NetConfig")]
    public class CommandTests : IDisposable
    {
        /// <summary>
        /// A success reply with an empty resultObject, for paths whose content the test does not
        /// inspect.
        /// </summary>
        private const string Ok = "{\"resultCode\":\"0\",\"resultObject\":{}}";
        /// <summary>
        /// Covers private instance and static fields, so Get and Set reach singleton state as well
        /// as static flags, where the target is null.
        /// </summary>
        private const BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Captured before the constructor forces isInit to true, and written back in Dispose.
        /// </summary>
        private readonly bool wasInit = StatusInfoDmn.Instance.isInit;
        private readonly LoopbackServer server = new LoopbackServer();
        private readonly List<IDisposable> configs = new List<IDisposable>();

        /// <summary>
        /// Each test starts as a program whose Init has already run;
        /// InitRunsInitCommandAndReportsSuccess clears the flag itself to watch Init set it.
        /// </summary>
        public CommandTests()
        {
            IocManager.Instance.Init();
            StatusInfoDmn.Instance.isInit = true;
            // SetConfig's handles are kept so that Dispose can undo the rewrites of NetConfig.xml;
            // both platform addresses lead to the same loopback server under different path
            // prefixes.
            configs.Add(LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"));
            configs.Add(LoopbackServer.SetConfig("NetConfig.xml", "WebDBUrl", server.BaseUrl + "webdb/"));
        }

        public void Dispose()
        {
            // Run leaves DispatcherHelper bound to the test thread, so it is cleared before the
            // next test, which may run on another thread.
            DispatcherHelper.Reset();
            StatusInfoDmn.Instance.isInit = wasInit;
            configs.ForEach(c => c.Dispose());
            server.Dispose();
        }

        /// <summary>
        /// Collects what the command's callback received, so a test can assert on it after Run
        /// returns.
        /// </summary>
        private class Outcome
        {
            public bool Called, Ok;
            public Exception Error;
            public object Data;
        }

        /// <summary>As the windows do: BusinessWrapper.SyncExecute, called on the UI thread.</summary>
        private static Outcome Run(string name, ICommandRequest request, Action<ICommandRespone, bool, Exception> then = null)
        {
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();
            Outcome o = new Outcome();
            BusinessWrapper.SyncExecute(name, request, (rsp, ok, error) =>
            {
                o.Called = true;
                o.Ok = ok;
                o.Error = error;
                o.Data = (rsp as SimpleRespone)?.data;
                then?.Invoke(rsp, ok, error);
            });
            Assert.True(o.Called, name + " gave no callback");
            return o;
        }

        /// <summary>
        /// Arguments alternate name and value, so Paras("account", "doc7") yields paras["account"]
        /// = "doc7". An odd count throws IndexOutOfRangeException at pairs[i + 1], and a name that
        /// is not a string throws InvalidCastException.
        /// </summary>
        private static SimpleRequest Paras(params object[] pairs)
        {
            SimpleRequest req = new SimpleRequest();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                req.paras.Add((string)pairs[i], pairs[i + 1]);
            }
            return req;
        }

        /// <summary>A window model's own (private) callback for a command.</summary>
        private static Action<ICommandRespone, bool, Exception> CallbackOf(object model, string method)
        {
            // Binds the named instance method of the model to the callback signature.
            // CreateDelegate throws ArgumentException when no method of that name matches
            // (ICommandRespone, bool, Exception).
            return (Action<ICommandRespone, bool, Exception>)Delegate.CreateDelegate(typeof(Action<ICommandRespone, bool, Exception>), model, method);
        }

        /// <summary>
        /// Pass a null target for a static field. A name that does not exist makes GetField return
        /// null, and the next call then throws NullReferenceException.
        /// </summary>
        private static object Get(object target, Type type, string name)
        {
            return type.GetField(name, Field).GetValue(target);
        }

        private static void Set(object target, Type type, string name, object value)
        {
            type.GetField(name, Field).SetValue(target, value);
        }

        /// <summary>
        /// The three reads record whether the command worker, the background tasks and the wrapper
        /// had already been started before this test. The finally block then tears down only what
        /// this test itself started and leaves anything older running.
        /// </summary>
        [Fact]
        public void InitRunsInitCommandAndReportsSuccess()
        {
            StatusInfoDmn status = StatusInfoDmn.Instance;
            bool wasPreInit = status.isPreInit;
            CommandWorker worker = CommandWorker.Instance;
            TimeTaskManager tasks = TimeTaskManager.Instance;
            bool workerWasNew = Get(worker, typeof(CommandWorker), "thThread") == null;
            bool tasksWereNew = Get(tasks, typeof(TimeTaskManager), "heartor") == null;
            object wrapperStarted = Get(null, typeof(BusinessWrapper), "isWorkerStart");
            // Init starts background tasks, and this answers their heartbeat path on the loopback
            // server.
            server.On("/appm/phar!heart.ft", Ok);
            // Both flags are cleared first, so the asserts below show that Init itself set them.
            status.isInit = false;
            status.isPreInit = false;
            // the login window's own callback
            RALTEVEX.CommonUI.LoginViewModel window = new RALTEVEX.CommonUI.LoginViewModel();
            try
            {
                TestHost.WaitForUpdaters();
                Outcome o = Run("Init", null, CallbackOf(window, "ShowInitResult"));
                Assert.True(o.Ok, Convert.ToString(o.Error));
                Assert.True(window.IsInitSuccess);   // the window lets the pharmacist log in
                Assert.True(status.isPreInit);   // SDKs, worker and background tasks started
                Assert.True(status.isInit);
            }
            finally
            {
                // leave the workers as the test found them, so the program can still start them
                if (tasksWereNew)
                {
                    // UnInit stops the tasks; clearing heartor and fileChecker returns the manager
                    // to how a never-started one holds them, so a later Init can create new ones.
                    tasks.UnInit();
                    Set(tasks, typeof(TimeTaskManager), "heartor", null);
                    Set(tasks, typeof(TimeTaskManager), "fileChecker", null);
                }
                if (workerWasNew)
                {
                    // A stopped worker cannot start again, so its thread is dropped and isInWork
                    // is set back to true, the values a not-yet-started worker has.
                    worker.StopWorker();
                    Set(worker, typeof(CommandWorker), "thThread", null);
                    Set(worker, typeof(CommandWorker), "isInWork", true);
                }
                // Restores the static flag to its captured boxed value, whichever it was.
                Set(null, typeof(BusinessWrapper), "isWorkerStart", wrapperStarted);
                status.isPreInit = wasPreInit;
                // Drops any Messenger registrations the login window made, so a later message does
                // not reach this discarded model.
                Messenger.Default.Unregister(window);
            }
        }

        [Fact]
        public void LoginTypeAndLoginReachTheServerAndRefusalReachesTheCallback()
        {
            server.On("/appm/phar!getDoctorLoginType", "{\"resultCode\":\"0\",\"result\":3}");
            Outcome o = Run("WebGetDoctorLoginType", Paras("account", "doc7"));
            Assert.True(o.Ok, Convert.ToString(o.Error));
            // "result":3 of the reply comes back as the callback's data.
            Assert.Equal(3, o.Data);
            Assert.Contains("doc7", server.Requests.Last().Text);

            server.On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"loginId\":\"tok-7\",\"account\":\"doc7\",\"fullName\":\"李药师\"}}")
                  .On("/appm/phar!getServiceUrl", Ok)
                  .On("/appm/phar!heart.ft", Ok)
                  .On("/appm/phar!getDoctorPermissionList", "{\"resultCode\":\"0\",\"result\":[]}");
            // the login window's own callback, which tells the window by the "Login" message
            bool loggedIn = false;
            // The window's callback reports the login outcome through the "Login" message, and
            // this registration captures it.
            Messenger.Default.Register<bool>(this, "Login", ok => loggedIn = ok);
            RALTEVEX.CommonUI.LoginViewModel window = new RALTEVEX.CommonUI.LoginViewModel();
            StatusInfoDmn status = StatusInfoDmn.Instance;
            // Login changes these shared flags; they are saved here and restored in finally.
            bool wasLogin = status.isLogin, wasPause = status.isPharPause, wasConnect = status.isConnect;
            status.isLogin = false;
            try
            {
                o = Run("Login", new PharmacistLoginRequest { account = "doc7", password = "pw7", version = "2.0" }, CallbackOf(window, "ShowLoginResult"));
                Assert.True(o.Ok, Convert.ToString(o.Error));
                Assert.True(loggedIn);
                // The login body carries the password exactly as the request gave it.
                Assert.Contains("\"password\":\"pw7\"", server.Requests.First(r => r.Path == "/appm/phar!pharLogin.ft").Text);
                Assert.True(status.isLogin);   // the dispatch login (stand-in) succeeded
                Assert.Equal("李药师", DoctorDmn.Instance.fullName);

                // a wrong password: the server's refusal reaches the window, no dispatch login
                status.isLogin = false;
                // Code -2 from the platform must turn into the window's wrong-name-or-password tip
                // and must leave isLogin false.
                server.On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"-2\",\"msg\":\"x\"}");
                o = Run("Login", new PharmacistLoginRequest { account = "doc7", password = "bad" }, CallbackOf(window, "ShowLoginResult"));
                Assert.False(o.Ok);
                Assert.Equal("用户名或密码错误", window.ErrorTips);
                Assert.False(status.isLogin);
            }
            finally
            {
                Messenger.Default.Unregister(this);
                Messenger.Default.Unregister(window);
                // A successful login starts the history-prescription and report checkers; these
                // messages stop them so they do not keep polling after the test.
                Messenger.Default.Send<object>(null, "StopHisPresChecker");
                Messenger.Default.Send<object>(null, "StopDYReportChecker");
                status.isLogin = wasLogin;
                status.isPharPause = wasPause;
                status.isConnect = wasConnect;
                // Removes doctor.json, which the successful login leaves in the program folder.
                System.IO.File.Delete(AppDomain.CurrentDomain.BaseDirectory + "doctor.json");
            }
        }

        [Fact]
        public void UpdatePasswordSendsBothHashesAndRefusalReachesTheCallback()
        {
            // as ModifyPasswordModel builds it
            string oldHash = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("old1", "MD5").ToLower();
            // HashPasswordForStoringInConfigFile returns upper-case hex; it is lowered to match
            // the window's hashes. The command renames oldPass and newPass to oldPassword and
            // newPassword in the body, and the asserts below check those names.
            string newHash = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("new2", "MD5").ToLower();
            RALTEVEX.CommonUI.ModifyPasswordModel window = new RALTEVEX.CommonUI.ModifyPasswordModel { Account = "doc7" };
            string changed = null;
            Messenger.Default.Register<string>(this, "Login_ModifyPasswordmMsg", a => changed = a);
            server.On("/appm/phar!updatePassword.ft", Ok);
            Outcome o = Run("WebUpdatePassword", Paras("account", "doc7", "oldPass", oldHash, "newPass", newHash), window.ShowResult);
            // The callback has already run inside Run, so the message registration is no longer
            // needed.
            Messenger.Default.Unregister(this);
            Assert.True(o.Ok, Convert.ToString(o.Error));
            Assert.Equal("doc7", changed);   // the login window is told
            string body = server.Requests.Single(r => r.Path == "/appm/phar!updatePassword.ft").Text;
            Assert.Contains("\"oldPassword\":\"" + oldHash + "\"", body);
            Assert.Contains("\"newPassword\":\"" + newHash + "\"", body);
            Assert.Contains("\"account\":\"doc7\"", body);

            server.On("/appm/phar!updatePassword.ft", "{\"resultCode\":\"-1\",\"msg\":\"原密码错误\"}");
            // Starting from false shows that the refusal handler sets CanLogin back to true,
            // letting the pharmacist try again.
            window.CanLogin = false;   // as while the request is out
            o = Run("WebUpdatePassword", Paras("account", "doc7", "oldPass", newHash, "newPass", oldHash), window.ShowResult);
            Assert.False(o.Ok);
            Assert.StartsWith("修改密码失败,", window.ErrorTips);
            Assert.True(window.CanLogin);
        }

        [Fact]
        public void ReceiveTaskStartsTheWaitingBusinessOnServerAndDispatch()
        {
            BusinessDmn busi = BusinessDmn.Instance;
            int oldType = busi.busiType;
            long oldStore = StoreDmn.Instance.ID;
            // Both the business start and the heartbeat are answered, because a started business
            // can trigger the heartbeat as well.
            server.On("/appm/phar!pcStartBusinessSafe", "{\"resultCode\":\"0\",\"resultObject\":{\"busiId\":88,\"code\":\"c88\"}}")
                  .On("/appm/phar!heart.ft", Ok);
            // a task from a store's touch screen, assigned by dispatch
            busi.busiType = 2;
            busi.secBusinessType = 0;
            StoreDmn.Instance.ID = 13;
            try
            {
                Outcome o = Run("ReceiveTask", null);
                Assert.True(o.Ok, Convert.ToString(o.Error));
                // The store ID set just above (13) must appear in the start request.
                Assert.Contains("13", server.Requests.Single(r => r.Path == "/appm/phar!pcStartBusinessSafe").Text);
                Assert.Equal(88, busi.busiId);
                Assert.Equal("c88", busi.code);
                Assert.True(StatusInfoDmn.Instance.IsInBusiness);

                // a reply without a business id: no dispatch for business 0
                StatusInfoDmn.Instance.IsInBusiness = false;
                // A zero or missing busiId counts as a failed start, even though resultCode is 0.
                server.On("/appm/phar!pcStartBusinessSafe", "{\"resultCode\":\"0\",\"resultObject\":{\"code\":\"c0\"}}");
                o = Run("ReceiveTask", null);
                Assert.False(o.Ok);
                Assert.Equal("启动业务失败,数据服务异常", o.Error.Message);

                // a store the server refuses: no business, no dispatch session
                StatusInfoDmn.Instance.IsInBusiness = false;
                server.On("/appm/phar!pcStartBusinessSafe", "{\"resultCode\":\"-1\",\"msg\":\"x\"}");
                o = Run("ReceiveTask", null);
                Assert.False(o.Ok);
                Assert.StartsWith("启动业务失败", o.Error.Message);
                Assert.False(StatusInfoDmn.Instance.IsInBusiness);
            }
            finally
            {
                // Stops the location checker, which a business started above may have begun.
                Messenger.Default.Send<object>(null, "StopLocationChecker");
                StatusInfoDmn.Instance.IsInBusiness = false;
                busi.busiType = oldType;
                StoreDmn.Instance.ID = oldStore;
            }
        }

        [Fact]
        public void GetDrugsReturnsTheDrugsOfTheReply()
        {
            int oldType = BusinessDmn.Instance.busiType;
            BusinessDmn.Instance.busiType = 2;
            // The drug list and the total count come from two separate paths.
            server.On("/webdb/searchDrug", "{\"resultCode\":\"0\",\"result\":[{\"id\":5,\"showName\":\"阿莫西林胶囊\",\"price\":\"12.5\"}]}")
                  .On("/webdb/searchDrugCount", "{\"resultCode\":\"0\",\"result\":23}");
            try
            {
                // as SearchDrugViewModel builds it
                Outcome o = Run("GetDrugs", new GetDrugsRequest { searchText = "阿莫", page = 1, countPerPage = 10, cateId = 0, click = 0 });
                Assert.True(o.Ok, Convert.ToString(o.Error));
                DrugInfo drug = Assert.Single((DrugInfo[])o.Data);
                Assert.Equal(5, drug.drugid);
                Assert.Equal("阿莫西林胶囊", drug.showName);
                Assert.Equal(12.5, drug.price);
                // The total from searchDrugCount (23) is copied onto each drug, and the string
                // price "12.5" becomes the number 12.5.
                Assert.Equal(23, drug.num);   // the total, for the pager
                Assert.Contains("阿莫", server.Requests.First(r => r.Path == "/webdb/searchDrug").Text);

                // A request of any other type fails through the callback instead of being sent.
                Assert.False(Run("GetDrugs", new SimpleRequest()).Ok);   // not a GetDrugsRequest
            }
            finally
            {
                BusinessDmn.Instance.busiType = oldType;
            }
        }

        [Fact]
        public void RecipeCheckSignsItsRequestAndReturnsTheRisks()
        {
            ServerConfigVo oldConfig = systemDmn.Instance.ServerConfig;
            // The address is set in two places: ServerConfig, and the service singleton's own
            // baseUrl field. Both are put back in finally.
            systemDmn.Instance.ServerConfig = new ServerConfigVo { recipe_check_url = server.BaseUrl + "rc/" };
            RecipeCheckService service = RecipeCheckService.GetInstance();
            object oldUrl = Get(service, typeof(RecipeCheckService), "baseUrl");
            Set(service, typeof(RecipeCheckService), "baseUrl", server.BaseUrl + "rc/");
            server.On("/rc/v1/recipeCheck", "{\"noPush\":0,\"data\":[{\"item\":\"阿莫西林\",\"msg\":\"青霉素过敏者禁用\",\"msgType\":1}]}");
            try
            {
                SimpleRequest req = new SimpleRequest { data = new RecipeCheckParam { gender = 1, age = 30, drugNames = new List<string> { "阿莫西林" } } };
                Outcome o = Run("RecipeCheck", req);
                Assert.True(o.Ok, Convert.ToString(o.Error));
                RecipeCheckInfo risk = Assert.Single((List<RecipeCheckInfo>)o.Data);
                // Each risk's tips joins item and msg with a full-width colon and ends with a
                // full-width full stop, as the expected string shows for 阿莫西林 and its message.
                Assert.Equal("阿莫西林：青霉素过敏者禁用。", risk.tips);
                LoopbackServer.Request sent = server.Requests.Single();
                // GetRawConstantValue works only on a const field, so the key is read from the
                // service instead of being repeated in the test.
                string key = (string)typeof(RecipeCheckService).GetField("ftKey", Field).GetRawConstantValue();
                // The sign header must equal the HMAC-MD5 of the exact body text under that key.
                Assert.Equal(SecurityHelper.HMacMD5(sent.Text, key), sent.Headers["sign"]);

                // the check engine's error is the callback's error
                server.On("/rc/v1/recipeCheck", "{\"error\":\"规则库不可用\"}");
                o = Run("RecipeCheck", req);
                Assert.False(o.Ok);
                Assert.Equal("规则库不可用", o.Error.Message);
            }
            finally
            {
                Set(service, typeof(RecipeCheckService), "baseUrl", oldUrl);
                systemDmn.Instance.ServerConfig = oldConfig;
            }
        }

        [Fact]
        public void SaveCaseRecordBlanksAMalformedIdCardAndNeedsOneWellFormedContact()
        {
            // Sets the APPM service's address directly, because this command uses the address from
            // the last call and not the config.
            BusinessModule.WebService.APPMWebService.GetInstance().sBaseUrl = server.BaseUrl + "appm/";   // this call reuses the last address
            server.On("/appm/phar!saveCaseRecordAndInfo", Ok);
            // as ElectronicMedicalRecordWindow builds it
            CaseInfo info = new CaseInfo { identity = "11010519491231002", phone = "13800138000", name = "王五" };
            Outcome o = Run("SaveCaseRecord", Paras("caseRecord", new CaseRecord(), "caseInfo", info));
            Assert.True(o.Ok, Convert.ToString(o.Error));
            string body = server.Requests.Single().Text;
            Assert.Contains("\"identity\":\"\"", body);
            Assert.Contains("\"phone\":\"13800138000\"", body);

            // neither is well-formed: refused before the server is asked
            info = new CaseInfo { identity = "110105194912310021", phone = "2380013800" };
            // When both values fail the command's checks it refuses, and the server still holds
            // only the first request.
            o = Run("SaveCaseRecord", Paras("caseRecord", new CaseRecord(), "caseInfo", info));
            Assert.False(o.Ok);
            Assert.Equal("电子病历的身份证号与手机号格式都不正确！", o.Error.Message);
            Assert.Single(server.Requests);

            // while the business waits to end, the window sends PatientDmn's record; a cleared sex is 0
            PatientDmn.Instance.Clear();
            PatientDmn.Instance.Phone = "13800138000";
            CaseBaseInfo record = PatientDmn.Instance.ToCaseInfo();
            o = Run("SaveCaseRecord", Paras("caseRecord", record.caseRecord, "caseInfo", record.caseInfo));
            Assert.True(o.Ok, Convert.ToString(o.Error));
            // After Clear, the record's sex is sent as 0.
            Assert.Contains("\"gender\":0", server.Requests.Last().Text);
        }

        /// <summary>
        /// Every name a part passes to BusinessWrapper (string literals, ConsultRecordManager's queries,
        /// ChooseDrugViewModel's "DBGetCommonHerb", PicturePresWindow's "PCAuthPicPres", the
        /// Eleme/ModeC/BravoLor end tasks) has an entry, and every entry of the shipped command
        /// modules makes its command.
        /// </summary>
        [Fact]
        public void EveryCommandNameResolvesFromTheShippedConfig()
        {
            // Space-separated names that the program passes to BusinessWrapper; each one must be
            // an InstanceName in one of the three module files.
            const string used = "AuthElectPres AuthPicPres PCAuthPicPres Back BravoLorEndTask BravoLorReceiveTask ElemeEndTask ElemeReceiveTask " +
                "EndAuditBusiness EndTalk EndTask GetAliPlatformUrl GetAslkTips GetBaseDrugByIds GetCaseInfoByBusiId GetCaseInfoByIDCard " +
                "GetCaseInfoByIdentityOrPhone GetCaseRecordByPhone GetCaseRecordByIdentityOrPhone GetCategorys GetDoctorPermissionList GetDrugDosage GetDrugUsages GetDrugUsagesElem GetDrugs " +
                "DBGetCommonHerb GetInitDiagDrugTips GetInitDiagTips GetPcHistoryBusinessDetail GetPresUrl GetSdybMedicareDrugs GetStoreNotice " +
                "Init Login ModeCEndTask ModeCReceiveTask NoticePicPresesResult Pause RHYaoFangPharUpdatePres ReceiveTask RecipeCheck RecipeCheckEx " +
                "RecommandDrug Resume SaveBusiServiceType SaveCaseRecord SearchInsuranceDrugCount SearchInsuranceDrugList SetDealHisPres " +
                "SetFreeFromHisPres UpdateOutPresStatus UploadRecommandResult Verify WebCheckIsDrugsExist WebConfirmPay WebGetCoDrugs " +
                "WebGetDoctorLoginType WebGetDrugConflicts WebGetDrugInfoForThird WebGetDrugStockForThird WebGetPatientDiseases WebGetPcStoreName " +
                "WebGetPharFingers WebGetStoreExtraInfo WebPushUserMessage WebSaveBlackList WebUPloadBusinessDrugs WebUpdatePassword " +
                "WebUploadBusiAdvice WebUploadBusiEvaluation WebUploadBusiSympton WebUploadPcUserInfo WebUploadUserInfo YaoFangGetDrugInstruct";
            string dir = AppDomain.CurrentDomain.BaseDirectory + "Config/Ioc/Module/";
            List<XElement> nodes = new[] { "OpCommandModule.xml", "DataCommandModule.xml", "CbCommandModule.xml" }
                .SelectMany(f => XDocument.Load(dir + f).Root.Elements("Node")).ToList();
            List<string> names = nodes.Select(n => (string)n.Attribute("InstanceName")).ToList();
            // Except leaves the used names that have no entry, so a failure lists exactly the
            // missing ones.
            Assert.Empty(used.Split(' ').Except(names));
            foreach (XElement node in nodes)
            {
                // Each entry must resolve to an ICommand of exactly the class its ClassFullName
                // gives, not a subclass or another type.
                object cmd = CommandIocFactory.GetInstance((string)node.Attribute("InstanceName"));
                Assert.True(cmd is ICommand, (string)node.Attribute("InstanceName"));
                Assert.Equal((string)node.Attribute("ClassFullName"), cmd.GetType().FullName);
            }
        }
    }
}
