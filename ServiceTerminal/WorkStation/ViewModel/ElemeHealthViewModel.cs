/*
 * Holds the multi-drug usage and dosage view model as a bindable child so a view can reach it
 * through UsageAndDosageOfDurgsVM.
 */
namespace WorkStation.ViewModel {
    using GalaSoft.MvvmLight;

    /// <summary>
    /// eleme健康 viewmodel
    /// </summary>
    public class ElemeHealthViewModel : ViewModelBase {
        private AcquireUsageAndDosageOfMultipleDurgViewModel usageAndDosageOfDurgsVM;
        /// <summary>
        /// 获取多个药品的用法用量
        /// </summary>
        public AcquireUsageAndDosageOfMultipleDurgViewModel UsageAndDosageOfDurgsVM {
            get => usageAndDosageOfDurgsVM;
            set {
                usageAndDosageOfDurgsVM = value;
                RaisePropertyChanged(() => UsageAndDosageOfDurgsVM);
            }
        }

        public ElemeHealthViewModel() {
            // Assigns the field directly, so no change notification is raised during construction.
            usageAndDosageOfDurgsVM = new AcquireUsageAndDosageOfMultipleDurgViewModel();
        }
    }
}
