/*
 * Fetches data for a store through the shared operator's WebGetCoDrugs operation, sending the
 * store id and an initId as a two-item array, and returns the result as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    public class WebGetCoDrugsCmd : Command.AbstractCommand
    {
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

            // The array is positional, so storeId must stay first and initId second; swapping them
            // changes what the operation receives.
            object[] objArray =
            {
                paras.paras["storeId"],
                paras.paras["initId"]
            };

            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebGetCoDrugs;
            oldParas.data = objArray;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
