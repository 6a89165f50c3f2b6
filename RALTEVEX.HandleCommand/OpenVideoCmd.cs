/*
 * Opens video by passing an OldCommand of type OpenVideo to OldCmmandExecutor.HandleOpenVideo; the
 * incoming request is ignored and the response is left unchanged.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.HandleCommand
{
    class OpenVideoCmd : AbstractCommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="request"></param>
        /// <param name="respone"></param>
        /// <returns></returns>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            OldCommand oldCmd = new Domain.Command.OldCommand();
            oldCmd.type = Domain.Command.OpCommandType.OpenVideo;
            // The payload is the boolean false, not data from the request.
            oldCmd.data = false;
            object rp = null;
            return OldCmmandExecutor.Instance.HandleOpenVideo(oldCmd, ref rp);
        }
    }
}
