/*
 * Ends the current business through the old command executor: the request's data is forwarded as
 * is, and the executor's output is wrapped in a SimpleRespone.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.HandleCommand
{
    //结束业务
    class EndTaskCmd : AbstractCommand
    {
        /// <summary>
        /// A non-SimpleRequest passes null data to the executor instead of failing.
        /// </summary>
        override protected bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.EndBusiness;

            SimpleRequest simpleReq = request as SimpleRequest;
            cmd.data = (simpleReq == null ? null : simpleReq.data);

            object _respone = null;
            bool retVal = OldCmmandExecutor.Instance.HandleEndBusiness(cmd, ref _respone);
            // Unlike BackCmd and EndTalkCmd, respone is always set here, even when
            // HandleEndBusiness returns false.
            var rsp = new SimpleRespone();
            rsp.data = _respone;
            respone = rsp;
            return retVal;
        }
    }
}
