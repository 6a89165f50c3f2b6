/*
 * A SaveBusiServiceTypeParam from the request's data is saved through the APPM web service. It
 * returns false if business data is not initialised or no data is given, throws on a nonzero
 * status, and otherwise returns true without setting any response.
 */
using System;
using BusinessModule.WebService;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.DataCommand
{
    public class SaveBusiServiceTypeCmd : AbstractCommand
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

            SaveBusiServiceTypeParam saveParam = simpleRequest.data as SaveBusiServiceTypeParam;

            int iRet = APPMWebService.GetInstance().SaveBusiServiceType(saveParam);
            if (iRet != 0)
            {
                throw new Exception("保存反馈信息失败 " + iRet);
            }

            return true;
        }
    }
}
