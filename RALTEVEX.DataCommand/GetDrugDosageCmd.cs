/*
 * Six dosage inputs are gathered from a SimpleRequest's paras into an object array and run through
 * the old-style data operator as a WebGetDrugDosage operation, with the operator's result returned
 * in a SimpleRespone.
 */
#region namespace

using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

#endregion
namespace RALTEVEX.DataCommand
{
    public class GetDrugDosageCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();
            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest == null)
            {
                return false;
            }

            // The array is positional: slots 0 to 5 hold drugId, type, age, weight, ftId and
            // diagId in that order, and each value is passed as stored, without conversion.
            object[] obj = new object[6];
            obj[0] = simpleRequest.paras["drugId"];
            obj[1] = simpleRequest.paras["type"];
            obj[2] = simpleRequest.paras["age"];
            obj[3] = simpleRequest.paras["weight"];
            obj[4] = simpleRequest.paras["ftId"];
            obj[5] = simpleRequest.paras["diagId"];

            OldCommand cmd = new OldCommand()
            {
                type = OpCommandType.WebGetDrugDosage,
                data = obj
            };

            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(cmd);
            respone = simpleRespone;

            return true;
        }
    }
}
