/*
 * Runs the consultation commands against a LoopbackServer that answers each platform path with a
 * canned JSON body, and checks both the result the command posts and the request body the server
 * received. The constructor gives the business, doctor and patient singletons known values, and it
 * first captures each overwritten value in a closure on restore. Dispose runs those closures after
 * clearing the status flags, and then releases the config overrides and the server. Commands enter
 * in one of two ways: WaitResult subscribes to ResultPoster and blocks until the first result of
 * one OpCommandType arrives, and Run calls BusinessWrapper.SyncExecute with the dispatcher bound
 * to the test thread. Point redirects a service singleton's base-address field by reflection and
 * queues its own restore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BusinessModule;
using GalaSoft.MvvmLight.Threading;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Busi.Poster;
using RALTEVEX.ChatUI.ViewModels;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.IocFactory;
using RALTEVEX.Trade.OldWebService;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The consultation jobs from what their windows call: Business.X
    /// queued on the command worker, or BusinessWrapper.SyncExecute("Name") on the UI thread (the
    /// test thread plays it), down to the platform, played by a loopback server. Each test starts
    /// from a signed-in pharmacist in a touch-screen (PC) business and puts the business back.
    /// </summary>
    [Collection("NetConfig")]
    public class JobsConsultTests : IClassFixture<EngineWorker>, IDisposable
    {
        /// <summary>
        /// The smallest success body: resultCode "0" with an empty resultObject, given to every
        /// path whose answer content is not checked.
        /// </summary>
        private const string Ok = "{\"resultCode\":\"0\",\"resultObject\":{}}";
        /// <summary>
        /// Wide enough for Point to find a base-address field whether it is public or private,
        /// instance or static.
        /// </summary>
        private const BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own server with
        /// fresh routes and an empty request log.
        /// </summary>
        private readonly LoopbackServer server = new LoopbackServer();
        /// <summary>
        /// Each SetConfig handle undoes its NetConfig.xml change when disposed.
        /// </summary>
        private readonly List<IDisposable> configs = new List<IDisposable>();
        /// <summary>
        /// Closures that write back what the constructor or Point overwrote; Dispose runs them in
        /// the order they were added.
        /// </summary>
        private readonly List<Action> restore = new List<Action>();
        private readonly BusinessDmn busi = BusinessDmn.Instance;
        private readonly StatusInfoDmn status = StatusInfoDmn.Instance;

        public JobsConsultTests()
        {
            // Runs the registration before any named command is executed through Run.
            IocManager.Instance.Init();
            bool wasInit = status.isInit;
            restore.Add(() => status.isInit = wasInit);
            // The earlier value was captured on the line above, so the test's true never outlives
            // the test.
            status.isInit = true;
            // Both the config file and the APPM web-service singleton are pointed at the server,
            // because the singleton keeps its own sBaseUrl.
            configs.Add(LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"));
            BusinessModule.WebService.APPMWebService.GetInstance().sBaseUrl = server.BaseUrl + "appm/";
            // The four business fields are read before the test sets them, so the restore closure
            // puts back the shared BusinessDmn values and not the test's.
            int type = busi.busiType, sec = busi.secBusinessType;
            long id = busi.busiId, ext = busi.ExternalPlatformBusiId;
            restore.Add(() => { busi.busiType = type; busi.secBusinessType = sec; busi.busiId = id; busi.ExternalPlatformBusiId = ext; });
            // busiType 2 with secBusinessType 0 is the business every test here starts in; 501 is
            // the business id several tests look for in request bodies.
            busi.busiType = 2;
            busi.secBusinessType = 0;
            busi.busiId = 501;
            string account = DoctorDmn.Instance.account, fullName = DoctorDmn.Instance.fullName;
            restore.Add(() => { DoctorDmn.Instance.account = account; DoctorDmn.Instance.fullName = fullName; });
            // doc1 is the account later checks look for in what reaches the platform.
            DoctorDmn.Instance.account = "doc1";
            DoctorDmn.Instance.fullName = "李药师";
            // a customer or diagnosis an earlier test left (DomainTests) would add uploads to the
            // end of the business: each test starts without them
            var inquiry = PatientDmn.Instance.inquiryDmnData;
            // Only these three patient fields are captured; any other inquiry field a test sets
            // has to be cleared by that test.
            string cust = PatientDmn.Instance.CustName, diag = inquiry.TentativeDiagnosisString, suit = inquiry.MainSuit;
            restore.Add(() => { PatientDmn.Instance.CustName = cust; inquiry.TentativeDiagnosisString = diag; inquiry.MainSuit = suit; });
            PatientDmn.Instance.CustName = "";
            inquiry.TentativeDiagnosisString = inquiry.MainSuit = null;
        }

        public void Dispose()
        {
            // Undoes the Initialize that Run performs, detaching the dispatcher from this test
            // thread.
            DispatcherHelper.Reset();
            // These four flags are not in restore, so every test ends with no business, talk,
            // assignment or pending end, whatever state it started from.
            status.IsInBusiness = status.isInTalk = status.isAssign = status.isWaitToEnd = false;
            // Runs the restores in registration order, then releases the config overrides and
            // stops the server.
            restore.ForEach(a => a());
            configs.ForEach(c => c.Dispose());
            server.Dispose();
        }

        /// <summary>Points a web-service singleton's base address at the server for this test.</summary>
        private void Point(object service, string name, string path)
        {
            // GetField returns null for a wrong name, so the GetValue call that follows throws and
            // fails the test at once.
            FieldInfo f = service.GetType().GetField(name, Field);
            object old = f.GetValue(service);
            f.SetValue(service, server.BaseUrl + path);
            // The old value is captured now and written back through the same FieldInfo when
            // Dispose runs the restores.
            restore.Add(() => f.SetValue(service, old));
        }

        /// <summary>
        /// Blocks until ResultPoster posts the first result of the given type that follows start,
        /// and returns it.
        /// </summary>
        private static ResultEventArgs WaitResult(OpCommandType type, Action start)
        {
            ResultEventArgs got = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // Only the first matching result is kept; results of other types and later repeats are
            // ignored, so got cannot change after done is set.
            EventHandler<ResultEventArgs> handler = (s, e) => { if (e.type == type && got == null) { got = e; done.Set(); } };
            // Subscribing before start runs means a result posted quickly from the worker thread
            // cannot be missed.
            ResultPoster.Instance.ResultCallback += handler;
            try
            {
                start();
                // The wait is bounded at 20 seconds; on timeout the assert fails and names the
                // command type.
                Assert.True(done.Wait(20000), type + " posted no result");
                return got;
            }
            finally
            {
                // The handler is removed in finally, so a failed assert does not leave it on the
                // shared ResultPoster for later tests.
                ResultPoster.Instance.ResultCallback -= handler;
            }
        }

        /// <summary>
        /// What a SyncExecute callback reports; Data is the response's data only when the response
        /// is a SimpleRespone, and null otherwise.
        /// </summary>
        private class Outcome
        {
            public bool Ok;
            public Exception Error;
            public object Data;
        }

        /// <summary>As the windows do: BusinessWrapper.SyncExecute on the UI thread.</summary>
        private static Outcome Run(string name, ICommandRequest request)
        {
            // Reset and then Initialize bind the dispatcher to the calling thread, so this thread
            // plays the UI thread SyncExecute runs on.
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();
            Outcome o = null;
            BusinessWrapper.SyncExecute(name, request, (rsp, ok, error) => o = new Outcome { Ok = ok, Error = error, Data = (rsp as SimpleRespone)?.data });
            // o is set inside the callback, so asserting on it right after the call checks that
            // SyncExecute called back before returning.
            Assert.True(o != null, name + " gave no callback");
            return o;
        }

        /// <summary>
        /// Builds a request from alternating names and values: Paras("busiId", 501L, "code",
        /// "c501") sets paras["busiId"] to 501L and paras["code"] to "c501". An odd count throws on
        /// the missing value, and a repeated name keeps its last value.
        /// </summary>
        private static SimpleRequest Paras(params object[] pairs)
        {
            SimpleRequest req = new SimpleRequest();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                req.paras[(string)pairs[i]] = pairs[i + 1];
            }
            return req;
        }

        private string Sent(string path)
        {
            // Takes the most recent request to the path, so after a route is re-answered the
            // latest call's body is the one checked; the failure message lists every path asked.
            LoopbackServer.Request r = server.Requests.LastOrDefault(q => q.Path == path);
            Assert.True(r != null, path + " not asked; asked: " + string.Join(", ", server.Requests.Select(q => q.Path)));
            return r.Text;
        }

        // ChatControl's talk, video off/on and hang-up (StopTalk(3)) through OldCmmandExecutor
        [Fact]
        public void VideoTalkStartsTogglesVideoAndEndsTheBusinessAtThePlatform()
        {
            // Both calls return the bare success body, because the test checks only the business
            // id sent at the end.
            server.On("/appm/phar!pcEndBusinessSafe", Ok).On("/appm/phar!heart.ft", Ok);
            Business b = Business.GetInstance();
            // the customer has already gone: no talk is started
            ResultEventArgs e = WaitResult(OpCommandType.ReceiveTalk, () => b.ReceiveTalk(new IntPtr(1), new IntPtr(2), Rectangle.Empty, Rectangle.Empty));
            // With IsInBusiness not yet set, ReceiveTalk posts a failure with the ended-business
            // message and leaves isInTalk false.
            Assert.False(e.result);
            Assert.Equal("网络异常，业务已结束", e.error.Message);
            Assert.False(status.isInTalk);

            status.IsInBusiness = true;
            // With the business flag set, the same call with non-empty 320x240 and 640x480 areas
            // succeeds and marks the talk as started.
            e = WaitResult(OpCommandType.ReceiveTalk, () => b.ReceiveTalk(new IntPtr(1), new IntPtr(2), new Rectangle(0, 0, 320, 240), new Rectangle(0, 0, 640, 480)));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.True(status.isInTalk);

            // OpenVideo posts the same false it was given back as its data.
            e = WaitResult(OpCommandType.OpenVideo, () => b.OpenVideo(new IntPtr(1), new IntPtr(2), false));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Equal(false, e.data);
            Assert.True(WaitResult(OpCommandType.CloseVideo, () => b.CloseVideo()).result);

            // StopTalk answers with an EndBusiness result that clears both the talk and business
            // flags and sends business id 501 to pcEndBusinessSafe.
            e = WaitResult(OpCommandType.EndBusiness, () => b.StopTalk(3));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.False(status.isInTalk);
            Assert.False(status.IsInBusiness);
            Assert.Equal(3, e.data);   // the end reason ChatControl.EndBusiness is given
            Assert.Contains("501", Sent("/appm/phar!pcEndBusinessSafe"));
        }

        // VideoConsultViewModel.SavePatientInfo uploads what the window recorded
        [Fact]
        public void SymptomAndAdviceUploadTheRecordAndARefusalReachesTheWindow()
        {
            var inquiry = PatientDmn.Instance.inquiryDmnData;
            inquiry.TentativeDiagnosisString = "感冒";
            inquiry.MainSuit = "咳嗽三天";
            inquiry.Remark = "无";
            inquiry.Advice = "多喝水";
            // Each upload is answered with the bare success body.
            server.On("/appm/phar!updatePcBusiSymptomSafe", Ok).On("/appm/phar!updatePcBusiAdviceSafe", Ok);
            try
            {
                // The request is null: both uploads take their content from the inquiry data set
                // above, which is why the bodies contain those values.
                Assert.True(Run("WebUploadBusiSympton", null).Ok);
                Assert.True(Run("WebUploadBusiAdvice", null).Ok);
                string body = Sent("/appm/phar!updatePcBusiSymptomSafe");
                Assert.Contains("感冒", body);
                Assert.Contains("咳嗽三天", body);
                Assert.Contains("多喝水", Sent("/appm/phar!updatePcBusiAdviceSafe"));

                // the platform refuses (the symptom is also kept under TempSymton\ for a later
                // upload, a path only Windows resolves)
                server.On("/appm/phar!updatePcBusiSymptomSafe", "{\"resultCode\":\"-1\",\"msg\":\"x\"}");
                // The refusal's msg "x" is not shown; the command fails with its own fixed
                // message.
                Outcome o = Run("WebUploadBusiSympton", null);
                Assert.False(o.Ok);
                Assert.Equal("提交业务症状失败", o.Error.Message);
            }
            finally
            {
                // Remark and Advice are not in the constructor's restore list, so all four fields
                // are cleared here.
                inquiry.TentativeDiagnosisString = inquiry.MainSuit = inquiry.Remark = inquiry.Advice = null;
            }
        }

        // QuickPres and SymptonItem pre-select the first drug a template's names find
        [Fact]
        public void QuickPrescriptionPreselectsTheFirstDrugTheNamesFind()
        {
            // The answer's controllpinType lands in drugType on the posted DBDrugInfo, as the
            // asserts on id 12 and drugType 1 show.
            server.On("/appm/drug!getFirstKeyWordDrug.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"id\":12,\"controllpinType\":1}}");
            // A plain object as the window: comparing the result's sender by reference shows the
            // caller's object is carried through the worker unchanged.
            object window = new object();
            // The call itself returns 0; the drug only arrives later, through ResultPoster.
            ResultEventArgs e = WaitResult(OpCommandType.WebGetFirstKeywordDrugs, () => Assert.Equal(0, Business.GetInstance().WebGetFirstKeywordDrugs("7", new List<string> { "布洛芬" }, window)));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Same(window, e.sender);   // Controler hands it to that window's ShowFirstKeywordDrugs
            DBDrugInfo drug = Assert.IsType<DBDrugInfo>(e.data);
            Assert.Equal(12, drug.id);
            Assert.Equal(1, drug.drugType);   // a controlled drug
            string sent = Sent("/appm/drug!getFirstKeyWordDrug.ft");
            Assert.Contains("布洛芬", sent);
            // The store id goes into the body as the string "7", exactly as passed.
            Assert.Contains("\"storeId\":\"7\"", sent);
        }

        // Shandong medical insurance, as TentativeDiagnosisControl filters co-drugs
        [Fact]
        public void ShandongInsuranceKeepsOnlyTheDrugsThePlatformMarksInsured()
        {
            // The Shandong secondary business type is what makes the helper consult the platform;
            // secBusinessType is put back by the constructor's restore.
            busi.secBusinessType = (int)PcSecBusiType.PC_SD_BUSINESS;
            server.On("/appm/phar!getSdybMedicareDrugs", "{\"resultCode\":\"0\",\"resultObject\":[{\"id\":5,\"name\":\"阿莫西林\",\"isMed\":\"1\"},{\"id\":6,\"name\":\"维C\",\"isMed\":\"0\"}]}");
            List<DrugItem> drugs = new List<DrugItem> { new DrugItem { Id = 5, Name = "阿莫西林" }, new DrugItem { Id = 6, Name = "维C" } };
            // The list is filtered in place: of ids 5 and 6, only 5 remains, the one the answer
            // marks with isMed "1".
            ShanDongMedicalInsuranceHelper.CheckSDMIDrugAndRemove(drugs);
            Assert.Equal(5, Assert.Single(drugs).Id);
            Assert.Contains("阿莫西林", Sent("/appm/phar!getSdybMedicareDrugs"));
        }

        // ElectronicMedicalRecordWindow looks up the patient's case (its save is tested in
        // CommandTests)
        [Fact]
        public void MedicalRecordLooksUpTheCaseByUpperCasedIdentity()
        {
            server.On("/appm/phar!getCaseInfoByIdentityOrPhone", "{\"resultCode\":\"0\",\"resultObject\":{\"name\":\"王五\",\"phone\":\"13800138000\"}}");
            // The identity's trailing x reaches the platform as X, and the phone is null.
            Outcome o = Run("GetCaseInfoByIdentityOrPhone", Paras("identity", "11010519491231002x", "phone", null));
            Assert.True(o.Ok, Convert.ToString(o.Error));
            Assert.Equal("王五", Assert.IsType<CaseInfo>(o.Data).name);   // ShowCaseInfo fills the window
            Assert.Contains("11010519491231002X", Sent("/appm/phar!getCaseInfoByIdentityOrPhone"));
            // A resultCode of "success" is accepted as well as "0".
            server.On("/appm/phar!getCaseInfoByIdentityOrPhone", "{\"resultCode\":\"success\",\"resultObject\":{\"name\":\"王五\"}}");
            o = Run("GetCaseInfoByIdentityOrPhone", Paras("identity", "11010519491231002x", "phone", null));
            Assert.True(o.Ok, Convert.ToString(o.Error));

            // With neither an identity nor a phone the command fails; the test does not check
            // whether the platform is asked.
            Assert.False(Run("GetCaseInfoByIdentityOrPhone", Paras("identity", null, "phone", null)).Ok);
        }

        // EvalControl's submit, through Business.UploadBusiEvaluation
        [Fact]
        public void EvaluationReachesThePlatformAndItsResultGoesBackToTheWindow()
        {
            // Both paths get the bare success body; only the evaluation text reaching
            // pcUpdateBusinessLog.ft is checked.
            server.On("/appm/phar!pcUpdateBusinessLog.ft", Ok).On("/appm/phar!saveBusiServiceType", Ok);
            object window = new object();
            ResultEventArgs e = WaitResult(OpCommandType.WebUploadBusiEvaluation, () => Business.GetInstance().UploadBusiEvaluation(501, 2, "很好", "清晰", "用药咨询", window));
            Assert.True(e.result, Convert.ToString(e.error));
            Assert.Same(window, e.sender);   // Controler hands the result to this EvalControl
            Assert.Contains("很好", Sent("/appm/phar!pcUpdateBusinessLog.ft"));
        }

        // VideoConsultViewModel.CallWebConfirmPay after the two confirmations
        [Fact]
        public void ConfirmPaySendsTheChargeAndNamesARepeatedCharge()
        {
            server.On("/appm/phar!confirmPaySafe", Ok);
            // The ids are passed as long, the flags as int and the code as a string; busi 501 and
            // code c501 are what the body must carry.
            SimpleRequest req = Paras("busiId", 501L, "ticketId", 77L, "apptId", 0L, "bPay", 1, "sourceType", 1, "code", "c501");
            Outcome o = Run("WebConfirmPay", req);
            Assert.True(o.Ok, Convert.ToString(o.Error));
            string body = Sent("/appm/phar!confirmPaySafe");
            Assert.Contains("501", body);
            Assert.Contains("c501", body);

            // The same request, answered with resultCode -14, fails with the repeated-charge
            // message rather than a generic failure.
            server.On("/appm/phar!confirmPaySafe", "{\"resultCode\":\"-14\",\"msg\":\"x\"}");
            o = Run("WebConfirmPay", req);
            Assert.False(o.Ok);
            Assert.Equal("重复扣费", o.Error.Message);
        }
        // ElectPresAuth / HisElectPresWindow adopt, once the face or fingerprint re-check (WPF
        // windows) has passed
        [Fact]
        public void ElectronicPrescriptionReviewIsSavedAndRefusedOnceTheBusinessHasEnded()
        {
            status.IsInBusiness = true;
            server.On("/appm/phar!saveElecRecipeSafe", Ok);
            // Here busiId is the string "501", while auditId is the long 301.
            SimpleRequest req = Paras("auditId", 301L, "busiId", "501", "opType", 1, "reason", "");
            Outcome o = Run("AuthElectPres", req);
            Assert.True(o.Ok, Convert.ToString(o.Error));
            AuthPictureResponse rsp = Assert.IsType<AuthPictureResponse>(o.Data);   // what AuthElectPresResultCallBack shows
            Assert.Equal(1, rsp.type);
            string body = Sent("/appm/phar!saveElecRecipeSafe");
            Assert.Contains("301", body);
            Assert.Contains("501", body);

            status.IsInBusiness = false;
            // The request count is taken just before the call and compared just after it, which
            // shows the refusal is decided locally without asking the platform.
            int asked = server.Requests.Count;
            o = Run("AuthElectPres", req);
            Assert.False(o.Ok);
            Assert.Equal("业务已结束，不能审核处方", o.Error.Message);
            Assert.Equal(asked, server.Requests.Count);
        }

        // picture prescriptions. The stamp on a reviewed picture is drawn with WPF imaging
        // (ImageHelper.CombinePicture), which Mono lacks; what runs below it: the pictures left
        // unreviewed when the window closes (PicturePresViewModel.WXCloseDeal), and the refusal
        // once the business has ended
        [Fact]
        public void UnreviewedPicturesAreSavedAndNoReviewAfterTheBusinessEnded()
        {
            server.On("/appm/phar!savePcAuthPics", Ok);
            // opType 0 with an empty localFile saves an unreviewed picture; the body carries the
            // picture's name and business id 501.
            Outcome o = Run("AuthPicPres", Paras("opType", 0, "reason", "", "origPic", "http://oss/p1.jpg", "localFile", ""));
            Assert.True(o.Ok, Convert.ToString(o.Error));
            string body = Sent("/appm/phar!savePcAuthPics");
            Assert.Contains("p1.jpg", body);
            Assert.Contains("501", body);

            status.IsInBusiness = false;
            // PCAuthPicPres is the review path; with the business ended it fails with its own
            // picture-review message.
            o = Run("PCAuthPicPres", Paras("opType", 1, "reason", "", "origPic", "http://oss/p1.jpg", "localFile", "p1.jpg", "picId", "9"));
            Assert.False(o.Ok);
            Assert.Equal("业务已结束，不能审核图片", o.Error.Message);
        }

        // OutPresWindow's approve (UpdateOutAndCModePresStatus)
        [Fact]
        public void OutPrescriptionApprovalReachesTheFastPresPlatform()
        {
            // The change lasts only for this test, because Point registers its restore.
            Point(FastPresService.GetInstance(), "sBaseUrl", "fp/");
            server.On("/fp/inside/updateStatus.ft", Ok);
            Outcome o = Run("UpdateOutPresStatus", Paras("status", 1, "pharAcct", "doc1", "pharName", "李药师", "reason", "", "busiId", 501L, "fastBusiId", "f77", "url", "http://oss/pres.jpg"));
            Assert.True(o.Ok, Convert.ToString(o.Error));
            string body = Sent("/fp/inside/updateStatus.ft");
            // The body renames the inputs: busiId goes out as the number pcBusiId, fastBusiId as
            // the string busiId, and pharAcct as pharmAcct.
            Assert.Contains("\"pcBusiId\":501", body);
            Assert.Contains("\"busiId\":\"f77\"", body);
            Assert.Contains("\"pharmAcct\":\"doc1\"", body);

            // a partner-pharmacy prescription (UpdateGalvaRexPresStatus) goes to that platform
            Point(BravoLorService.GetInstance(), "sBaseUrl", "yf/");
            // This platform marks success with code 0 instead of resultCode.
            server.On("/yf/extern/pharmAuditPres", "{\"code\":0}");
            o = Run("RHYaoFangPharUpdatePres", Paras("id", 66L, "pharmacistAccount", "doc1", "pharmacistName", "李药师", "reason", "", "rpStatus", 3, "url", "http://oss/pres.jpg"));
            Assert.True(o.Ok, Convert.ToString(o.Error));
            Assert.Contains("\"rpStatus\":3", Sent("/yf/extern/pharmAuditPres"));

            // a refusal of either platform fails the command, so OutPresWindow retries or shows the error
            server.On("/fp/inside/updateStatus.ft", "{\"resultCode\":\"-1\"}").On("/yf/extern/pharmAuditPres", "{\"code\":1}");
            // resultCode -1 from one platform and code 1 from the other are each treated as a
            // refusal.
            Assert.False(Run("UpdateOutPresStatus", Paras("status", 1, "pharAcct", "doc1", "pharName", "李药师", "reason", "", "busiId", 501L, "fastBusiId", "f77", "url", "http://oss/pres.jpg")).Ok);
            Assert.False(Run("RHYaoFangPharUpdatePres", Paras("id", 66L, "pharmacistAccount", "doc1", "pharmacistName", "李药师", "reason", "", "rpStatus", 3, "url", "http://oss/pres.jpg")).Ok);
        }

        // AcceptConsultViewModel accepts a ModeC task, then the consult window ends it
        [Fact]
        public void ModeCTaskIsReceivedWithItsDetailAndEndedWithTheDoctorsDecision()
        {
            Point(FastPresService.GetInstance(), "sBaseUrl", "fp/");
            server.On("/fp/inside/busiDetail.ft", "{\"resultCode\":\"0\",\"result\":{\"busiId\":88,\"presTitle\":\"处方单\"}}")
                  .On("/fp/inside/updateDocStatus.ft", Ok);
            // Set on the shared business, where the constructor's restore puts it back, and sent
            // as the long busiId.
            busi.ExternalPlatformBusiId = 88;
            Outcome o = Run("ModeCReceiveTask", Paras("busiId", busi.ExternalPlatformBusiId));
            Assert.True(o.Ok, Convert.ToString(o.Error));
            Assert.Equal("处方单", Assert.IsType<FastPresDetail>(o.Data).presTitle);   // for "ShowModeCBusinessData"
            Assert.Contains(server.Requests, r => r.Path == "/fp/inside/busiDetail.ft");

            status.IsInBusiness = true;
            // ModeCEndTask reads a FastPresAuthParam from data rather than from paras; the status
            // 2 goes out unchanged, and the business flag is cleared.
            o = Run("ModeCEndTask", new SimpleRequest { data = new FastPresAuthParam { status = 2 } });
            Assert.True(o.Ok, Convert.ToString(o.Error));
            Assert.False(status.IsInBusiness);
            Assert.Contains("\"status\":2", Sent("/fp/inside/updateDocStatus.ft"));

            // A resultCode of -1 with no detail fails with the command's fixed message.
            server.On("/fp/inside/busiDetail.ft", "{\"resultCode\":\"-1\"}");
            o = Run("ModeCReceiveTask", Paras("busiId", 88L));
            Assert.False(o.Ok);
            Assert.Equal("获取C模式处方业务数据失败", o.Error.Message);
        }

        // a partner-pharmacy (non-video) task accepted by AcceptConsultViewModel
        [Fact]
        public void PartnerPharmacyTaskIsReceivedWithItsDetail()
        {
            Point(BravoLorService.GetInstance(), "sBaseUrl", "yf/");
            server.On("/yf/extern/queryBusiInfo", "{\"code\":0,\"data\":{\"patientName\":\"赵六\",\"patientSex\":1}}");
            Outcome o = Run("BravoLorReceiveTask", Paras("busiId", 66L));
            Assert.True(o.Ok, Convert.ToString(o.Error));
            Assert.Equal("赵六", Assert.IsType<BravoLorPresInfo>(o.Data).patientName);   // for "ShowBravoLorBusi"
            Assert.Contains("66", Sent("/yf/extern/queryBusiInfo"));
            // GalvaRexConsultWindow checks the prescription before it is issued
            RHYaoFangConsultViewModel vm = new RHYaoFangConsultViewModel();
            try
            {
                vm.Diagnosis = new ObservableCollection<TentativeDiagnosis> { new TentativeDiagnosis { DiagnosisName = "感冒" } };
                string reason;
                // A prescription with a diagnosis but no drug fails the check, and the reason
                // comes back through the out parameter.
                Assert.False(vm.CheckPrescription(out reason));
                Assert.Equal("药品为空，至少需要一个药品", reason);
            }
            finally
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(vm);
            }

            // code 3 is a refusal; the error is the command's fixed text, without the platform's
            // message "x".
            server.On("/yf/extern/queryBusiInfo", "{\"code\":3,\"message\":\"x\"}");
            o = Run("BravoLorReceiveTask", Paras("busiId", 66L));
            Assert.False(o.Ok);
            Assert.Equal("获取药房网处方业务数据失败", o.Error.Message);
        }

        // an Ele.me task accepted by AcceptConsultViewModel
        [Fact]
        public void ElemeTaskIsReceivedForThePharmacistAndThePlatformsRefusalIsShown()
        {
            // The Eleme service singleton's sBaseUrl is redirected, and restored by Point.
            Point(BusinessModule.WebService.ELeMePresService.GetInstance(), "sBaseUrl", "elm/");
            server.On("/elm/station/getBusinessInfo", "{\"result\":0,\"body\":{\"doctorName\":\"钱医生\",\"patientInfo\":{\"patientName\":\"孙七\"}}}");
            // No request is passed; the constructor's doc1 account is what reaches the platform.
            Outcome o = Run("ElemeReceiveTask", null);
            Assert.True(o.Ok, Convert.ToString(o.Error));
            Assert.Equal("孙七", Assert.IsType<ELeMeGetBusiInfoRsp>(o.Data).patientInfo.patientName);   // for "ShowElmBusinessData"
            Assert.Contains("doc1", Sent("/elm/station/getBusinessInfo"));

            // Unlike the refusals above, this one's message is appended to the command's text
            // after a comma.
            server.On("/elm/station/getBusinessInfo", "{\"result\":5,\"message\":\"无待处理业务\"}");
            o = Run("ElemeReceiveTask", null);
            Assert.False(o.Ok);
            Assert.Equal("获取饿了么业务信息失败，无待处理业务", o.Error.Message);
        }
    }
}
