/*
 * Fetches usage and dosage data for several drugs in one request and exposes it for binding. A
 * caller fills DrugParams, then calls GetDrugs directly or through GetDrugsCommand; GetDrugs sends
 * them as the "param" entry of a SimpleRequest to "GetDrugUsagesElem" through
 * BusinessWrapper.SyncExecute. OnGetDrugUsagesElem either sets PromptString to a failure message
 * or stores the result in Drugs and hands OnGetUsageSuccess a separate list built from clones.
 */
namespace WorkStation.ViewModel {
    using RALTEVEX.Busi.Manager;
    using RALTEVEX.Domain.Command;
    using RALTEVEX.Domain.WebService;
    using RALTEVEX.Log;
    using RALTEVEX.Trade.OldWebService;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 获取多个药品的用法用量viewmodel
    /// </summary>
    public class AcquireUsageAndDosageOfMultipleDurgViewModel : ViewModelBase {
        private List<DrugUsageElemParam> drugParams;
        private List<DrugUsageElemData> drugs;
        private string promptString;
        /// <summary>
        /// 获取用法用量成功回调
        /// </summary>
        public Action<List<DrugUsageElemData>> OnGetUsageSuccess;

        public List<DrugUsageElemParam> DrugParams {
            get => drugParams;
            set {
                drugParams = value;
                RaisePropertyChanged(() => DrugParams);
            }
        }

        public List<DrugUsageElemData> Drugs {
            get => drugs;
            set {
                drugs = value;
                RaisePropertyChanged(() => Drugs);
            }
        }

        public string PromptString {
            get => promptString;
            set {
                promptString = value;
                RaisePropertyChanged(() => PromptString);
            }
        }


        /// <summary>
        /// Initializes a new instance of the AcquireUsageAndDosageOfMultipleDurgViewModel class.
        /// </summary>
        public AcquireUsageAndDosageOfMultipleDurgViewModel() {
            GetDrugsCommand = new RelayCommand(() => {
                GetDrugs();
            });
        }

        /// <summary>
        /// 获取多个药品的用法用量的命令
        /// </summary>
        public RelayCommand GetDrugsCommand { get; private set; }

        /// <summary>
        /// 获取多个药品的用法用量
        /// </summary>
        public void GetDrugs() {
            // Null and empty parameter lists are treated alike: logged, reported through
            // PromptString, and no request is sent.
            if (DrugParams == null || DrugParams.Count == 0) {
                PelveNo.Instance.WriteLog($"AcquireUsageAndDosageOfMultipleDurgViewModel GetDrugs DrugParams==null|| DrugParams.Count==0");
                PromptString = $"未从网页获取到药品";
                return;
            }

            SimpleRequest cmd = new SimpleRequest();
            cmd.paras.Add("param", DrugParams);
            // OnGetDrugUsagesElem receives the outcome; Drugs and OnGetUsageSuccess are only
            // touched there.
            BusinessWrapper.SyncExecute("GetDrugUsagesElem", cmd, OnGetDrugUsagesElem);
        }

        /// <summary>
        /// 获取药品用法用量回调
        /// </summary>
        /// <param name="response"></param>
        /// <param name="isSuccess"></param>
        /// <param name="error"></param>
        private void OnGetDrugUsagesElem(ICommandRespone response, bool isSuccess, Exception error) {
            if (!isSuccess) {
                PelveNo.Instance.WriteLog($"AcquireUsageAndDosageOfMultipleDurgViewModel OnGetDrugUsagesElem", error);
                PromptString = "获取药品信息失败";
                return;
            }
            // The response's data is expected to be a List<DrugUsageElemData>; any other type
            // gives null here and is handled like an empty result.
            var drugDatas = (response as SimpleRespone).data as List<DrugUsageElemData>;
            if (drugDatas == null || drugDatas.Count == 0) {
                PromptString = "没有获取到药品信息";
                PelveNo.Instance.WriteLog($"AcquireUsageAndDosageOfMultipleDurgViewModel OnGetDrugUsagesElem drugDatas==null|| drugDatas.Count==0");
                return;
            }

            // Drugs is set before the callback fires, so bindings show the result even when no
            // callback is attached, which is only logged.
            Drugs = drugDatas;
            PelveNo.Instance.WriteLog($"AcquireUsageAndDosageOfMultipleDurgViewModel OnGetDrugUsagesElem Drugs.count=={Drugs?.Count}");
            if (OnGetUsageSuccess != null) {
                // The callback gets a separate list, so a subscriber adding or removing entries
                // does not change the Drugs list.
                OnGetUsageSuccess(CopyDrugUsageAndDosageDatas(Drugs));
            } else {
                PelveNo.Instance.WriteLog($"AcquireUsageAndDosageOfMultipleDurgViewModel OnGetDrugUsagesElem OnGetUsageSuccess==null");
            }
        }

        /// <summary>
        /// 复制药品
        /// </summary>
        /// <param name="sourceDrugs"></param>
        /// <returns></returns>
        public List<DrugUsageElemData> CopyDrugUsageAndDosageDatas(List<DrugUsageElemData> sourceDrugs) {
            // Returns null for null input and an empty list for an empty one; otherwise a new list
            // holding each element's Clone() in the same order.
            if (sourceDrugs == null) {
                return null;
            }

            List<DrugUsageElemData> destDrugs = new List<DrugUsageElemData>();
            foreach (DrugUsageElemData drug in sourceDrugs) {
                destDrugs.Add(drug.Clone());
            }
            return destDrugs;
        }
    }
}
