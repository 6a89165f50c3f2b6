/*
 * Requests drug recommendations by passing the data of a SimpleRequest to
 * OldCmmandExecutor.HandleRecommandDrug. The handler's output object is returned in a new
 * SimpleRespone.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 药品推荐
    /// </summary>
    class RecommandDrugCmd : AbstractCommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="request"></param>
        /// <param name="respone"></param>
        /// <returns></returns>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            OldCommand oldCmd = new OldCommand();
            oldCmd.type = OpCommandType.RecommandDurg;
            // A request of any other type yields null data instead of an exception.
            oldCmd.data = (request as SimpleRequest)?.data;
            object o = null;
            bool bRet = OldCmmandExecutor.Instance.HandleRecommandDrug(oldCmd, ref o);
            SimpleRespone spr = new Domain.Command.SimpleRespone();
            spr.data = o;
            // The response is set whether or not the handler succeeded.
            respone = spr;
            return bRet;
        }
    }
}
