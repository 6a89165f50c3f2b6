/*
 * Chooses the prescription check strategy on each call: the mode C business gets CModePresChecker,
 * which allows every push, and any other business gets the full base checks.
 */
using RALTEVEX.Domain;

namespace RALTEVEX.Busi.Manager
{
    public static class PresCheckBusiStrategyFactory
    {
        public static PresCheckBusiBase GetPresCheckBusi(PresInfoChecker checker) 
        {
            if (BusinessDmn.Instance.IsModeCBusiness())
            {
                return new CModePresChecker(checker);
            }
            else
            {
                return new PresCheckBusiBase(checker);
            }
        }
    }
}
