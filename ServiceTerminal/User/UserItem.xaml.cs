/*
 * Shows one caller's personal details as a card. The constructor stores the PhoneUser, and the
 * Loaded handler fills the text fields and starts loading the avatar. Mouse enter and leave
 * animate the border and the "more" button between grey and blue. Releasing the mouse on that
 * button opens the user in Controler's offline chat view, passing OnUserEdited so an edited user
 * is written back here and the card is redrawn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using HtmlAgilityPack;
using RALTEVEX.Domain.WebService;
using System.Windows.Resources;
using BusinessModule;

namespace WorkStation.UI.User
{
    /// <summary>
    /// UserItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserItem : UserControl
    {
        //个人信息
        private PhoneUser phoneUser;                           //当前实例绑定的来电信息

        private BitmapImage bi = new BitmapImage();

        private Business business = Business.GetInstance();

        public UserItem(PhoneUser phoneUser)
        {
            InitializeComponent();

            this.phoneUser = phoneUser;
            this.phoneUser.userid = phoneUser.userId;
        }

        //初始化用户信息显示
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ShowUserInfo();
        }

        void ShowUserInfo()
        {
            try
            {
                // Name, sex and age are joined with full-width commas into one line, and a missing
                // name shows a placeholder followed by the comma.
                Name.Text = string.IsNullOrEmpty(phoneUser.userName) ? "无姓名，" : phoneUser.userName + "，";
                // The sex value is turned into text by GetSexStr before FormatParam. Age is
                // formatted without a trailing comma because it ends the line.
                Sex.Text = business.FormatParam(business.GetSexStr(phoneUser.sex), RALTEVEX.Domain.Common.ParamType.Sex) + "，";
                Age.Text = business.FormatParam(phoneUser.age, RALTEVEX.Domain.Common.ParamType.Age);

                if (phoneUser.tagInfo != null)
                {
                    // Underscore-separated tags are shown with full-width commas, e.g. "A_B"
                    // becomes "A，B".
                    TagInfo.Text = phoneUser.tagInfo.Replace("_", "，");
                }

                PhoneNumber.Text = phoneUser.phoneNum;

                // With no avatar address the image is left as it was.
                if (!string.IsNullOrEmpty(phoneUser.avatar))
                {
                    bi = new BitmapImage();
                    // The handler is attached before EndInit, because EndInit can start the
                    // download.
                    bi.DownloadCompleted += bi_DownloadCompleted;

                    bi.BeginInit();
                    // An address that is not a valid absolute URI throws here, and the empty catch
                    // then leaves the identity, social, rural and date fields below unfilled.
                    bi.UriSource = new Uri(phoneUser.avatar);
                    bi.EndInit();

                    // Images that finish loading at once are shown now. Images still downloading
                    // are shown by bi_DownloadCompleted.
                    if (!bi.IsDownloading)
                    {
                        Avatar.Source = bi;
                    }
                }

                PhoneNumber.Text = phoneUser.phoneNum;
                IdNo.Text = phoneUser.identityCard;
                SocialNo.Text = phoneUser.socialNo;
                RuralNo.Text = phoneUser.ruralNo;
                CreateTime.Text = phoneUser.createDate;
            }
            catch
            {
            }
        }

        //用户编辑事件
        private void OnUserEdited(Object sender, CommonEvent args)
        {
            try
            {
                // If data is not a PhoneUser, phoneUser becomes null. ShowUserInfo then throws on
                // its first access and swallows the exception, leaving the old text on screen.
                phoneUser = args.data as PhoneUser;
                ShowUserInfo();
            }
            catch
            {
            }
        }

        //设置高亮显示
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each brush fades over 0.2 s from light grey (220,224,226) to blue (50,127,207). A
            // new brush is created on every event.
            SolidColorBrush edgeBrush = new SolidColorBrush();
            ColorAnimation edgeAnim = new ColorAnimation(Color.FromRgb(220, 224, 226), Color.FromRgb(50, 127, 207), new Duration(TimeSpan.FromSeconds(0.2)));
            edgeBrush.BeginAnimation(SolidColorBrush.ColorProperty, edgeAnim);

            Edge.BorderBrush = edgeBrush;

            SolidColorBrush imgBrush = new SolidColorBrush();
            ColorAnimation imgAnim = new ColorAnimation(Colors.White, Color.FromRgb(50, 127, 207), new Duration(TimeSpan.FromSeconds(0.2)));
            imgBrush.BeginAnimation(SolidColorBrush.ColorProperty, imgAnim);
            cvMore.Background = imgBrush;
            // Swaps the arrow icon to its hover image.
            imgMore.Source = new BitmapImage(new Uri("/Image/Common/getIn_over.png", UriKind.Relative));
        }

        //取消高亮显示
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            SolidColorBrush edgeBrush = new SolidColorBrush();
            // Runs the enter animation in reverse, from blue back to grey and white.
            ColorAnimation edgeAnim = new ColorAnimation(Color.FromRgb(50, 127, 207), Color.FromRgb(220, 224, 226), new Duration(TimeSpan.FromSeconds(0.2)));
            edgeBrush.BeginAnimation(SolidColorBrush.ColorProperty, edgeAnim);

            Edge.BorderBrush = edgeBrush;

            SolidColorBrush imgBrush = new SolidColorBrush();
            ColorAnimation imgAnim = new ColorAnimation(Color.FromRgb(50, 127, 207), Colors.White, new Duration(TimeSpan.FromSeconds(0.2)));
            imgBrush.BeginAnimation(SolidColorBrush.ColorProperty, imgAnim);
            cvMore.Background = imgBrush;
            // Restores the normal arrow icon.
            imgMore.Source = new BitmapImage(new Uri("/Image/Common/getIn_comm.png", UriKind.Relative));
        }


        private void bi_DownloadCompleted(object sender, EventArgs e)
        {
            // sender is the BitmapImage whose download just finished.
            Avatar.Source = (BitmapImage)sender;
        }

        //双击进入用户详细信息
        private void imgMore_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // OnUserEdited is handed over as the callback, so changes made in that view redraw
            // this card.
            Controler.GetInstance().LoadOfflineChatControl(phoneUser, OnUserEdited);
        }

    }
}
