/*
 * Handles login by copying the network identity held by systemDmn onto the pharmacist login
 * request. It then wraps the request in an OldCommand of type Login and hands it to
 * OldCmmandExecutor.HandleLogin, returning that call's result.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 登陆
    /// </summary>
    public class LoginCmd : AbstractCommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="request"></param>
        /// <param name="respone"></param>
        /// <returns></returns>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            PharmacistLoginRequest req = request as PharmacistLoginRequest;
            // A null request, or one of any other type, fails the command before anything is
            // built.
            if (req == null)
            {
                return false;
            }
            // When systemDmn.Instance is null, the null-conditional sets all three network fields
            // to null instead of throwing.
            req.netIp = systemDmn.Instance?.netip;
            req.netAddr = systemDmn.Instance?.netaddr;
            req.netName = systemDmn.Instance?.netname;

            OldCommand oldCmd = new Domain.Command.OldCommand();
            oldCmd.data = req;
            oldCmd.type = Domain.Command.OpCommandType.Login;
            object rp = null;
            return OldCmmandExecutor.Instance.HandleLogin(oldCmd, ref rp);
        }
    }
}
