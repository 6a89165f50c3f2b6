/*
 * A GetDrugUsageParam is built from the drug name and specification in a SimpleRequest's paras,
 * the recipe check service is queried for drug usages, and the service's wrapped result object is
 * returned in a SimpleRespone.
 */
#region namespace

using System.Collections.Generic;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Trade.OldWebService;

#endregion
namespace RALTEVEX.DataCommand
{
    public class GetDrugUsagesCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }

            SimpleRequest simpleRequest = request as SimpleRequest;
            GetDrugUsageParam param = new GetDrugUsageParam();
            // The null-conditional ToString turns a stored null into a null field instead of an
            // exception.
            param.drugName = simpleRequest.paras["drugName"]?.ToString();

            param.drugSpec = simpleRequest.paras["drugSpecification"]?.ToString();

            RecipeCheckServiceResult<List<DrugContainUsage>> data = null;
            RecipeCheckService.GetInstance().GetDrugUsage(param, ref data);

            SimpleRespone simpleRespone = new SimpleRespone();
            simpleRespone.data = data;
            respone = simpleRespone;

            return true;
        }
    }
}
