/*
 * Ends the current business and requests an audit business through APPMWebService. Both curBusiId
 * and auditBusiId must be boxed longs in paras. Once both calls return, the command returns true
 * with null response data.
 */
using BusinessModule;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Trade.OldWebService;

namespace RALTEVEX.HandleCommand
{
    public class EndAuditBusinessCmd : AbstractCommand
    {
        override protected bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            var simpleReq = request as SimpleRequest;
            if (simpleReq == null)
                return false;

            var curBusiId = (long)simpleReq.paras["curBusiId"];
            var auditBusiId = (long)simpleReq.paras["auditBusiId"];

            object _respone = null;

            var api = BusinessModule.WebService.APPMWebService.GetInstance();
            // The current business is ended before the audit business is requested.
            api.PcEndBusinessSafe(curBusiId, 0, "", "", -1);//结束当前业务
            api.ExpendAuditBusiness(auditBusiId);//分配审核业务

            var simpleRsp = new SimpleRespone();
            simpleRsp.data = _respone;
            respone = simpleRsp;

            return true;
        }
    }
}
