/*
 * Runs the list, page and record commands a signed-in pharmacist's screens issue, from the
 * Business call to the body a LoopbackServer receives and the result ResultPoster hands back. The
 * constructor points the APPM and INT consultation addresses in NetConfig.xml at the server and
 * sets the account to doc5. Dispose puts back that account and the two pause flags, then releases
 * the config and stops the server. Result is the shared path: it waits until OldDataOperator holds
 * no queued command of the awaited type, makes the call, and blocks for the first matching result.
 * A few tests reach past Business to cover the login, training and pushed-record paths, using
 * reflection on private fields or raw text handed to the server command handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BusinessModule;
using BusinessModule.WebService;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The list and page jobs from the call each window's handler makes (Business.X, as
    /// the window passes it) through CommandWorker / OldDataOperator and the web-service clients
    /// to a loopback platform, and back through ResultPoster as Controler.OperateResultCall takes it.
    /// </summary>
    [Collection("NetConfig")]
    public class JobsListsPagesTests : IClassFixture<EngineWorker>, IDisposable
    {
        private const string Ok = "{\"resultCode\":\"0\",\"resultObject\":{}}";
        private readonly LoopbackServer server = new LoopbackServer();
        private readonly List<IDisposable> configs = new List<IDisposable>();
        private readonly Business business = Business.GetInstance();
        /// <summary>
        /// Read when xUnit builds the instance, before the test body runs, so Dispose restores the
        /// shared singletons' earlier values.
        /// </summary>
        private readonly string wasAccount = DoctorDmn.Instance.account;
        private readonly bool wasPause = StatusInfoDmn.Instance.isPharPause, wasWaitPause = StatusInfoDmn.Instance.isPharWaitPause;

        public JobsListsPagesTests()
        {
            // Each handle undoes its change when disposed; both are released in Dispose.
            configs.Add(LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"));
            configs.Add(LoopbackServer.SetConfig("NetConfig.xml", "INTConsultUrl", server.BaseUrl + "int/"));
            // doc5 is the account later checks look for in request bodies.
            DoctorDmn.Instance.account = "doc5";
        }

        public void Dispose()
        {
            DoctorDmn.Instance.account = wasAccount;
            StatusInfoDmn.Instance.isPharPause = wasPause;
            StatusInfoDmn.Instance.isPharWaitPause = wasWaitPause;
            configs.ForEach(c => c.Dispose());
            server.Dispose();
        }

        /// <summary>Runs the window's call and waits for the result Controler would be handed.</summary>
        private static ResultEventArgs Result(OpCommandType type, Func<int> call)
        {
            ResultEventArgs got = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            EventHandler<ResultEventArgs> handler = (s, e) => { if (e.type == type && got == null) { got = e; done.Set(); } };
            ResultPoster.Instance.ResultCallback += handler;
            try
            {
                // OldDataOperator posts a result before it takes that command off its queue, and
                // drops a command of a type still queued: the one before is let go first
                const BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
                // dataLock is read as a static field, and mqDataOperates is read from the
                // OldDataOperator singleton.
                object dataLock = typeof(OldDataOperator).GetField("dataLock", Field).GetValue(null);
                List<OldCommand> queued = (List<OldCommand>)typeof(OldDataOperator).GetField("mqDataOperates", Field).GetValue(OldDataOperator.Instance);
                // The queue is checked under dataLock for up to ten seconds; SpinUntil's false on
                // timeout is ignored, so the call goes ahead regardless.
                SpinWait.SpinUntil(() => { lock (dataLock) { return !queued.Any(c => c.type == type); } }, 10000);
                // Every call made here returns 0 on the path tested; a non-zero return fails
                // before any wait.
                Assert.Equal(0, call());
                Assert.True(done.Wait(20000), type + " posted no result");
                return got;
            }
            finally
            {
                ResultPoster.Instance.ResultCallback -= handler;
            }
        }

        private string Sent(string path)
        {
            // Last throws when the path was never asked, failing the test; when a path was called
            // more than once, the latest body is checked.
            return server.Requests.Last(r => r.Path == path).Text;
        }

        [Fact]
        public void RealConsultOrdersOfTodayReachTheList()
        {
            server.On("/appm/phar!getRealConsultList.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"num\":1,\"result\":[{\"busiId\":31,\"userName\":\"王五\"}]}}");
            object window = new object();
            // The start and end times go out as startTime and endTime, and the window object comes
            // back as the result's sender.
            ResultEventArgs e = Result(OpCommandType.WebGetRealConsults, () => business.WebGetRealConsults("2024-05-01 00:00:00", "2024-05-01 23:59:59", "", 1, 10, window));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Same(window, e.sender);
            Assert.Equal(31, ((ApptOrderList)e.data).result.Single().busiId);
            string sent = Sent("/appm/phar!getRealConsultList.ft");
            Assert.Contains("\"startTime\":\"2024-05-01 00:00:00\"", sent);
            Assert.Contains("\"endTime\":\"2024-05-01 23:59:59\"", sent);
        }

        [Fact]
        public void AppointmentsListAndCallingTheUserPushesAndCallsBack()
        {
            server.On("/appm/phar!getApptConsultList.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"num\":1,\"result\":[{\"busiId\":0,\"apptId\":8}]}}")
                  .On("/appm/phar!pushUserMessgae.ft", Ok).On("/appm/phar!heart.ft", Ok);
            // Page 2 of 10 rows with source type 0 is passed through unchanged into the body.
            ResultEventArgs e = Result(OpCommandType.WebGetAppointments, () => business.WebGetAppointments("2024-05-01 10:00:00", "", 0, 2, 10));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Equal(8, ((ApptOrderList)e.data).result.Single().apptId);
            string sent = Sent("/appm/phar!getApptConsultList.ft");
            Assert.Contains("\"page\":2", sent);
            Assert.Contains("\"rows\":10", sent);
            Assert.Contains("\"sourceType\":0", sent);

            // ApptConsultItem's call button: an appointment is pushed with type 3, then the user is called back
            StatusInfoDmn.Instance.isPharPause = StatusInfoDmn.Instance.isPharWaitPause = false;
            // The push runs with both pause flags just cleared; their earlier values were captured
            // in the fields and come back in Dispose.
            e = Result(OpCommandType.WebPushUserMessage, () => business.WebPushUserMessage("13800000000", 5L, 6L, 8L, 3));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Contains("\"apptId\":8", Sent("/appm/phar!pushUserMessgae.ft"));
            Assert.Contains(server.Requests, r => r.Path == "/appm/phar!heart.ft");

            // a refused push reaches the item as a failure (it shows the button again)
            server.On("/appm/phar!pushUserMessgae.ft", "{\"resultCode\":\"-1\"}");
            // The refusal carries no msg, so the error is the command's fixed text.
            e = Result(OpCommandType.WebPushUserMessage, () => business.WebPushUserMessage("13800000000", 5L, 6L, 8L, 3));
            Assert.False(e.result);
            Assert.Equal("推送用户消息失败", e.error.Message);
        }

        [Fact]
        public void HistoryListAndReplyToAnItem()
        {
            server.On("/appm/phar!getHistoryBusinessSafe", "{\"resultCode\":\"0\",\"resultObject\":{\"num\":1,\"result\":[{\"code\":\"h1\"}]}}")
                  .On("/appm/phar!updateBusiReply.ft", Ok);
            // ConsultListControl: every filter at -1
            ResultEventArgs e = Result(OpCommandType.WebGetHistoryBusiness, () => business.GetHistoryBusinesses("2024-05-01", "2024-05-31", -1, -1, -1, -1, 3, 20));
            Assert.True(e.result);
            // The single entry's code h1 comes through the HistoryBusinessList.
            Assert.Equal("h1", ((HistoryBusinessList)e.data).result.Single().code);
            string sent = Sent("/appm/phar!getHistoryBusinessSafe");
            Assert.Contains("\"page\":3", sent);
            Assert.Contains("\"rows\":20", sent);

            // ConsultControl's reply to the user
            e = Result(OpCommandType.WebUploadBusiReply, () => business.UploadBusiReply(41, "多喝水", null));
            // A null window is accepted for the reply.
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Contains("多喝水", Sent("/appm/phar!updateBusiReply.ft"));
        }

        [Fact]
        public void AuditHistoryAndAppealWithTheShippedOptions()
        {
            server.On("/appm/phar!getAuditPresRecordSafe", "{\"resultCode\":\"0\",\"resultObject\":{\"num\":2,\"result\":[]}}")
                  .On("/appm/phar!savePresAppeal", Ok);
            ResultEventArgs e = Result(OpCommandType.WebGetAuditPreses, () => business.WebGetAuditPreses("2024-05-01", "2024-05-31", 1, 10));
            // The audit list arrives as a HistoryBusinessList whose num is 2, even though its
            // result array is empty.
            Assert.True(e.result);
            Assert.Equal(2, ((HistoryBusinessList)e.data).num);

            // AppealWindow offers the reasons of Config/Data/AppealOptionConfig.xml
            Assert.Contains("审核结果有误", new WorkStation.UI.Consult.AppealViewModel().Options);
            // The appeal below sends a reason the view model's Options must contain.
            object window = new object();
            e = Result(OpCommandType.WebSaveAppeal, () => business.SavePresAppeal(51, "审核结果有误", "doc5", "张药师", window));
            Assert.True(e.result, Convert.ToString(e.error));
            // The saved appeal's data is the reason text itself.
            Assert.Equal("审核结果有误", e.data);
            Assert.Contains("\"busiId\":51", Sent("/appm/phar!savePresAppeal"));

            server.On("/appm/phar!savePresAppeal", "{\"resultCode\":\"-1\"}");
            e = Result(OpCommandType.WebSaveAppeal, () => business.SavePresAppeal(51, "其他", "doc5", "张药师", window));
            // With the reason "其他" and resultCode -1, only the failure is checked.
            Assert.False(e.result);
        }

        [Fact]
        public void TextConsultSendsAndEndsThroughTheIntService()
        {
            server.On("/int/endConsult", Ok).On("/int/sendDocMessage", Ok);
            object window = new object();
            // INTChatControl sends a text (type 1) as the signed-in pharmacist; the chat is told by a push message
            List<ServerEventArgs> posted = new List<ServerEventArgs>();
            // Every CommandPoster callback is collected under a lock, since it may arrive on
            // another thread; the handler is removed in finally.
            EventHandler<ServerEventArgs> handler = (s, a) => { lock (posted) { posted.Add(a); } };
            CommandPoster.Instance.CommandCallback += handler;
            try
            {
                ResultEventArgs said = Result(OpCommandType.INTSendMessage, () => business.SendINTMessage(61, 1, "请按时服药", "tk", "ak", "fl", 0, null, 0, window));
                Assert.True(said.result, Convert.ToString(said.error));
                Assert.Contains("\"content\":\"请按时服药\"", Sent("/int/sendDocMessage"));
                Assert.Contains("\"account\":\"doc5\"", Sent("/int/sendDocMessage"));
                // Exactly one push message is expected, and it carries business id 61 as a long.
                lock (posted) { Assert.Equal(61L, ((PushMessage)posted.Single(p => p.type == CbCommandType.PushMessage).data).busiId); }

                // a consult the user already ended (-42) is no error: the window is told by the content
                server.On("/int/sendDocMessage", "{\"resultCode\":\"-42\"}");
                said = Result(OpCommandType.INTSendMessage, () => business.SendINTMessage(61, 1, "还在吗", "tk", "ak", "fl", 0, null, 0, window));
                Assert.True(said.result);
                // -42 comes back as the int data while result stays true.
                Assert.Equal(-42, said.data);

                // a picture (2) and a voice message (7) go to the file server (NetConfig FileServerAddr)
                // first, and the message carries the id it was stored under; the voice file is then deleted
                server.On("/int/sendDocMessage", Ok);
                // Files are written to the base directory, where the loopback file store also
                // lives.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Small files with known bytes, so the stored copy can be compared byte for byte.
                File.WriteAllBytes(dir + "chat.jpg", new byte[] { 0xFF, 0xD8, 7 });
                File.WriteAllBytes(dir + "chat.amr", new byte[] { 0x23, 0x21, 8 });
                // In C# 5 and later each foreach iteration has its own type variable, so the
                // lambda handed to Result captures the current value.
                foreach (int type in new[] { 2, 7 })
                {
                    string file = dir + (type == 2 ? "chat.jpg" : "chat.amr");
                    byte[] bytes = File.ReadAllBytes(file);
                    said = Result(OpCommandType.INTSendMessage, () => business.SendINTMessage(61, type, file, "tk", "ak", "fl", 0, null, 0, window));
                    Assert.True(said.result, Convert.ToString(said.error));
                    // Escaped slashes in the JSON body are unescaped before matching, and the
                    // content must be a group1/M00/ storage id.
                    string id = Regex.Match(Sent("/int/sendDocMessage").Replace("\\/", "/"), "\"content\":\"(group1/M00/[^\"]+)\"").Groups[1].Value;
                    // The stored id keeps the file's extension.
                    Assert.EndsWith(Path.GetExtension(file), id);
                    Assert.Equal(bytes, File.ReadAllBytes(dir + "FdfsStore/127.0.0.1/" + id));
                }
                // After both sends the picture file remains and the voice file is gone; the
                // picture is removed here by the test.
                Assert.True(File.Exists(dir + "chat.jpg"));
                Assert.False(File.Exists(dir + "chat.amr"));
                File.Delete(dir + "chat.jpg");
            }
            finally
            {
                CommandPoster.Instance.CommandCallback -= handler;
            }

            // INTChatWindowControl: a plain (non-Zenvobex) user, channel 0
            ResultEventArgs e = Result(OpCommandType.INTEndConsult, () => business.EndINTConsult(61, "doc5", 0, "tk", "ak", "fl", window));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Equal(61L, e.data);
            string sent = Sent("/int/endConsult");
            Assert.Contains("\"account\":\"doc5\"", sent);
            Assert.Contains("\"tokenId\":\"tk\"", sent);
            // The token and fleg ids passed in go into the body under tokenId and flegId.
            Assert.Contains("\"flegId\":\"fl\"", sent);
        }

        [Fact]
        public void OfflineConsultCreatesEndsAndRecordsTheBusiness()
        {
            server.On("/appm/phar!startBusiness.ft", "{\"resultCode\":\"0\",\"resultObject\":71}")
                  .On("/appm/phar!endBusiness.ft", Ok).On("/appm/phar!updateBusiSymptom.ft", Ok)
                  .On("/appm/phar!updateBusiAdvice.ft", Ok).On("/appm/phar!uploadRecommandInfo.ft", Ok);
            // userid and userId are both set to the same id.
            PhoneUser user = new PhoneUser { phoneNum = "13900000000", userid = "9", userId = "9" };
            List<DrugInfo> drugs = new List<DrugInfo> { new DrugInfo { drugid = 4, value = 2 } };
            // OfflineChantControl, first save: no business yet
            ResultEventArgs e = Result(OpCommandType.WebUploadOfflineBusiness, () => business.SaveOffileBusiness(-1, user, "咳嗽", "干咳三天", "多休息", drugs));
            // A business id of -1 means none exists yet; the id 71 from startBusiness.ft comes
            // back as the data and is carried into the later uploads.
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Equal(71L, e.data);
            Assert.Contains("\"busiId\":71", Sent("/appm/phar!uploadRecommandInfo.ft"));
            Assert.Contains("干咳三天", Sent("/appm/phar!updateBusiSymptom.ft"));
        }

        [Fact]
        public void ClinicUsersSearchAddAndEdit()
        {
            server.On("/appm/vill!searchPhoneUsers.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"num\":1,\"result\":[{\"userid\":\"3\"}]}}")
                  .On("/appm/vill!addPhoneUser.ft", "{\"resultCode\":\"0\",\"resultObject\":88}")
                  .On("/appm/vill!chagePhoneUser.ft", "{\"resultCode\":\"0\"}");
            // Page 1 of 10, with the phone prefix 1390 sent as the search text.
            ResultEventArgs e = Result(OpCommandType.WebGetUsersByPhone, () => business.WebGetUsersByPhone(1, 10, "1390"));
            Assert.True(e.result);
            Assert.Equal("3", ((PhoneUserList)e.data).result.Single().userid);
            Assert.Contains("1390", Sent("/appm/vill!searchPhoneUsers.ft"));

            // AddUser: the new user comes back with the id the server gave, for the offline chat
            object window = new object();
            e = Result(OpCommandType.WebUploadMobileUserInfo, () => business.WebAddMobileUserInfo(new PhoneUser { userName = "赵六", phoneNum = "13911111111" }, window));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Same(window, e.sender);
            // The id 88 is a number in the answer and comes back as the string "88" on the posted
            // PhoneUser.
            Assert.Equal("88", ((PhoneUser)e.data).userId);
            Assert.Contains("赵六", Sent("/appm/vill!addPhoneUser.ft"));

            e = Result(OpCommandType.WebModifyMobileUserInfo, () => business.WebEditMobileUserInfo(new PhoneUser { userid = "88", userName = "赵七" }, window));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Contains("赵七", Sent("/appm/vill!chagePhoneUser.ft"));

            // resultCode -5 with no msg gives an error that names the code.
            server.On("/appm/vill!addPhoneUser.ft", "{\"resultCode\":\"-5\",\"resultObject\":0}");
            e = Result(OpCommandType.WebUploadMobileUserInfo, () => business.WebAddMobileUserInfo(new PhoneUser { userName = "赵六" }, window));
            Assert.False(e.result);
            Assert.Equal("错误码：-5", e.error.Message);
        }

        [Fact]
        public void FansSignedUsersArticlesAndGroupMessage()
        {
            server.On("/appm/phar!getDocUnreadMsg.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"num\":1,\"result\":[{}]}}")
                  .On("/appm/phar!getSignUserInfoNew.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"num\":1,\"result\":[{\"userid\":\"12\"}]}}")
                  .On("/appm/phar!getArticles.ft", "{\"resultCode\":\"0\",\"resultObject\":[{\"title\":\"春季养生\"}]}");
            // The fans list is read from getDocUnreadMsg.ft and must hold exactly one entry.
            Assert.Single(((MyFansList)Result(OpCommandType.WebGetMyFans, () => business.WebGetMyFans(1, 10)).data).result);
            ResultEventArgs e = Result(OpCommandType.WebGetSignUserInfo, () => business.WebGetSignUserInfo(1, 10, 0, "c1"));
            Assert.Equal("12", ((PhoneUserList)e.data).result.Single().userid);
            // The last argument goes out as contractCode.
            Assert.Contains("\"contractCode\":\"c1\"", Sent("/appm/phar!getSignUserInfoNew.ft"));
            e = Result(OpCommandType.WebGetArticles, () => business.WebGetArticles(2, "养生", 1, 10));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Contains("养生", Sent("/appm/phar!getArticles.ft"));

            // GroupMessage: a user not yet chatted with is skipped, nothing is asked and nobody fails
            int asked = server.Requests.Count;
            // A user with status 0 is the one skipped; the data is an empty List<string>.
            e = Result(OpCommandType.SendGroupMessage, () => business.SendGroupMessage(new List<PhoneUser> { new PhoneUser { userid = "12", status = 0 } }, null, "你好"));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Empty((List<string>)e.data);
            Assert.Equal(asked, server.Requests.Count);
        }

        [Fact]
        public void HealthRecordsAndAssessments()
        {
            server.On("/appm/phar!searchRecentMeasureRecord.ft", "{\"resultCode\":\"0\",\"resultObject\":[{}]}")
                  .On("/appm/phar!searchUserHealth.ft", "{\"resultCode\":\"0\",\"resultObject\":[{}]}");
            // HealthRecord: the user's latest 10 measures before the chosen time
            ResultEventArgs e = Result(OpCommandType.WebGetHealthRecord, () => business.GetHealthRecords(15, "2024-05-01 23:59:59", "1", 10, 2, null));
            // The time is sent as given, and page 2 must appear in the body.
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Single((List<HealthRecord>)e.data);
            string sent = Sent("/appm/phar!searchRecentMeasureRecord.ft");
            Assert.Contains("2024-05-01 23:59:59", sent);
            Assert.Contains("\"page\":2", sent);
            e = Result(OpCommandType.WebGetUserHealthAssess, () => business.GetUserHealthAssess(15, 1, 10));
            Assert.True(e.result, Convert.ToString(e.error));
            // User id 15 must appear in the body.
            Assert.Contains("15", Sent("/appm/phar!searchUserHealth.ft"));
        }

        [Fact]
        public void RevisitPlansListed()
        {
            server.On("/int/getVisitPlan", "{\"resultCode\":\"0\",\"resultObject\":{\"total\":1,\"list\":[{}]}}");
            object window = new object();
            // The request object is built by the test and passed to GetRVPlan as it is.
            var req = new INTConsultWebService.getRVPlanReq { account = "doc5", planDate = "2024-05-02", page = 1, rows = 10 };
            ResultEventArgs e = Result(OpCommandType.GetRVPlan, () => business.GetRVPlan(req, window));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Equal(1, ((INTConsultWebService.getRVPlanRspList)e.data).total);
            Assert.Contains("2024-05-02", Sent("/int/getVisitPlan"));

            // RvPlanTimeWin adds a plan (type 0); one the service refuses comes back as "0" (already exists)
            server.On("/int/addVisitPlan", Ok);
            // Added with a null window.
            var add = new INTConsultWebService.AddRVPlanReq { account = "doc5", userId = 15, planDate = "2024-05-09", type = 0 };
            e = Result(OpCommandType.AddRVPlan, () => business.AddRVPlan(add, null));
            // On success the data is the same request object that was sent.
            Assert.Same(add, e.data);
            server.On("/int/addVisitPlan", "{\"resultCode\":\"-1\"}");
            e = Result(OpCommandType.AddRVPlan, () => business.AddRVPlan(add, null));
            // On refusal the data is the string "0" rather than an error.
            Assert.Equal("0", e.data);
        }

        [Fact]
        public void OldAndNewSchedules()
        {
            // Both the plain and the .ft scheduling paths are answered, and the check below
            // accepts a request to either.
            server.On("/appm/phar!getScheduleList.ft", "{\"resultCode\":\"0\",\"resultObject\":[{}]}")
                  .On("/appm/phar!querySchedulingList", "{\"resultCode\":\"0\",\"resultObject\":[{}]}")
                  .On("/appm/phar!querySchedulingList.ft", "{\"resultCode\":\"0\",\"resultObject\":[{}]}");
            ResultEventArgs e = Result(OpCommandType.WebGetSchedules, () => business.WebGetSchedules("2024-05-06"));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Single((List<Schedule>)e.data);
            Assert.Contains("2024-05-06", Sent("/appm/phar!getScheduleList.ft"));
            e = Result(OpCommandType.WebGetSchedulingList, () => business.WebGetSchedulingList("2024-05-06 00:00:00", "2024-05-12 23:59:59"));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Contains(server.Requests, r => r.Path.Contains("querySchedulingList") && r.Text.Contains("2024-05-12 23:59:59"));

            server.On("/appm/phar!updateOvertime.ft", "{\"resultCode\":\"-1\",\"msg\":\"x\"}");
            e = Result(OpCommandType.WebUpdateOvertime, () => business.WebUpdateOvertime(5, "2024-05-07", 1));
            Assert.False(e.result);
            // Only the prefix is checked, so the platform's msg may follow the fixed text.
            Assert.StartsWith("修改报班列表失败", e.error.Message);
        }

        [Fact]
        public void NewTrainingCountFromTheTrainingServer()
        {
            // The training client is a private instance field of OldDataOperator with its own
            // private baseUrl, so it is redirected by reflection and put back in finally.
            FieldInfo serviceField = typeof(OldDataOperator).GetField("trainingService", BindingFlags.NonPublic | BindingFlags.Instance);
            TrainingService service = (TrainingService)serviceField.GetValue(OldDataOperator.Instance);
            FieldInfo urlField = typeof(TrainingService).GetField("baseUrl", BindingFlags.NonPublic | BindingFlags.Instance);
            object old = urlField.GetValue(service);
            urlField.SetValue(service, server.BaseUrl + "train/");
            try
            {
                server.On("/train/getTraningNews", "{\"code\":0,\"count\":4}");
                ResultEventArgs e = Result(OpCommandType.WebGetNewTrainingCount, () => business.GetNewTrainingCount("doc5"));
                Assert.True(e.result, Convert.ToString(e.error));
                // code 0 is success, and the answer's count 4 becomes the data.
                Assert.Equal(4, e.data);
                Assert.Contains("doc5", Sent("/train/getTraningNews"));

                server.On("/train/getTraningNews", "{\"code\":2,\"msg\":\"无权限\"}");
                e = Result(OpCommandType.WebGetNewTrainingCount, () => business.GetNewTrainingCount("doc5"));
                Assert.False(e.result);
                // A non-zero code gives the command's text joined to the server's msg by a comma.
                Assert.Equal("获取新培训数失败,无权限", e.error.Message);
            }
            finally
            {
                urlField.SetValue(service, old);
            }
        }

        [Fact]
        public void AliWorkbenchAddressFetchedForTheWorkbench()
        {
            // Here the address comes in result, not in resultObject.
            server.On("/appm/phar!getAliPlatformUrl", "{\"resultCode\":\"0\",\"result\":\"http://127.0.0.1/ali\"}");
            bool wasLogin = StatusInfoDmn.Instance.isLogin;
            // isLogin is set before the view model is built and restored in finally.
            StatusInfoDmn.Instance.isLogin = true;
            RALTEVEX.IocFactory.IocManager.Instance.Init();
            RALTEVEX.CommonUI.LoginViewModel window = new RALTEVEX.CommonUI.LoginViewModel();
            // the test thread plays the WPF thread the login window's command returns on
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
            // GetAliPlatformUrl runs on the test thread, and the address is checked right after it
            // returns, under the key AliPlatform.
            try
            {
                window.GetAliPlatformUrl();
                Assert.Equal("http://127.0.0.1/ali", ThirdPartyAddressDmn.Instance.ThirdPartyAddresses["AliPlatform"]);
            }
            finally
            {
                GalaSoft.MvvmLight.Threading.DispatcherHelper.Reset();
                // The view model is unregistered from the default Messenger so it does not receive
                // later tests' messages.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(window);
                StatusInfoDmn.Instance.isLogin = wasLogin;
            }
        }

        /// <summary>
        /// PresAuditControl and the clinical-pathway page open the addresses the login fetched
        /// (ServerConfig), behind the permissions the login fetched.
        /// </summary>
        [Fact]
        public void AuditAndClinicalPathPagesGetTheirAddressesAndMenusAtLogin()
        {
            server.On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"loginId\":\"t5\",\"account\":\"doc5\"}}")
                  .On("/appm/phar!getServiceUrl", "{\"resultCode\":\"0\",\"resultObject\":{\"recipe_check_url\":\"http://127.0.0.1/audit\",\"clinical_pathway_url\":\"http://127.0.0.1/path\"}}")
                  .On("/appm/phar!getDoctorPermissionList", "{\"resultCode\":\"0\",\"result\":[3,9]}")
                  .On("/appm/phar!heart.ft", Ok);
            StatusInfoDmn status = StatusInfoDmn.Instance;
            bool wasLogin = status.isLogin, wasConnect = status.isConnect;
            ServerConfigVo wasConfig = systemDmn.Instance.ServerConfig;
            List<int> wasPermissions = DoctorDmn.Instance.permissionDmn.DoctorPermissionList;
            try
            {
                // Login returns a bool, so true is mapped to 0 for Result's check.
                ResultEventArgs e = Result(OpCommandType.Login, () => business.Login("doc5", "pw", "2.0") ? 0 : 1);
                Assert.True(e.result, Convert.ToString(e.error));
                Assert.Equal("http://127.0.0.1/audit", systemDmn.Instance.ServerConfig.recipe_check_url);
                Assert.Equal("http://127.0.0.1/path", systemDmn.Instance.ServerConfig.clinical_pathway_url);
                // The permissions can arrive after the login result, so the test spins for up to
                // ten seconds for the clinical-pathway one before checking the audit one directly.
                Assert.True(SpinWait.SpinUntil(() => DoctorDmn.Instance.permissionDmn.HasClinicalPathwayPermission(), 10000));
                Assert.True(DoctorDmn.Instance.permissionDmn.HasWebPresAudit());
            }
            finally
            {
                // what the login started is stopped, as CommandTests leaves it
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "StopHisPresChecker");
                // Both stop messages are sent whether or not the asserts passed.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "StopDYReportChecker");
                status.isLogin = wasLogin;
                status.isConnect = wasConnect;
                systemDmn.Instance.ServerConfig = wasConfig;
                DoctorDmn.Instance.permissionDmn.DoctorPermissionList = wasPermissions;
                // File.Delete does nothing when doctor.json is absent, so this cleanup also passes
                // when the login did not write it.
                System.IO.File.Delete(AppDomain.CurrentDomain.BaseDirectory + "doctor.json");
            }
        }

        /// <summary>A push as the CMS callback the program hands to the SDK gets it: account, title, content, type.</summary>
        private static void Push(string text)
        {
            // The text is passed to the handler as its UTF-8 bytes in unmanaged memory, together
            // with the byte length and the account.
            byte[] push = Encoding.UTF8.GetBytes(text);
            IntPtr buffer = Marshal.AllocHGlobal(push.Length);
            try
            {
                Marshal.Copy(push, 0, buffer, push.Length);
                // The handler type is looked up by name in the CommandWorker assembly; its
                // Instance property and CMSHandleFunc are then reached by reflection.
                Type handlerType = typeof(CommandWorker).Assembly.GetType("RALTEVEX.Busi.Manager.ServerCommandHandler");
                object cms = handlerType.GetProperty("Instance").GetValue(null, null);
                handlerType.GetMethod("CMSHandleFunc").Invoke(cms, new object[] { buffer, push.Length, "doc5" });
            }
            finally
            {
                // Freed in finally, once the handler has returned.
                Marshal.FreeHGlobal(buffer);
            }
        }

        [Fact]
        public void ServerBusinessRecordIsPostedAndUploadedAsBusinessLog()
        {
            server.On("/appm/phar!savePcBusiLog", Ok);
            List<ServerEventArgs> posted = new List<ServerEventArgs>();
            EventHandler<ServerEventArgs> handler = (s, a) => { lock (posted) { posted.Add(a); } };
            CommandPoster.Instance.CommandCallback += handler;
            try
            {
                // Newline-separated: the account, an empty title, the JSON record, and the type
                // business_record; posted is read right after Push, so the handler must post the
                // record before returning.
                Push("doc5\n\n{\"BusiId\":\"81\",\"UserType\":0,\"RequestType\":2,\"LoginTime\":0,\"EndTime\":86400}\nbusiness_record");
                INTConsultWebService.PcLogVo log = (INTConsultWebService.PcLogVo)posted.Single(p => p.type == CbCommandType.PCBusiLogInfo).data;
                Assert.Equal("81", log.BusiId);

                // Controler.HandlePcLogInfo uploads it with the times shifted to UTC+8
                ResultEventArgs e = Result(OpCommandType.WebUploadPcLogInfo, () => business.UploadPcLogInfo(Convert.ToInt64(log.BusiId), log.RequestType, "1970-01-01 08:00:00", "", "", "1970-01-02 08:00:00", log.EndType, log.RequestQueued));
                // The two time strings passed are the record's LoginTime 0 and EndTime 86400, each
                // counted in seconds from the Unix epoch and shifted by eight hours, so the end
                // falls one day after the start.
                Assert.True(e.result, Convert.ToString(e.error));
                Assert.Contains("1970-01-02 08:00:00", Sent("/appm/phar!savePcBusiLog"));

                // a record that does not parse is dropped: no log, and no stray empty push message
                posted.Clear();
                // posted was cleared just before, so an empty list shows that nothing at all was
                // posted for the unparsable record.
                Push("doc5\n\nnot json\nbusiness_record");
                Assert.Empty(posted);
            }
            finally
            {
                CommandPoster.Instance.CommandCallback -= handler;
            }
        }
    }
}
