/*
 * Login, password change and case-record history are tested through LoginViewModel,
 * ModifyPasswordModel and ConsultRecordManager. The expected state right after a command is
 * checked first. The body the platform received is then read by polling the loopback server's
 * recorded requests. The constructor initialises the IoC container and marks the program as
 * initialised. It points both the config file and the web service singleton's sBaseUrl at the
 * server and makes the test thread DispatcherHelper's UI thread. Dispose first waits for
 * thread-pool workers to return to their starting count, then restores every changed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BusinessModule.WebService;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RALTEVEX.CommonUI;
using RALTEVEX.Domain;
using RALTEVEX.IocFactory;
using RALTEVEX.UCtrl;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The code under the login, change-password and medical-record windows (RALTEVEX.CommonUI, RALTEVEX.UCtrl):
    /// their view models and managers run the commands by name against a loopback platform. Async
    /// callbacks cannot come back under Mono, so what reaches the platform is checked.
    /// </summary>
    [Collection("NetConfig")]
    public class CommonUITests : IDisposable
    {
        /// <summary>
        /// The shared init flag and base URL are captured before the constructor changes them, for
        /// Dispose to put back.
        /// </summary>
        private readonly bool wasInit = StatusInfoDmn.Instance.isInit;
        private readonly string oldBaseUrl = APPMWebService.GetInstance().sBaseUrl;
        private readonly LoopbackServer server = new LoopbackServer();
        private readonly IDisposable config;
        /// <summary>
        /// The free worker-thread count is read before any command runs; Dispose waits until it
        /// returns to this number.
        /// </summary>
        private readonly int freeThreads = FreeThreads();

        public CommonUITests()
        {
            IocManager.Instance.Init();
            StatusInfoDmn.Instance.isInit = true;
            config = LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/");
            // The web service singleton's base URL is set directly as well as the config file;
            // oldBaseUrl restores it in Dispose.
            APPMWebService.GetInstance().sBaseUrl = server.BaseUrl + "appm/";
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();   // the test thread plays the WPF thread
        }

        public void Dispose()
        {
            // a command still on the pool posts its callback through DispatcherHelper: let it finish first
            for (int i = 0; i < 50 && FreeThreads() < freeThreads; i++)
            {
                Thread.Sleep(100);
            }
            Messenger.Default.Unregister(this);
            DispatcherHelper.Reset();
            APPMWebService.GetInstance().sBaseUrl = oldBaseUrl;
            StatusInfoDmn.Instance.isInit = wasInit;
            config.Dispose();
            server.Dispose();
        }

        /// <summary>
        /// Only worker threads are counted; the I/O completion count is read and ignored.
        /// </summary>
        private static int FreeThreads()
        {
            int free, freeIo;
            ThreadPool.GetAvailableThreads(out free, out freeIo);
            return free;
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about 10 seconds, returning the first recorded request
        /// with the path, and throws naming the path if none arrives.
        /// </summary>
        private LoopbackServer.Request WaitFor(string path)
        {
            for (int i = 0; i < 100; i++)
            {
                LoopbackServer.Request r = server.Requests.FirstOrDefault(x => x.Path == path);
                if (r != null)
                {
                    return r;
                }
                Thread.Sleep(100);
            }
            throw new Exception(path + " was not requested");
        }

        /// <summary>
        /// Each hash byte is written as two lowercase hex digits, giving 32 characters, the form
        /// the tests expect in request bodies.
        /// </summary>
        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        [Fact]
        public void LoginCommandChecksLoginTypeAndSendsTheHashedPassword()
        {
            // Login type 1 lets the password login continue; pharLogin answers -2, so only the
            // request it received is checked.
            server.On("/appm/phar!getDoctorLoginType", "{\"resultCode\":\"0\",\"result\":1}");
            server.On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"-2\",\"msg\":\"x\"}");
            LoginViewModel vm = new LoginViewModel { InitResult = true, Account = "doc8", Password = "pw8" };

            vm.LoginCommand.Execute(null);

            // The tips text and the disabled button are set at once, before the platform answers.
            Assert.Equal("正在登录中...", vm.ErrorTips);
            Assert.False(vm.CanLogin);
            string body = WaitFor("/appm/phar!pharLogin.ft").Text;
            Assert.Contains("\"account\":\"doc8\"", body);
            Assert.Contains("\"password\":\"" + Md5("pw8") + "\"", body);
        }

        [Fact]
        public void LoginIsRefusedForFingerprintOnlyAccountAndForTooLongAccount()
        {
            string notice = null;
            Messenger.Default.Register<string>(this, "ShowNotice", s => notice = s);
            // Login type 2 makes the view model switch to fingerprint mode instead of posting the
            // password.
            server.On("/appm/phar!getDoctorLoginType", "{\"resultCode\":\"0\",\"result\":2}");
            LoginViewModel vm = new LoginViewModel { InitResult = true, Account = "doc9", Password = "pw9" };

            vm.LoginCommand.Execute(null);

            // the account may only sign in by fingerprint: the window switches to that mode
            Assert.Equal(1, vm.CurrentMode);
            Assert.True(vm.IsFingerLogin);
            Assert.False(vm.IsPwdLogin);
            Assert.Contains("指纹识别登录", notice);

            // With login type 0 again, a 33-character account is refused locally: the tips are
            // set, the command stays executable, and no login request is sent.
            server.On("/appm/phar!getDoctorLoginType", "{\"resultCode\":\"0\",\"result\":0}");
            vm.CurrentMode = 0;
            vm.Account = new string('a', 33);
            vm.LoginCommand.Execute(null);
            Assert.Equal("账号输入太长", vm.ErrorTips);
            Assert.True(vm.LoginCommand.CanExecute(null));
            // The pause gives any wrongly started request time to reach the server before checking
            // that none did.
            Thread.Sleep(300);
            Assert.DoesNotContain(server.Requests, r => r.Path == "/appm/phar!pharLogin.ft");
        }

        [Fact]
        public void ChangePasswordNeedsMatchingNewPasswordsThenSendsThemHashed()
        {
            server.On("/appm/phar!updatePassword.ft", "{\"resultCode\":\"0\"}");
            ModifyPasswordModel vm = new ModifyPasswordModel { Account = "doc5", OldPassword = "old5", NewPassword1 = "new5", NewPassword2 = "new6" };

            // Different new passwords are caught before any request, and CanLogin stays true so
            // the user can correct them.
            vm.confirmCommand.Execute(null);
            Assert.Equal("两次输入的新密码不一致", vm.ErrorTips);
            Assert.True(vm.CanLogin);

            vm.NewPassword2 = "new5";
            vm.confirmCommand.Execute(null);
            // Once the two new passwords match, the button is disabled and the old and new
            // passwords are sent, each MD5-hashed.
            Assert.False(vm.CanLogin);
            string body = WaitFor("/appm/phar!updatePassword.ft").Text;
            Assert.Contains("\"account\":\"doc5\"", body);
            Assert.Contains("\"oldPassword\":\"" + Md5("old5") + "\"", body);
            Assert.Contains("\"newPassword\":\"" + Md5("new5") + "\"", body);
        }

        [Fact]
        public void MedicalRecordHistoryIsQueriedByIdentityOrPhonePageByPage()
        {
            server.On("/appm/phar!getCaseRecordByIdentityOrPhone", "{\"resultCode\":\"0\",\"resultObject\":[]}");
            ConsultRecordManager records = new ConsultRecordManager();

            // Arguments are identity, phone, page 1 and page size 10; the manager also keeps
            // identity and phone in its properties.
            records.GetCaseRecordIdentityOrPhone("11010119900307001X", "13800000005", 1, 10);

            Assert.Equal("11010119900307001X", records.Identity);
            Assert.Equal("13800000005", records.Phone);
            string body = WaitFor("/appm/phar!getCaseRecordByIdentityOrPhone").Text;
            Assert.Contains("\"identity\":\"11010119900307001X\"", body);
            Assert.Contains("\"phone\":\"13800000005\"", body);
            Assert.Contains("\"page\":1", body);
            Assert.Contains("\"size\":10", body);

            // Clearing sets Phone to an empty string, not null, and empties CaseRecords.
            records.ClearConsultRecord();
            Assert.Equal("", records.Phone);
            Assert.Empty(records.CaseRecords);
        }
    }
}
