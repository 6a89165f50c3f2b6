/*
 * A SearchInsurDrugCountReq from the request's data is sent to the APPM web service, and the
 * matching insurance drug count is returned as an int in a SimpleRespone.
 */
#region namespace

using System;
using BusinessModule.WebService;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

#endregion
namespace RALTEVEX.DataCommand
{
    public class SearchInsuranceDrugCountCmd : AbstractCommand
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
            // Stays 0 unless the service writes a count through the ref argument.
            int count = 0;

            // Only a null request is rejected earlier; null or wrong-typed data reaches the
            // service as a null param.
            SearchInsurDrugCountReq param = simpleRequest.data as SearchInsurDrugCountReq;

            int iRet = APPMWebService.GetInstance().SearchInsuranceDrugCount(param, ref count);

            if (iRet != 0)
            {
                throw new Exception("搜索医保药品数量接口调用失败");
            }

            rsp.data = count;
            respone = rsp;
            return true;
        }
    }
}
