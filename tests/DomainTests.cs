/*
 * Domain singletons and static helpers are tested: patient age kept in months, patient and user
 * data copied from WeChat and phone profiles, business-type rules, diagnosis strings and search,
 * FunctionConfig.xml reads and writes, error texts and database drug mapping. The singletons are
 * shared by the whole process. Tests that change shared lists, files or flags put them back at
 * their end or in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Tools;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The domain objects are process-wide singletons, so these tests run apart from the others.
    /// </summary>
    [CollectionDefinition("Domain", DisableParallelization = true)]
    public class DomainCollection { }

    /// <summary>
    /// Domain rules the jobs rest on.
    /// </summary>
    [Collection("Domain")]
    public class DomainTests
    {
        [Fact]
        public void PatientAgeIsKeptInMonthsByItsUnit()
        {
            // AgeObj works from PatientInfoDmn's Age and AgeUnit: under 岁 the value is years times
            // 12, so "3" gives 36 and "1.5" gives 18; under 月 it is taken as months.
            PatientInfoDmn info = PatientInfoDmn.Instance;
            ageDmn age = PatientDmn.Instance.AgeObj;

            info.AgeUnit = "岁";
            info.Age = "3";
            Assert.Equal(36, age.AgeMonth);
            Assert.Equal("3岁", age.DisplayAge);
            // GetAgeMonth converts a string in the current unit and accepts full-width digits: "４"
            // under 岁 gives 48.
            Assert.Equal(48, age.GetAgeMonth("４"));   // full-width digits, as typed into the age box
            info.Age = "1.5";
            Assert.Equal(18, age.AgeMonth);

            info.AgeUnit = "月";
            info.Age = "8";
            Assert.Equal(8, age.AgeMonth);
            Assert.Equal("8月", age.DisplayAge);

            // not a number: no age, and the month count is marked unknown
            info.Age = "abc";
            Assert.Equal("", info.Age);
            Assert.Equal(-1, age.AgeMonth);
            Assert.Equal("", age.DisplayAge);
            Assert.Throws<Exception>(() => PatientDmn.Instance.CheckPatientIntegrity("张三", "1", "否认", age.AgeMonth, "感冒"));
            // The unit is set back to 岁, which the next test also expects.
            info.AgeUnit = "岁";
        }

        [Fact]
        public void WxCustomerAgePrefersMonthsThenStripsTheUnit()
        {
            PatientInfoDmn.Instance.AgeUnit = "岁";
            // custMonth wins over custAge: 30 months shows as Age "2" under 岁 while AgeMonth keeps
            // 30, and the weight string "60.5" becomes 60.5.
            PatientDmn.Instance.CopyFrom(new WxCust { custName = "李四", custSex = "1", custMonth = "30", custAge = "", custWeight = "60.5" });
            Assert.Equal("2", PatientInfoDmn.Instance.Age);
            Assert.Equal(30, PatientDmn.Instance.AgeObj.AgeMonth);
            Assert.Equal(60.5, PatientInfoDmn.Instance.Weight);

            // With no months, the unit is stripped from custAge "35岁", giving Age "35" and 420
            // months, and the integrity check passes.
            PatientDmn.Instance.CopyFrom(new WxCust { custName = "王五", custSex = "2", custMonth = "", custAge = "35岁", custWeight = "x" });
            Assert.Equal("35", PatientInfoDmn.Instance.Age);
            Assert.Equal(420, PatientDmn.Instance.AgeObj.AgeMonth);
            Assert.True(PatientDmn.Instance.CheckPatientIntegrity("王五", "2", "否认", PatientDmn.Instance.AgeObj.AgeMonth, "感冒"));

            // A WxUser whose ageMonth is 0 falls back to custAge in the same way: "28岁" gives 28
            // and 336 months.
            PatientDmn.Instance.CopyFrom(new WxUser { custName = "赵六", custSex = "1", ageMonth = 0, custAge = "28岁" });
            Assert.Equal("28", PatientInfoDmn.Instance.Age);
            Assert.Equal(336, PatientDmn.Instance.AgeObj.AgeMonth);
            // An age written in words cannot be read as a number, yet the copy still goes on and
            // fills the name.
            PatientDmn.Instance.CopyFrom(new WxCust { custName = "钱七", custSex = "1", custMonth = "", custAge = "三十岁", custWeight = "60" });
            Assert.Equal("钱七", PatientInfoDmn.Instance.UserName);
        }

        [Fact]
        public void UserFromPhoneFillsUserAndPatientAndKeepsBan()
        {
            UserDmn user = UserDmn.Instance;
            // The ban flag set before the copy survives it and comes back from ToPhoneUser as
            // isBaned.
            user.IsBand = true;
            user.CopyFromPhoneUser(new PhoneUser { userid = "88", nickName = "nick", userName = "赵六", sex = "1", age = "40", latitude = "30.1", storeId = 7 }, true);
            // UserFlag is set after the copy; ToPhoneUser carries it along with latitude and
            // storeId from the profile.
            user.UserFlag = "flag-88";
            Assert.Equal("88", user.ID);
            Assert.True(user.IsBand);
            Assert.Equal("赵六", PatientInfoDmn.Instance.UserName);
            PhoneUser copy = user.ToPhoneUser();
            Assert.Equal("flag-88", copy.userFlag);
            Assert.Equal("30.1", copy.latitude);
            Assert.Equal(7, copy.storeId);
            Assert.True(copy.isBaned);

            // no profile could be fetched: the user has no id, which the start of a business rejects
            user.CopyFromPhoneUser(null, false);
            Assert.Null(user.ID);
            // The ban flag is cleared so later tests start from an unbanned user.
            user.IsBand = false;
        }

        [Fact]
        public void BusinessSourceRulesFollowBusType()
        {
            BusinessDmn busi = BusinessDmn.Instance;
            // The web and GZTONG business types count as offline; the large WeChat type does not.
            Assert.True(busi.IsOfflineBusiness((int)BusType.BUS_MODE_WEB));
            Assert.True(busi.IsOfflineBusiness((int)BusType.BUS_MODE_GZTONG));
            Assert.False(busi.IsOfflineBusiness((int)BusType.BUS_MODE_WECHAT_BIG));

            // busiType 15 with secBusinessType 101 is a B-mode app quick prescription but not a PC
            // one; switching busiType to web makes it a PC quick prescription, and secBusinessType
            // 50 then makes it a PC outgoing prescription.
            busi.busiType = 15;
            busi.secBusinessType = 101;
            Assert.True(busi.IsBModeAppBusiness());
            Assert.True(busi.IsQuickPres());
            Assert.False(busi.IsPcQuickPres());
            busi.busiType = (int)BusType.BUS_MODE_WEB;
            Assert.True(busi.IsPcQuickPres());
            busi.secBusinessType = 50;
            Assert.True(busi.IsPCOutPres());
            // Both types are reset to 0 for later tests.
            busi.busiType = 0;
            busi.secBusinessType = 0;
        }

        [Fact]
        public void DiagnosisStringsParseAndDisplay()
        {
            // Items are split on "|" and each into name and remark on ":"; a missing remark
            // becomes "". The display form puts the remark in brackets and joins items with
            // commas. Null input gives an empty list or "".
            List<Diagnosis> list = DiagnosisHelper.GetDiagnosisesFromString("感冒:轻度|咳嗽");
            Assert.Equal(2, list.Count);
            Assert.Equal("感冒", list[0].name);
            Assert.Equal("轻度", list[0].remark);
            Assert.Equal("", list[1].remark);
            Assert.Equal("感冒(轻度),咳嗽", DiagnosisHelper.GetDiagnosisesStringFromList(list));
            Assert.Empty(DiagnosisHelper.GetDiagnosisesFromString(null));
            Assert.Equal("", DiagnosisHelper.GetDiagnosisesStringFromList(null));

            // the same string the tentative-diagnosis list writes
            PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString = "头痛:偶发|发热";
            Assert.Equal("头痛(偶发),发热", DiagnosisHelper.GetDiagnosisesStringFromList(
                DiagnosisHelper.GetDiagnosisesFromString(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString)));
        }

        [Fact]
        public void DiagnosisSearchRanksByNameOrPinyinAndSkipsCategories()
        {
            // The sorted diagnosis list is shared, so it is swapped for four known entries here
            // and restored in finally.
            List<Diagnosis> saved = systemDmn.Instance.diagnosisSorted;
            systemDmn.Instance.diagnosisSorted = new List<Diagnosis>
            {
                new Diagnosis { id = "J00", name = "急性上呼吸道感染", pinyin = "jxshxdgr", allspell = "ji xing" },
                new Diagnosis { id = "J00.x01", name = "上呼吸道感染", pinyin = "shxdgr", allspell = "shang hu xi dao gan ran" },
                new Diagnosis { id = "J06.903", name = "急性上呼吸道感染", pinyin = "jxshxdgr", allspell = "ji xing shang hu xi dao gan ran" },
                new Diagnosis { id = "R05.x00", name = "咳嗽", pinyin = "ks", allspell = "ke sou" },
            };
            try
            {
                DiagnosisHelper helper = new DiagnosisHelper();
                List<Diagnosis> byName = helper.GetDiagnoses("上呼吸道");
                // J00.x01's name starts with the query, so it ranks before J06.903, whose name
                // only contains it.
                Assert.Equal(new[] { "J00.x01", "J06.903" }, byName.ConvertAll(d => d.id));   // prefix before contains; "J00" is a category
                // "KS" matches the pinyin initials "ks" regardless of case, and "kesou" matches
                // the full spelling "ke sou" despite the missing space.
                Assert.Equal(new[] { "R05.x00" }, helper.GetDiagnoses("KS").ConvertAll(d => d.id));
                Assert.Equal(new[] { "R05.x00" }, helper.GetDiagnoses("kesou").ConvertAll(d => d.id));
                // All three characters of 呼道感 occur in the name in that order and score 1.0; 感呼
                // reverses the order and scores 0.5.
                Assert.Equal(1.0, DiagnosisHelper.GetSimilarIndex("呼道感", "上呼吸道感染"));
                Assert.Equal(0.5, DiagnosisHelper.GetSimilarIndex("感呼", "上呼吸道感染"));
            }
            finally
            {
                systemDmn.Instance.diagnosisSorted = saved;
            }
        }

        [Fact]
        public void FunctionConfigReadsWritesAndFallsBack()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "FunctionConfig.xml";
            // SetValue rewrites the shipped file, so its text is saved here and written back in
            // finally.
            string original = File.ReadAllText(path);
            try
            {
                // TestMode ships as "0" and VideoConsultLayout as empty; GetIntValueOrDefault
                // gives the passed default 600 for the countdown key.
                Assert.Equal("0", FunctionConfigHelper.GetValue("TestMode"));
                Assert.Equal("", FunctionConfigHelper.GetValue("VideoConsultLayout"));
                Assert.Equal(600, FunctionConfigHelper.GetIntValueOrDefault("CyvaRiaCountDownNumber", 600));

                FunctionConfigHelper.SetValue("VideoConsultLayout", "2");
                FunctionConfigHelper.SetValue("TestMode", "1");
                Assert.Equal("2", FunctionConfigHelper.GetValue("VideoConsultLayout"));
                Assert.Equal(1, FunctionConfigHelper.GetIntValueOrDefault("TestMode", 0));

                int value = 5;
                FunctionConfigHelper.SetValue("IsPopupPromptOfAutoSetUsage", "yes");
                // A stored value that is not a number makes TryGetIntValue return false and leaves
                // the ref value at 5.
                Assert.False(FunctionConfigHelper.TryGetIntValue("IsPopupPromptOfAutoSetUsage", ref value));
                Assert.Equal(5, value);
            }
            finally
            {
                File.WriteAllText(path, original);
            }
        }

        [Fact]
        public void WebServiceErrorsReadAsText()
        {
            // A known code maps to fixed text; an unknown code gives "未知错误:" and the code unless a
            // message is passed, and a known code's text wins over any message passed.
            Assert.Equal("用户名或密码错误", ErrorHandler.GetWebServiceErr(-2));
            Assert.Equal("未知错误:-99", ErrorHandler.GetWebServiceErr(-99));
            Assert.Equal("服务器忙", ErrorHandler.GetWebServiceErr(-99, "服务器忙"));
            Assert.Equal("参数错误", ErrorHandler.GetWebServiceErr(-3, "服务器忙"));
        }

        [Fact]
        public void DbDrugMapsTypeLimitAndKeepsQuantity()
        {
            systemDmn.Instance.restrictedDrugs.Add(new RestrictedDrug { drugId = 501, limitedNum = 3 });
            try
            {
                // Number is set beforehand to show that mapping keeps the quantity already chosen.
                DrugItem drug = new DrugItem { Number = 1 };
                // Traced: price "12.5" becomes 12.5, otc "x" becomes 0, controllpinType 1 wins
                // over rcmdDrug 1 so DrugType is 1, limit 3 comes from the restricted list, and
                // the 120-character dosage is cut to 100.
                MapHelper.MapDBDrugInfoToDrugItem(new DBDrugInfo { id = 501, commonName = "阿莫西林胶囊", price = "12.5", otc = "x", controllpinType = 1, rcmdDrug = 1, drugType = 4, dosage = new string('a', 120) }, drug);
                Assert.Equal(1, drug.Number);
                Assert.Equal(12.5, drug.Price);
                Assert.Equal(0, drug.Otc);
                Assert.Equal(1, drug.DrugType);     // controlled before recommended
                Assert.Equal(3, drug.limit);
                Assert.Equal(100, drug.Dosage.Length);

                List<DrugInfo> infos = new List<DrugInfo>();
                // With no controlled type, rcmdDrug 1 gives drugType 2; in compositionList "3,x,5"
                // the part that is not a number becomes 0.
                MapHelper.MapDbDrugsToDrugInfos(infos, new List<DBDrugInfo> { new DBDrugInfo { id = 9, rcmdDrug = 1, drugType = 4, compositionList = "3,x,5" } });
                Assert.Equal(2, infos[0].drugType);
                Assert.Equal(new List<long> { 3, 0, 5 }, infos[0].compositionArray);
            }
            finally
            {
                // Only the entry this test added is removed from the shared restricted list.
                systemDmn.Instance.restrictedDrugs.RemoveAll(r => r.drugId == 501);
            }
        }
    }
}
