/*
 * Changes an account's password by sending the old password, new password and account to the
 * shared operator's WebUpdatePassword operation, and returns its result as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    public class WebUpdatePasswordCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            var paras = request as SimpleRequest;
            if (paras == null)
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();
            // The positional order is old password, new password, then account. Swapping the first
            // two would put each password in the other's slot.
            object[] objArray =
            {
                paras.paras["oldPass"],
                paras.paras["newPass"],
                paras.paras["account"],
            };
            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebUpdatePassword;
            oldParas.data = objArray;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);
            respone = simpleRespone;
            return true;
        }
    }
}
