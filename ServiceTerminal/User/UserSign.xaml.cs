/*
 * Dialog for editing a user's tags, which are kept as one underscore-separated string. On load it
 * asks Business for the tag catalogue, which arrives through ShowUserTags, and splits the current
 * text into SignList. Ids shorter than three characters form the first level. Picking a
 * first-level tag lists the ids two characters longer that start with it. Tags are added from that
 * second level or by typing. Save joins them with "_" and uploads them through Business, which
 * answers through ShowResult. On success Flag is set and the window closes, so a caller can read
 * Flag and SignText afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WorkStation.UI.User;
using RALTEVEX.Domain.WebService;
using BusinessModule;

namespace WorkStation.UI.User
{
    /// <summary>
    /// UserSign.xaml 的交互逻辑
    /// </summary>
    public partial class UserSign : Window
    {
        /// <summary>
        /// Stays false unless an upload reports success.
        /// </summary>
        private bool flag;

        public string SignText
        {
            get { return signText; }
            set { signText = value; }
        }

        public bool Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        long userId = -1;
        string signText = "";

        /// <summary>
        /// Empty until ShowUserTags delivers the catalogue, so ShowSecondList finds nothing before
        /// then.
        /// </summary>
        private List<UserTag> userTags = new List<UserTag>();

        public UserSign(long userId, string signText)
        {
            InitializeComponent();

            this.userId = userId;
            this.signText = signText;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window passes itself so the catalogue can be delivered to ShowUserTags.
            Business.GetInstance().GetUserFlags(this);

            if (signText != null && signText.Length > 0)
            {
                // E.g. "A_B_C" gives three items. Consecutive underscores give empty items.
                string[] temps = signText.Split('_');

                foreach (string str in temps)
                {
                    SignList.Items.Add(str);
                }
            }
        }

        public void ShowUserTags(List<UserTag> userTags)
        {
            this.userTags = userTags;

            foreach (UserTag uTag in userTags)
            {
                // Only ids of one or two characters count as first level, e.g. "01". Longer ids
                // such as "0101" belong to a second level.
                if (uTag.id.Length < 3)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Tag = uTag.id;
                    item.Content = uTag.name;
                    FirstList.Items.Add(item);

                    // Selecting the first entry raises FirstList_SelectionChanged, so its
                    // second-level tags appear straight away.
                    if (FirstList.Items.Count == 1)
                    {
                        item.IsSelected = true;
                    }
                }
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove throws if the left button is no longer down when it is called, and
                    // the catch ignores that.
                    this.DragMove();
                }
            }
            catch (Exception)
            {

            }
        }

        private void btnAddSign_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sign = tbSign.Text.Trim();

                // After Trim, whitespace-only input counts as empty.
                if (sign.Length == 0)
                {
                    Controler.GetInstance().ShowNotice("请输入标签", 1.5);
                    return;
                }

                // Items are strings, so the check compares values and is case-sensitive: "tag" and
                // "Tag" are both accepted.
                if (SignList.Items.Contains(sign))
                {
                    Controler.GetInstance().ShowNotice("该标签已存在", 1.5);
                    return;
                }
                else
                {
                    SignList.Items.Add(sign);
                    tbSign.Text = "";
                }
            }
            catch
            {
 
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rebuilt from the list each time, e.g. items "A" and "B" give "A_B", and an empty
                // list gives "".
                signText = "";

                for (int i = 0; i < SignList.Items.Count;i++ )
                {
                    string str = SignList.Items[i] as string;
                    signText += str;

                    if (i != SignList.Items.Count - 1)
                    {
                        signText += "_";
                    }
                }

                Business.GetInstance().UploadUserTagInfo(userId, signText, this);
                // Stays disabled until ShowResult re-enables it, so another click cannot start a
                // second upload while one is pending.
                btnSave.IsEnabled = false;
            }
            catch
            {
 
            }
        }

        public void ShowResult(bool br, Exception ex)
        {
            try
            {
                // Re-enabled in both outcomes. On failure the window stays open with the entries
                // intact.
                btnSave.IsEnabled = true;

                if (br)
                {
                    flag = true;
                    Close();
                }
                else
                {
                    Controler.GetInstance().ShowError("提交用户标签失败：" + ex.Message, 1.5);
                }
            }
            catch (Exception)
            {

            }
        }

        //对二级标签赋值
        private void ShowSecondList(string firstId)
        {
            try
            {
                SecList.Items.Clear();

                foreach (UserTag uTag in userTags)
                {
                    // A second-level id must be exactly two characters longer and start with the
                    // first-level id, e.g. "01" matches "0105" but not "010501" or "0205".
                    if (uTag.id.Length == firstId.Length + 2 && uTag.id.Substring(0, firstId.Length) == firstId)
                    {
                        ListBoxItem item = new ListBoxItem();
                        item.Tag = uTag.id;
                        item.Content = uTag.name;
                        SecList.Items.Add(item);
                    }                    
                }
            }
            catch
            {
 
            }
        }

        private void FirstList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, AddedItems is empty and indexing throws. The
                // catch ignores it and leaves the second list unchanged.
                string firstId = (e.AddedItems[0] as ListBoxItem).Tag as string;
                ShowSecondList(firstId);
            }
            catch
            {
 
            }
        }

        //标签标记点击事件
        private void SecList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The tag name, not its id, is added, so the saved text holds names.
                string str = (SecList.SelectedItems[0] as ListBoxItem).Content as string;
                if (!SignList.Items.Contains(str))
                {
                    SignList.Items.Add(str);
                }
                else
                {
                    Controler.GetInstance().ShowNotice("该标签已存在", 1.5);
                    return;
                }
            }
            catch
            {
 
            }
        }

        private void SelectTo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as the double-click path. With nothing selected, indexing throws and the
                // click is ignored.
                string str = (SecList.SelectedItems[0] as ListBoxItem).Content as string;
                if (!SignList.Items.Contains(str))
                {
                    SignList.Items.Add(str);
                }
                else
                {
                    Controler.GetInstance().ShowNotice("该标签已存在", 1.5);
                    return;
                }
            }
            catch
            {
 
            }
        }

        private void DeleteFrom_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SignList.SelectedItems.Count > 0)
                {
                    // Only the first selected item is removed.
                    SignList.Items.Remove(SignList.SelectedItems[0]);
                }
            }
            catch
            {
 
            }
        }
    }
}
