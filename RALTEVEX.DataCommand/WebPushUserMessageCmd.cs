/*
 * Pushes a message to a user by sending five request values to the shared operator's
 * WebPushUserMessage operation as a positional array, then returns the operator's result as
 * response data. The values are not checked or converted here, so the operation receives whatever
 * types the caller stored.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    public class WebPushUserMessageCmd : Command.AbstractCommand
    {
        /// <summary>
        /// Both early false returns happen before any request value is read, and they leave the
        /// response as the caller passed it.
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
            // Five positional values: phone, user id, ticket id, appointment id, message type. Any
            // added or reordered field must match what WebPushUserMessage reads.
            object[] objArray =
            {
               paras.paras["phoneNum"],
               paras.paras["userId"],
               paras.paras["ticketId"],
               paras.paras["apptId"],
               paras.paras["type"]
            };
            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebPushUserMessage;
            oldParas.data = objArray;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
