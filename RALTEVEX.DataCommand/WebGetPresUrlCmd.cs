/*
 * Fetches the WebGetPresUrl result from the shared operator for a numeric id carried as the
 * request's data, and returns it as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    class WebGetPresUrlCmd : Command.AbstractCommand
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
            oldParas.type = OpCommandType.WebGetPresUrl;
            // The data must be a boxed long, because an int or any other type fails this unboxing
            // cast. The request must be a SimpleRequest, since the as-cast result is used
            // directly.
            oldParas.data = (long)paras.data;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);
            respone = simpleRespone;
            return true;
        }
    }
}
