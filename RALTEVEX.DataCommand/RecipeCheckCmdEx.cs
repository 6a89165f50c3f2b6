/*
 * Runs the same recipe check as RecipeCheckCmd but receives a single RecipeCheckResult through the
 * ref argument instead of a list, and returns it in a SimpleRespone.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Trade.OldWebService;

namespace RALTEVEX.DataCommand
{
    internal class RecipeCheckCmdEx : AbstractCommand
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
            RecipeCheckResult recipeInfo = null;
            // No status is read here; recipeInfo stays null unless the service assigns it.
            RecipeCheckService.GetInstance().RecipeCheck(resultParam, ref recipeInfo);
            rsp.data = recipeInfo;
            respone = rsp;

            return true;
        }
    }
}
