/*
 * Builds a pharmacist's drug recommendation for the current business and sends it through
 * ConsultSDK.PharmacistPushDrug, reading patient, store and business state from the singleton
 * domain objects. For PC or GZT business the payload is text: a line of store and patient fields,
 * a partner section, then one pipe-separated line per drug. For any other business it is a
 * JSRecommendDrug object serialized by JsonHelper. HandleRecommandDrug checks state, pushes the
 * drugs from the command and keeps them in BusinessDmn.Instance.postedDrugs.
 * HandleRealTimePresInfo pushes that stored list again, so it sends the drugs from the last
 * successful recommendation, or none if there was none.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RALTEVEX.Busi.Manager
{
    /// <summary>
    /// 适应旧的、不含有显式主题属性的数据，控制相应的业务.
    /// </summary>
    public partial class OldCmmandExecutor
    {
        #region Private Methods
        /// <summary>
        /// Appends one field to the list, turning null into an empty string and removing every
        /// pipe, because the pipe is the field separator in the pushed text; for example "a|b" is
        /// stored as "ab".
        /// </summary>
        private void AddToStrList(ref List<string> list, Object obj)
        {
            string str = "";

            if (obj != null)
            {
                str = obj.ToString().Replace("|", "");
            }

            list.Add(str);
        }

        /// <summary>
        /// Returns "0" unless both the customer name and the sex are non-empty and the sex parses
        /// as an integer. With a name and Sex "1" the result is "1"; with Sex "M" or no name it is
        /// "0".
        /// </summary>
        private string GetStrSex()
        {
            string strSex = "0";

            if (!string.IsNullOrEmpty(PatientDmn.Instance.CustName) && !string.IsNullOrEmpty(PatientDmn.Instance.Sex))
            {
                int sex = 0;

                if (int.TryParse(PatientDmn.Instance.Sex, out sex))
                {
                    strSex = PatientDmn.Instance.Sex;
                }
            }
            return strSex;
        }

        /// <summary>
        /// Joins the fields with "|" and always appends strEnd, so ["a","b"] gives "a|b\n". A null
        /// or empty list gives only strEnd, which keeps the line count of the payload stable.
        /// </summary>
        private string GetComposeString(List<string> list, string strEnd = "\n")
        {
            StringBuilder sb = new StringBuilder();
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (i == list.Count - 1)
                    {
                        sb.Append(list[i]);
                    }
                    else
                    {
                        sb.Append(list[i]);
                        sb.Append("|");
                    }
                }
            }
            sb.Append(strEnd);

            return sb.ToString();
        }

        /// <summary>
        /// 保存话务推荐的伙伴，目前只支持一个，因此取第一个
        /// </summary>
        /// <returns></returns>
        private string GetStrDrugPartners()
        {
            // Only the first partner is used. With a partner the result is
            // "name|picPath|purchasePrice\n\n", because GetComposeString adds one newline and the
            // line below adds another; with no partners it is "\n".
            string strPartners = "";

            //取第一个返回伙伴
            if (BusinessDmn.Instance.drugPartners != null && BusinessDmn.Instance.drugPartners.Count > 0)
            {
                List<string> list = new List<string>();
                AddToStrList(ref list, BusinessDmn.Instance.drugPartners[0].name);
                AddToStrList(ref list, BusinessDmn.Instance.drugPartners[0].picPath);
                AddToStrList(ref list, BusinessDmn.Instance.drugPartners[0].purchasePrice);

                strPartners = GetComposeString(list);
            }

            strPartners += "\n";

            return strPartners;
        }

        /// <summary>
        /// Builds the text payload. The order of the AddToStrList calls fixes the field order of
        /// each line, so adding, removing or moving a call changes the layout the receiver gets.
        /// </summary>
        private string GetPushDrugString(Store selectedStore, List<DrugInfo> drugs)
        {
            StringBuilder sb = new StringBuilder();

            List<string> strList = new List<string>();           
            AddToStrList(ref strList, selectedStore.storeid);
            AddToStrList(ref strList, selectedStore.cnName);
            AddToStrList(ref strList, selectedStore.latitude);
            AddToStrList(ref strList, selectedStore.longitude);
            AddToStrList(ref strList, selectedStore.addr);
            AddToStrList(ref strList, selectedStore.type);
            AddToStrList(ref strList, selectedStore.serviceStatus);
            AddToStrList(ref strList, PatientDmn.Instance.CustName);
            AddToStrList(ref strList, GetStrSex());
            AddToStrList(ref strList, PatientDmn.Instance.AgeObj.Age);

            // The stored diagnosis string is parsed into a list and formatted back by
            // DiagnosisHelper before it is added as a field.
            AddToStrList(ref strList, DiagnosisHelper.
                    GetDiagnosisesStringFromList(
                    DiagnosisHelper.GetDiagnosisesFromString(
                    PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString)));

            AddToStrList(ref strList, PatientDmn.Instance.AgeObj.AgeMonth);
            AddToStrList(ref strList, PatientDmn.Instance.inquiryDmnData.Advice);
            AddToStrList(ref strList, PatientDmn.Instance.inquiryDmnData?.AllergicHistory);
            AddToStrList(ref strList, PatientDmn.Instance.inquiryDmnData.Remark);
            // For a numeric weight, "#.#" keeps at most one decimal, so 12.34 becomes "12.3" and
            // zero becomes an empty string.
            string weight = string.Format("{0:#.#}",PatientDmn.Instance.Weight);
            AddToStrList(ref strList, weight);
            
            // The store and patient fields form the first line, 17 fields in all, ending with
            // "\n".
            string strStore = GetComposeString(strList);
            sb.Append(strStore);

            sb.Append(GetStrDrugPartners());

            //药品数据
            if (drugs != null && drugs.Count> 0)
            {
                // Each drug becomes one line of 11 fields, and a null or empty list adds no lines.
                foreach (DrugInfo item in drugs)
                {
                    List<string> drugs_strList = new List<string>();
                    AddToStrList(ref drugs_strList, item.drugid);
                    AddToStrList(ref drugs_strList, item.commonName);
                    AddToStrList(ref drugs_strList, item.spec);
                    AddToStrList(ref drugs_strList, item.companyName);
                    AddToStrList(ref drugs_strList, item.value);
                    AddToStrList(ref drugs_strList, item.price);
                    AddToStrList(ref drugs_strList, item.picpath);
                    AddToStrList(ref drugs_strList, item.otc);
                    // Line breaks inside the dosage are turned into spaces so one drug cannot
                    // spread over several lines; a null dosage becomes an empty field.
                    AddToStrList(ref drugs_strList, item.dosage?.Replace('\n',' ').Replace('\r',' '));
                    AddToStrList(ref drugs_strList, item.apprcode);
                    AddToStrList(ref drugs_strList, item.unit);

                    sb.Append(GetComposeString(drugs_strList));
                }
            }

            return sb.ToString();
        }
        #endregion

        #region 旧的接口命令

        /// <summary>
        /// 话务员推荐药品
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool HandleRecommandDrug(OldCommand cmd, ref object response)
        {
            // The three checks below run in this order: initialised, in business, then store
            // located (ID not negative). The first one that fails sets the message the caller
            // receives.
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }

                if (!StatusInfoDmn.Instance.IsInBusiness)
                {
                    throw new Exception("不在业务中");
                }

                if (StoreDmn.Instance.ID < 0)
                {
                    throw new Exception("还没有定位到药店");
                }

                //药品
                List<DrugInfo> drugs = (List<DrugInfo>)cmd.data;
                // cmd.data must be a List<DrugInfo> or null; any other type makes the cast above
                // throw. For app business the patient checks below are skipped and only the push
                // is done.
                CommandLog.GetLog().WriteLog(string.Format("HandleRecommandDrug drugs.Length：{0}", drugs?.Count));
                //小程序任务不需要跳转页面
                if (!BusinessDmn.Instance.IsAppBusiness())
                {
                    //药师推药
                    //先校验数据
                    if (string.IsNullOrEmpty(PatientDmn.Instance.CustName))
                    {
                        throw new Exception("请先输入用户姓名再推荐药品");
                    }

                    // A sex of "0" means none was selected, the same default that GetStrSex falls
                    // back to.
                    if (PatientDmn.Instance.Sex == "0")
                    {
                        throw new Exception("请先选择用户性别再推荐药品");
                    }

                    // Age is checked in months, so any age that gives zero or fewer months is
                    // rejected.
                    if (PatientDmn.Instance.AgeObj.AgeMonth <= 0)
                    {
                        throw new Exception("请先输入用户年龄再推荐药品");
                    }

                    if (string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString))
                    {
                        throw new Exception("请先选择初步诊断再推荐药品");
                    }

                    if (string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString))
                    {
                        throw new Exception("初步诊断不能为空");
                    }
                }

               

                #region 推送药品到消费APP
                byte[] arrDrugs = null;

                //如果是pc端执行叫号推药的话，则直接推送到微药房
                if (BusinessDmn.Instance.IsPcBusiness() || BusinessDmn.Instance.IsGZTBusiness())
                {
                    // Store fields here come from StoreDmn.Instance.ToNearStore(), not from the
                    // StoreDmn properties that GetPrescriptionInfo reads.
                    string strDrugs = GetPushDrugString(StoreDmn.Instance.ToNearStore(), drugs);
                    // The payload always ends with the "\n" of its last line, so the string is at
                    // least one character long and Substring drops only that final newline before
                    // the bytes are made with the default encoding.
                    arrDrugs = Encoding.Default.GetBytes(strDrugs.Substring(0, strDrugs.Length - 1));
                }
                //否则是以前的话务业务，直接推送，给APP即可
                else
                {
                    // Any business other than PC or GZT gets the JSON form built by
                    // GetPrescriptionInfo.
                    arrDrugs = GetPrescriptionInfo(drugs);
                }

                // A null payload is reported as bad drug data and nothing is sent.
                if (arrDrugs != null)
                {
                    // Any non-zero return from the SDK counts as failure. The failure is logged
                    // and thrown, so postedDrugs below is not updated.
                    if (ConsultSDK.PharmacistPushDrug(arrDrugs) != 0)
                    {
                        PelveNo.Instance.WriteLog("HandleRecommandDrug 发送药品失败");
                        throw new Exception("发送药品失败，请稍后重试");
                    }
                }
                else
                {
                    throw new Exception("药品数据异常");
                }
                #endregion


                CommandLog.GetLog().WriteLog(string.Format("HandleRecommandDrug drugs.Length：{0}", drugs?.Count));
                if (drugs != null)
                {
                    // postedDrugs is replaced only after a successful push. A null list from the
                    // command keeps the drugs of the previous recommendation, and those are what
                    // the response returns.
                    BusinessDmn.Instance.postedDrugs = drugs.ToArray();
                }

                //由于推药之后药品可能替换， 因此返回之前推药之后的药品
                response = BusinessDmn.Instance.postedDrugs;
                
             

                // The response holds the stored array, which HandleRealTimePresInfo later sends
                // again.
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 更新推药篮中的药品
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool HandleRealTimePresInfo(OldCommand cmd, ref object response)
        {
            // The same state checks as HandleRecommandDrug, but there are no patient checks, and
            // the drugs come from BusinessDmn.Instance.postedDrugs instead of the command.
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }

                if (!StatusInfoDmn.Instance.IsInBusiness)
                {
                    throw new Exception("不在业务中");
                }

                if (StoreDmn.Instance.ID < 0)
                {
                    throw new Exception("还没有定位到药店");
                }

                #region 推送药品到消费APP
                byte[] arrDrugs = null;

                //如果是pc端执行叫号推药的话，则直接推送到微药房
                List<DrugInfo> drugs = BusinessDmn.Instance.postedDrugs?.ToList();
                // If nothing has been pushed yet, drugs is null; both payload builders accept null
                // and then send no drug lines or an empty drug list.
                if (BusinessDmn.Instance.IsPcBusiness() || BusinessDmn.Instance.IsGZTBusiness())
                {
                    string strDrugs = "";

                    strDrugs = GetPushDrugString(StoreDmn.Instance.ToNearStore(), drugs);

                    // Unlike HandleRecommandDrug, the trailing newline is kept here, so this
                    // payload ends with "\n".
                    arrDrugs = Encoding.Default.GetBytes(strDrugs);
                }
                //否则是以前的话务业务，直接推送，给APP即可
                else
                {
                    arrDrugs = GetPrescriptionInfo(drugs);
                }

                if (arrDrugs != null)
                {
                    if (ConsultSDK.PharmacistPushDrug(arrDrugs) != 0)
                    {
                        // A non-zero SDK result is thrown without the extra log line that
                        // HandleRecommandDrug writes.
                        throw new Exception("调用SDK发送药品失败");
                    }
                }
                else
                {
                    throw new Exception("药品数据异常");
                }
                #endregion

                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获取以前的话务推药的json类
        /// </summary>
        /// <returns></returns>
        private byte[] GetPrescriptionInfo(List<DrugInfo> drugs)
        {
            // Store fields are read from StoreDmn.Instance and the store's NearStoreSpecial, and
            // patient fields from PatientDmn, at the time of the call.
            JSRecommendDrug recommandDrugInfo = new JSRecommendDrug();
            recommandDrugInfo.storeId = StoreDmn.Instance.ID;
            recommandDrugInfo.storeType = StoreDmn.Instance.NearStoreSpecial.storeType;
            recommandDrugInfo.payType = StoreDmn.Instance.NearStoreSpecial.payType;
            recommandDrugInfo.name = StoreDmn.Instance.storeName;

            if (!string.IsNullOrEmpty(StoreDmn.Instance.latitude))
            {
                recommandDrugInfo.latitude = Convert.ToDouble(StoreDmn.Instance.latitude);
            }

            if (!string.IsNullOrEmpty(StoreDmn.Instance.longitude))
            {
                recommandDrugInfo.longitude = Convert.ToDouble(StoreDmn.Instance.longitude);
            }

            recommandDrugInfo.address = StoreDmn.Instance.address;
            recommandDrugInfo.type = StoreDmn.Instance.type;
            recommandDrugInfo.status = StoreDmn.Instance.serviceStatus;
            recommandDrugInfo.userName = PatientDmn.Instance.CustName;
            // Sex is copied as stored, without the "0" fallback that GetStrSex applies in the text
            // form.
            recommandDrugInfo.sex = PatientDmn.Instance.Sex;
            recommandDrugInfo.age = PatientDmn.Instance.AgeObj.Age;
            recommandDrugInfo.ageUnit = PatientDmn.Instance.AgeObj.AgeUnit;
            recommandDrugInfo.weight = PatientDmn.Instance.Weight;
            // The raw diagnosis string is sent here, not the form rebuilt by DiagnosisHelper in
            // the text payload.
            recommandDrugInfo.sympton = PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString;
            recommandDrugInfo.allergicHistory = PatientDmn.Instance.inquiryDmnData.AllergicHistory;
            recommandDrugInfo.busiId = BusinessDmn.Instance.busiId;

            //药品数据
            recommandDrugInfo.drugInfos = new List<JSDrugInfo>();
            if (drugs != null)
            {
                foreach (DrugInfo item in drugs)
                {
                    JSDrugInfo drugInfo = new JSDrugInfo();
                    drugInfo.id = item.drugid;
                    drugInfo.cnName = item.commonName;
                    drugInfo.specification = item.spec;
                    drugInfo.companyName = item.companyName;
                    drugInfo.count = item.value;
                    drugInfo.unitPrice = item.price;

                    // A null picture path becomes an empty string.
                    drugInfo.pictureUrl = (item.picpath == null) ? "" : item.picpath;
                    // An otc value of 2 is sent as 0 and every other value passes through
                    // unchanged, so 2 gives 0 and 1 gives 1.
                    drugInfo.otc = item.otc == 2 ? 0 : item.otc;
                    // As in the text form, line breaks in the dosage become spaces and a null
                    // dosage becomes an empty string.
                    drugInfo.dosage = (item.dosage == null) ? "" : item.dosage.Replace('\n', ' ').Replace('\r', ' ');
                    drugInfo.unit = item.unit;
                    drugInfo.apprcode = item.apprcode;

                    recommandDrugInfo.drugInfos.Add(drugInfo);
                }
            }
            // The object is serialized by JsonHelper, and its byte result is returned as the
            // payload.
            return JsonHelper.SaveObjectToString2<JSRecommendDrug>(recommandDrugInfo);
        }

        //将推药结果保存至本地json文件
        private void SaveRecommandResultToFile()
        {
            // Any exception while building or writing the cache is swallowed, so a failed save
            // never reaches the caller.
            try
            {
                // One file per business type and id; for busiType 3 and busiId 1001 the path is
                // "TempRecommand\3_1001.json".
                string strChangeReason = "TempRecommand\\" + BusinessDmn.Instance.busiType + "_" + BusinessDmn.Instance.busiId + ".json";
                DrugRecommandCach drugRecommandCach = new DrugRecommandCach();
                drugRecommandCach.busiDate = DateTime.Now.ToString("yyyy-MM-dd");
                drugRecommandCach.store = StoreDmn.Instance.ToNearStore();

                drugRecommandCach.remark = PatientDmn.Instance.inquiryDmnData.Remark;
                drugRecommandCach.guoms = PatientDmn.Instance.inquiryDmnData?.AllergicHistory;
                drugRecommandCach.presType = BusinessDmn.Instance.presType;
                drugRecommandCach.symptom = PatientDmn.Instance.inquiryDmnData.MainSuit;
                drugRecommandCach.syptmFlag = PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString;

                // The cached drugs are the last pushed ones, not a separate copy built for this
                // record.
                drugRecommandCach.drugs = BusinessDmn.Instance.postedDrugs;

                drugRecommandCach.drugQueryType = StoreDmn.Instance.DrugQueryType.ToString();

                // Patient age, weight, sex and owner flag are saved only when a customer name
                // exists; otherwise those fields keep their defaults.
                if (!string.IsNullOrEmpty(PatientDmn.Instance.CustName))
                {
                    drugRecommandCach.custName = PatientDmn.Instance.CustName;
                    drugRecommandCach.custAge = PatientDmn.Instance.AgeObj.Age;
                    drugRecommandCach.monthAge = PatientDmn.Instance.AgeObj.AgeMonth;
                    drugRecommandCach.weight = PatientDmn.Instance.Weight;
                    drugRecommandCach.custSex = PatientDmn.Instance.Sex;
                    drugRecommandCach.isOwner = PatientDmn.Instance.inquiryDmnData.IsOwner;
                }

                JsonHelper.SaveObjectToFile<DrugRecommandCach>(strChangeReason, drugRecommandCach);
            }
            catch
            {

            }
        }

        //将伙伴结果信息保存至本地json文件
        private void SavePartnersResultToFile()
        {
            try
            {
                // One partner file per business id, holding the store id, the chain id and the
                // full partner list, not only the first partner that is pushed.
                string strChangeReason = "TempPartner\\" + BusinessDmn.Instance.busiId + ".json";
                PartnerRecommandCach partnerRecommandCach = new PartnerRecommandCach();

                partnerRecommandCach.storeId = StoreDmn.Instance.ID;
                partnerRecommandCach.chainId = StoreDmn.Instance.chainID;
                partnerRecommandCach.partners = BusinessDmn.Instance.drugPartners;

                JsonHelper.SaveObjectToFile<PartnerRecommandCach>(strChangeReason, partnerRecommandCach);
            }
            catch
            {

            }
        }
        //将推送电子处方截图结果信息保存到本地json文件
        private void SaveElectPresPicResultToFile(long auditId, int busiType, string fullFileId)
        {
            try
            {
                // The file is named after auditId, and auditId is also what gets stored as busiId.
                string strChangeReason = "TempElectPres\\" + auditId + ".json";
                ElectPresCach electPresCach = new ElectPresCach();

                electPresCach.busiId = auditId;
                electPresCach.busiType = busiType;
                electPresCach.fileUrl = fullFileId;

                JsonHelper.SaveObjectToFile<ElectPresCach>(strChangeReason, electPresCach);
                // This line is logged only after the file has been written; if saving throws, the
                // catch below skips the log as well.
                CommandLog.GetLog().WriteLog(string.Format("业务结束上传电子处方截图调用保存接口失败，但上传阿里云已成功，缓存阿里云地址：{0} 到json文件 {1} 中,busiId {2}", electPresCach.fileUrl, strChangeReason, electPresCach.busiId));
            }
            catch
            {

            }
        }
        #endregion
    }
}
