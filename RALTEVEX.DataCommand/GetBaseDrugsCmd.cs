/*
 * Requires initialised business data and a GetDrugsRequest, then forwards the whole request object
 * to the old-style data operator as a DBGetBaseDrugs operation and returns its result in a
 * SimpleRespone.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.DataCommand
{
    internal class GetBaseDrugsCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }
            // Any other request type, including a plain SimpleRequest, makes this null and the
            // command returns false.
            GetDrugsRequest getDrugRequest = request as GetDrugsRequest;

            if (getDrugRequest == null)
            {
                return false;
            }

            SimpleRespone simpleRespone = new SimpleRespone();
            OldCommand cmd = new OldCommand()
            {
                type = OpCommandType.DBGetBaseDrugs,
                data = getDrugRequest
            };
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(cmd);

            respone = simpleRespone;

            return true;
        }
    }
}
