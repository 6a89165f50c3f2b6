/*
 * Shows a patient's profile card and a row of removable tags. SetUserInfo fills the avatar, name,
 * sex icon, age, height and weight, and rebuilds the tag chips from the underscore-separated
 * tagInfo string. The edit-sign button raises btnEditClicked, which every chip is subscribed to.
 * Deleting a chip sends the rejoined tag string to Business, and ShowTagResult writes it to the
 * stored user when the result is a success. Profile editing opens a window on a clone of the user,
 * and OnUserChanged shows the edited copy and raises EditedEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BusinessModule;

namespace WorkStation.UI.User
{
    /// <summary>
    /// UserInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfo : UserControl
    {
        /// <summary>
        /// The patient being shown; its tagInfo is updated in place after tag edits.
        /// </summary>
        RALTEVEX.Domain.WebService.PhoneUser user;
        /// <summary>
        /// Tag strings in their original split order, kept alongside the chips so a deletion can
        /// rebuild the joined string.
        /// </summary>
        List<string> tagInfos = new List<string>();
        /// <summary>
        /// Stored by SetUserInfo so that UserControl_Loaded can hide the edit button if the card is
        /// filled before it loads.
        /// </summary>
        bool canEdit = false;
        public UserInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every chip created in ShowTagInfo subscribes its delete-toggle handler here, so one
        /// click reaches all the chips.
        /// </summary>
        public event EventHandler btnEditClicked;
        public EventHandler<CommonEvent> EditedEvent;
        /// <summary>
        /// 设置用户详情
        /// </summary>
        /// <param name="phoneUser"></param>
        public void SetUserInfo(RALTEVEX.Domain.WebService.PhoneUser phoneUser, bool canEdit = false)
        {
            if (phoneUser != null)
            {
                // Tags are rebuilt from the new user's tagInfo before the stored user is replaced.
                ShowTagInfo(phoneUser.tagInfo);
                user = phoneUser;
                // The bundled head image is shown first, and the remote avatar replaces it once it
                // is available.
                Avatar.Source = new BitmapImage(new Uri("/Image/Consult/Head.png", UriKind.Relative));
                if (phoneUser.avatar != null)
                { 
                    // A malformed avatar URL throws in the Uri constructor, and the catch leaves
                    // the default image in place.
                    try
                    {
                        BitmapImage bi = new BitmapImage();
                        bi.BeginInit();
                        bi.UriSource = new Uri(phoneUser.avatar);
                        bi.EndInit();
                        // If the image is still downloading, DownloadCompleted swaps it in later;
                        // otherwise it is assigned now.
                        bi.DownloadCompleted += bi_DownloadCompleted;
                        if (!bi.IsDownloading)
                        {
                            Avatar.Source = bi;
                        }
                    }
                    catch { }
                }
                // A non-empty userName wins; otherwise the nickname is shown, or the fallback text
                // if the nickname is null.
                if (phoneUser.userName != null && phoneUser.userName.Length > 0)
                {
                    UserName.Content = phoneUser.userName;
                }
                else
                {
                    UserName.Content = phoneUser.nickName == null ? "无昵称" : phoneUser.nickName;
                }
                if (phoneUser.sex != null)
                {
                    // GetSexStr's result picks the icon; any value other than the two matched
                    // strings leaves both icons as they were.
                    if (Business.GetInstance().GetSexStr(phoneUser.sex) == "男")
                    {
                        MaleIcon.Visibility = Visibility.Visible;
                        FemaleIcon.Visibility = Visibility.Hidden;
                    }
                    else if (Business.GetInstance().GetSexStr(phoneUser.sex) == "女")
                    {
                        MaleIcon.Visibility = Visibility.Hidden;
                        FemaleIcon.Visibility = Visibility.Visible;
                    }
                }
                // Before load, the button is hidden later by UserControl_Loaded, using the canEdit
                // value stored below.
                if (this.IsLoaded && !canEdit)
                {
                    btnEditUser.Visibility = Visibility.Collapsed;
                }
                this.canEdit = canEdit;
                // A null age shows as empty, while weight and height are shown as given.
                Age.Content = phoneUser.age != null ? phoneUser.age : "";
                BodyWeight.Content = phoneUser.weight;
                BodyHeight.Content = phoneUser.height;
            }
        }

        void bi_DownloadCompleted(object sender, EventArgs e)
        {
            Avatar.Source = sender as BitmapImage;
        }

        /// <summary>
        /// 根据用户tag信息显示
        /// </summary>
        /// <param name="tagInfo"></param>
        private void ShowTagInfo(string tagInfo)
        {
            // Chips sit in front of the last two TagPanel children, which are kept; removing index
            // 0 until two remain clears only the chips.
            if (tagInfo != null && tagInfo.Length > 0)
            {
                tagInfos.Clear();
                while (TagPanel.Children.Count > 2)
                {
                    TagPanel.Children.RemoveAt(0);
                }
                // Split keeps empty pieces, so "a__b" yields an empty tag between "a" and "b".
                string[] items = tagInfo.Split('_');
                foreach (string item in items)
                {
                    SignItem signItem = new SignItem(item);
                    btnEditClicked += signItem.btnDelSign_Click;
                    signItem.Margin = new Thickness(4);
                    signItem.Tag = item;
                    signItem.ItemVisibleEvent += item_ItemVisibleEvent;
                    signItem.ItemDeletedEvent += TagDeleteEventFunc;
                    tagInfos.Add(item);
                    // Inserting at index 0 reverses the order on screen: "a_b_c" shows as c, b, a,
                    // while tagInfos keeps a, b, c.
                    TagPanel.Children.Insert(0, signItem);
                }
            }
            else
            {
                while (TagPanel.Children.Count > 2)
                {
                    TagPanel.Children.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Status 0 shows the cancel-edit text and status 1 restores the edit text; any other
        /// status leaves the button text unchanged.
        /// </summary>
        void item_ItemVisibleEvent(object sender, ItmeContentArgs args)
        {
            if (args.status == 0)
            {
                btnEditSign.Content = "取消编辑";
            }
            else if (args.status == 1)
            {
                btnEditSign.Content = "编辑";
            }
        }

        /// <summary>
        /// 删除标签事件响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="param"></param>
        public void TagDeleteEventFunc(object sender, object param)
        {
            SignItem item = (SignItem)sender;
            // Removes the first tag equal to the chip's Tag and joins the rest with underscores.
            // Example: a, b, c without b gives "a_c"; with duplicates "a_a", deleting either chip
            // gives "a".
            tagInfos.Remove(item.Tag as string);
            string newTagInfo = "";
            for (int i = 0; i < tagInfos.Count; i++)
            {
                string tag = tagInfos[i];
                newTagInfo += tag;
                if (i != tagInfos.Count - 1)
                {
                    newTagInfo += "_";
                }
            }
            // The control and the chip travel as the call's user parameter; user.tagInfo is not
            // changed here, only in ShowTagResult on success.
            object[] userParam = { this, sender };
            Business.GetInstance().UploadUserTagInfo(Convert.ToInt64(user.userid), newTagInfo, userParam);
        }

        /// <summary>
        /// 添加标签按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddSign_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (user != null)
                {
                    string newTagInfo = "";
                    // When the tag window returns true, its new string replaces the user's tags
                    // and the chips are rebuilt from it.
                    if (Controler.GetInstance().LoadUserTagWindow(Convert.ToInt64(user.userid),user.tagInfo, ref newTagInfo))
                    {
                        user.tagInfo = newTagInfo;
                        ShowTagInfo(newTagInfo);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes the result on to the chip and commits the new tag string only on success, so a
        /// failed upload leaves the stored tags as they were.
        /// </summary>
        public void ShowTagResult(bool result, Exception error, SignItem item, string newTagInfo)
        {
            item.ShowTagResult(result, error);
            if (result)
            {
                user.tagInfo = newTagInfo;
            }
        }

        /// <summary>
        /// 标签操作响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEditSign_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised only if at least one chip has subscribed.
            if (btnEditClicked != null)
            {
                btnEditClicked(this,e);
            }
        }

        private void Avatar_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Avatar clicks open the editor only when isVillage equals 1.
            if (RALTEVEX.Domain.DoctorDmn.Instance.isVillage != 1)
            {
                return;
            }
            // The window gets user.Clone() instead of the stored user; the card changes only
            // through OnUserChanged.
            Controler.GetInstance().LoadEditUserWindow(user.Clone() as RALTEVEX.Domain.WebService.PhoneUser, OnUserChanged);
        }

        private void OnUserChanged(object sender, CommonEvent args)
        {
            try
            {
                // If args.data is not a PhoneUser, tmpUser is null, SetUserInfo ignores it, and
                // EditedEvent still fires with null data.
                RALTEVEX.Domain.WebService.PhoneUser tmpUser = args.data as RALTEVEX.Domain.WebService.PhoneUser;

                //重新设置user
                SetUserInfo(tmpUser, true);

                if (EditedEvent != null)
                {
                    // Listeners get a new CommonEvent carrying only the edited user, not the
                    // window's arguments.
                    args = new CommonEvent();
                    args.data = tmpUser;
                    EditedEvent(this, args);
                }
            }
            catch
            { }
        }

        private void btnEditUser_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the avatar click, this skips the isVillage check and relies on the button
            // having been hidden instead.
            Controler.GetInstance().LoadEditUserWindow(user.Clone() as RALTEVEX.Domain.WebService.PhoneUser, OnUserChanged);
        }

        /// <summary>
        /// UserControl加载时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The edit button stays visible only when isVillage equals 1 and canEdit was set by an
            // earlier SetUserInfo call.
            if (RALTEVEX.Domain.DoctorDmn.Instance.isVillage != 1 || !canEdit)
            {
                btnEditUser.Visibility = Visibility.Collapsed;
            }
        }

    }
}
