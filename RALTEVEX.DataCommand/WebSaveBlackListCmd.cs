/*
 * Passes the request's data straight to the shared operator under WebSaveBlackList, and returns
 * whatever the operator gives back as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    /// <summary>
    /// Adds a customer to the blacklist. The request data goes to WebSaveBlackList as given.
    /// </summary>
    public class WebSaveBlackListCmd : Command.AbstractCommand
    {
        /// <summary>
        /// The init check runs first, so an uninitialised state returns false even for a valid
        /// request. A request that is not a SimpleRequest also returns false, with the response
        /// untouched.
        /// </summary>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRequest paras = request as SimpleRequest;
            if (paras == null)
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();
            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebSaveBlackList;
            oldParas.data = paras.data;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
