using System.Collections.Generic;
using RALTEVEX.Trade.OldWebService;
using WorkStation.UI.Common;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The code under the third-party workbench pages of the workstation (021): the prescription
    /// that SelnoToControl reads out of the Ali page, fragment by fragment, before the
    /// rational-use check (HtmlPresCheckControl -> GetHtmlPresRisksFunc).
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
    }
}
