/*
 * Fetches extra information for a store whose id is the request's data, through the shared
 * operator's WebGetStoreExtraInfos type, and returns the result as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    class WebGetStoreExtraInfoCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRequest paras = request as SimpleRequest;
            SimpleRespone simpleRespone = new SimpleRespone();
            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebGetStoreExtraInfos;
            // Requires a SimpleRequest whose data is a boxed long; a boxed int would fail this
            // unboxing cast.
            oldParas.data = (long)paras.data;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);
            respone = simpleRespone;
            return true;
        }
    }
}
