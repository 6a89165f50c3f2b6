/*
 * Shows a dialog in which the current doctor writes a health assessment for one phone user, or
 * views an existing one. On load it fills the user header and the doctor name. View mode is set by
 * the constructor argument or by SetHealthAssessInfo; it copies the stored assessment into the
 * fields and hides submit. The score box is rewritten to an integer capped at 10 as it is typed,
 * and the score picks a colour code, which a HealthColorSelect popup can override. Submitting
 * validates five fields and sends them with that colour code through Business. ShowResult then
 * closes the window on success or re-enables the button on failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RALTEVEX.Domain;
using PixelLab.Wpf;
using Microsoft.Win32;
using RALTEVEX.Domain.WebService;
using BusinessModule;
using Common;
using Common.Tools;

namespace WorkStation.UI.User
{ 
	/// <summary>
	///HealthAssess.xaml 的交互逻辑
	/// </summary>
	public partial class HealthAssess : Window
	{
        public EventHandler SubmmitedEvent;
        private int type;
        private PhoneUser userInfo;
        private JSHealthAssess healthAssess;
        private HealthColorSelect colorSelect=new HealthColorSelect();
        /// <summary>
        /// Colour code sent with the assessment: 1 is green, 2 orange and 3 pink, the same codes
        /// GetIndexColor maps back. It holds the value from whichever of Pts_TextChanged and
        /// HistoryTypeSelected ran last.
        /// </summary>
        private int currentColor;

		/// <summary>
		/// type 0 means creating and 1 means viewing. View mode reads healthAssess, which
		/// SetHealthAssessInfo supplies.
		/// </summary>
		public HealthAssess(PhoneUser userInfo,int type=0)
		{
			this.InitializeComponent();

            this.userInfo = userInfo;
            this.type=type;
		}

        /// <summary>
        /// 设置编辑数据
        /// </summary>
        /// <param name="healthAssess"></param>
        public void SetHealthAssessInfo(JSHealthAssess healthAssess)
        {
            this.healthAssess = healthAssess;

            // Call this before the window loads, because Window_Loaded reads type and healthAssess
            // only once.
            this.type = 1;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.UserName.Text = this.userInfo.nickName;

            if (this.userInfo.sex == "W")
            {
                this.RbFemale.IsChecked = true;
            }
            else
            {
                this.RbMale.IsChecked = true;
            }
            this.Age.Text = this.userInfo.age;
            this.DoctorName.Text = DoctorDmn.Instance.fullName;
            // In create mode the report date is today's date as yyyy-MM-dd, and this string is
            // what Submmit_Click sends. View mode replaces it with the stored createTime.
            this.ReportDate.Content = DateTime.Now.ToString("yyyy-MM-dd");

           

            if (this.type == 1)
            {
                this.Submmit.Visibility = Visibility.Hidden;
                this.OrgName.Text = this.healthAssess.asmtUnit;
                this.ReportName.Text = this.healthAssess.asmtName;
                this.DoctorName.Text = this.healthAssess.doctorName;
                // Setting Pts here raises Pts_TextChanged, which recolours the block from the
                // score. The next line runs afterwards, so the stored colour code is what finally
                // shows.
                this.Pts.Text = healthAssess.indexGrade.ToString();
                this.colorBlock.Background = GetIndexColor(this.healthAssess.indexColor);
                this.ReportSum.Text = this.healthAssess.resultCtnt;
                this.ReportDetail.Text = this.healthAssess.detailCtnt;
                this.ReportDate.Content = this.healthAssess.createTime;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
           this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same drag handling as the other dialogs: DragMove throws when the left button is not
            // down, and the catch ignores that.
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }

            }
            catch (Exception)
            {
            } 
          
        }

        private void Rb_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Stops at the first empty or whitespace-only field, in the order name, unit, score,
        /// summary, detail, and shows a notice for it.
        /// </summary>
        public bool CheckInput()
        {
            if (this.ReportName.Text.Trim().Length == 0)
            {
               Controler.GetInstance().ShowNotice("请输入评估名称", 1.5);
               return false;
            }
            if (this.OrgName.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入评估单位", 1.5);
                return false;
            }
            if (this.Pts.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入指数得分", 1.5);
                return false;
            }
            if (this.ReportSum.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入报告总结", 1.5);
                return false;
            }
            if (this.ReportDetail.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入报告详情", 1.5);
                return false;
            }

            return true;
        }

        private void Submmit_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckInput())
            {
                return;
            }

            // The fixed strings label the score, summary and detail sections sent alongside their
            // values. The score is parsed from Pts, which Pts_TextChanged keeps as integer text.
            // The doctor's account and full name come from DoctorDmn, and the window itself goes
            // last.
            Business.GetInstance().UploadUserHealthAssess(Convert.ToInt64(this.userInfo.userid), DoctorDmn.Instance.account, 0, this.OrgName.Text.Trim(),
                "健康指数",this.currentColor,Convert.ToInt32(this.Pts.Text.Trim()),"报告总结",this.ReportSum.Text.Trim(),"报告详情",
                this.ReportDetail.Text.Trim(), this.ReportDate.Content.ToString(), DoctorDmn.Instance.fullName,this.ReportName.Text.Trim(),this);
            // Stays disabled until ShowResult reports a failure, so a second click cannot resend
            // while the first is pending.
            this.Submmit.IsEnabled = false;
        }

       

        /// <summary>
        /// 显示提交结果
        /// </summary>
        /// <param name="br"></param>
        /// <param name="ex"></param>
        public void ShowResult(bool br, Exception ex)
        {
            // Exceptions from subscribers or from closing are swallowed.
            try{
            if (br)
            {
                if (SubmmitedEvent != null)
                    SubmmitedEvent(this, null);
                this.Close();
            }
            else
            {
                Controler.GetInstance().ShowNotice("提交评估失败：" + ex.Message, 1.5);
                this.Submmit.IsEnabled = true;
            }
            }catch(Exception){}
        }

        private void Pts_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Non-integer text such as "7a" becomes "0" and values above 10 become "10". The final
            // reparse drops leading zeros, so "08" shows as "8". Each assignment that changes Text
            // raises this handler again, and that pass finds the text already normalized.
            if (!Validate.IsInteger(this.Pts.Text.Trim()))
            {
                this.Pts.Text = "0";
               
            }
            if (Convert.ToInt32(this.Pts.Text.Trim()) > 10)
            {
                this.Pts.Text = "10";
            }
            this.Pts.Text = Convert.ToInt32(this.Pts.Text.Trim()).ToString();
            // Rewriting Text moves the caret, so it is put back at the end for continued typing.
            this.Pts.SelectionStart = this.Pts.Text.Length;
            int mValue = Convert.ToInt32(this.Pts.Text.Trim());
            //辨颜色
            if (mValue < 4)
            {
                this.currentColor = 3;
                this.colorBlock.Background = Brushes.Pink;
            }
            else if (mValue < 8)
            {
                this.currentColor = 2;
                this.colorBlock.Background = Brushes.Orange;
            }
            else if (mValue <= 10)
            {
                this.currentColor = 1;
                this.colorBlock.Background = Brushes.LightGreen;
            }
        }

        private void colorBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A new popup is created on each click and placed at a fixed offset of 304 by 222 from
            // this window's top-left corner. Its choice arrives in HistoryTypeSelected.
            HealthColorSelect menu = new HealthColorSelect();
            menu.ItemSelectedEvent += new EventHandler<MenuItemSelectArgs>(this.HistoryTypeSelected);
            menu.Topmost = true;
            menu.Left = this.Left + 304;
            menu.Top = this.Top + 222;
            menu.Show();
        }

        /// <summary>
        /// Turns a stored colour code into the brush shown in view mode; codes other than 1 to 3
        /// show black.
        /// </summary>
        private Brush GetIndexColor(int color)
        {
            if (color == 3)
            {
               return Brushes.Pink;
            }
            else if (color == 2)
            {
                 return Brushes.Orange;
            }
            else if (color == 1)
            {
                return Brushes.LightGreen;
            }
            else
            {
                return Brushes.Black;
            }
        }

        public void HistoryTypeSelected(object sender, MenuItemSelectArgs param)
        {
            // The chosen code overrides the one derived from the score. A code outside 1 to 3 is
            // still stored but leaves the block's colour unchanged.
            this.currentColor = (int)param.type;
          
            switch (param.type)
            {
                case 1:
                    this.colorBlock.Background = Brushes.LightGreen;
                    break;
                case 2:
                   this.colorBlock.Background = Brushes.Orange;
                    break;
                case 3:
                     this.colorBlock.Background = Brushes.Pink;
                    break;
               
            }

        }

    
	}
}
