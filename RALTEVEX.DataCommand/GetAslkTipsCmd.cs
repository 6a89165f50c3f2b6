/*
 * A zoneId is read from the request's paras, a tips string for that zone is fetched from the APPM
 * web service, and the string is returned in a SimpleRespone.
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
    public class GetAslkTipsCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }

            int zoneId = (int)(((request as SimpleRequest).paras)["zoneId"]);

            string tips = "";
            int iRet = APPMWebService.GetInstance().GetAslkTips(zoneId, ref tips);
            SimpleRespone rsp = new SimpleRespone();
            rsp.data = tips;
            // Set before the status check, so the response stays assigned even when the exception
            // below is thrown for a nonzero code.
            respone = rsp;
            if (iRet != 0)
            {
                throw new Exception("保存反馈信息失败 " + iRet);
            }

            return true;
        }
    }
}
