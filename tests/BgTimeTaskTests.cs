/*
 * Checks the background tasks through their visible effects on one shared, already running
 * program. Each test polls the StartedProgram fixture with WaitFor until something happens: a
 * request reaches its fake server, a command is posted, a recorded list fills or a file appears.
 * It then asserts on what was sent or stored. xUnit gives every class in the "Program" collection
 * the same fixture instance, so the tests watch one process and do not restart it. Because test
 * order is not fixed, each test waits for its own effect instead of relying on another test having
 * run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The background tasks (RALTEVEX.Tasks.BgTimeTask) as Business.Init and the login start them; see StartedProgram.
    /// </summary>
    [Collection("Program")]
    public class BgTimeTaskTests
    {
        private readonly StartedProgram program;

        public BgTimeTaskTests(StartedProgram program)
        {
            this.program = program;
        }

        /// <summary>
        /// Matches the path exactly and looks only at whether such a call was made, not at its
        /// body.
        /// </summary>
        private bool Requested(string path)
        {
            return program.Server.Requests.Any(r => r.Path == path);
        }

        [Fact]
        public void HeartbeatSendsItsHeartAndIdlePharmacistIsPutIntoLeave()
        {
            // no input for longer than TimeOutInterval (1 minute here): leave is posted
            Assert.True(program.WaitFor(() => program.PostedOf(CbCommandType.NotHere).Count > 0, 10));
            // the heart goes out once a minute
            Assert.True(program.WaitFor(() => Requested("/appm/phar!heart.ft"), 75));
            // First picks the earliest heart request, and its body must carry type 0.
            Assert.Contains("\"type\":0", program.Server.Requests.First(r => r.Path == "/appm/phar!heart.ft").Text);
        }

        [Fact]
        public void IdleLeaveDuringHistoryReviewIsHandedToTheReviewFirst()
        {
            // The lists are shared with the tasks that fill them, so every read here locks on the
            // list object itself.
            Assert.True(program.WaitFor(() => { lock (program.HisPres) { return program.HisPres.Count > 0; } }, 60));
            Assert.True(program.WaitFor(() => { lock (program.EndHisBusiness) { return program.EndHisBusiness.Count > 0; } }, 5));
            // Leaves are counted before the review ends, so that running the recorded end action
            // must add at least one more NotHere post.
            int leaves = program.PostedOf(CbCommandType.NotHere).Count;
            Action endReview;
            lock (program.EndHisBusiness) { endReview = program.EndHisBusiness[0]; }
            endReview();
            Assert.True(program.PostedOf(CbCommandType.NotHere).Count > leaves);
        }

        [Fact]
        public void HistoryPrescriptionWorkerShowsTheAllocatedAuditBusiness()
        {
            Assert.True(program.WaitFor(() => { lock (program.HisPres) { return program.HisPres.Count > 0; } }, 60));
            Dictionary<string, object> paras;
            lock (program.HisPres) { paras = program.HisPres[0]; }
            Assert.Equal(77L, paras["busiId"]);
            Assert.Equal("http://127.0.0.1/pres/77", paras["presUrl"]);
            Assert.Equal("一店", paras["storeName"]);
            // The flag is read right after the parameters were seen, so the program must already
            // mark the review as running at that point.
            Assert.True(StatusInfoDmn.Instance.isInHisBusiness);
        }

        [Fact]
        public void ReportCheckerPostsTheUnanalysedReportCount()
        {
            Assert.True(program.WaitFor(() => program.PostedOf(CbCommandType.ReportNum).Count > 0, 10));
            Assert.Equal(3, program.PostedOf(CbCommandType.ReportNum)[0].data);
            // The count request must name the logged-in account doc1.
            Assert.Contains("\"account\":\"doc1\"", program.Server.Requests.First(r => r.Path == "/appm/phar!getNotAnalyzesReport.ft").Text);
        }

        [Fact]
        public void FileCheckerCachesReferenceDataWithPinyin()
        {
            string file = program.Dir + "diagnosis.json";
            Assert.True(program.WaitFor(() => File.Exists(file), 40));
            List<Diagnosis> diags = null;
            // The file can appear before it is complete, so reading is retried until it parses
            // into a list.
            Assert.True(program.WaitFor(() => { JsonHelper.ReadObjectFromFile(file, ref diags); return diags != null; }, 5));
            // Single also fails if the cache holds more than one diagnosis.
            Diagnosis cold = diags.Single();
            Assert.Equal("J00", cold.code);
            // pinyin holds the lower-case initials and allspell the full spelling with spaces
            // between syllables.
            Assert.Equal("gm", cold.pinyin);
            Assert.Equal("gan mao", cold.allspell);
        }

        [Fact]
        public void FileCheckerUploadsQueuedPrescriptionAndKeepsOneWhoseSaveFailed()
        {
            string picture = program.Dir + "TempElectPres/0_301.jpg";
            Assert.True(program.WaitFor(() => Requested("/appm/phar!uploadElectPresPic.ft"), 40));
            // Once the queued picture 0_301.jpg is uploaded, it must be deleted.
            Assert.False(File.Exists(picture));
            // in the shipped OssConfig's bucket and prescription folder under its date, and that address saved with the business
            string key = "prescription/" + DateTime.Now.ToString("yyyy/MM/dd");
            // The stored name is 301_ followed by a part the test cannot predict, hence the
            // pattern and Single.
            string stored = Directory.GetFiles(program.Dir + "OssStore/127.0.0.1/consult/" + key, "301_*.jpg").Single();
            Assert.Equal("pres 301", File.ReadAllText(stored));
            string save = program.Server.Requests.First(r => r.Path == "/appm/phar!uploadElectPresPic.ft").Text;
            Assert.Contains("\"busiId\":301", save);
            // Replace undoes the escaped slashes in the JSON body, so the address can be matched
            // as plain text.
            Assert.Contains("http://consult.127.0.0.1/" + key + "/" + Path.GetFileName(stored), save.Replace("\\/", "/"));
            // the server refused the other save: it stays queued
            Assert.Contains("\"busiId\":302", program.Server.Requests.First(r => r.Path == "/appm/phar!uploadOnlineElectPresPic.ft").Text);
            // 302.json staying in the queue folder shows that the refused save is kept for a later
            // try.
            Assert.True(File.Exists(program.Dir + "TempElectPres/302.json"));
        }
    }
}
