/*
 * Fetches real-time prescription info through OldCmmandExecutor.HandleRealTimePresInfo and hands
 * back whatever object it produces inside a SimpleRespone.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 实时开处方
    /// </summary>
    public class RealTimeSendPresInfoCmd : AbstractCommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="request"></param>
        /// <param name="respone"></param>
        /// <returns></returns>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            // Until StatusInfoDmn reports initialisation, the command fails at once and the
            // response stays unchanged.
            if (!StatusInfoDmn.Instance.isInit)
            {
                return false;
            }
            OldCommand oldCmd = new OldCommand();
            oldCmd.type = OpCommandType.RealTimeSendPresInfo;
            SimpleRespone spr = new Domain.Command.SimpleRespone();
            object o = null;
            bool bRet = OldCmmandExecutor.Instance.HandleRealTimePresInfo(oldCmd, ref o);
            spr.data = o;
            // The response is replaced even when the handler fails, so its data may then be null.
            respone = spr;
            return bRet;
        }
    }
}
