/*
 * A SearchInsurDrugsReq from the request's data is sent to the APPM web service, and the matching
 * insurance drugs are returned as DBDrugInfo records in a SimpleRespone. A nonzero service status
 * throws.
 */
#region namespace

using System;
using System.Collections.Generic;
using BusinessModule.WebService;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

#endregion
namespace RALTEVEX.DataCommand
{
    public class SearchInsuranceDrugListCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }
            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest == null)
            {
                return false;
            }

            SimpleRespone rsp = new SimpleRespone();
            // Created empty so the response holds a list rather than null, unless the service
            // replaces it through the ref argument.
            List<DBDrugInfo> lstDrugId = new List<DBDrugInfo>();

            SearchInsurDrugsReq param = simpleRequest.data as SearchInsurDrugsReq;

            int iRet = APPMWebService.GetInstance().SearchInsuranceDrugList(param, ref lstDrugId);

            if (iRet != 0)
            {
                throw new Exception("搜索医保药品接口调用失败");
            }

            rsp.data = lstDrugId;
            respone = rsp;
            return true;
        }
    }
}
