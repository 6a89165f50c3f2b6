using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    /// <summary>
    /// Checks for drug conflicts. The request's data is passed on unchanged, so its shape is set by
    /// the caller and by the WebGetDrugConflicts operation.
    /// </summary>
    public class WebGetDrugConflictsCmd : Command.AbstractCommand
    {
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
            oldParas.type = OpCommandType.WebGetDrugConflicts;
            oldParas.data = paras.data;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
