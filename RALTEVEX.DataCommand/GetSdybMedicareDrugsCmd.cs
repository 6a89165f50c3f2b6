/*
 * A list of SdybMedicareDrug from the request's data is sent to the APPM web service, and the list
 * the service produces is returned. Each failure here, including a nonzero service status, returns
 * false instead of throwing.
 */
using System.Collections.Generic;
using BusinessModule.WebService;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.DataCommand
{
    public class GetSdybMedicareDrugsCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }
            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest?.data == null)
            {
                return false;
            }
            SimpleRespone rsp = new SimpleRespone();
            List<SdybMedicareDrug> resultData = simpleRequest.data as List<SdybMedicareDrug>;
            List<SdybMedicareDrug> desData = null;
            int iRet = APPMWebService.GetInstance().GetSdybMedicareDrugs(resultData, ref desData);
            if (iRet != 0)
            {
                // On this failure respone is left unassigned, so the caller gets no partial data.
                return false;
            }
            rsp.data = desData;
            respone = rsp;
            return true;
        }
    }
}
