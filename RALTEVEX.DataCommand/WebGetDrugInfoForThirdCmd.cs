/*
 * Requests drug information for a chain and store through the shared operator's
 * WebGetDrugInfoForThird operation, sending chainId, storeId, saleFlage and drugIds as a four-item
 * positional array. A trace line marks the start just before the operator call.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;

using System.Diagnostics;


namespace RALTEVEX.DataCommand
{
    public class WebGetDrugInfoForThirdCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref Domain.Command.ICommandRespone respone)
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

            object[] objArray =
            {
                paras.paras["chainId"],
                paras.paras["storeId"],
                paras.paras["saleFlage"],
                paras.paras["drugIds"]
            };

            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebGetDrugInfoForThird;
            oldParas.data = objArray;

            // The trace call sits in an empty catch so that a throwing trace listener cannot stop
            // the data request that follows.
            try
            {
                Trace.WriteLine("WebGetDrugInfoForThirdCmd start");
            }
            catch { }

            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
