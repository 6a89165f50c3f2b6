/*
 * A storeId is read from the request's paras, that store's notice settings are fetched from the
 * APPM web service, and they are returned in a SimpleRespone.
 */
using System;
using BusinessModule.WebService;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.DataCommand
{
    public class GetStoreNoticeCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }

            // The stored value must be a boxed long; a boxed int fails this unboxing cast.
            long storeId = (long)((request as SimpleRequest).paras)["storeId"];

            StoreNoticeRsp storeNotice = new StoreNoticeRsp();

            int iRet = APPMWebService.GetInstance().GetStoreNotice(storeId, ref storeNotice);
            SimpleRespone rsp = new SimpleRespone();
            rsp.data = storeNotice;
            // Assigned before the status check, so the response is still set when a nonzero code
            // throws below.
            respone = rsp;
            if (iRet != 0)
            {
                throw new Exception("获取药店配置提醒信息失败 iRet=" + iRet);
            }

            return true;
        }
    }
}
