using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BusinessModule;
using Common.Tools;
using GalaSoft.MvvmLight.Messaging;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Tasks.BgTimeTask;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// Slips mended in the engine parts (BusinessModule, BgTimeTask, Busi.Manager, DataCommand,
    /// HandleCommand), each through the code the job runs.
    /// </summary>
    [Collection("NetConfig")]
    public class EngineFaultTests
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Runs one pass of a new file checker (it scans on its 11th second), with the
        /// given uploads already failed.</summary>
        private static void RunFileCheckerPass(Func<bool> done, params string[] failed)
        {
            StatusInfoDmn status = StatusInfoDmn.Instance;
            bool wasLogin = status.isLogin, wasInBusiness = status.isInBusiness;
            status.isLogin = true;
            status.isInBusiness = false;
            FileChecker checker = new FileChecker();
            ((List<string>)typeof(FileChecker).GetField("errFileList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(checker)).AddRange(failed);
            checker.StartCheck();
            try
            {
                DateTime end = DateTime.Now.AddSeconds(60);
                while (!done() && DateTime.Now < end)
                {
                    System.Threading.Thread.Sleep(200);
                }
            }
            finally
            {
                checker.StopCheck();
                status.isLogin = wasLogin;
                status.isInBusiness = wasInBusiness;
            }
        }

        // a business end that failed is queued by HandleEndBusiness as longitude, latitude,
        // address, diagnosis, complaint, consultType, docking_type, custID, IntHospitalDiagnose;
        // the file checker sends it again with the customer id as sfz and the diagnosis flag. The
        // pictures of a business whose upload failed earlier are skipped, and stay.
        [Fact]
        public void FileCheckerResendsQueuedBusinessEndAndKeepsPicturesOfAFailedBusiness()
        {
            using (LoopbackServer server = new LoopbackServer())
            using (LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"))
            {
                server.On("/appm/phar!endBusiness.ft", "{\"resultCode\":\"0\"}")
                      .On("/appm/phar!updateBusiSymptom.ft", "{\"resultCode\":\"0\"}");
                Directory.CreateDirectory(Dir + "TempBusi");
                JsonHelper.SaveObjectToFile(Dir + "TempBusi/4321.json",
                    new List<string> { "120.1", "30.2", "addr", "感冒", "咳嗽", "2", "B001", "330102199001011234", "1" });
                Directory.CreateDirectory(Dir + "TempPres/4322");
                File.WriteAllText(Dir + "TempPres/4322/1.jpg", "p");

                RunFileCheckerPass(() => !File.Exists(Dir + "TempBusi/4321.json"), "4322");
                Assert.True(File.Exists(Dir + "TempPres/4322/1.jpg"));
                Directory.Delete(Dir + "TempPres/4322", true);

                string end = server.Requests.First(r => r.Path == "/appm/phar!endBusiness.ft").Text;
                Assert.Contains("\"busiId\":4321", end);
                Assert.Contains("\"consultType\":2", end);
                Assert.Contains("\"sfz\":\"330102199001011234\"", end);
                Assert.Contains("\"confirmed\":1", end);
            }
        }
        // when the connection drops during a partner-pharmacy (BravoLor) consult, its window
        // is told the end reason 3 (connection closed) through SpecialBusiEnd.
        [Fact]
        public void ConnectionLostInPartnerPharmacyConsultTellsItsWindowTheReason()
        {
            StatusInfoDmn status = StatusInfoDmn.Instance;
            BusinessDmn busi = BusinessDmn.Instance;
            bool wasInit = status.isInit, wasConnect = status.isConnect;
            int busiType = busi.busiType, secType = busi.secBusinessType;
            object token = new object();
            ResultEventArgs got = null;
            Messenger.Default.Register<ResultEventArgs>(token, "SpecialBusiEnd", e => got = e);
            try
            {
                status.isInit = true;
                status.isConnect = true;
                busi.busiType = 9;
                busi.secBusinessType = 6;
                // PE_TCP_CONN_ERROR (7) from the dispatch SDK, through the callback HandleInit registers
                Type handlerType = typeof(CommandWorker).Assembly.GetType("RALTEVEX.Busi.Manager.ServerCommandHandler");
                object handler = handlerType.GetProperty("Instance").GetValue(null, null);
                DataCallBack2 callback = (DataCallBack2)Delegate.CreateDelegate(typeof(DataCallBack2), handler, "DisaptcherServerHandleFunc");
                callback(7, 0, IntPtr.Zero, 0, IntPtr.Zero, 0, IntPtr.Zero);
                Assert.NotNull(got);
                Assert.Equal(3, got.data);
            }
            finally
            {
                Messenger.Default.Unregister(token);
                status.isInit = wasInit;
                status.isConnect = wasConnect;
                busi.busiType = busiType;
                busi.secBusinessType = secType;
            }
        }
    }
}
