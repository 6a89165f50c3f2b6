/*
 * Renders one consultation or appointment record as a row: on load it fills text fields from the
 * ApptOrder, turns numeric codes into status labels and decides which action buttons to show. Its
 * buttons start requests on the shared Business instance, passing the control itself, and the
 * public OnPayResult and ShowCallUserResult update the buttons once an outcome is reported. The
 * avatar is loaded from a URI and, when it arrives by download, is scaled and cropped to a 32 by
 * 32 square on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.Consult
{
    public partial class ApptConsultItem : UserControl
    {
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();
        /// <summary>
        /// Set once in the constructor and read by every handler; when null the Loaded handler
        /// fills nothing.
        /// </summary>
        private ApptOrder appt;

        public ApptConsultItem(ApptOrder appt)
        {
            InitializeComponent();
            this.appt = appt;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (appt != null)
            {
                OrderTime.Text = appt.orderTime;
                ApptTime.Text = appt.startTime + "\n" + appt.endTime;
                // For sourceType 0 a non-empty sourceName replaces the person details and the
                // avatar column, and the label is widened across columns 2 and 3; with no
                // sourceName and no name, sex or age, UserTextInfo is left unchanged.
                if (appt.sourceType == 0)
                {
                    if (!string.IsNullOrEmpty(appt.sourceName))
                    {
                        AvatarGrid.Visibility = Visibility.Collapsed;
                        Grid.SetColumn(lbUserText, 2);
                        Grid.SetColumnSpan(lbUserText, 2);
                        UserTextInfo.Text = appt.sourceName;
                    }
                    else if (!string.IsNullOrEmpty(appt.userName) || !string.IsNullOrEmpty(appt.sex) || !string.IsNullOrEmpty(appt.age))
                    {
                        // Joins the formatted name, sex and age with full-width commas; sex goes
                        // through GetSexStr before formatting.
                        UserTextInfo.Text = business.FormatParam(appt.userName, RALTEVEX.Domain.Common.ParamType.Name) + "，" + business.FormatParam(business.GetSexStr(appt.sex), RALTEVEX.Domain.Common.ParamType.Sex) + "，" + business.FormatParam(appt.age, RALTEVEX.Domain.Common.ParamType.Age);
                    }
                }
                else
                {
                    UserTextInfo.Text = business.FormatParam(appt.userName, RALTEVEX.Domain.Common.ParamType.Name) + "，" + business.FormatParam(business.GetSexStr(appt.sex), RALTEVEX.Domain.Common.ParamType.Sex) + "，" + business.FormatParam(appt.age, RALTEVEX.Domain.Common.ParamType.Age);
                }
                PhoneNum.Text = appt.phone;
                Amount.Text = appt.orderPrice.ToString();
                // A zero apptId marks a record without an appointment: it shows the pay status
                // instead, hides Payback and collapses column 1 of MainGrid.
                if (appt.apptId != 0)
                {
                    Status.Text = GetApttStatus(appt.apptStatus);
                    // Pay codes 4 and 5 both show Payback; only 5 changes its text, so 4 keeps its
                    // existing content.
                    if (appt.payStatus == 4)
                    {
                        Payback.Visibility = Visibility.Visible;
                    }
                    else if (appt.payStatus == 5)
                    {
                        Payback.Visibility = Visibility.Visible;
                        Payback.Content = "已退款";
                    }
                }
                else
                {
                    Status.Text = GetPayStatus(appt.payStatus);
                    Payback.Visibility = Visibility.Collapsed;
                    MainGrid.ColumnDefinitions[1].Width = new GridLength(0);
                }
                CallTimes.Text = appt.callNum.ToString();
                ShowAvatar(appt.userAvatar);

                //预约消息,并且预约状态未取消，预约未完成
                if (appt.sourceType == 1 && appt.apptId != 0)
                {
                    if (appt.apptStatus == 0 || appt.apptStatus == 1)
                    {
                        // Pay codes 3, 4 and 5 are the completed and refund states in
                        // GetPayStatus, so the call button appears e.g. for apptStatus 1 with
                        // payStatus 2 but not with payStatus 4.
                        if (appt.payStatus != 3 && appt.payStatus != 4 && appt.payStatus != 5)
                        {
                            BtnCallUser.Visibility = Visibility.Visible;
                        }
                    }
                }
                //已支付，未确认
                if (appt.apptId != 0 && appt.payStatus == 2 && appt.apptStatus == 1 )
                {
                    BtnCofirmPay.Visibility = Visibility.Visible;
                }
            }
        }

        private string GetApttStatus(int status)
        {
            // Codes outside 0–2 give an empty string, so the status cell goes blank.
            string result = "";
            switch (status)
            {
                case 0:
                    result = "预约成功";
                    break;
                case 1:
                    result = "已咨询";
                    break;
                case 2:
                    result = "已取消";
                    break;
            }
            return result;
        }

        private string GetPayStatus(int status)
        {
            // Codes outside 0–5 likewise give an empty label.
            string result = "";
            switch (status)
            {
                case 0:
                    result = "未知";
                    break;
                case 1:
                    result = "未支付";
                    break;
                case 2:
                    result = "已支付";
                    break;
                case 3:
                    result = "已完成";
                    break;
                case 4:
                    result = "退款中";
                    break;
                case 5:
                    result = "已退款";
                    break;
            }
            return result;
        }

        private void BtnCofirmPay_Click(object sender, RoutedEventArgs e)
        {
            if (Controler.GetInstance().ShowChoice("确定要扣费吗？"))
            {
                business.WebConfirmPay(0, appt.ticketId, 0, 1, appt.sourceType, appt.code, this);
                // Disabled right away so a second click cannot send another request; OnPayResult
                // enables it again on failure.
                BtnCofirmPay.IsEnabled = false;
            }
        }

        public void OnPayResult(bool result, Exception error)
        {
            if (result)
            {
                // Hidden rather than Collapsed, so the row keeps its layout space.
                BtnCofirmPay.Visibility = Visibility.Hidden;
                return;
            }
            Controler.GetInstance().ShowError(error.Message);
            BtnCofirmPay.IsEnabled = true;
        }

        private void BtnCallUser_Click(object sender, RoutedEventArgs e)
        {
            //咨询中，
            if (business.IsInBusiness() || business.IsWaitToEnd() || business.IsAssign())
            {
                Controler.GetInstance().ShowNotice("业务中不能呼叫用户");
                return;
            }
            if (business.IsWaitPause() || business.IsPause())
            {
                Controler.GetInstance().ShowNotice("暂离中不能呼叫用户");
                return;
            }

            if (appt != null)
            {
                // Source type 2 is sent for records without an appointment (apptId 0) and 3 for
                // appointments.
                int sourceType = appt.apptId == 0 ? 2 : 3;
                business.WebPushUserMessage(appt.phone, appt.userId, appt.ticketId, appt.apptId, sourceType, this);
            }
            // Hidden before any result, so ShowCallUserResult shows it again on failure; with a
            // null appt no request is made and the button just disappears.
            BtnCallUser.Visibility = Visibility.Collapsed;
        }

        public void ShowCallUserResult(bool result, Exception error)
        {
            if (result)
            {
                // Records the ticket and appointment ids on Business before the chat control is
                // opened for this record.
                if (appt != null)
                    business.SetPayId(appt.ticketId, appt.apptId);
                Controler.GetInstance().LoadChatControl(appt);
            }
            else
            {
                Controler.GetInstance().ShowError(error.Message);
                BtnCallUser.Visibility = Visibility.Visible;
            }
        }
        #region 头像
        /// <summary>
        /// Kept in a field because the download handler and SetClip read it later; each ShowAvatar
        /// call replaces it.
        /// </summary>
        BitmapImage bitmap;
        /// <summary>
        /// 显示用户头像
        /// </summary>
        /// <param name="uri">地址</param>
        private void ShowAvatar(string uri, int type = 0)
        {
            try
            {
                bitmap = new BitmapImage();
                bitmap.DownloadCompleted += new EventHandler(bitmap_DownloadProgress);
                bitmap.BeginInit();
                // A null, empty or relative URI throws here; the empty catch swallows it and this
                // method never sets Avatar.
                bitmap.UriSource = new Uri(uri, UriKind.Absolute);   
                bitmap.EndInit();
                // An image that is not downloading is shown uncropped, since only the
                // DownloadCompleted handler starts the crop.
                if (!bitmap.IsDownloading)
                {
                    Avatar.Source = bitmap;
                }
            }
            catch { }
        }

        /// <summary>
        /// Hooked to DownloadCompleted; it queues SetClip on the control's Dispatcher so Avatar is
        /// changed on the UI thread.
        /// </summary>
        private void bitmap_DownloadProgress(object sender, object data)
        {
            var d = this.Dispatcher.BeginInvoke(new SetClipEvent(SetClip), bitmap.Width, bitmap.Height);
        }

        public delegate void SetClipEvent(double Width, double Height);

        /// <summary>
        /// Scales the shorter side to 32 pixels and crops the centre 32 by 32 square; any failure
        /// leaves Avatar as it was.
        /// </summary>
        private void SetClip(double Width, double Height)
        {
            try
            {
                if (bitmap.PixelHeight >= bitmap.PixelWidth)
                {
                    // Portrait or square: e.g. 64×128 scales by 0.5 to 32×64, and the crop starts
                    // at y = 64/2 − 16 = 16.
                    double scale = 32.0 / bitmap.PixelWidth;
                    TransformedBitmap tb = new TransformedBitmap(bitmap, new ScaleTransform(scale, scale));
                    CroppedBitmap cropedBitmap = new CroppedBitmap(tb, new Int32Rect(0, tb.PixelHeight / 2 - 16, 32, 32));
                    Avatar.Source = cropedBitmap;
                }
                else
                {
                    // Landscape: e.g. 200×100 scales by 0.32 to 64×32, and the crop starts at x =
                    // 64/2 − 16 = 16.
                    double scale = 32.0 / bitmap.PixelHeight;
                    TransformedBitmap tb = new TransformedBitmap(bitmap, new ScaleTransform(scale, scale));
                    CroppedBitmap cropedBitmap = new CroppedBitmap(tb, new Int32Rect(tb.PixelWidth / 2 - 16, 0, 32, 32));
                    Avatar.Source = cropedBitmap;
                }
            }
            catch
            { }
        }
        #endregion
        #region 点击用户信息
        private void Avatar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (appt != null)
            {
                // Clicking the avatar opens the fans info view for this record.
                Controler.GetInstance().LoadFansInfoControl(appt);
            }
        }
        #endregion
    }
}
