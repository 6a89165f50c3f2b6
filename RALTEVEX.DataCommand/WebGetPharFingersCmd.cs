/*
 * Forwards the request's data object unchanged to the shared operator under the WebGetPharFingers
 * type, and returns the result as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    /// <summary>
    /// Fetches pharmacist fingerprint data. The request's data goes to WebGetPharFingers untouched.
    /// </summary>
    public class WebGetPharFingersCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            // The SimpleRequest check comes before any command object is built. A wrong request
            // type therefore returns false and leaves the response as it was.
            SimpleRequest paras = request as SimpleRequest;
            if (paras == null)
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();
            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebGetPharFingers;
            oldParas.data = paras.data;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
