/*
 * Creates a doctor home-visit appointment for a user, or edits, cancels or completes an existing
 * one. A window built with only a user stays in create mode (type 0). SetDoctorVisitInfo switches
 * it to edit mode and fills the form, and Window_Loaded then fills the contract header, builds the
 * hour list and prefills or reselects values by mode. Create goes through Submmit_Click to
 * AddDocVisitInfo. Save, Cancel and Done change the held visit and send it with EidtDocVisitInfo,
 * passing this window. ShowResult reports the outcome.
 */
using BusinessModule;
using RALTEVEX.Domain.WebService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace WorkStation.UI.User
{
    /// <summary>
    /// HomeServiceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HomeServiceWindow : Window
    {
        /// <summary>
        /// Raised from ShowResult with null arguments after a successful request in create mode.
        /// </summary>
        public EventHandler SubmmitedEvent;

        /// <summary>
        /// Raised from ShowResult after a successful request in edit mode. It carries the held
        /// visit so a listener can redraw it, as HomeServiceItem.OnVisitEdited does.
        /// </summary>
        public EventHandler<VisitEvent> EditedEvent;
        
        PhoneUser userInfo;       
        DoctorVisit visit;
        //type == 0 为新增 type == 1为编辑
        int type;
        /// <summary>
        /// type keeps its default of 0, so the window stays in create mode unless
        /// SetDoctorVisitInfo is called.
        /// </summary>
        public HomeServiceWindow(PhoneUser userInfo)
        {
            InitializeComponent();
            this.userInfo = userInfo;
        }

        public void  SetDoctorVisitInfo(DoctorVisit visit)
        {
            this.visit = visit;
            ShowDoctorVisit(visit);            
            // Window_Loaded reads type, so this must run before the window loads. Only then does
            // the edit path skip the create-mode prefill and reselect the hour once the entries
            // exist.
            type = 1;
        }

        public void ShowDoctorVisit(DoctorVisit visit)
        {
            // The time is expected as a date, a space and then a two-digit hour at offset 11, the
            // layout built by Submmit_Click and Save_Click. For example, a time part of 14:00:00
            // selects index 14. A shorter string leaves the date and hour untouched.
            if (visit.apotTime.Length >= 19)
            {
                ServiceDate.Text = visit.apotTime.Substring(0, 10);
                // The hour entries are added in Window_Loaded, which selects this hour again once
                // they exist.
                ActTime.SelectedIndex = Convert.ToInt32(visit.apotTime.Substring(11, 2));
            }
           
            
            CustName.Text = visit.userName;
            CustPhone.Text = visit.userPhone;
            CustAddr.Text = visit.address;
            ServiceItems.Text = visit.checkItems;
            Remotion.Text = visit.remotion;

            // Submit is for create mode only. Status 0 shows save, cancel and done. Status 1 shows
            // the cancel reason and status 2 shows the doctor's advice, each with its own window
            // height.
            btnSubmmit.Visibility = Visibility.Hidden;
                         
            if (visit.status == 0)
            {
                lbStatus.Content = "预约成功";
                lbStatus.Foreground = Brushes.DarkGreen;
                btnSave.Visibility = Visibility.Visible;
                btnCancel.Visibility = Visibility.Visible;
                btnDone.Visibility = Visibility.Visible;
            }
            else if (visit.status == 1)
            {
                lbStatus.Content = "已取消";
                lbStatus.Foreground = Brushes.DarkRed;
                gridCancelReason.Visibility = Visibility.Visible;
                CancelReason.Text = visit.cancelReason;
                this.Height = 560;
            }
            else if (visit.status == 2)
            {
                lbStatus.Content = "已完成";
                lbStatus.Foreground = Brushes.DarkGray;
                this.Height = 550;
                gridAdvice.Visibility = Visibility.Visible;
                this.DoctorAdvice.Text = visit.docAdvice;
            }
        }
        
        #region 缺省窗口消息     
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 窗口拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove is called only while the left button is held. Any exception it throws
                // is ignored.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch
            {

            }
           
        }
        #endregion

        #region 输入检查
        /// <summary>
        /// Checks the fields in order and stops at the first failure with a notice, so only one
        /// problem is reported per attempt. Create and save both call it, so an edited appointment
        /// must also be in the future.
        /// </summary>
        public bool CheckInput()
        {
            if (ServiceDate.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入或选择上门日期", 1.5);
                return false;
            }

            if (ActTime.SelectedIndex == -1)
            {
                Controler.GetInstance().ShowNotice("请选择上门时间", 1.5);
                return false;
            }

            if (CustName.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入客户姓名", 1.5);
                return false;
            }

            if (CustPhone.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入联系电话", 1.5);
                return false;
            }

            if (CustAddr.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入客户地址", 1.5);
                return false;
            }

            if (ServiceItems.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入检查项目", 1.5);
                return false;
            }

            if (Remotion.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入提醒用户内容", 1.5);
                return false;
            }

            // Joins the picked date, formatted yyyy-MM-dd, with the hour entry such as 09:00:00
            // and rejects any time before now. At 13:20, the 13:00:00 entry for today is already
            // rejected.
            if (Convert.ToDateTime(ServiceDate.SelectedDate.Value.ToString("yyyy-MM-dd") + " " + ActTime.Text.Trim())<DateTime.Now)
            {
                Controler.GetInstance().ShowNotice("上门时间不能小于当前时间", 1.5);
                return false;
            }

            return true;
        }
        
        #endregion

        #region 操作区
       
        /// <summary>
        /// 提交按钮响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Submmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!CheckInput())
                {
                    return;
                }

                // A new object is built on every submit and replaces the held visit. Contract and
                // sign data come from the user, and the rest comes from the form.
                visit = new DoctorVisit();
                visit.contractId = userInfo.contractId;
                visit.contract = userInfo.contractName;
                visit.checkItems = ServiceItems.Text.Trim();
                visit.userName = CustName.Text.Trim();
                visit.userPhone = CustPhone.Text.Trim();
                visit.signId = userInfo.signId;
                visit.address = CustAddr.Text.Trim();
                visit.remotion = Remotion.Text.Trim();
                visit.apotTime = ServiceDate.SelectedDate.Value.ToString("yyyy-MM-dd") + " " + ActTime.Text;

                Business.GetInstance().AddDocVisitInfo(Convert.ToInt64(userInfo.userid), visit, this);
                // The button stays disabled until ShowResult re-enables it on failure, so repeated
                // clicks cannot send the same appointment again.
                btnSubmmit.IsEnabled = false;

            }
            catch (Exception)
            {

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Contract.Content = userInfo.contractName;
                ContractTime.Content = userInfo.startTime;
                SurplusDay.Content = userInfo.surplusDay.ToString() + "天";

                // Shows the two counts separated by a slash: serviceTimes 3 and doorCount 8 give
                // "3次 /8 次".
                ServiceTime.Content = userInfo.serviceTimes.ToString() + "次 /" + userInfo.doorCount.ToString() + " 次";

                PhoneNum.Content = userInfo.phoneNum;
                UserName.Content = userInfo.userName;
                CheckItems.Text = userInfo.checkItem;

                // Only a new appointment is prefilled with the user's own phone, name and today's
                // date.
                if (type == 0)
                {
                    CustPhone.Text = userInfo.phoneNum;
                    CustName.Text = userInfo.userName;
                    ServiceDate.SelectedDate = DateTime.Now;
                }

                // Entries are added in hour order so each index equals its hour. The SelectedIndex
                // lookups taken from apotTime depend on this.
                ActTime.Items.Add("00:00:00");
                ActTime.Items.Add("01:00:00");
                ActTime.Items.Add("02:00:00");
                ActTime.Items.Add("03:00:00");
                ActTime.Items.Add("04:00:00");
                ActTime.Items.Add("05:00:00");
                ActTime.Items.Add("06:00:00");
                ActTime.Items.Add("07:00:00");
                ActTime.Items.Add("08:00:00");
                ActTime.Items.Add("09:00:00");
                ActTime.Items.Add("10:00:00");
                ActTime.Items.Add("11:00:00");
                ActTime.Items.Add("12:00:00");
                ActTime.Items.Add("13:00:00");
                ActTime.Items.Add("14:00:00");
                ActTime.Items.Add("15:00:00");
                ActTime.Items.Add("16:00:00");
                ActTime.Items.Add("17:00:00");
                ActTime.Items.Add("18:00:00");
                ActTime.Items.Add("19:00:00");
                ActTime.Items.Add("20:00:00");
                ActTime.Items.Add("21:00:00");
                ActTime.Items.Add("22:00:00");
                ActTime.Items.Add("23:00:00");

                // The same length check as in ShowDoctorVisit keeps a short time string from being
                // indexed.
                if (type == 1 && visit != null && visit.apotTime.Length >= 19)
                {
                    ActTime.SelectedIndex = Convert.ToInt32(visit.apotTime.Substring(11, 2));
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        
        /// <summary>
        /// 结果显示
        /// </summary>
        /// <param name="br"></param>
        /// <param name="ex"></param>
        public void ShowResult(bool br, Exception ex) 
        {
            try
            {
                // On success the event for the current mode is raised and the window always
                // closes.
                if (br) //成功 
                {                    
                    if (type == 0)//新建
                    {
                        if (SubmmitedEvent != null)
                            SubmmitedEvent(this, null);
                    }
                    else //编辑
                    {
                        if (EditedEvent != null)
                        {
                            VisitEvent args = new VisitEvent();
                            args.visit = visit;
                            EditedEvent(this, args);
                        }
                    }

                    Close();
                }
                else//失败
                {
                    // On failure the message comes from ex and submit is re-enabled. No event is
                    // raised and the window stays open.
                    Controler.GetInstance().ShowNotice("提交上门服务失败：" + ex.Message, 1.5);
                    btnSubmmit.IsEnabled = true;
                }

            }
            catch (Exception)
            {

            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool br = false;
                string inputText = "";
                Controler.GetInstance().LoadInputWindow(ref br, "请输入取消原因", ref inputText, 100, this);

                // The typed reason is stored on visit before br is checked, so it stays on the
                // object even when br is false. Only a true result sets status 1 and sends the
                // edit.
                if (inputText.Length > 0)
                {
                    visit.cancelReason = inputText;
                }
                if (br)
                {
                    visit.status = 1;
                    Business.GetInstance().EidtDocVisitInfo(visit.id, Convert.ToInt64(userInfo.userid), visit, this);
                }               
            }
            catch
            {
            }
        }

        private void Done_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Completion is refused while the appointment time is still ahead of now.
                if (Convert.ToDateTime(visit.apotTime)>DateTime.Now)
                {
                    Controler.GetInstance().ShowNotice("还没到上门时间无法完成服务", 1.5);
                    return;
                }

                bool br = false;
                string inputText = "";
                Controler.GetInstance().LoadInputWindow(ref br, "请输入此次服务建议", ref inputText, 150, this);

                // The advice goes out as its own request whenever text was entered, whatever br
                // is. Status 2 is set and the edit sent only when br is true.
                if (inputText.Length > 0)
                {
                    Business.GetInstance().AddDocVisitAdvice(visit.id, inputText, this);
                }
                if (br)
                {
                    visit.status = 2;
                    Business.GetInstance().EidtDocVisitInfo(visit.id, Convert.ToInt64(userInfo.userid), visit, this);
                }
            }
            catch (Exception)
            {

            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!CheckInput())
                {
                    return;
                }

                // Updates the held visit in place, keeping its id and status, and sends it as an
                // edit.
                visit.checkItems = ServiceItems.Text.Trim();
                visit.userName = CustName.Text.Trim();
                visit.userPhone = CustPhone.Text.Trim();
                visit.signId = userInfo.signId;
                visit.address = CustAddr.Text.Trim();
                visit.remotion = Remotion.Text.Trim();
                visit.contractId = userInfo.contractId;
                visit.apotTime = ServiceDate.SelectedDate.Value.ToString("yyyy-MM-dd") + " " + ActTime.Text;

                Business.GetInstance().EidtDocVisitInfo(visit.id, Convert.ToInt64(userInfo.userid), visit, this);
            }
            catch
            {
            }
        }
    }
}
