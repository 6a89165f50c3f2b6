/*
 * Asks the shared operator for a doctor's login type by sending the account from the request, and
 * returns the operator's result as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    class WebGetDoctorLoginTypeCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            //requestparms:{		
            //   paras["account"],string
            //	};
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

            // The account is wrapped in a one-item array rather than passed bare, unlike the
            // deviceId and storeId handlers, so the operation receives an object[] here.
            object[] objArray =
            {
                paras.paras["account"],
            };

            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebGetDoctorLoginType;
            oldParas.data = objArray;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
