/*
 * Decides whether a prescription's drugs may be pushed and gathers the tip messages to show,
 * reading only the computed properties of a PresInfoChecker. PresCheckBusiBase applies the full
 * set of checks, and CModePresChecker overrides both methods so that pushing is allowed and no
 * tips are given. Neither class keeps state beyond the checker reference, so results reflect the
 * checker at the moment of the call.
 */
using RALTEVEX.Domain;
using System.Collections.Generic;

namespace RALTEVEX.Busi.Manager
{
    public class PresCheckBusiBase
    {

        /// <summary>
        /// Read on every call and never written after construction; may be null, which both methods
        /// treat as nothing to check.
        /// </summary>
        protected PresInfoChecker myPresChecker;
        public PresCheckBusiBase(PresInfoChecker presInfoChecker)
        {
            this.myPresChecker = presInfoChecker;
        }

        /// <summary>
        /// Returns false at the first blocking condition found; the conditions are independent, so
        /// their order only decides which one is evaluated first.
        /// </summary>
        public virtual bool CanPushDrug()
        {
            if (myPresChecker == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(myPresChecker.DiagSexTips))
            {
                return false;
            }
            // Only entries of type 2 block; for example, diagnosis results of types {1, 3} pass
            // here, although AllTips still shows their text.
            if (myPresChecker.diagTipDatas?.Count > 0)
            {
                foreach (var item in myPresChecker.diagTipDatas)
                {
                    if (item.type == 2)
                    {
                        return false;
                    }
                }
            }
            if (myPresChecker.diagDrugTipDatas?.Count > 0)
            {
                foreach (var item in myPresChecker.diagDrugTipDatas)
                {
                    if (item.type == 2)
                    {
                        return false;
                    }
                }
            }
            // Region-ban, shebao and mental getters add an entry only for a violation, so any
            // entry at all blocks pushing.
            if (myPresChecker.RegionBanDrugTips?.Count > 0)
            {
                return false;
            }
            if (myPresChecker.ShebaoDrugTips?.Count > 0)
            {
                return false;
            }
            if (myPresChecker.MentalDrugTips?.Count > 0)
            {
                return false;
            }
            if (myPresChecker.IsMinAgeLimit)
            {
                return false;
            }
            // Recipe check results block only at risk level 2 or more with the system switch on;
            // lower levels appear only as tips.
            if ( ! myPresChecker.IsRecipeCheckCanPush)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects tips in a fixed order: sex mismatch, diagnosis, diagnosis-drug, region ban,
        /// shebao, mental, recipe check, then age limit. The result is never null; it is empty when
        /// the checker is null.
        /// </summary>
        public virtual List<string> AllTips()
        {
            List<string> rslt = new List<string>();

            if(myPresChecker == null)
            {
                return rslt;
            }
            if (!string.IsNullOrEmpty(myPresChecker.DiagSexTips))
            {
                rslt.Add(myPresChecker.DiagSexTips);
            }
            // DiagTips and DiagDrugTips return null when there is no result data, so the
            // null-conditional check is needed before AddRange.
            if (myPresChecker.DiagTips?.Count > 0)
            {
                rslt.AddRange(myPresChecker.DiagTips);
            }
            if (myPresChecker.DiagDrugTips?.Count > 0)
            {
                rslt.AddRange(myPresChecker.DiagDrugTips);
            }
            if (myPresChecker.RegionBanDrugTips?.Count > 0)
            {
                rslt.AddRange(myPresChecker.RegionBanDrugTips);
            }
            if (myPresChecker.ShebaoDrugTips?.Count > 0)
            {
                rslt.AddRange(myPresChecker.ShebaoDrugTips);
            }
            if (myPresChecker.MentalDrugTips?.Count > 0)
            {
                rslt.AddRange(myPresChecker.MentalDrugTips);
            }
            if (myPresChecker.RecipeCheckTips?.Count > 0)
            {
                rslt.AddRange(myPresChecker.RecipeCheckTips);
            }
            // AgeMinLimitTips evaluates IsMinAgeLimit again, so its single message appears only
            // when the limit applies.
            if (myPresChecker.IsMinAgeLimit)
            {
                rslt.AddRange(myPresChecker.AgeMinLimitTips);
            }
            return rslt;
        }
    }

    /// <summary>
    /// Strategy for the mode C business: it lets every push through and reports no tips, whatever
    /// the checker holds.
    /// </summary>
    public class CModePresChecker : PresCheckBusiBase
    {

        public CModePresChecker(PresInfoChecker presInfoChecker) : base(presInfoChecker) { }

        public override bool CanPushDrug()
        {
            return true;
        }

        public override List<string> AllTips()
        {
            return new List<string>();
        }
    }
}
