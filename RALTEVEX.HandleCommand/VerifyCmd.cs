/*
 * Checks a doctor's account and password through APPMWebService.VerifyDoctor and returns true only
 * when that call returns 0.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;
using BusinessModule;
using RALTEVEX.Domain;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 登陆验证
    /// </summary>
    public class VerifyCmd : AbstractCommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="request"></param>
        /// <param name="respone"></param>
        /// <returns></returns>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            // Before BusinessDataMng is initialised, or when the request is not a SimpleRequest,
            // verification fails without calling the service.
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRequest req = request as SimpleRequest;
            if (req == null)
            {
                return false;
            }
            // Values that are not strings become null through as and are still sent to the
            // service.
            string account = req.paras["account"] as string;
            string psw = req.paras["password"] as string;
            if (BusinessModule.WebService.APPMWebService.GetInstance().VerifyDoctor(account, psw) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
