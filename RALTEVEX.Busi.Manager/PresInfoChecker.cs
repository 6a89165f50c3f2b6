/*
 * Holds the patient sex, age, diagnoses, drugs and region-banned drug names for the current
 * prescription and turns them into check results. Setting Diags or Drugs sends names to the
 * "GetInitDiagTips" and "GetInitDiagDrugTips" commands through BusinessWrapper.AsyncExecute, and
 * setting Sex, AgeMonth or Drugs runs the "RecipeCheck" command through
 * BusinessWrapper.SyncExecute. The callbacks store results in diagTipDatas, diagDrugTipDatas and
 * recipeCheckDatas; when drugs are already posted and a result bars them, they send an
 * "OnDurgsWithdraw" message. Tip getters format these results, together with rules read from the
 * PatientDmn, systemDmn, BusinessDmn and DoctorDmn singletons, into message lists, and CanPushDrug
 * and AllTips pass this object to the strategy from PresCheckBusiStrategyFactory.
 */
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using RALTEVEX.Trade.OldWebService;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RALTEVEX.Busi.Manager
{
    public class PresInfoChecker
    {
        /// <summary>
        /// Shared instance created on first read of Instance; the constructor is public, so other
        /// instances can also exist.
        /// </summary>
        private static PresInfoChecker instance = null;

        public static PresInfoChecker Instance
        {
            get
            { 
                if (instance == null)
                {
                    // CompareExchange stores the new object only if instance is still null, so
                    // when two threads race, one object is dropped and both return the same
                    // instance.
                    System.Threading.Interlocked.CompareExchange<PresInfoChecker>(ref instance, new PresInfoChecker(), null);
                }
                return instance;
            }
        }

        public PresInfoChecker() { }

        /// <summary>
        /// Empty or "0" means no sex chosen in the sex checks; elsewhere the value is compared as
        /// text with a diagnosis's numeric sex code.
        /// </summary>
        string sex = "";
        public string Sex
        {
            get
            {
                return sex;
            }
            // Every assignment runs a recipe check, even when the value is unchanged.
            set
            {
                sex = value;
                RecipeServerCheck();
            }
        }

        private int ageMonth = 0;
        public int AgeMonth
        {
            get
            {

                // A stored 0 means unknown: the getter loads the patient's age and caches it.
                // After the setter stores 0, the recipe check it triggers reads this getter and so
                // reloads the age at once.
                if (ageMonth == 0)
                {
                    ageMonth = PatientDmn.Instance.AgeObj.AgeMonth;
                }
                return ageMonth;
            }
            set
            {
                ageMonth = value;
                RecipeServerCheck();
            }
        }

        private List<DrugItem> drugs;
        public List<DrugItem> Drugs
        {
            get
            {
                return drugs;
            }
            // Diagnosis-drug pairing runs first, then the recipe check; both read the new list.
            set
            {
                drugs = value;
                CheckDiagsNDrugs();
                RecipeServerCheck();
            }
        }

        List<TentativeDiagnosis> diags;
        public List<TentativeDiagnosis> Diags
        {
            get
            {
                return diags;
            }
            // RecipeServerCheck does not use diagnoses, so only the diagnosis checks are re-run
            // here.
            set
            {
                diags = value;
                CheckDiags();
            }
        }

        List<String> regionBanDrugs;
        public List<String> RegionBanDrugs
        {
            get
            {
                return regionBanDrugs;
            }
            // Plain storage that sends no request; RegionBanDrugTips and IsInBanDrugs read it when
            // tips are asked for.
            set
            {
                regionBanDrugs = value;
            }
        }

        /// <summary>
        /// Returns null instead of an empty list when there are no results, and skips entries with
        /// empty tips; each kept entry is formatted as the quoted diagnosis name followed by its
        /// tip.
        /// </summary>
        internal List<string> DiagTips
        {
            get
            {
                List<string> diagTips = null;
                if (diagTipDatas != null && diagTipDatas.Count > 0)
                {
                    diagTips = new List<string>();
                    foreach (var diagTip in diagTipDatas)
                    {
                        if (!string.IsNullOrEmpty(diagTip.tips))
                        {
                            diagTips.Add(string.Format(@"诊断：""{0}""，{1}", diagTip.initName, diagTip.tips));
                        }
                    }
                }
                return diagTips;
            }
        }

        /// <summary>
        /// Same shape as DiagTips, applied to the diagnosis-drug results.
        /// </summary>
        internal List<string> DiagDrugTips
        {
            get
            {
                List<string> diagDrugTips = null;
                if (diagDrugTipDatas != null && diagDrugTipDatas.Count > 0)
                {
                    diagDrugTips = new List<string>();
                    foreach (var diagDrugTip in diagDrugTipDatas)
                    {
                        if (!string.IsNullOrEmpty(diagDrugTip.tips))
                        {
                            diagDrugTips.Add(string.Format(@"诊断：""{0}""，{1}", diagDrugTip.initName, diagDrugTip.tips));
                        }
                    }
                }
                return diagDrugTips;
            }
        }

        /// <summary>
        /// Names every diagnosis whose nonzero sex code differs from Sex. For example, Sex "1" with
        /// A (sex 2), B (sex 0) and C (sex 1) gives a message naming only A. Returns an empty
        /// string when no sex is chosen, there is no mismatch, or an exception occurs.
        /// </summary>
        public string DiagSexTips
        {
            get
            {
                string rslt = "";
                try
                {
                    StringBuilder sb = new StringBuilder();
                    if (!string.IsNullOrEmpty(Sex) && Sex != "0" && Diags != null)
                    {
                        string logMsg = string.Format("ChooseSex:{0}，", Sex);
                        foreach (TentativeDiagnosis item in Diags)
                        {
                            logMsg += string.Format("diagnosisName:{0},diagSex:{1}, ", item.DiagnosisName, item.sex.ToString());

                            if (item.sex != 0)
                            {
                                if (!Sex.Equals(item.sex.ToString()))
                                {
                                    sb.Append(item.DiagnosisName);
                                    sb.Append(",");
                                }
                            }
                        }
                        CommandLog.GetLog().WriteLog("DiagSexTips check", logMsg);
                        if (sb.Length > 0)
                        {
                            // The prefix is inserted before the names, and the comma appended
                            // after the last name is removed before the suffix is added.
                            sb.Insert(0, "初步诊断：(");
                            sb.Remove(sb.Length - 1, 1);
                            sb.Append(")与性别不符");

                            rslt = sb.ToString();
                        }
                    }
                }
                catch (Exception)
                {
                }
                return rslt;
            }
        }

        internal bool IsMinAgeLimit
        {
            get
            {
                // A configured limit of zero or less turns the age check off.
                if (systemDmn.Instance.AgeMinLimitValue <= 0)
                {
                    return false;
                }
                // An IsOwner value of 3 exempts the consultation from the age limit.
                if (PatientDmn.Instance.inquiryDmnData.IsOwner == 3)
                {
                    return false;
                }
                // The limit is in years and is compared in months, inclusively: a limit of 6 gives
                // 72, so a patient aged exactly 72 months is still limited. The patient's age is
                // read directly, not through AgeMonth.
                if (PatientDmn.Instance.AgeObj.AgeMonth <= systemDmn.Instance.AgeMinLimitValue * 12)//未满年龄限制
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the message of each recipe check entry with msgType above 0, or an empty list
        /// when there are no results.
        /// </summary>
        internal List<string> RecipeCheckTips
        {
            get
            {
                List<string> rslt = new List<string>();
                if (recipeCheckDatas?.Count > 0)
                {
                    foreach (var item in recipeCheckDatas)
                    {
                        if (item.msgType > 0)
                        {
                            rslt.Add(item.msg);
                        }
                    }
                }
                return rslt;
            }
        }

        internal List<string> AgeMinLimitTips
        {
            get
            {
                List<string> rslt = new List<string>();
                if (IsMinAgeLimit)
                {
                    rslt.Add(string.Format("{0}岁及以下患者，请确认监护人及复诊咨询!", systemDmn.Instance.AgeMinLimitValue));
                }
                return rslt;
            }
        }

        /// <summary>
        /// For each drug that IsInBanDrugs matches, adds a tip naming the matched ban entry, which
        /// may be only part of the drug name. Empty when either list is empty.
        /// </summary>
        internal List<string> RegionBanDrugTips
        {
            get
            {
                List<string> rslt = new List<string>();
                if (Drugs?.Count > 0)
                {
                    if (regionBanDrugs?.Count > 0)
                    {
                        foreach (var item in Drugs)
                        {
                            string tmpBanName = "";
                            bool result = IsInBanDrugs(item.Name, ref tmpBanName);
                            CommandLog.GetLog().WriteLog(string.Format("IsInBanDrugs：{0}", result));
                            if (result)
                            {
                                string tmp = string.Format("该药店所属区域禁止推送药品\"{0}\"。", tmpBanName);
                                CommandLog.GetLog().WriteLog(string.Format("AllRegionBanDrugTips Add：{0}", tmp));
                                rslt.Add(tmp);
                            }
                        }
                    }
                }
                return rslt;
            }
        }

        /// <summary>
        /// Applies only to the Shandong shebao business and flags each drug whose IsShebao is
        /// false.
        /// </summary>
        internal List<string> ShebaoDrugTips
        {
            get
            {
                List<string> rslt = new List<string>();
                if (BusinessDmn.Instance.IsShanDongSBBusiness())
                {

                    if (Drugs?.Count > 0)
                    {
                        foreach (var item in Drugs)
                        {
                            if ( ! item.IsShebao)
                            {
                                rslt.Add(string.Format("药品\"{0}\"为非医保药品，不能在医保业务中使用。", item.Name));
                            }
                        }
                    }
                }
                return rslt;
            }
        }

        /// <summary>
        /// Outside a mental consultation, any drug in the configured mental drug id list is
        /// flagged. Inside one, such drugs are flagged only when the doctor is not mental.
        /// </summary>
        internal List<string> MentalDrugTips
        {
            get
            {
                List<string> rslt = new List<string>();
                if (!BusinessDmn.Instance.IsMentalConsult()) {
                    if (Drugs?.Count > 0)
                    {
                        foreach (var item in Drugs)
                        {
                            if (systemDmn.Instance.mentalInfo.drugId.Contains(item.Id))
                            {
                                rslt.Add(string.Format("药品\"{0}\"为精神科药品，不能在普通患者咨询中使用。", item.Name));
                            }
                        }
                    }
                }else if( ! DoctorDmn.Instance.IsMental())
                {
                    if (Drugs?.Count > 0)
                    {
                        foreach (var item in Drugs)
                        {
                            if (systemDmn.Instance.mentalInfo.drugId.Contains(item.Id))
                            {
                                rslt.Add(string.Format("药品\"{0}\"为精神科药品，超出执业范围。", item.Name));
                            }
                        }
                    }
                }
                // Adds one tip, whatever the number of drugs, when a mental consultation has drugs
                // but the patient lacks a hospital diagnosis.
                if (BusinessDmn.Instance.IsMentalConsult() && !PatientInfoDmn.Instance.IsHospitalDiagnose)
                {
                    if (Drugs?.Count > 0)
                    {
                        rslt.Add(string.Format("精神疾病咨询，必须已在医院确诊才能推药。"));
                    }
                }



                return rslt;
            }
        }

        /// <summary>
        /// True when there are no recipe results. False only when the highest msgType is 2 or more
        /// and IsOpenDisablePushDrug is on; GetMaxRiskLevel runs first and may record
        /// recipeNoPushData whatever the switch says.
        /// </summary>
        internal bool IsRecipeCheckCanPush
        {
            get
            {
                if (recipeCheckDatas?.Count > 0)
                {
                    if(GetMaxRiskLevel(recipeCheckDatas) >= 2 && systemDmn.Instance.IsOpenDisablePushDrug)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
        }

        /// <summary>
        /// A new strategy is built on each read, so the business mode is taken at the time of the
        /// read.
        /// </summary>
        public bool CanPushDrug
        {
            get {
                PresCheckBusiBase busi = PresCheckBusiStrategyFactory.GetPresCheckBusi(this);
                return busi.CanPushDrug();
            }
        }

        public List<string> AllTips
        {
            get {
                PresCheckBusiBase busi = PresCheckBusiStrategyFactory.GetPresCheckBusi(this);
                return busi.AllTips();
            }
        }


        /// <summary>
        /// Returns the first diagnosis whose nonzero sex code differs from Sex, but only when drugs
        /// are already posted. Diags is not null-checked here; CheckDiags calls this only after
        /// returning early on empty diagnoses.
        /// </summary>
        private TentativeDiagnosis GetSexErrPostedDiag()
        {
            if (!string.IsNullOrEmpty(Sex) && Sex != "0")
            {
                if (BusinessDmn.Instance.IsHavePostDrugs)
                {
                    foreach (TentativeDiagnosis item in Diags)
                    {
                        if (item.sex != 0)
                        {
                            if (!Sex.Equals(item.sex.ToString()))
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Written by the async callbacks and set to null when there are no diagnoses or drugs;
        /// Clear replaces them with empty lists. CanPushDrug reads their type codes, and DiagTips
        /// and DiagDrugTips read their text.
        /// </summary>
        internal List<RALTEVEX.Domain.WebService.DiagTip> diagTipDatas;
        internal List<RALTEVEX.Domain.WebService.DiagDrugTip> diagDrugTipDatas;

        /// <summary>
        /// Empty diagnoses clear both result lists and the risk warning. Otherwise the names are
        /// sent, and the callback replaces diagTipDatas, sets IsRiskWarn if any entry has type 1,
        /// and, if drugs are posted, sends the first type 2 entry as a withdraw message.
        /// </summary>
        private void CheckDiags()
        {
            if (diags == null || diags.Count == 0)
            {
                diagTipDatas = null;
                diagDrugTipDatas = null;
                PatientInfoDmn.Instance.IsRiskWarn = false;
                PelveNo.Instance.WriteLog("CheckDiags return diags is null");
                return;
            }
            List<string> diagsLs = new List<string>();
            foreach (var item in diags)
            {
                diagsLs.Add(item.DiagnosisName);
            }

            SimpleRequest req = new SimpleRequest();
            req.paras.Add("initNames", diagsLs);
            BusinessWrapper.AsyncExecute("GetInitDiagTips", req, delegate (ICommandRespone rsp, bool result, Exception error)
            {
                if (result)
                {
                    diagTipDatas = (rsp as SimpleRespone).data as List<RALTEVEX.Domain.WebService.DiagTip>;
                    bool riskWarn = false;
                    foreach (var item in diagTipDatas)
                    {
                        if(item.type == 1)
                        {
                            riskWarn = true;
                            break;
                        }
                    }
                    //无法用药
                    RALTEVEX.Domain.WebService.DiagTip diagTip = null;
                    foreach (var item in diagTipDatas)
                    {
                        if (item.type == 2)
                        {
                            diagTip = item;
                            break;
                        }
                    }
                    if (diagTip != null && BusinessDmn.Instance.IsHavePostDrugs)
                    {
                        Messenger.Default.Send<object>(diagTip, "OnDurgsWithdraw");
                    }
                    PatientInfoDmn.Instance.IsRiskWarn = riskWarn;
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("GetInitDiagTips Faild error:{0}", error?.ToString()));
                }
            });

            // The sex mismatch check runs right after the request is sent, without waiting for the
            // reply.
            TentativeDiagnosis diag = GetSexErrPostedDiag();
            if (diag != null)
            {
                RALTEVEX.Domain.WebService.DiagSexTip diagTip = new RALTEVEX.Domain.WebService.DiagSexTip();
                diagTip.diagInitName = diag.DiagnosisName;
                diagTip.SexName = PatientDmn.Instance.GetDisplaySex(Sex);
                Messenger.Default.Send<object>(diagTip, "OnDurgsWithdraw");
            }

            // Diagnosis-drug pairing depends on both lists, so it is re-run whenever diagnoses
            // change and drugs exist.
            if (Drugs != null && Drugs.Count > 0)
            {
                CheckDiagsNDrugs();
            }
        }

        /// <summary>
        /// With no drugs, clears the diagnosis-drug results and resets the risk warning only if
        /// there are no diagnosis tips either. With drugs but no diagnoses, nothing is sent and
        /// diagDrugTipDatas stays as it was.
        /// </summary>
        private void CheckDiagsNDrugs()
        {
            if (Drugs == null || Drugs.Count == 0)
            {
                diagDrugTipDatas = null;
                if(diagTipDatas == null || diagTipDatas.Count == 0)
                {
                    PatientInfoDmn.Instance.IsRiskWarn = false;
                }
                PelveNo.Instance.WriteLog("CheckDiagsNDrugs return Drugs is null");
                return;
            }
            if (Diags != null && Diags.Count > 0)
            {
                List<string> diagsLs = new List<string>();
                foreach (var item in Diags)
                {
                    diagsLs.Add(item.DiagnosisName);
                }
                List<string> drugsLs = new List<string>();
                if (Drugs?.Count > 0)
                {
                    foreach (var item in Drugs)
                    {
                        drugsLs.Add(item.Name);
                    }
                }
                SimpleRequest req = new SimpleRequest();
                req.paras.Add("initNames", diagsLs);
                req.paras.Add("drugNames", drugsLs);
                BusinessWrapper.AsyncExecute("GetInitDiagDrugTips", req, delegate (ICommandRespone rsp, bool result, Exception error)
                {
                    if (result)
                    {
                        // Only the first type 2 entry is sent as a withdraw message, and only when
                        // drugs are already posted.
                        diagDrugTipDatas = (rsp as SimpleRespone).data as List<RALTEVEX.Domain.WebService.DiagDrugTip>;
                        //无法用药
                        RALTEVEX.Domain.WebService.DiagDrugTip diagDrugTip = null;
                        foreach (var item in diagDrugTipDatas)
                        {
                            if (item.type == 2)
                            {
                                diagDrugTip = item;
                                break;
                            }
                        }
                        if (diagDrugTip != null && BusinessDmn.Instance.IsHavePostDrugs)
                        {
                            Messenger.Default.Send<object>(diagDrugTip, "OnDurgsWithdraw");
                        }
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("GetInitDiagDrugTips Faild error:{0}", error?.ToString()));
                    }
                });
            }
        }

        /// <summary>
        /// Tries an exact match first, then takes the first non-empty banned entry contained in
        /// commonName. For example, ban list ["X"] and drug "X tablets" match with banDrugName "X".
        /// banDrugName is left unchanged when the result is false.
        /// </summary>
        private bool IsInBanDrugs(string commonName, ref string banDrugName)
        {
            if(RegionBanDrugs == null || RegionBanDrugs.Count == 0)
            {
                return false;
            }
            if (string.IsNullOrEmpty(commonName))
            {
                return false;
            }
            if (RegionBanDrugs.Contains(commonName))
            {
                banDrugName = commonName;
                return true;
            }
            foreach (var item in RegionBanDrugs)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    if (commonName.IndexOf(item) >= 0)
                    {
                        banDrugName = item;
                        return true;
                    }
                }
            }
            return false;
        }

        private List<string> GetDrugNames()
        {
            List<string> rslt = new List<string>();
            if (Drugs?.Count > 0)
            {
                foreach (var item in Drugs)
                {
                    rslt.Add(item.Name);
                }
            }
            return rslt;
        }
        /// <summary>
        /// Builds the request from the age in months, the drug names, the gender parsed from Sex (0
        /// when Sex is not a number) and platform 0, then stores the returned list in
        /// recipeCheckDatas.
        /// </summary>
        private void RecipeServerCheck()
        {
            RecipeCheckParam recipe = new RecipeCheckParam();
            // Reading AgeMonth reloads the patient age when the stored value is 0, so the check
            // stops here only if that age is also 0 or there are no drugs.
            if(AgeMonth == 0 || !(Drugs?.Count > 0))
            {
                recipeCheckDatas = null;
                return;
            }


            try
            {
                recipe.age = AgeMonth;
                recipe.drugNames = GetDrugNames();
                int _sex = 0;
                int.TryParse(Sex, out _sex);
                recipe.gender = _sex;
                recipe.platform = 0;
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("组装微问诊平台处方风险信息请求参数失败", ex?.Message);
            }

            SimpleRequest req = new SimpleRequest();
            req.data = recipe;
            UserLog.GetLog().WriteLog("RecipeServerCheck", JsonHelper.ObjectToString(recipe));
            // Cleared before the call, so a failed request leaves no results from an earlier
            // check.
            recipeCheckDatas = null;
            BusinessWrapper.SyncExecute("RecipeCheck", req, delegate (ICommandRespone rsp, bool result, Exception error)
            {
                if (result)
                {
                    recipeCheckDatas = (rsp as SimpleRespone)?.data as List<RecipeCheckInfo>;

                    // IsRecipeCheckCanPush calls GetMaxRiskLevel, which records the level 2 entry
                    // that is sent here when already-posted drugs are barred.
                    if (BusinessDmn.Instance.IsHavePostDrugs && !IsRecipeCheckCanPush)
                    {
                        if(recipeNoPushData != null)
                            Messenger.Default.Send<object>(recipeNoPushData, "OnDurgsWithdraw");
                        else
                            UserLog.GetLog().WriteLog("RecipeServerCheck OnDurgsWithdraw 数据为空未发送消息!");

                    }
                }
                else
                {
                    BusinessLog.GetLog().WriteLog("获取微问诊平台处方风险信息失败", error?.Message);
                }
            });
        }

        /// <summary>
        /// Assigned only by GetMaxRiskLevel, with the first entry whose msgType reaches 2.
        /// </summary>
        private RecipeCheckInfo recipeNoPushData;

        /// <summary>
        /// Returns the highest msgType seen, stopping at the first entry that reaches 2 and storing
        /// it. For example, types [0, 1, 2, 1] return 2 and store the third entry. Callers pass
        /// only non-empty lists.
        /// </summary>
        public int GetMaxRiskLevel(List<RecipeCheckInfo> list) {
            int rslt = 0;
            foreach (var item in list)
            {
                if (item.msgType > rslt)
                {
                    rslt = item.msgType;
                    if(rslt == 2){
                        recipeNoPushData = item;
                        break;
                    }
                }
            }
            return rslt;
        }

        private List<RecipeCheckInfo> recipeCheckDatas;

        /// <summary>
        /// Resets the checker through the setters, so side effects run in order. Sex and AgeMonth
        /// are cleared while Drugs still holds the old list, so each may send a recipe check. The
        /// empty Diags list clears the diagnosis results, and the empty Drugs list clears the
        /// diagnosis-drug and recipe results.
        /// </summary>
        public void Clear()
        {
            PatientInfoDmn.Instance.IsRiskWarn = false;

            Sex = "";
            AgeMonth = 0;
            Diags = new List<TentativeDiagnosis>();
            Drugs = new List<DrugItem>();

            RegionBanDrugs = new List<string>();
            
            // Leaves the result lists empty rather than null, which both strategy methods treat as
            // no tips.
            diagTipDatas = new List<RALTEVEX.Domain.WebService.DiagTip>();
            diagDrugTipDatas = new List<RALTEVEX.Domain.WebService.DiagDrugTip>();
        }

    }
}
