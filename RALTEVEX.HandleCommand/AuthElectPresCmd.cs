/*
 * Forwards an electronic-prescription authorization to OldCmmandExecutor.HandleAuthElectPres as an
 * AuthElectPres OldCommand. It returns that call's result and puts its response object in the
 * SimpleRespone data. A missing initialization returns false rather than throwing.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using BusinessModule;

using RALTEVEX.Trade.OldWebService;
using RALTEVEX.Log;

using RALTEVEX.Busi.Manager;

using Common.Tools;

namespace RALTEVEX.HandleCommand
{
    //给电子处方鉴权
    class AuthElectPresCmd : AbstractCommand
    {
        override protected bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!StatusInfoDmn.Instance.isInit)
                return false;

            SimpleRequest simpleReq = request as SimpleRequest;
            if (simpleReq == null)
                return false;

            SimpleRespone rsp = new SimpleRespone();

            AuthPictureRequest auth = new AuthPictureRequest();
            auth.auditId = (long)simpleReq.paras["auditId"];
            // picId is taken from paras["busiId"] with an "as string" cast, so a non-string value
            // becomes null. auditId must be a boxed long and opType a boxed int.
            auth.picId = simpleReq.paras["busiId"] as string;
            auth.opType = (int)simpleReq.paras["opType"];
            auth.reason = simpleReq.paras["reason"] as string;

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.AuthElectPres;
            cmd.data = auth;

            object _respone = null;
            bool retVal = OldCmmandExecutor.Instance.HandleAuthElectPres(cmd, ref _respone);
            rsp.data = _respone;

            respone = rsp;
            return retVal;
        }
    }
}
