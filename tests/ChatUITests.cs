/*
 * Three parts of the consultation windows are tested, each with Messenger notices and a loopback
 * server. The first is the helper that checks a prescription's diagnoses and drugs with the
 * platform. The second is the view model for the not-passed reason form. The third is the C-mode
 * consult view model with its fast-prescription drug conversion. Each test instance points AppmUrl
 * at its own server and sets insurance type 1 and store 88, which the check request must carry.
 * Dispose puts the earlier singleton values and config back. Listeners registered with this as
 * recipient are dropped by Dispose's Unregister.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using RALTEVEX.ChatUI.Models;
using RALTEVEX.ChatUI.ViewModels;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Trade.OldWebService;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The code under the consultation and prescription-review windows (RALTEVEX.ChatUI): the
    /// medical-insurance check of a prescription against a loopback platform, the not-passed
    /// reason form read from the shipped Config\Data file, and the C-mode fast prescription.
    /// </summary>
    [Collection("NetConfig")]
    public class ChatUITests : IDisposable
    {
        private readonly LoopbackServer server = new LoopbackServer();
        private readonly IDisposable config;
        /// <summary>
        /// Both singleton values are captured when the instance is built so Dispose can put them
        /// back; a value left changed would carry into later tests that share these process-wide
        /// objects.
        /// </summary>
        private readonly int oldInsurance = BusinessDmn.Instance.mInsuranceType;
        private readonly long oldStore = StoreDmn.Instance.ID;

        public ChatUITests()
        {
            config = LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/");
            // Insurance type 1 is the case in which the helper calls the platform; with 0 it
            // returns null and sends nothing, as the second test shows.
            BusinessDmn.Instance.mInsuranceType = 1;
            // The request body is expected to carry this store as "storeId":88.
            StoreDmn.Instance.ID = 88;
        }

        public void Dispose()
        {
            // Listeners that tests register with this as recipient would otherwise outlive the
            // test instance and receive later tests' messages.
            Messenger.Default.Unregister(this);
            BusinessDmn.Instance.mInsuranceType = oldInsurance;
            StoreDmn.Instance.ID = oldStore;
            config.Dispose();
            server.Dispose();
        }

        private const string CheckPath = "/appm/phar!checkInsuranceDiagAndDrug";

        private static List<Diagnosis> Diags(params string[] names)
        {
            return names.Select(n => new Diagnosis { name = n }).ToList();
        }

        private static List<BusinessDrug> Drugs(params long[] ids)
        {
            return ids.Select(i => new BusinessDrug { drugId = i }).ToList();
        }

        [Fact]
        public void InsuranceCheckDropsFailedItemsAndNamesTheirCatalogues()
        {
            // Traced: 感冒 has checkResult 0 and is dropped with a diagnosis-catalogue message; 咳嗽
            // has checkResult 1 and is kept; drug 101 (checkItem 1) and 102 (checkItem 2) fail
            // with the insurance-catalogue and on-sale-catalogue messages, named by their desc.
            server.On(CheckPath, "{\"resultCode\":\"0\",\"resultObject\":["
                + "{\"itemType\":1,\"item\":\"感冒\",\"checkItem\":0,\"checkResult\":0,\"desc\":\"感冒\"},"
                + "{\"itemType\":1,\"item\":\"咳嗽\",\"checkItem\":0,\"checkResult\":1,\"desc\":\"咳嗽\"},"
                + "{\"itemType\":2,\"item\":\"101\",\"checkItem\":1,\"checkResult\":0,\"desc\":\"药A\"},"
                + "{\"itemType\":2,\"item\":\"102\",\"checkItem\":2,\"checkResult\":0,\"desc\":\"药B\"}]}");
            List<Diagnosis> diags = Diags("感冒", "咳嗽");
            List<BusinessDrug> drugs = Drugs(101, 102, 103);

            // The helper edits the two lists in place, removing failed items, and returns the
            // messages, which the asserts below read back.
            List<string> errors = MedicalInsuranceHelper.CheckInsuranceDiagsAndDrugs(diags, drugs);

            LoopbackServer.Request request = server.Requests.Single(r => r.Path == CheckPath);
            Assert.Contains("\"storeId\":88", request.Text);
            Assert.Contains("\"diags\":[\"感冒\",\"咳嗽\"]", request.Text);
            Assert.Contains("\"drugIds\":[101,102,103]", request.Text);
            Assert.Equal(new[] { "咳嗽" }, diags.Select(d => d.name));
            // Drug 103 stays because the reply has no item for it at all.
            Assert.Equal(new long[] { 103 }, drugs.Select(d => d.drugId));
            Assert.Equal(new[]
            {
                "患者所选诊断 感冒 未在医保诊断目录中",
                "患者所选药品 药A 未在药店医保药品目录中",
                "患者所选药品 药B 未在药店在售药品目录中",
            }, errors);
        }

        [Fact]
        public void InsuranceCheckFailureKeepsTheListsAndOtherBusinessIsNotChecked()
        {
            // A non-zero resultCode gives one generic failure message and leaves the lists as they
            // were.
            server.On(CheckPath, "{\"resultCode\":\"-1\",\"msg\":\"x\"}");
            List<BusinessDrug> drugs = Drugs(101);

            Assert.Equal(new[] { "调用医保诊断和药品检测接口返回失败" }, MedicalInsuranceHelper.CheckInsuranceDiagsAndDrugs(Diags("感冒"), drugs));
            Assert.Single(drugs);

            // With insurance type 0 the helper returns null without a request, so Requests still
            // holds only the first call's request.
            BusinessDmn.Instance.mInsuranceType = 0;
            Assert.Null(MedicalInsuranceHelper.CheckInsuranceDiagsAndDrugs(Diags("感冒"), Drugs(101)));
            Assert.Single(server.Requests);
        }

        [Fact]
        public void NotPassedReasonIsTheShippedReasonWithItsRemark()
        {
            List<string> sent = new List<string>();
            List<string> notices = new List<string>();
            Messenger.Default.Register<PrescriptionNoPassNode>(this, "ChooseNoPassReasonSuccess", n => sent.Add(n.Reason));
            Messenger.Default.Register<string>(this, "ShowNotice", notices.Add);
            NoPassReasonViewModel vm = new NoPassReasonViewModel();

            // Submitting before any reason is chosen sends nothing and raises exactly one
            // ShowNotice.
            vm.SubmitCommand.Execute(null);
            Assert.Empty(sent);
            Assert.Single(notices);

            PrescriptionNoPassNode first = vm.NoPassReasons.PrescriptionNoPassNodes[0];
            // Selecting a first-level node fills SecondLevelReasons with that node's children, in
            // the same order.
            vm.SelectCommand.Execute(first);
            Assert.Equal(first.PrescriptionNoPassNodes.Select(n => n.Reason), vm.SecondLevelReasons.Select(n => n.Reason));
            // The remark is given as a second-level reason's text; the submitted reason is the
            // first-level reason, a colon, then that remark.
            vm.RemarksSelectCommand.Execute(vm.SecondLevelReasons[0].Reason);
            vm.SubmitCommand.Execute(null);

            // After a successful submit the form resets: CanSubmit turns false and
            // SecondLevelReasons becomes null.
            Assert.Equal(new[] { first.Reason + ":" + first.PrescriptionNoPassNodes[0].Reason }, sent);
            Assert.False(vm.CanSubmit);
            Assert.Null(vm.SecondLevelReasons);
        }

        [Fact]
        public void ModeCPrescriptionIsReadFromTheTaskAndApprovalNeedsEveryDosagePart()
        {
            // Dosage is split on semicolons and only the first four parts go into the sent
            // parameter: "口服;1次10ml;3次/日;饭后服用;;tid;5.5天" becomes "口服;1次10ml;3次/日;饭后服用". The string
            // drugNum "2" becomes the integer 2.
            List<CDrugItem> drugs = CDrugItem.FromCDrugList(new List<FastPresDrug>
            {
                new FastPresDrug { id = 7, drugNum = "2", dosage = "口服;1次10ml;3次/日;饭后服用;;tid;5.5天" },
            });
            FastPresAuthDrugParam sent = CDrugItem.ToCDrugParams(drugs)[0];
            Assert.Equal(7, sent.id);
            Assert.Equal(2, sent.drugNum);
            Assert.Equal("口服;1次10ml;3次/日;饭后服用", sent.dosage);
            // Here the second part "10ml/次" is rewritten to the "1次10ml" form in the sent dosage.
            sent = CDrugItem.ToCDrugParams(CDrugItem.FromCDrugList(new List<FastPresDrug>
            {
                new FastPresDrug { id = 9, drugNum = "1", dosage = "口服;10ml/次;3次/日;饭后服用;;tid;5.5天" },
            }))[0];
            Assert.Equal("口服;1次10ml;3次/日;饭后服用", sent.dosage);

            List<string> notices = new List<string>();
            List<string> waits = new List<string>();
            Messenger.Default.Register<string>(this, "ShowNotice", notices.Add);
            Messenger.Default.Register<string>(this, "ModeCShowWait", waits.Add);
            ModeCConsultViewModel vm = new ModeCConsultViewModel();
            try
            {
                // The symptom text "过往病史:无,肝功能:'正常'" is split into labelled fields, giving History
                // "无" and Liver "正常" with the quotes removed.
                Messenger.Default.Send<object>(new FastPresDetail
                {
                    symptom = "过往病史:无,肝功能:'正常'",
                    drugs = new List<FastPresDrug> { new FastPresDrug { id = 8, drugNum = "1", dosage = "口服 1次1袋" } },
                }, "ShowModeCBusinessData");
                Assert.Equal("无", vm.History);
                Assert.Equal("正常", vm.Liver);

                // The only drug's dosage "口服 1次1袋" has no semicolon-separated parts, so confirming
                // stops with the notice "药品用法不能为空" and the wait mask is never shown.
                vm.ConfirmBusiness();

                Assert.Equal(new[] { "药品用法不能为空" }, notices);
                Assert.Empty(waits);

                // a task without symptom text still hides the wait mask
                int hides = 0;
                Messenger.Default.Register<object>(this, "ModeCHideWait", _ => hides++);
                Messenger.Default.Send<object>(new FastPresDetail { storeName = "店" }, "ShowModeCBusinessData");
                Assert.Equal(1, hides);
            }
            finally
            {
                // The view model receives ShowModeCBusinessData through Messenger, so it is
                // unregistered here even when an assert fails.
                Messenger.Default.Unregister(vm);
            }
        }
    }
}
