/*
 * Fetches one past business's details by packing busiId and code into a positional array, running
 * the WebGetPcBusinessDetail operation through OldDataOperator, and returning its result as the
 * response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    /// <summary>
    /// Fetches one past business by id.
    /// </summary>
    class WebGetPcHistoryBusinessDetailCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            // Before business data is initialised, the handler returns false and leaves respone as
            // it was.
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();
            SimpleRequest paras = request as SimpleRequest;
            // A request that is not a SimpleRequest is also rejected with false.
            if (paras == null)
            {
                return false;
            }

            // Read by position: busiId first, then code.
            object[] objArray =
            {
                paras.paras["busiId"],
                paras.paras["code"]
            };

            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebGetPcBusinessDetail;
            oldParas.data = objArray;
            // The operator's result goes back unchecked, so callers read success from it.
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
