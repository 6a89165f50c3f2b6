/*
 * Looks up mobile user info for a device by passing the request's deviceId to the shared
 * operator's WebGetMobileUserInfo operation, and returns its result as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.DataCommand
{
    public class WebGetMobileUserInfoCmd : Command.AbstractCommand
    {
        /// <summary>
        /// Returns false without calling the operator if business data is not initialised or the
        /// request is not a SimpleRequest. The response is assigned only on the success path.
        /// </summary>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();
            SimpleRequest paras = request as SimpleRequest;
            if (paras == null)
            {
                return false;
            }

            // Passed as a single object, not an array, unlike most handlers here. The
            // WebGetMobileUserInfo operation reads the value directly.
            object objArray = paras.paras["deviceId"];

            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebGetMobileUserInfo;
            oldParas.data = objArray;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
