/*
 * Uploads the drug-recommendation result through OldCmmandExecutor.HandleUploadRecommandResult by
 * sending an OldCommand of type UploadRecommandResult with no data; the request is ignored.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.HandleCommand
{
    public class UploadRecommandResultCmd : AbstractCommand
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
            oldCmd.type = OpCommandType.UploadRecommandResult;
            object o = null;
            bool bRet = OldCmmandExecutor.Instance.HandleUploadRecommandResult(oldCmd, ref o);
            SimpleRespone spr = new Domain.Command.SimpleRespone();
            spr.data = o;
            // The handler's output object is returned inside a new SimpleRespone whether the
            // upload succeeded or not.
            respone = spr;
            return bRet;
        }
    }
}
