/*
 * Packs a store id and a drug list into a two-item array and hands it to the shared operator under
 * the WebCheckIsDrugsExiest type, returning whatever the operator gives back as the response data.
 * It returns false without calling the operator when business data is not initialised or the
 * request is not a SimpleRequest.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    /// <summary>
    /// Asks whether the listed drugs can be sold at a store, through the WebCheckIsDrugsExiest operation.
    /// </summary>
    class WebCheckIsDrugsExistCmd : Command.AbstractCommand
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

            object[] objArray =
            {
                paras.paras["storeId"],
                paras.paras["drugs"]
            };

            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebCheckIsDrugsExiest;
            oldParas.data = objArray;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
