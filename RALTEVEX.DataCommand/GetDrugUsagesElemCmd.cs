/*
 * A list of DrugUsageElemParam from the request's paras is passed to the recipe check service's
 * DrugUsageElem call, and only the data part of the wrapped result is returned in a SimpleRespone.
 */
#region namespace

using System.Collections.Generic;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Trade.OldWebService;

#endregion
namespace RALTEVEX.DataCommand
{
    public class GetDrugUsagesElemCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }

            List<DrugUsageElemParam> param = ((request as SimpleRequest).paras["param"]) as List<DrugUsageElemParam>;

            RecipeCheckServiceResult<List<DrugUsageElemData>> result = null;
            RecipeCheckService.GetInstance().DrugUsageElem(param,ref result);

            SimpleRespone simpleRespone = new SimpleRespone();
            // Unlike GetDrugUsagesCmd, the wrapper is unpacked here, so callers receive the list
            // itself.
            simpleRespone.data = result.data;
            respone = simpleRespone;

            return true;
        }
    }
}
