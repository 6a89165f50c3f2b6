/*
 * Shows a dialog where appeal text is typed or picked from preset options, and reports back
 * through Flag and Appeal whether new text was confirmed. The options come from an XML config read
 * by one static AppealViewModel, which every window shares as its DataContext. Picking an option
 * sets SelectedValue, which sends the text as a string message on the "OnSelectAppealOption"
 * token. Each window registers for that token in its constructor, copies the text into its input
 * box, and unregisters when unloaded.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// AppealWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AppealWindow : Window
    {
        public bool Flag { get => flag; set => flag = value; }
        public string Appeal { get => appeal; set => appeal = value; }
        /// <summary>
        /// Static, so the options are loaded once per process and every window sees the same
        /// selection state.
        /// </summary>
        private static AppealViewModel data = new AppealViewModel();
        private bool flag = false;
        private string appeal = "";

        public AppealWindow()
        {
            InitializeComponent();
            this.DataContext = data;
            Messenger.Default.Register<string>(this, "OnSelectAppealOption", OnSelectAppealOption);
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (AppealInput.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入申诉内容", 1.5);
                return;
            }
            // The trimmed input is compared with the text given to ShowAppeal; e.g.
            // ShowAppeal("abc") followed by input " abc " is refused as unchanged, and Flag stays
            // false.
            if (AppealInput.Text.Trim() == appeal)
            {
                Controler.GetInstance().ShowNotice("申诉内容没有变化无需提交", 1.5);
                return;
            }
            appeal = AppealInput.Text.Trim();
            // Flag true tells the caller, after Close, that Appeal holds new text; cancelling
            // leaves Appeal untouched.
            flag = true;
            this.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            flag = false;
            this.Close();
        }

        public void ShowAppeal(string appeal)
        {
            this.appeal = appeal;
            AppealInput.Text = appeal;
        }

        private void OnSelectAppealOption(string selectedOption)
        {
            AppealInput.Text = selectedOption;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the closed window from receiving option selections sent for later windows.
            Messenger.Default.Unregister<string>(this, "OnSelectAppealOption", OnSelectAppealOption);
        }
    }

    public class AppealViewModel : ViewModelBase
    {
        public RelayCommand LoadCommand { get; private set; }
        public RelayCommand UnLoadCommand { get; private set; }

        private ObservableCollection<string> options;
        public ObservableCollection<string> Options
        {
            get
            {
                return options;
            }
            set
            {
                options = value;
                RaisePropertyChanged(() => Options);
            }
        }

        private string selectedValue;
        public string SelectedValue
        {
            get
            {
                return selectedValue;
            }
            set
            {
                // Null and repeated values are ignored, so reselecting the current option sends no
                // message.
                if (value != null && !value.Equals(this.selectedValue))
                {
                    this.selectedValue = value;
                    RaisePropertyChanged(() => SelectedValue);
                    Messenger.Default.Send(selectedValue, "OnSelectAppealOption");
                }
            }
        }

        public AppealViewModel()
        {
            LoadCommand = new RelayCommand(OnLoad);
            UnLoadCommand = new RelayCommand(OnUnload);

            GetData();
        }

        /// <summary>
        /// Bound to LoadCommand; reloads the XML only if the constructor's load left Options null
        /// or empty.
        /// </summary>
        public void OnLoad()
        {
            if (!HaveData())
            {
                GetData();
            }
        }

        private void GetData()
        {
            try
            {
                // A failed read or parse is logged and leaves Options as it was; a file without
                // options also leaves it unchanged.
                var appealOptionConfig = RALTEVEX.Utility.XmlConvert.DeserializeFromXml<RALTEVEX.ChatUI.Models.AppealOptionConfig>(RALTEVEX.Utility.AppDirectory.GetBaseDir(true) + @"Config\Data\AppealOptionConfig.xml");
                if (appealOptionConfig?.Options != null)
                {
                    Options = new ObservableCollection<string>(appealOptionConfig.Options);
                }
            }
            catch (System.Exception ex)
            {
                RALTEVEX.Log.PelveNo.Instance.WriteLog("AppealViewModel GetData()", ex);
            }  
        }

        private bool HaveData()
        {
            if (Options != null && Options.Count > 0)
                return true;
            return false;
        }

        private void OnUnload()
        {
            // After a previous selection, "" counts as a change, so it is broadcast and any
            // still-registered window clears its input; it also lets the same option be picked
            // again.
            SelectedValue = "";
        }
    }
}
