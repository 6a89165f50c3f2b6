/*
 * Shows the doctor's name, title, avatar, rating totals and work status, and lets the doctor
 * change status from a popup menu. The menu's ItemSelectedEvent goes to OnStatusSelected, which
 * sends Resume, Back or Pause to Business with this control. Those choices compare against
 * CurrentStatus, which in this class changes only in the constructor and SetDoctorStatus, so they
 * are correct only once it reflects the real status.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using BusinessModule;
using RALTEVEX.Domain.WebService;
using Common.Tools;

namespace WorkStation.UI.Main
{
    /// <summary>
    /// DoctorInfo.xaml 的交互逻辑
    /// 首页左上角的医生信息与工作状态；状态切换的结果由Controler.HandleResume/HandlePause/HandleBack回调
    /// </summary>
    public partial class DoctorInfo : UserControl
    {
        /// <summary>
        /// 当前显示的状态，切换失败时Controler用它恢复显示
        /// </summary>
        public DoctorStatus CurrentStatus { get; private set; }

        public DoctorInfo()
        {
            InitializeComponent();
            // Starts as Online until SetDoctorStatus is called.
            CurrentStatus = DoctorStatus.Online;
            StatusMenu.ItemSelectedEvent += OnStatusSelected;
        }

        public void SetDoctorInfo(Doctor doctor)
        {
            if (doctor == null)
            {
                return;
            }
            DoctorName.Text = doctor.fullName;
            DoctorTitle.Text = doctor.title;
            try
            {
                if (!string.IsNullOrEmpty(doctor.avatar))
                {
                    // avatar must be an absolute URI; a relative or malformed value throws, is
                    // logged, and the previous image stays.
                    Avatar.Source = new BitmapImage(new Uri(doctor.avatar, UriKind.Absolute));
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog("DoctorInfo 头像加载失败：" + ex.Message);
            }
        }

        public void SetDoctorCollectInfo(CollectInfoVo info)
        {
            if (info == null)
            {
                return;
            }
            CollectInfo.Text = string.Format("评分 {0}  服务 {1}  关注 {2}", info.grade, info.busiCount, info.focusCount);
        }

        public void SetDoctorStatus(DoctorStatus status)
        {
            CurrentStatus = status;
            // A value not matched below still updates CurrentStatus but leaves the button text
            // unchanged.
            switch (status)
            {
                case DoctorStatus.Online:
                    BtnStatus.Content = "在线";
                    break;
                case DoctorStatus.Pause:
                    BtnStatus.Content = "暂离";
                    break;
                case DoctorStatus.Offiline:
                    BtnStatus.Content = "离线";
                    break;
            }
        }

        private void BtnStatus_Click(object sender, RoutedEventArgs e)
        {
            StatusPopup.IsOpen = true;
        }

        /// <summary>
        /// 1 上线(暂离时恢复服务，离线时重新签入)，2 暂离
        /// </summary>
        private void OnStatusSelected(object sender, MenuItemSelectArgs args)
        {
            StatusPopup.IsOpen = false;
            // Type 1 resumes from Pause, goes Back from Offline, and does nothing when already
            // Online; type 2 pauses only from Online; other types are ignored. CurrentStatus is
            // not changed here, only when SetDoctorStatus is called later.
            if (args.type == 1)
            {
                if (CurrentStatus == DoctorStatus.Pause)
                {
                    Business.GetInstance().Resume(this);
                }
                else if (CurrentStatus == DoctorStatus.Offiline)
                {
                    Business.GetInstance().Back(this);
                }
            }
            else if (args.type == 2 && CurrentStatus == DoctorStatus.Online)
            {
                Business.GetInstance().Pause(this);
            }
        }
    }
}
