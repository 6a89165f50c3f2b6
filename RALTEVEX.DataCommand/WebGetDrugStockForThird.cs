/*
 * Builds a five-item positional array of chainId, drugs, storeArray, appKey and storeId and runs
 * it through the shared operator as WebGetDrugStockForThird, returning the result as response
 * data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.DataCommand
{
    /// <summary>
    /// 第三方获取药品库存
    /// </summary>
    class WebGetDrugStockForThird : Command.AbstractCommand
    {
        /// <summary>
        /// Returns false before reading any value when business data is uninitialised, and also
        /// when the request is not a SimpleRequest. Both early returns leave the response
        /// untouched.
        /// </summary>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();
            SimpleRequest paras = request as SimpleRequest;
            if (paras == null)
            {
                return false;
            }

            object[] objArray =
            {
                paras.paras["chainId"],
                paras.paras["drugs"],
                paras.paras["storeArray"],
                paras.paras["appKey"],
                paras.paras["storeId"],
            };

            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebGetDrugStockForThird;
            oldParas.data = objArray;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
