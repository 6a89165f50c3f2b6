/*
 * While a user is logged in, the old-style data operator is asked for the GetAliPlatformUrl
 * operation with no input data, and its result is handed back in a SimpleRespone.
 */
#region namespace

using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Utility;

#endregion
namespace RALTEVEX.DataCommand
{
    public class GetAliPlatformUrlCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            // The gate is login, not initialisation; returning false here leaves respone
            // unassigned.
            if (!BusinessDataMng.Instance.IsLogin())
            {
                return false;
            }

            SimpleRespone simpleRespone = new SimpleRespone();
            OldCommand cmd = new OldCommand()
            {
                type = OpCommandType.GetAliPlatformUrl
            };
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(cmd);

            respone = simpleRespone;

            return true;
        }
    }
}
