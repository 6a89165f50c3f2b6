/*
 * Checks a prescription's diagnoses and drugs against the store's insurance and sale catalogues
 * through one web-service call, and turns the rejected entries into readable messages.
 * CheckInsuranceDiagsAndDrugs and CheckInsuranceDrugs return null when the insurance business flag
 * is off. Otherwise they return a list of messages, which is empty when nothing was rejected. Both
 * also remove rejected entries from the caller's own lists in place. SendErrInfo takes such a
 * list, joins it into one text, logs it and broadcasts it to the UI.
 */
using BusinessModule.WebService;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Linq;

namespace RALTEVEX.ChatUI.Models
{
    /// <summary>
    /// 医保范畴 疾病及药品检查
    /// </summary>
    public class MedicalInsuranceHelper
    {
        /// <summary>
        /// Catalogue names that AddStrToList puts into the " 未在{0}中" suffix, one for each message
        /// kind.
        /// </summary>
        const string strTipIDrugMessage = "药店医保药品目录";
        const string strTipSDrugMessage = "药店在售药品目录";
        const string strTipDiagMessage = "医保诊断目录";

        /// <summary>
        /// 发送医保诊断检查请求 并比较返回结果
        /// </summary>
        /// <param name="diags">诊断列表</param> 
        public static List<string> CheckInsuranceDiagsAndDrugs(List<Diagnosis> diags, List<BusinessDrug> drugList)
        {
            // A null return means the check does not apply, which differs from an empty list
            // meaning no rejections.
            if (BusinessDmn.Instance.IsMInsuranceBusiness == true)
            {
                var checkErrList = new List<string>();
                try
                {
                    checkInsurancePresReq reqInsuranceCheck = new checkInsurancePresReq();
                    // Null or empty inputs leave diags or drugIds unset on the request rather than
                    // sending empty lists.
                    if (diags != null && diags.Count > 0)
                    {
                        reqInsuranceCheck.diags = diags.Select(d => d.name).ToList();
                    }
                    if (drugList != null && drugList.Count > 0)
                    {
                        reqInsuranceCheck.drugIds = drugList.Select(d => d.drugId).ToList();
                    }
                    reqInsuranceCheck.storeId = StoreDmn.Instance.ID;

                    List<checkInsuranceItem> checkResult = new List<checkInsuranceItem>();

                    // The service fills checkResult through the ref parameter; a reply of 0 counts
                    // as success and any other value as a failed call.
                    int reply = APPMWebService.GetInstance().CheckInsuranceDiagAndDrug(reqInsuranceCheck, ref checkResult);

                    if (reply == 0)
                    {
                        if (checkResult != null && checkResult.Count > 0)
                        {
                            string strDrugMessage = "";
                            string strIDrugMessage = "";
                            string strSDrugMessage = "";
                            // Only entries with checkResult 0 count as rejections; itemType 1
                            // marks a diagnosis and itemType 2 a drug, and any other combination
                            // is ignored.
                            foreach (checkInsuranceItem checkItem in checkResult)
                            {
                                if (checkItem.itemType == 1 && checkItem.checkResult == 0)
                                {
                                    // Rejected diagnoses are removed from the caller's list by
                                    // name, so that list changes in place even though messages are
                                    // also returned.
                                    diags?.RemoveAll(p => p.name == checkItem.item);
                                    strDrugMessage = LinkStr(strDrugMessage, checkItem);
                                }
                                else if (checkItem.itemType == 2 && checkItem.checkResult == 0)
                                {
                                    // The result item is text, so drugId is compared through
                                    // ToString(); every drug with that id is removed from the
                                    // caller's list.
                                    drugList?.RemoveAll(p => p.drugId.ToString() == checkItem.item);
                                    //检查项（0—诊断检查,1-医保药品检查,2-药店药品检查）
                                    if (checkItem.checkItem == 1)
                                    {
                                        strIDrugMessage = LinkStr(strIDrugMessage, checkItem);
                                    }
                                    else
                                    {
                                        strSDrugMessage = LinkStr(strSDrugMessage, checkItem);
                                    }
                                }
                            }
                            // Each non-empty accumulator becomes one message, so a successful
                            // reply yields at most three, in the order diagnosis, insurance drugs,
                            // store drugs.
                            AddStrToList(checkErrList, ref strDrugMessage, strTipDiagMessage);
                            AddStrToList(checkErrList, ref strIDrugMessage, strTipIDrugMessage);
                            AddStrToList(checkErrList, ref strSDrugMessage, strTipSDrugMessage);
                        }
                    }
                    else
                    {
                        checkErrList.Add("调用医保诊断和药品检测接口返回失败");
                    }
                    return checkErrList;
                }
                catch
                {
                    // Any exception from building the request, calling the service or processing
                    // results is caught here and reported as a generic message instead of
                    // propagating.
                    checkErrList.Add("调用医保诊断和药品检测异常");
                    return checkErrList;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Appends the catalogue suffix and adds the text only when something was accumulated;
        /// strErr is ref, so the caller's variable also ends up carrying the suffix.
        /// </summary>
        private static void AddStrToList(List<string> checkErrList, ref string strErr, string strType)
        {
            if (!string.IsNullOrEmpty(strErr))
            {
                strErr = strErr + string.Format(" 未在{0}中", strType);
                checkErrList.Add(strErr);
            }
        }

        /// <summary>
        /// 拼接字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="checkItem"></param>
        /// <returns></returns>
        private static string LinkStr(string str, checkInsuranceItem checkItem, string itemName = null)
        {
            string strType = "";
            // itemType 1 is labelled as a diagnosis and 2 as a drug; any other value leaves the
            // label empty.
            if (checkItem.itemType == 1)
            {
                strType = "诊断";
            }
            else if (checkItem.itemType == 2)
            {
                strType = "药品";
            }
            string item = "";
            // A non-empty itemName replaces the result's desc as the displayed item text.
            if (string.IsNullOrEmpty(itemName))
            {
                item = checkItem.desc;
            }
            else
            {
                item = itemName;
            }
            // The first item starts the sentence and later ones follow a full-width comma, e.g.
            // drug descs A then B give "患者所选药品 A", then "患者所选药品 A，B".
            if (string.IsNullOrEmpty(str))
            {
                str = string.Format("患者所选{0} {1}", strType, item);
            }
            else
            {
                str = str + "，" + item;
            }
            return str;
        }

        /// <summary>
        /// 发送医保药品检查请求 并比较返回结果
        /// </summary>
        public static List<string> CheckInsuranceDrugs(List<DrugItem> drugList)
        {
            // Drug-only variant of CheckInsuranceDiagsAndDrugs: it uses the same flag check,
            // request and error handling, but sends no diagnoses and matches on DrugItem.Id.
            if (BusinessDmn.Instance.IsMInsuranceBusiness == true)
            {
                var checkErrList = new List<string>();
                try
                {
                    checkInsurancePresReq reqInsuranceCheck = new checkInsurancePresReq();
                    if (drugList != null && drugList.Count > 0)
                    {
                        reqInsuranceCheck.drugIds = drugList.Select(d => d.Id).ToList();
                    }
                    reqInsuranceCheck.storeId = StoreDmn.Instance.ID;

                    List<checkInsuranceItem> checkResult = new List<checkInsuranceItem>();

                    int reply = APPMWebService.GetInstance().CheckInsuranceDiagAndDrug(reqInsuranceCheck, ref checkResult);

                    if (reply == 0)
                    {
                        if (checkResult != null && checkResult.Count > 0)
                        {
                            string strIDrugMessage = "";
                            string strSDrugMessage = "";
                            foreach (checkInsuranceItem checkItem in checkResult)
                            {
                                // Diagnosis results (itemType 1) are not considered here; only
                                // rejected drugs are removed from the caller's list and reported.
                                if (checkItem.itemType == 2 && checkItem.checkResult == 0)
                                {
                                    drugList?.RemoveAll(p => p.Id.ToString() == checkItem.item);
                                    //检查项（0—诊断检查,1-医保药品检查,2-药店药品检查）
                                    if (checkItem.checkItem == 1)
                                    {
                                        strIDrugMessage = LinkStr(strIDrugMessage, checkItem);
                                    }
                                    else
                                    {
                                        strSDrugMessage = LinkStr(strSDrugMessage, checkItem);
                                    }
                                }
                            }
                            AddStrToList(checkErrList, ref strIDrugMessage, strTipIDrugMessage);
                            AddStrToList(checkErrList, ref strSDrugMessage, strTipSDrugMessage);
                        }
                    }
                    else
                    {
                        checkErrList.Add("调用医保诊断和药品检测接口返回失败");
                    }
                    return checkErrList;
                }
                catch
                {
                    checkErrList.Add("调用医保诊断和药品检测异常");
                    return checkErrList;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 报错
        /// </summary>
        /// <param name="checkErrList"></param>
        public static void SendErrInfo(List<string> checkErrList)
        {
            // A null or empty list sends and logs nothing.
            if (checkErrList != null && checkErrList.Count > 0)
            {
                string str = "";
                // Each message gets a trailing full-width semicolon, and every message after the
                // first is preceded by CRLF; for ["a", "b"] the text is "a；\r\nb；".
                foreach (var checkErr in checkErrList)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        str = str + "\r\n" + checkErr + "；";
                    }
                    else
                    {
                        str = str + checkErr + "；";
                    }
                }
                PelveNo.Instance.WriteLog("接收的诊断或者药品检测结果：" + str);
                // The joined text is broadcast through the MVVM Light default messenger under the
                // token ShowInteractionError, reaching recipients registered for a string with
                // that token.
                Messenger.Default.Send(str, "ShowInteractionError");
            }
        }
    }
}
