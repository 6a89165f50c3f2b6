/*
 * Sends a Back OldCommand to OldCmmandExecutor.HandleBack and returns its result. The request is
 * ignored, there is no initialization check, and respone is not assigned.
 */
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain;
using BusinessModule;
using RALTEVEX.Command;

using Common.Tools;

using RALTEVEX.Log;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.HandleCommand
{
    public class BackCmd : AbstractCommand
    {
        override protected bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.Back;

            object _respone = null;
            return OldCmmandExecutor.Instance.HandleBack(cmd, ref _respone);
        }

    }
}
