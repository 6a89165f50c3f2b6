/*
 * Issues a CloseVideo OldCommand through OldCmmandExecutor.HandleCloseVideo and returns its
 * result. It ignores the request, leaves respone unassigned and performs no initialization check.
 */
using Common.Tools;

using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

using RALTEVEX.Log;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.HandleCommand
{
    //关闭视频通话
    class CloseVideoCmd : AbstractCommand
    {
        override protected bool DoWork(RALTEVEX.Domain.Command.ICommandRequest request, ref RALTEVEX.Domain.Command.ICommandRespone respone)
        {
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.CloseVideo;

            object _respone = null;
            return OldCmmandExecutor.Instance.HandleCloseVideo(cmd, ref _respone);
        }

    }
}
