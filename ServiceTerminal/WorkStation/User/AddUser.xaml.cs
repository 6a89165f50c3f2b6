/*
 * Dialog that either creates a new phone user or edits an existing one, chosen by whether the
 * constructor receives a PhoneUser. In edit mode Window_Loaded copies the user's fields into the
 * controls and locks the phone number. Submmit_Click runs CheckInput, builds or updates the
 * PhoneUser, hands it to the business layer together with this window and disables the submit
 * button. ShowAddResult and ShowEditResult finish the round trip: on success they raise the
 * matching event and close, on failure they re-enable the button and show the error. The two
 * TextChanged handlers undo keystrokes that would make a field invalid.
 */
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.User
{
    /// <summary>
    /// AddUser.xaml 的交互逻辑
    /// </summary>
    public partial class AddUser : Window
    {
        /// <summary>
        /// Null means add mode; otherwise this same instance is modified in place by Submmit_Click.
        /// </summary>
        PhoneUser userInfo;
        /// <summary>
        /// Set only by Rb_Checked to "M" or "W"; an empty value makes CheckInput reject the form.
        /// </summary>
        string strSex = "";

        public EventHandler AddSuccessEvent;
        public EventHandler<CommonEvent> EditSuccessEvent;
        public AddUser(PhoneUser userInfo)
        {
            InitializeComponent();
            this.userInfo = userInfo;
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
                    this.DragMove();
            }
            catch (Exception)
            { }
        }
        private void Rb_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                // Tag "0" maps to "M"; any other tag, including a missing one, maps to "W".
                if ((string)(sender as RadioButton).Tag == "0")
                {
                    strSex = "M";
                }
                else
                {
                    strSex = "W";
                }
            }
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure, showing a 1.5 s notice
        /// for it; only name, phone, sex and birthday are required, and the birthday must not be
        /// later than now.
        /// </summary>
        public bool CheckInput()
        {
            if (this.UserName.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入姓名", 1.5);
                return false;
            }

            if (this.PhoneNumber.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入手机号码", 1.5);
                return false;
            }

            if (this.PhoneNumber.Text.Trim().Length > 0 && !Validate.IsMobilePhone(this.PhoneNumber.Text.Trim()))
            {
                Controler.GetInstance().ShowNotice("手机号码格式不正确", 1.5);
                return false;
            }

            if (strSex == "")
            {
                Controler.GetInstance().ShowNotice("请选择用户性别", 1.5);
                return false;
            }
            if (!Age.SelectedDate.HasValue)
            {
                Controler.GetInstance().ShowNotice("请输入用户生日", 1.5);
                return false;
            }
            if (Age.SelectedDate.HasValue)
            {
                if (Age.SelectedDate.Value > DateTime.Now)
                {
                    Controler.GetInstance().ShowNotice("用户生日不能大于当前日期", 1.5);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whole years between birthday and today, minus one if this year's birthday has not yet
        /// come: with a year difference of 24, a birthday on month 6 day 15 and today month 6 day
        /// 14 gives 23, and on day 15 gives 24.
        /// </summary>
        private int CalcAge(DateTime birthday)
        {
            int bregYear = birthday.Year;
            int year = DateTime.Now.Year - bregYear;
            if (DateTime.Now.Month > birthday.Month || (DateTime.Now.Month == birthday.Month && DateTime.Now.Day >= birthday.Day))
                return year;
            else
                return year - 1;
        }

        private void Submmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!CheckInput())
                    return;

                if (userInfo == null)
                {
                    PhoneUser newUser = new PhoneUser();
                    newUser.userName = this.UserName.Text.Trim();
                    newUser.sex = strSex;
                    // Birthday is stored as text in this format, and age is recomputed from it on
                    // every submit rather than kept as entered.
                    newUser.birthday = Age.SelectedDate.Value.ToString("yyyy-MM-dd hh:mm:ss");
                    newUser.age = CalcAge(Age.SelectedDate.Value).ToString();

                    if (this.BodyHeight.Text.Trim().Length > 0)
                    {
                        // Height and weight are only overwritten when the box has text; a
                        // non-integer value throws here and the whole submit is abandoned by the
                        // catch below, leaving the button enabled.
                        newUser.height = Convert.ToInt32(this.BodyHeight.Text.Trim());
                    }
                    if (this.BodyWeight.Text.Trim().Length > 0)
                    {
                        newUser.weight = Convert.ToInt32(this.BodyWeight.Text.Trim());
                    }
                    ComboBoxItem cbi = this.BloodType.SelectedItem as ComboBoxItem;
                    newUser.bloodType = Convert.ToInt32(cbi.Tag);

                    cbi = this.Marrige.SelectedItem as ComboBoxItem;
                    newUser.married = Convert.ToInt32(cbi.Tag);
                    newUser.phoneNum = this.PhoneNumber.Text.Trim();
                    newUser.identityCard = this.IdNo.Text.Trim();
                    newUser.socialNo = this.SocialNo.Text.Trim();
                    newUser.ruralNo = this.RuralNo.Text.Trim();
                    newUser.addr = this.Address.Text.Trim();
                    newUser.account = DoctorDmn.Instance.account;
                    BusinessModule.Business.GetInstance().WebAddMobileUserInfo(newUser, this);
                }
                else
                {
                    userInfo.userName = UserName.Text.Trim();
                    userInfo.sex = strSex;
                    userInfo.birthday = Age.SelectedDate.Value.ToString("yyyy-MM-dd hh:mm:ss");
                    userInfo.age = CalcAge(Age.SelectedDate.Value).ToString();

                    if (BodyHeight.Text.Trim().Length > 0)
                    {
                        userInfo.height = Convert.ToInt32(BodyHeight.Text.Trim());
                    }
                    if (BodyWeight.Text.Trim().Length > 0)
                    {
                        userInfo.weight = Convert.ToInt32(BodyWeight.Text.Trim());
                    }
                    ComboBoxItem cbi = this.BloodType.SelectedItem as ComboBoxItem;
                    userInfo.bloodType = Convert.ToInt32(cbi.Tag);

                    cbi = this.Marrige.SelectedItem as ComboBoxItem;
                    userInfo.married = Convert.ToInt32(cbi.Tag);
                    userInfo.phoneNum = this.PhoneNumber.Text.Trim();
                    userInfo.identityCard = this.IdNo.Text.Trim();
                    userInfo.socialNo = this.SocialNo.Text.Trim();
                    userInfo.ruralNo = this.RuralNo.Text.Trim();
                    userInfo.addr = this.Address.Text.Trim();
                    userInfo.account = DoctorDmn.Instance.account;
                    BusinessModule.Business.GetInstance().WebEditMobileUserInfo(userInfo, this);
                }

                // Disabled only after the request call returns without throwing; ShowAddResult and
                // ShowEditResult set it back to true on failure, which blocks a second submission
                // while one is outstanding.
                Submmit.IsEnabled = false;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// On success raises AddSuccessEvent with null args, opens the offline chat for the
        /// returned user, then closes; on failure it re-enables submit and shows err.Message, so
        /// err must be non-null when result is false.
        /// </summary>
        public void ShowAddResult(bool result, Exception err, PhoneUser user)
        {
            if (result)
            {
                if (AddSuccessEvent != null)
                {
                    AddSuccessEvent(this, null);
                }

                Controler.GetInstance().LoadOfflineChatControl(user, null);

                Close();
                return;
            }

            Submmit.IsEnabled = true;
            Controler.GetInstance().ShowError(err.Message, 1.5);
        }

        public void ShowEditResult(bool result, Exception err, PhoneUser user)
        {
            if (result)
            {
                if (EditSuccessEvent != null)
                {
                    // The edited user travels in CommonEvent.data, unlike AddSuccessEvent which
                    // carries no payload.
                    CommonEvent ce = new CommonEvent();
                    ce.data = user;
                    EditSuccessEvent(this, ce);
                }

                Close();
                return;
            }

            Submmit.IsEnabled = true;
            Controler.GetInstance().ShowError(err.Message, 1.5);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (userInfo != null)
            {
                this.PhoneNumber.Text = userInfo.phoneNum;
                // In edit mode the phone number cannot be changed, so CheckInput's phone checks
                // see the stored value.
                this.PhoneNumber.IsReadOnly = true;
                this.UserName.Text = userInfo.userName;
                if (userInfo.sex != null && userInfo.sex.Length > 0)
                {
                    // Any non-empty value other than "M" selects female; null or empty leaves both
                    // buttons unchecked.
                    if (userInfo.sex == "M")
                        this.RbMale.IsChecked = true;
                    else
                        this.RbFemale.IsChecked = true;
                }

                if (userInfo.birthday != null && userInfo.birthday.Length > 0)
                {
                    this.Age.SelectedDate = Convert.ToDateTime(userInfo.birthday);
                }
                this.BodyWeight.Text = userInfo.weight.ToString();
                this.BodyHeight.Text = userInfo.height.ToString();
                // Marriage and blood type are restored by position while submit reads each item's
                // Tag, so the two agree only while every item's Tag equals its index.
                this.Marrige.SelectedIndex = userInfo.married;
                this.BloodType.SelectedIndex = userInfo.bloodType;
                this.IdNo.Text = userInfo.identityCard;
                this.SocialNo.Text = userInfo.socialNo;
                this.RuralNo.Text = userInfo.ruralNo;
                this.Address.Text = userInfo.addr;
                this.Title.Content = "修改用户信息";
            }
        }

        private void NumberTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tx = sender as TextBox;
            // Copies the changes out to read the first one; only that change is examined.
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);

            int offset = change[0].Offset;
            if (change[0].AddedLength > 0)
            {
                if (!Validate.IsInteger(tx.Text))
                {
                    // If the text with the insertion is no longer an integer, the inserted
                    // characters are cut out at their offset and the caret put back there; the
                    // resulting TextChanged has AddedLength 0, so it does not recurse.
                    tx.Text = tx.Text.Remove(offset, change[0].AddedLength);
                    tx.Select(offset, 0);
                }
            }
        }

        private void NumberNCharactorTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tx = sender as TextBox;
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);

            int offset = change[0].Offset;
            if (change[0].AddedLength > 0)
            {
                // Same undo as NumberTextChanged, but the test is Validate.IsNumberNCharactor.
                if (!Validate.IsNumberNCharactor(tx.Text))
                {
                    tx.Text = tx.Text.Remove(offset, change[0].AddedLength);
                    tx.Select(offset, 0);
                }
            }
        }
    }
}
