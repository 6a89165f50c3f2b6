/*
 * Gets a store's name by handing the request's storeId to the shared operator as
 * WebGetPcStoreName, and returns the operator's result as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    public class WebGetPcStoreNameCmd : Command.AbstractCommand
    {
        /// <summary>
        /// Returns false, leaving the response untouched, when business data is uninitialised or
        /// the request is not a SimpleRequest. Otherwise it returns true after the operator
        /// returns.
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

            // Passed as a single object, not an array; WebGetPcStoreName reads the value
            // directly.
            object objArray = paras.paras["storeId"];

            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebGetPcStoreName;
            oldParas.data = objArray;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
