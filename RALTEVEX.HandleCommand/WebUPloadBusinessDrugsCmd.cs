/*
 * Uploads the drugs of a recent business by copying five values from a SimpleRequest into an
 * object array. The array is passed, as an OldCommand of type WebUPloadBusinessDrugs, to
 * OldCmmandExecutor.HandleUploadBusinessDrugs, whose result is returned.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;
using RALTEVEX.Log;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 药师工作台主动上报药师最近开方药品药品
    /// </summary>
    public class WebUPloadBusinessDrugsCmd : AbstractCommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="request"></param>
        /// <param name="respone"></param>
        /// <returns></returns>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            SimpleRequest srq = request as SimpleRequest;
            if (srq == null)
            {
                // A request of another type fails without logging anything.
                return false;
            }
            // The array carries no keys, so each value is identified only by its index: 0 busiId,
            // 1 storeId, 2 storeName, 3 drugs, 4 busiType.
            object[] paras = new object[5];
            paras[0] = srq.paras["busiId"];
            paras[1] = srq.paras["storeId"];
            paras[2] = srq.paras["storeName"];
            paras[3] = srq.paras["drugs"];
            paras[4] = srq.paras["busiType"];
            PelveNo.Instance.WriteLog(string.Format("WebUPloadBusinessDrugsCmd  busiId={0};", paras[0]), PelveNoTypeEnum.None);
            OldCommand oldCmd = new OldCommand();
            oldCmd.type = OpCommandType.WebUPloadBusinessDrugs;
            oldCmd.data = paras;
            object rp = null;
            return OldCmmandExecutor.Instance.HandleUploadBusinessDrugs(oldCmd, ref rp);
        }
    }
}
