/*
 * Passes the request's "initNames" entry to OldDataOperator as a WebGetInitDiagTips command and
 * wraps whatever it returns in a SimpleRespone. Unlike the diagnosis-plus-drug tips command, the
 * entry itself is the command data rather than an item in an object array.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.DataCommand
{
    /// <summary>
    /// Gets tips for diagnosis names through the data operator.
    /// </summary>
    internal class GetInitDiagTipsCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }

            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest == null)
            {
                return false;
            }

            SimpleRespone simpleRespone = new SimpleRespone();
            // The entry is forwarded unconverted, so its type must match what the operator expects
            // for this command type.
            OldCommand cmd = new OldCommand()
            {
                type = OpCommandType.WebGetInitDiagTips,
                data = simpleRequest.paras["initNames"]
            };
            // The operator's result becomes the response data.
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(cmd);

            respone = simpleRespone;

            // This is true even when the operator returns null; only the two checks above give
            // false.
            return true;
        }
    }
}
