/*
 * Builds a feedback form from FeedbackConfig.xml and uploads the user's choices for one business
 * session identified by the constructor arguments. On the first Loaded event, each child of the
 * XML root becomes a titled group of check boxes. Each box's Checked and Unchecked handlers keep
 * one of three tag lists and a count of checked red items in step with the screen. On submit, the
 * lists are validated, joined with semicolons and uploaded, and a network-error message may be
 * pushed. ShowSubmmitResult then hides the control on success, or restores the submit button on
 * failure, and raises SubmmitedEvent in both cases.
 */
using BusinessModule;
using RALTEVEX.Domain;
using RALTEVEX.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;


namespace WorkStation.UI.Evaluation
{
    /// <summary>
    /// EvalControl.xaml 的交互逻辑
    /// </summary>
    public partial class EvalControl : UserControl
    {
        /// <summary>
        /// Raised from ShowSubmmitResult: on success with the joined business tags and bSave, on
        /// failure with the placeholder text "尚未反馈" and false.
        /// </summary>
        public event Action<string, bool> SubmmitedEvent;

        /// <summary>
        /// The three lists hold tags (field 2 of a config entry) in the order they were checked,
        /// without duplicates, one list per category code 0, 1 and 2.
        /// </summary>
        private List<string> busiEvals = new List<string>();
        private List<string> avEvals = new List<string>();
        private List<string> serviceEvals = new List<string>();
        /// <summary>
        /// Maps every created check box to field 0 of its entry; boxes sharing this number are
        /// mutually exclusive when a category-0 box is checked.
        /// </summary>
        private Dictionary<CheckBox, int> cbOptions = new Dictionary<CheckBox, int>();


        /// <summary>
        /// Number of currently checked boxes drawn in red (field 5 set to "1"); it rises on check
        /// and falls on uncheck.
        /// </summary>
        private int netErrorCount = 0;

        private long busiId = -1;
        private int busiType = -1;
        private string userFlag = "";

        private string busiEvalString = "";
        private string avEvalString = "";
        private string serviceEvalString = "";

        private bool loaded = false;

        /// <summary>
        /// Field 3 of each entry whose field 6 is "1"; when a selected tag matches an item here at
        /// submit, bSave is cleared.
        /// </summary>
        private List<string> noSaves = new List<string>();
        /// <summary>
        /// Starts true, and nothing in this class sets it back to true once a submit has cleared
        /// it.
        /// </summary>
        public bool bSave = true;

        public EvalControl(long busiId, int busiType, string userFlag)
        {
            this.busiId = busiId;
            this.busiType = busiType;
            this.userFlag = userFlag;
            InitializeComponent();
        }

        private void LoadXmlConfig()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Each entry's inner text is split on '|': 0 = exclusion group number, 1 =
                // category code, 2 = tag, 3 = label, and the optional 4, 5 and 6 = preselect, red
                // and no-save flags when "1". For example "5|0|ok|OK|1" makes a preselected
                // category-0 box labelled OK with tag ok.
                doc.Load(AppDomain.CurrentDomain.BaseDirectory + "FeedbackConfig.xml");
                foreach (XmlNode typeNode in doc.DocumentElement.ChildNodes)
                {
                    StackPanel sbusiNode = new StackPanel();
                    Label lTitle = new Label();
                    lTitle.Content = typeNode.Name;
                    lTitle.FontSize = 14;
                    lTitle.FontWeight = FontWeights.ExtraBold;
                    sbusiNode.Children.Add(lTitle);
                    foreach (XmlNode checkNode in typeNode.ChildNodes)
                    {
                        CheckBox cb = new CheckBox();
                        String[] str = checkNode.InnerText.Split('|');
                        cb.Content = str[3];
                        cb.Tag = str[2];
                        cb.Margin = new Thickness(3);
                        cb.FontSize = 12;
                        if (str[1] == "0")
                        {
                            // A category code other than 0, 1 or 2 gets no handlers, so that box
                            // never reaches any list or the error count.
                            cb.Checked += new RoutedEventHandler(BusiType_Checked);
                            cb.Unchecked += new RoutedEventHandler(BusiType_Unchecked);
                        }
                        else if (str[1] == "1")
                        {
                            cb.Checked += new RoutedEventHandler(AVType_Checked);
                            cb.Unchecked += new RoutedEventHandler(AVType_Unchecked);
                        }
                        else if (str[1] == "2")
                        {
                            cb.Checked += new RoutedEventHandler(ServiceType_Checked);
                            cb.Unchecked += new RoutedEventHandler(ServiceType_Unchecked);
                        }


                        sbusiNode.Children.Add(cb);
                        if (str.Length >= 6)
                        {
                            if (str[5].Trim() == "1")
                            {
                                cb.Foreground = Brushes.Red;
                            }
                        }
                        if (str.Length >= 7)
                        {
                            if (str[6].Trim() == "1")
                            {
                                noSaves.Add(str[3]);
                            }
                        }
                        


                        // Registration must come before the preselect below, because setting
                        // IsChecked fires BusiType_Checked, which looks the box up in cbOptions.
                        // The handlers are attached first for the same reason, so a preselected
                        // box is already counted.
                        cbOptions.Add(cb, Convert.ToInt32(str[0]));
                        if (str.Length >= 5)
                        {
                            if (str[4].Trim() == "1")
                            {
                                cb.IsChecked = true;
                            }
                        }
                    }
                    // The 服务统计 group is only put on screen for doctors, but its boxes are still
                    // created and registered in cbOptions.
                    if (typeNode.Name == "服务统计")
                    {
                        if (DoctorDmn.Instance.IsDoctor)
                        {
                            PelveNo.Instance.WriteLog($"业务反馈界面 是医生 显示服务统计,titleId；{DoctorDmn.Instance.titleId}");
                            Options.Children.Add(sbusiNode);
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog($"业务反馈界面 是药师 不显示服务统计,titleId；{DoctorDmn.Instance.titleId}");
                        }
                    }
                    else
                    {
                        Options.Children.Add(sbusiNode);
                    }
                    // Set once the first group has been processed, so later Loaded events do not
                    // build the panel again; an empty root leaves it false.
                    loaded = true;
                }
            }
            catch (Exception)
            {

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!loaded)
            {
                LoadXmlConfig();
            }
        }
        private void BusiType_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cbSender = sender as CheckBox;
            String tagStr = cbSender.Tag as String;
            if (!busiEvals.Contains(tagStr))
            {
                busiEvals.Add(tagStr);
            }
            // The foreground is compared by reference with the same Brushes.Red that was assigned
            // at load.
            if (cbSender.Foreground == Brushes.Red)
            {
                netErrorCount++;
            }

            foreach (CheckBox cb in cbOptions.Keys)
            {
                // Checks every registered box, whatever its category. For example, if two entries
                // share group 5, checking the second unchecks the first, and that box's own
                // Unchecked handler removes its tag and adjusts netErrorCount.
                if (cb.IsChecked.Value && cb != cbSender && cbOptions[cb] == cbOptions[cbSender])
                {
                    cb.IsChecked = false;
                }
            }
        }
        private void BusiType_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cbSender = sender as CheckBox;
            String tagStr = cbSender.Tag as String;
            if (busiEvals.Contains(tagStr))
            {
                busiEvals.Remove(tagStr);
            }
            if (cbSender.Foreground == Brushes.Red)
            {
                netErrorCount--;
            }
            
        }

        private void AVType_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cbSender = sender as CheckBox;
            String tagStr = cbSender.Tag as String;
            if (!avEvals.Contains(tagStr))
            {
                avEvals.Add(tagStr);
            }
            if (cbSender.Foreground == Brushes.Red)
            {
                netErrorCount++;
            }
        }
        private void AVType_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cbSender = sender as CheckBox;
            String tagStr = cbSender.Tag as String;
            if (avEvals.Contains(tagStr))
            {
                avEvals.Remove(tagStr);
            }
            if (cbSender.Foreground == Brushes.Red)
            {
                netErrorCount--;
            }
        }

        private void ServiceType_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cbSender = sender as CheckBox;
            String tagStr = cbSender.Tag as String;
            if (!serviceEvals.Contains(tagStr))
            {
                serviceEvals.Add(tagStr);
            }
            if (cbSender.Foreground == Brushes.Red)
            {
                netErrorCount++;
            }
        }
        private void ServiceType_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cbSender = sender as CheckBox;
            String tagStr = cbSender.Tag as String;
            if (serviceEvals.Contains(tagStr))
            {
                serviceEvals.Remove(tagStr);
            }
            if (cbSender.Foreground == Brushes.Red)
            {
                netErrorCount--;
            }
        }
        private void BtnSubbmit_Click(object sender, RoutedEventArgs e)
        {
            // Business and audio/video choices are always required, while service choices are only
            // required for doctors; a failing check shows a 1.5 second notice and sends nothing.
            if (busiEvals.Count == 0)
            {
                Controler.GetInstance().ShowNotice("业务相关 没有选择任何选项", 1.5);
                return;
            }
            if(avEvals.Count == 0)
            {
                Controler.GetInstance().ShowNotice("音视频相关 没有选择任何选项", 1.5);
                return;
            }

            if (serviceEvals.Count == 0 && DoctorDmn.Instance.IsDoctor)
            {
                Controler.GetInstance().ShowNotice("服务统计 没有选择任何选项", 1.5);
                return;
            }
            busiEvalString = "";
            // Tags are unique in the list, so only the final tag is left without a separator:
            // ["a","b"] joins to "a;b".
            if (busiEvals.Count != 0)
            {
                foreach (String str in busiEvals)
                {
                    if(noSaves.Contains(str))
                    {
                        bSave = false;
                    }
                    busiEvalString += str;
                    if (str != busiEvals.Last())
                    {
                        busiEvalString += ";";
                    }
                }
            }

            avEvalString = "";
            if (avEvals.Count != 0)
            {
                foreach (String str in avEvals)
                {
                    if (noSaves.Contains(str))
                    {
                        bSave = false;
                    }
                    avEvalString += str;
                    if (str != avEvals.Last())
                    {
                        avEvalString += ";";
                    }
                }
            }
            serviceEvalString = "";
            // Service tags are only sent for doctors; for anyone else serviceEvalString stays
            // empty even if the hidden boxes were checked.
            if (serviceEvals.Count != 0 && DoctorDmn.Instance.IsDoctor)
            {
                foreach(String str in serviceEvals)
                {
                    if (noSaves.Contains(str))
                    {
                        bSave = false;
                    }
                    serviceEvalString += str;
                    if (str != serviceEvals.Last())
                    {
                        serviceEvalString += ";";
                    }
                }
            }
            // The control passes itself along with the three strings; ShowSubmmitResult is the
            // public method that reports the outcome back to it.
            Business.GetInstance().UploadBusiEvaluation(busiId, busiType, busiEvalString, avEvalString,serviceEvalString, this);

            // The network-error message is pushed right after the upload call, without waiting for
            // its result, and only for business types outside the three chat types, when at least
            // one red option is checked and userFlag is non-empty.
            if (busiType != (int)BusiTypeEnum.Main_Chat
                && busiType != (int)BusiTypeEnum.Person_Chat
                && busiType != (int)BusiTypeEnum.Overall_Main_Chat
                && netErrorCount > 0 && userFlag!=null && userFlag.Length > 0)
            {
                Business.GetInstance().WebPushUserMessage(userFlag, 0, 0, 0, (int)UserMessageTypeEnum.NETERROR_FEEBACK);
            }
            // Swapping the button for the submitting label blocks a second submit until
            // ShowSubmmitResult shows the button again after a failure.
            BtnSubbmit.Visibility = Visibility.Collapsed;
            lbSubmmiting.Visibility = Visibility.Visible;

        }
        public void ShowSubmmitResult(bool result, Exception error)
        {
            if (result)
            {
                this.Visibility = Visibility.Hidden;
         
                if (SubmmitedEvent != null)
                {
                    // Only the business string goes out through the event; the audio/video and
                    // service strings are uploaded but not raised here.
                    SubmmitedEvent(this.busiEvalString,bSave);
                }
            }
            else
            {
                if (SubmmitedEvent != null)
                {
                    SubmmitedEvent("尚未反馈",false);
                }
                BtnSubbmit.Visibility = Visibility.Visible;
                lbSubmmiting.Visibility = Visibility.Collapsed;
                // error.Message is read here, so a failed result must be passed with a non-null
                // exception.
                Controler.GetInstance().ShowError("反馈提交失败," + error.Message, 1.5);
            }
        }
    }
}
