/*
 * A recipe check runs for the RecipeCheckParam in the request's data through the recipe check
 * service, and a list of RecipeCheckInfo is returned in a SimpleRespone.
 */
using System.Collections.Generic;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using BusinessModule.WebService;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Trade.OldWebService;

namespace RALTEVEX.DataCommand
{
    class RecipeCheckCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }
            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest?.data == null)
            {
                return false;
            }
            SimpleRespone rsp = new SimpleRespone();
            RecipeCheckParam resultParam = simpleRequest.data as RecipeCheckParam;
            List<RecipeCheckInfo> recipeInfo = null;
            // The ref argument's type selects the list-returning RecipeCheck overload; no status
            // is read, so the response holds whatever list the service leaves, or null if it sets
            // none.
            RecipeCheckService.GetInstance().RecipeCheck(resultParam, ref recipeInfo);
            rsp.data = recipeInfo;
            respone = rsp;


            return true;
        }
    }
}
