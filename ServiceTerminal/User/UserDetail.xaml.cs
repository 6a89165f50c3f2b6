/*
 * Fills a user detail panel from a PhoneUser. SetUserInfo stores the user, turns coded fields into
 * display labels, and joins the allergy and past-disease lists into text. It then asks the
 * Business singleton for the user's remarks, passing this control along with the user id and the
 * current doctor account. SetUserRemark rebuilds the remark panel from a list of remarks. The
 * add-remark button relies on SetUserInfo having run first, because it reads the stored user.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BusinessModule;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.User
{
    /// <summary>
    /// UserDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UserDetail : UserControl
    {
        /// <summary>
        /// Set by SetUserInfo and read by btnAddRemark_Click, which assumes it is not null.
        /// </summary>
        private PhoneUser phoneUser;

        public UserDetail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Codes 1–6 and 99 map to the A, B, AB, O, Rh-positive, Rh-negative and "other" labels.
        /// Any other value, including 0, gives the unknown label.
        /// </summary>
        private String DecodeBloodType(int type)
        {
            switch (type)
            {
                case 1:
                    return "A型";
                case 2:
                    return "B型";
                case 3:
                    return "AB型";
                case 4:
                    return "O型";
                case 5:
                    return "RH阳型";
                case 6:
                    return "RH阴型";
                case 99:
                    return "其他";
                default:
                    return "未知";
            }

        }

        /// <summary>
        /// Only 1 (unmarried) and 2 (married) have labels; every other value is unknown.
        /// </summary>
        private String DecodeMarryType(int type)
        {
            switch (type)
            {
                case 1:
                    return "未婚";
                case 2:
                    return "已婚";
                default:
                    return "未知";
            }
        }


        /// <summary>
        /// Matches the string exactly: "0" through "3" run from no drinking to daily drinking. Null
        /// or any other string yields an empty string, not an unknown label.
        /// </summary>
        public string DecodeDrinkRate(string rate)
        {
            string sRateDesc = "";
            switch (rate) {
                case "0":
                    sRateDesc = "不饮酒";
                    break;
                case "1":
                    sRateDesc = "偶尔饮酒";
                    break;
                case "2":
                    sRateDesc = "经常饮酒";
                    break;
                case "3":
                    sRateDesc = "每天饮酒";
                    break;
            }
            return sRateDesc;
        }


        /// <summary>
        /// 设置用户信息
        /// </summary>
        /// <param name="user"></param>
        public void SetUserInfo(PhoneUser user)
        {
            this.phoneUser = user;
            if (user.birthday != null)
            {
                // A birthday longer than ten characters keeps only its first ten; shorter ones are
                // shown as is. A null birthday leaves the label's previous content in place.
                this.BirthDay.Content = user.birthday.Length > 10 ? user.birthday.Substring(0, 10) : user.birthday;
            }
            this.BloodType.Content = DecodeBloodType(user.bloodType);
            this.Marrage.Content = DecodeMarryType(user.married);

            this.IdNo.Content = user.identityCard;
            this.SocialNo.Content = user.socialNo;
            this.RuralNo.Content = user.ruralNo;

            // "0" shows the non-smoker label, and other values get a year suffix, e.g. "5" becomes
            // "5年". A null or empty value leaves the label unchanged.
            if (user.smokeYear != null && user.smokeYear.Length > 0)
            {
                this.Cigarate.Content = (user.smokeYear.Equals("0") ? "不吸烟" : user.smokeYear + "年");
            }

            this.Drink.Content = DecodeDrinkRate(user.drinkRate);

            this.SlowDesease.Text = user.manxb;

            this.AllergicHistory.Text = GetGuomsString(user.userAlrg);
            
            this.PastDesease.Text = GetPastDiseaseString(user.userDiseaHistList);

            BusinessModule.Business.GetInstance().GetUserRemark(Convert.ToInt64(user.userid), RALTEVEX.Domain.DoctorDmn.Instance.account, this);
        }


        /// <summary>
        /// 过敏史
        /// </summary>
        /// <param name="userAlrgs"></param>
        /// <returns></returns>
        private string GetGuomsString(List<UserAlrg> userAlrgs)
        {
            // A null list gives an empty string. Each drug name is followed by a comma, and the
            // last comma is cut, so two drugs A and B give "A,B".
            if (userAlrgs == null) return "";
            string desc = "";
            foreach (UserAlrg g in userAlrgs)
            {
                desc += g.drugName;
                desc += ",";
            }
            if (desc.Length > 0) desc = desc.Substring(0, desc.Length - 1);
            return desc;
        }


        /// <summary>
        /// 既往疾病
        /// </summary>
        /// <param name="userDiseaHistList"></param>
        /// <returns></returns>
        private string GetPastDiseaseString(List<UserDiseaseHistory> userDiseaHistList)
        {
            if (userDiseaHistList == null) return "";
            string desc = "";
            foreach (UserDiseaseHistory d in userDiseaHistList)
            {
                // Each entry becomes "name(relation)" on its own line, and the final newline is
                // trimmed afterwards.
                desc +=string.Format("{0}({1})", d.diseaseName,GetPastDiseaseType(d.type));
                desc += "\n";
            }
            if (desc.Length > 0) desc = desc.Substring(0, desc.Length - 1);
            return desc;
        }



        /// <summary>
        /// Codes 0–5 give self, father, mother, siblings, father's parents and mother's parents.
        /// The initial value and the default are both "unknown relation".
        /// </summary>
        public string GetPastDiseaseType(int type)
        {
            string sType = "未知关系";
            switch (type)
            {
                case 0: sType = "自己"; break;
                case 1: sType = "父亲"; break;
                case 2: sType = "母亲"; break;
                case 3: sType = "兄弟姐妹"; break;
                case 4: sType = "父亲的父母"; break;
                case 5: sType = "母亲的父母"; break;
                default: sType = "未知关系"; break;
            }
            return sType;
        }


        public void SetUserRemark(List<UserRemarkVo> list)
        {
            // A null list keeps the remarks already shown, while an empty list clears the panel.
            if (list == null) return;    
            this.RemarkPanel.Children.Clear();
            foreach (UserRemarkVo v in list)
            {
                // Each remark adds two wrapping TextBlocks to the panel: a black header with the
                // time and doctor name, then a grey body with the remark text.
                TextBlock timeBlock = new TextBlock();
                timeBlock.Text = string.Format("{0}  {1}", v.time, v.doctorName);
                timeBlock.Foreground = new SolidColorBrush(Colors.Black);
                timeBlock.TextWrapping = TextWrapping.Wrap;
                timeBlock.Margin = new System.Windows.Thickness(5, 5, 0, 0);
                TextBlock remarkBlock = new TextBlock();
                remarkBlock.Text = v.remark;
                remarkBlock.Foreground = new SolidColorBrush(Color.FromRgb(102, 102, 102));
                remarkBlock.TextWrapping = TextWrapping.Wrap;
                remarkBlock.Margin = new System.Windows.Thickness(5, 5, 0, 0);
                this.RemarkPanel.Children.Add(timeBlock);
                this.RemarkPanel.Children.Add(remarkBlock);
            }
        }

        private void btnAddRemark_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The dialog gets the user id and this control. ShowDialog blocks until the dialog is
            // closed.
            AddUserRemarkWindow remarkWindow = new AddUserRemarkWindow(Convert.ToInt64(phoneUser.userid), this);

            remarkWindow.ShowDialog();
        }


    }
}
