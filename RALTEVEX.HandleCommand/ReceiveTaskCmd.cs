/*
 * Forwards a task notification to OldCmmandExecutor.HandleReceiveTask as an OldCommand of type
 * ReceiveTask with no data and returns its result; neither the request nor the response is used.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;
using BusinessModule;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 任务通知
    /// </summary>
    public class ReceiveTaskCmd : AbstractCommand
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
            oldCmd.type = Domain.Command.OpCommandType.ReceiveTask;
            object rp = null;
            // Whatever the handler writes to rp is discarded.
            return OldCmmandExecutor.Instance.HandleReceiveTask(oldCmd, ref rp);
        }
    }
}
