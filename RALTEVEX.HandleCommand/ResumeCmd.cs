/*
 * Returns the pharmacist to the workbench by sending an OldCommand of type Resume with no data to
 * OldCmmandExecutor.HandleResume and returning its result.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;
using BusinessModule;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 重返工作台
    /// </summary>
    public class ResumeCmd : AbstractCommand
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
            oldCmd.type = Domain.Command.OpCommandType.Resume;
            object rp = null;
            // The handler's output in rp is discarded, so the response is left unchanged.
            return OldCmmandExecutor.Instance.HandleResume(oldCmd, ref rp);
        }
    }
}
