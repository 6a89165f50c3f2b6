/*
 * The initNames and drugNames values from a SimpleRequest's paras are paired into a two-slot
 * object array and run through the old-style data operator as a WebGetInitDiagDrugTips operation,
 * with the operator's result returned in a SimpleRespone.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.DataCommand
{
    internal class GetInitDiagDrugTipsCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }

            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest == null)
            {
                return false;
            }

            // Slot 0 holds initNames and slot 1 holds drugNames, each passed as stored without
            // type checks.
            object[] obj = new object[2];
            obj[0] = simpleRequest.paras["initNames"];
            obj[1] = simpleRequest.paras["drugNames"];

            SimpleRespone simpleRespone = new SimpleRespone();
            OldCommand cmd = new OldCommand()
            {
                type = OpCommandType.WebGetInitDiagDrugTips,
                data = obj
            };
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(cmd);

            respone = simpleRespone;

            return true;
        }
    }
}
