using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Media;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Trade.OldWebService;
using WorkStation.UI.Common;
using WorkStation.UI.CyvaRiaHealth;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The code under the third-party workbench pages of the workstation (ServiceTerminal): the prescription
    /// that SelnoToControl reads out of the Ali page, fragment by fragment, before the
    /// rational-use check (HtmlPresCheckControl -> GetHtmlPresRisksFunc); and what the pages take
    /// from the folder ServiceTerminal's build lays out (the tests run on that layout).
    /// </summary>
    public class WorkStationTests
    {
        private const string Row = "<tbody><tr><td>序号</td></tr><tr><td>1</td><td>阿莫西林胶囊</td><td>0.25g*24粒</td><td>0.5g</td><td>一日三次</td><td>x</td><td>口服</td><td>{0}</td><td>盒</td></tr></tbody>";

        [Fact]
        public void AliPageFragmentsBuildThePrescriptionSentToTheCheck()
        {
            HtmlPresInfo pres = new HtmlPresInfo();
            pres.ParseUserFromAli("<span>姓名:<b> 张三 </b></span>");
            pres.ParseUserFromAli("<span>年龄:<b>30岁</b></span>");
            pres.ParseUserFromAli("<span>过敏史:<b>青霉素</b></span>");
            pres.ParseDiseaseFromAli("<span>主诊断:</span><div>急性咽炎</div>");
            pres.ParseDrugListFromHtmlAli(string.Format(Row, "2"));

            Assert.Equal("张三", pres.user.Name);
            Assert.Equal("30岁", pres.user.Age);
            Assert.Equal("青霉素", pres.user.Allergy);
            Assert.Equal(new List<string> { "急性咽炎" }, pres.disease.Diagnosis);
            RecipeDrug drug = Assert.Single(pres.ToRecipDrugs());
            Assert.Equal("阿莫西林胶囊", drug.drugName);
            Assert.Equal("0.25g*24粒", drug.specs);
            Assert.Equal("0.5g", drug.dosage);
            Assert.Equal("一日三次", drug.frequency);
            Assert.Equal("口服", drug.usage);
            Assert.Equal(2, drug.num);
        }

        [Fact]
        public void ShortRowsEmptyDiagnosisAndBadNumbersAreNotTakenAsData()
        {
            HtmlPresInfo pres = new HtmlPresInfo();
            // A blank cell is dropped, so this row has only eight values and gives no drug.
            pres.ParseDrugListFromHtmlAli("<tbody><tr><td>h</td></tr><tr><td>1</td><td>药</td><td> </td><td>0.5g</td><td>tid</td><td>x</td><td>口服</td><td>1</td><td>盒</td></tr></tbody>");
            Assert.Empty(pres.drugs);
            pres.ParseDrugListFromHtmlAli(string.Format(Row, "两盒"));
            Assert.Equal(0, Assert.Single(pres.ToRecipDrugs()).num);

            pres.ParseDiseaseFromAli("<span>主诊断:</span><div> </div>");
            Assert.Null(pres.disease.Diagnosis);
            // A fragment without the span leaves the user unparsed instead of failing the check.
            pres.ParseUserFromAli("<div>姓名:</div>");
            Assert.Null(pres.user);
        }

        [Fact]
        public void CyvariaFragmentsWithShortOrEmptyPartsStillGiveTheLaterFields()
        {
            HtmlPresInfo pres = new HtmlPresInfo();
            pres.ParseUserBasicFromCyvaria("<span>张</span><span>姓名：李四</span>");
            Assert.Equal("李四", pres.user.Name);
            pres.ParseUserExtraFromCyvaria("<div>x</div>");
            pres.ParseUserExtraFromCyvaria("<p>无</p><p>过敏史：青霉素</p>");
            Assert.Equal("青霉素", pres.user.Allergy);
            HtmlDrugInfo drug = pres.ParseDrugFromHtmlCyvaria("<div><div><p>[OTC]布洛芬缓释胶囊</p><span></span></div></div>");
            Assert.Equal("布洛芬缓释胶囊", drug.DrugName);
        }

        // ThirdHealthContainerControl shows the phone strip only when its host can be built;
        // TrainingControl.ShowInfo opens the configured page in the bundled browser
        [Fact]
        public void PhoneStripHostIsBuiltAndTrainingPageOpensInTheBundledBrowser()
        {
            // the lookup InfoBirdHost's constructor makes (the host itself needs an X display under Mono)
            Assert.Null(new ComponentResourceManager(typeof(InfoBirdHost)).GetObject("ocx_AgentPanel.OcxState"));

            string url = ConfigHelper.GetXmlConfig("TrainingConfig.xml", "PageUrl") + "?account=doc1";
            using (Process browser = Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Chrome49\\chrome.exe", "\"" + url + "\""))
            {
                Assert.True(browser.WaitForExit(30000));
                Assert.Equal(0, browser.ExitCode);
            }
        }

        // the new-task window (Mission) rings with the sound the consult type names
        [Fact]
        public void NewTaskRingsWithTheSoundItsConsultTypeNames()
        {
            BusinessDmn busi = BusinessDmn.Instance;
            int[] old = { busi.busiType, busi.secBusinessType, busi.subBusinessType };
            try
            {
                busi.busiType = 2;   // a video consult of the 微问诊 kind, a revisit
                busi.secBusinessType = 10;
                busi.subBusinessType = 1;
                SoundPlayer ringer = busi.BusiComeSoundPlayer;
                Assert.EndsWith("revisit.wav", ringer.SoundLocation);
                ringer.Load();   // a missing file throws here, as PlayLooping would
                busi.subBusinessType = 0;
                Assert.EndsWith("consult.wav", busi.BusiComeSoundPlayer.SoundLocation);
                busi.busiType = 0;
                busi.BusiComeSoundPlayer.Load();
            }
            finally
            {
                busi.busiType = old[0];
                busi.secBusinessType = old[1];
                busi.subBusinessType = old[2];
            }
        }
    }
}
