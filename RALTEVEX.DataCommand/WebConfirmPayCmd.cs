/*
 * Confirms a payment by forwarding six request values to the shared operator as one positional
 * array, and wraps the operator's result as the response data. The values are passed exactly as
 * stored in the request, with no type or presence checks here.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    public class WebConfirmPayCmd : Command.AbstractCommand
    {
        /// <summary>
        /// Returns false, leaving the response unset, when business data is uninitialised or the
        /// request is not a SimpleRequest. Otherwise it returns true once the operator call
        /// returns.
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
            // Six positional values: busiId, ticketId, apptId, pay flag, source type, code. Their
            // order must match what WebConfirmPay reads.
            object[] objArray =
            {
                paras.paras["busiId"],paras.paras["ticketId"],paras.paras["apptId"],
                paras.paras["bPay"],paras.paras["sourceType"],paras.paras["code"]
            };
            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebConfirmPay;
            oldParas.data = objArray;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
