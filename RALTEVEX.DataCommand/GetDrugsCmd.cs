/*
 * With business data initialised and a GetDrugsRequest supplied, that request is forwarded to the
 * old-style data operator as a DBGetDrugs operation and the operator's result is returned in a
 * SimpleRespone.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.DataCommand
{
    public class GetDrugsCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }
            // A plain SimpleRequest does not qualify; the request must be a GetDrugsRequest or the
            // command returns false.
            GetDrugsRequest getDrugRequest = request as GetDrugsRequest;

            if (getDrugRequest == null)
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();
            OldCommand cmd = new OldCommand()
            {
                type = OpCommandType.DBGetDrugs,
                data = getDrugRequest
            };
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(cmd);

            respone = simpleRespone;

            return true;
        }
    }
}
