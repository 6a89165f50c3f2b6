/*
 * Once business data is initialised, a SimpleRequest's data payload goes to the shared old-style
 * data operator as a DBGetCommonHerb operation, and the operator's result comes back in a
 * SimpleRespone.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.DataCommand
{
    public class DBGetCommonHerbCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest == null)
            {
                return false;
            }

            SimpleRespone simpleRespone = new SimpleRespone();
            OldCommand cmd = new OldCommand()
            {
                type = OpCommandType.DBGetCommonHerb,
                data = simpleRequest.data
            };
            // The operator's return value goes into the response unchanged; when either earlier
            // check fails, respone is never assigned.
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(cmd);

            respone = simpleRespone;

            return true;
        }
    }
}
