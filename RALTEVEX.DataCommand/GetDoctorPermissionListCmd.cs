/*
 * While a user is logged in, an account string is read from a SimpleRequest's paras and passed to
 * the old-style data operator as a GetDoctorPermissionList operation, with the operator's result
 * returned in a SimpleRespone.
 */
#region namespace

using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

#endregion
namespace RALTEVEX.DataCommand
{
    public class GetDoctorPermissionListCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsLogin())
            {
                return false;
            }

            SimpleRespone simpleRespone = new SimpleRespone();
            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest == null)
            {
                return false;
            }

            // A missing or non-string value becomes null and is forwarded unchanged as the
            // operation's data.
            string account = simpleRequest.paras["account"] as string;

            OldCommand cmd = new OldCommand()
            {
                type = OpCommandType.GetDoctorPermissionList,
                data = account
            };
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(cmd);

            respone = simpleRespone;

            return true;
        }
    }
}
