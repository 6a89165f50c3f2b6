/*
 * Flags drugs as covered by medical insurance, but only when the current business is a ShanDong SB
 * business. CheckMedicalInsuranceDrug sends the drug ids and names through
 * BusinessWrapper.SyncExecuteEx. That callback runs on the calling thread before the call returns,
 * so the flags are set by the time the method ends. CheckSDMIDrugAndRemove relies on this to
 * filter the list straight after the check.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using System;
using System.Collections.Generic;

namespace RALTEVEX.Domain
{
    public class ShanDongMedicalInsuranceHelper
    {
        public static void CheckMedicalInsuranceDrug(List<DrugItem> drugItems)
        {
            if (!BusinessDmn.Instance.IsShanDongSBBusiness()) return;
            // A null or empty list skips the lookup entirely.
            if (drugItems?.Count > 0)
            {
                var medicareDrugs = new List<SdybMedicareDrug>();
                foreach (var drugItem in drugItems)
                {
                    medicareDrugs.Add(new SdybMedicareDrug(drugItem.Id, drugItem.Name));
                }
                var request = new SimpleRequest();
                request.data = medicareDrugs;
                BusinessWrapper.SyncExecuteEx("GetSdybMedicareDrugs", request, (rsp, result, error) => {
                    if (result)
                    {
                        var data = (rsp as SimpleRespone)?.data as List<SdybMedicareDrug>;
                        if (data?.Count > 0)
                        {
                            foreach (var item in data)
                            {
                                foreach (var drugItem in drugItems)
                                {
                                    // An item is flagged only where a reply entry has a positive
                                    // id equal to its Id and isMed equal to "1". For example,
                                    // reply entries (5, "1") and (6, "0") flag drug 5 only. Flags
                                    // are never cleared here, and a failed call or empty reply
                                    // leaves every flag as it was.
                                    if (item?.id > 0 && item.id.Equals(drugItem?.Id) && item.isMed == "1")
                                    {
                                        drugItem.IsShebao = true;
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }

        public static void CheckSDMIDrugAndRemove(List<DrugItem> drugItems)
        {
            if (!BusinessDmn.Instance.IsShanDongSBBusiness()) return;
            CheckMedicalInsuranceDrug(drugItems);
            // Removes every item whose IsShebao is false after the check. When the lookup fails or
            // returns nothing, only items already flagged remain.
            drugItems.RemoveAll(p=>!p.IsShebao);
        }
    }
}
