/*
 * Shows the risk tips from a prescription check and whether drugs may be pushed. Both values are
 * read from the PresInfoChecker singleton when the view's loaded command runs. The tip list is
 * emptied again when the unloaded command runs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;

namespace RALTEVEX.ChatUI.ViewModels
{
    public class PrescriptionRiskTipsViewModel : ViewModelBase
    {
        private ObservableCollection<string> riskTips;
        public ObservableCollection<string> RiskTips
        {
            // Creates an empty collection on first read, so bindings never see null before the
            // loaded command has run.
            get { return riskTips = riskTips ?? new ObservableCollection<string>(); }
            set { riskTips = value; RaisePropertyChanged(() => RiskTips); }
        }

        bool canPushDrug;
        /// <summary>
        /// 是否可以推送药品
        /// </summary>
        public bool CanPushDrug
        {
            get { return canPushDrug; }
            set { canPushDrug = value; RaisePropertyChanged(() => CanPushDrug); }
        }

        /// <summary>
        ///  UserControl_Loaded 委托命令
        /// </summary>
        public RelayCommand LoadedCommand { get; private set; }

        /// <summary>
        /// UserControl_Unloaded 委托命令
        /// </summary>
        public RelayCommand UnloadedCommand { get; private set; }

        public PrescriptionRiskTipsViewModel()
        {
            LoadedCommand = new RelayCommand(OnLoad);

            UnloadedCommand = new RelayCommand(OnUnLoad);
        }

        private void OnLoad()
        {
            // Copies the checker's current tips into a new collection, and assigning it through
            // the setter raises the change notification for the whole list.
            RiskTips = new ObservableCollection<string>(PresInfoChecker.Instance.AllTips);
            CanPushDrug = PresInfoChecker.Instance.CanPushDrug;
        }

        private void OnUnLoad()
        {
            // Empties the list in place rather than replacing it, so the bound view drops its
            // items without a property change.
            RiskTips?.Clear();
        }
    }
}
