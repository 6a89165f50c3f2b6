/*
 * Forwards a pause to OldCmmandExecutor.HandlePause as an OldCommand of type Pause with no data,
 * returning its result; the request is not read and the response is left unchanged.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;
using BusinessModule;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 暂离
    /// </summary>
    public class PauseCmd : AbstractCommand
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
            oldCmd.type = Domain.Command.OpCommandType.Pause;
            object rp = null;
            return OldCmmandExecutor.Instance.HandlePause(oldCmd, ref rp);
        }
    }
}
