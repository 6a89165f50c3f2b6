/*
 * Once business data is initialised, the old-style data operator is asked for the DBGetCategorys
 * operation and its result is returned in a SimpleRespone; the request itself is never read.
 */
#region namespace

using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

#endregion
namespace RALTEVEX.DataCommand
{
    public class GetCategorysCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }

            SimpleRespone simpleRespone = new SimpleRespone();
            // The operation takes no input, so the command's data is set to null.
            OldCommand cmd = new OldCommand()
            {
                type = OpCommandType.DBGetCategorys,
                data = null
            };
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(cmd);

            respone = simpleRespone;

            return true;
        }
    }
}
