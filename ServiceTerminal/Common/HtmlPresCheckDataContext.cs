/*
 * Holds the bindable state used to check one drug's usages and dosages, and starts the lookup for
 * them. Every property setter stores the value and then raises a change notification, so bound
 * views refresh on each assignment, even when the value has not changed. GetUsageAndDosages sets
 * IsGettingUsages and sends a GetDrugUsages request through BusinessWrapper.AsyncExecute, with
 * OnGetDrugUsages as the callback. That callback clears the flag and passes the raw response on to
 * OnGetUsages subscribers. The response is not stored here, so a subscriber must fill
 * UsagesAndDosages itself.
 */
using RALTEVEX.Domain.Command;
using RALTEVEX.Trade.OldWebService;
using System;
using System.Collections.Generic;
using RALTEVEX.Busi.Manager;
using GalaSoft.MvvmLight;

namespace WorkStation.UI.Common
{
    public class HtmlPresCheckDataContext : ObservableObject
    {
        public string DrugName
        {
            get => drugName;
            set
            {
                drugName = value;
                RaisePropertyChanged(() => DrugName);
            }
        }
        private string drugName;

        public string Specification
        {
            get => specification;
            set
            {
                specification = value;
                RaisePropertyChanged(() => Specification);
            }
        }
        private string specification;

        public bool IsGettingUsages
        {
            get => isGettingUsages;
            set
            {
                isGettingUsages = value;
                RaisePropertyChanged(() => IsGettingUsages);
            }
        }
        private bool isGettingUsages;

        public bool IsPopupPrompt
        {
            get => isPopupPrompt;
            set
            {
                isPopupPrompt = value;
                RaisePropertyChanged(() => IsPopupPrompt);
            }
        }
        private bool isPopupPrompt;

        public string PromptString
        {
            get => promptString;
            set
            {
                promptString = value;
                RaisePropertyChanged(() => PromptString);
            }
        }
        private string promptString;

        public List<DrugContainUsage> UsagesAndDosages
        {
            get => usagesAndDosages;
            set
            {
                usagesAndDosages = value;
                RaisePropertyChanged(() => UsagesAndDosages);
            }
        }
        private List<DrugContainUsage> usagesAndDosages;

        /// <summary>
        /// Subscribers receive the response, the success flag and any error exactly as the
        /// request's callback received them.
        /// </summary>
        public delegate void OnGetUsagesHandler(ICommandRespone rsp, bool result, Exception error);
        public event OnGetUsagesHandler OnGetUsages;

        public HtmlPresCheckDataContext()
        {
        }

        /// <summary>
        /// Resets the drug fields. The usage list is emptied in place and keeps the same instance,
        /// so no change notification is raised for UsagesAndDosages, and the loading and prompt
        /// properties keep their values.
        /// </summary>
        public void Clear()
        {
            DrugName = null;
            Specification = null;
            UsagesAndDosages?.Clear();
        }

        public void GetUsageAndDosages(string durgName, string specification)
        {
            IsGettingUsages = true;
            SimpleRequest req = new SimpleRequest();
            req.paras.Add("drugName", durgName);
            req.paras.Add("drugSpecification", specification);
            BusinessWrapper.AsyncExecute("GetDrugUsages", req, OnGetDrugUsages);
        }

        private void OnGetDrugUsages(ICommandRespone rsp, bool result, Exception error)
        {
            // The flag is cleared before subscribers run, whatever the result or error.
            IsGettingUsages = false;
            OnGetUsages?.Invoke(rsp, result, error);
        }
    }
}
