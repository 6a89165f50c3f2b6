/*
 * A user control that shows one recommendation's title, brief and tag, and on double-click hands
 * the stored user and recommendation to the controller's shared instance to open a detail window.
 * Call SetUser and SetRecommand before the user double-clicks.
 */
using RALTEVEX.Domain.WebService;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.User
{
    /// <summary>
    /// RecommandItem.xaml 的交互逻辑
    /// </summary>
    public partial class RecommandItem : UserControl
    {
        private PhoneUser userInfo;
        private JSDoctorRecommand recommand;

        public RecommandItem()
        {
            InitializeComponent();
        }

        public void SetUser(PhoneUser userInfo)
        {
            this.userInfo = userInfo;
        }

        public void SetRecommand(JSDoctorRecommand recommand)
        {
            try
            {
                // A null argument keeps the previous recommendation and labels. Any exception
                // below is swallowed, so the labels may be only partly filled.
                if (recommand == null)
                    return;

                this.recommand = recommand;

                Title.Content = recommand.titleName;
                Summery.Text = recommand.brief;
                DocTag.Content = recommand.articleTag;
            }
            catch { }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Fields never set are passed as null.
            Controler.GetInstance().LoadDoctoRecommandWindow(userInfo, recommand);
        }
    }
}
