/*
 * Accepts a doctor's talk request by sending an OldCommand of type ReceiveTalk to
 * OldCmmandExecutor.HandleReceiveTalk. The command carries the business count and talk parameters
 * taken from BusinessDmn.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 医生申请会话
    /// </summary>
    internal class ReceiveTalkCmd : AbstractCommand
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
            oldCmd.type = OpCommandType.ReceiveTalk;
            oldCmd.data = request as ReceiveTalkRequest;
            oldCmd.busicount = BusinessDmn.Instance.busicount;
            // The data set from the request just above is replaced here, so the handler receives
            // BusinessDmn.Instance.talkparam.
            oldCmd.data = BusinessDmn.Instance.talkparam;
            object rp = null;
            return OldCmmandExecutor.Instance.HandleReceiveTalk(oldCmd, ref rp);
        }
    }
}
