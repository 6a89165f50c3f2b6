/*
 * Passes an EndTalk OldCommand to OldCmmandExecutor.HandleEndTalk and returns its result. The
 * request is ignored, respone is not assigned and there is no initialization check.
 */
using Common.Tools;

using RALTEVEX.Domain.Command;
using RALTEVEX.Domain;
using BusinessModule;
using RALTEVEX.Command;

using RALTEVEX.Log;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.HandleCommand
{
    //结束对话
    class EndTalkCmd : AbstractCommand
    {
        override protected bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.EndTalk;

            object _respone = null;
            return OldCmmandExecutor.Instance.HandleEndTalk(cmd, ref _respone);
        }
    }
}
