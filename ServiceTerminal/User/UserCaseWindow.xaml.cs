/*
 * A full-screen window for reviewing one user case. ShowCaseInfo loads the case fields, an avatar
 * cropped to a 72x72 square and the first case picture; the previous and next buttons page through
 * casePicList using picIdx. The two checkboxes work as a single exclusive choice that sets status,
 * and the remark box is mirrored into tempRemark. Save sends the id, status and remark through
 * Business with this window as the receiver and disables its buttons. ShowConfirmResult re-enables
 * them and, on success, writes status and remark back into the UserCaseVo, invokes the confirm
 * callback and hides the window, whose state ShowCaseInfo resets for the next case.
 */
using BusinessModule;
using BusinessModule.WebService;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WorkStation.UI.User
{
    /// <summary>
    /// Interaction logic for UserCaseWindow.xaml
    /// </summary>
    public partial class UserCaseWindow : Window
    {
        /// <summary>
        /// Signature used to post SetClip to the dispatcher from the avatar download event.
        /// </summary>
        public delegate void SetClipEvent(double Width, double Height);
        
        private UserCaseVo userCase;
        private Action<int> confirmCallback;
        /// <summary>
        /// Review choice. It stays 0 until a checkbox is ticked, and Save refuses to send while it
        /// is 0.
        /// </summary>
        private int status = 0;
        /// <summary>
        /// Remark as typed, kept in step by tbRemark_TextChanged and written into userCase only
        /// after a successful save.
        /// </summary>
        private string tempRemark = "";
        /// <summary>
        /// Index in casePicList of the picture on screen, used by paging and by the full-size
        /// viewer.
        /// </summary>
        private int picIdx = 0;
        
        private BitmapImage caseBitmap;
        /// <summary>
        /// Avatar image, kept in a field so its DownloadCompleted handler can be detached when
        /// another case is shown.
        /// </summary>
        private BitmapImage bitmap;

        public UserCaseWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示病历
        /// </summary>
        /// <param name="userCase"></param>
        public void ShowCaseInfo(UserCaseVo userCase, Action<int> confirmCallback)
        {
            try
            {
                this.userCase = userCase;
                this.confirmCallback = confirmCallback;
                //病例图片为空则不显示按钮
                picIdx = 0;
                this.tbName.Text = string.IsNullOrEmpty(userCase.patientName) ? "PC端用户" : userCase.patientName;
                this.tbSex.Text = Business.GetInstance().GetSexStr(userCase.sex.ToString());
                this.tbSympton.Text = userCase.caseName;
                this.tbSympton.ToolTip = userCase.caseName;
                this.tbAge.Text = Business.GetInstance().GetAgeFromBirth(userCase.birthDate);
                this.tbRemark.Text = userCase.remark;
                // Seeding these means that saving without edits resends the case's current remark
                // and status.
                tempRemark = userCase.remark;
                status = userCase.status;
                //加载头像
                Avatar.Source = null;
                // Detaching from the previous case's avatar stops a late download from cropping
                // the old image into this case's view.
                if (bitmap != null)
                {
                    bitmap.DownloadCompleted -= bitmap_DownloadCompleted;
                }
                if (!string.IsNullOrEmpty(userCase.headImgUrl))
                {
                    bitmap = new BitmapImage();
                    bitmap.DownloadCompleted += bitmap_DownloadCompleted;
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(userCase.headImgUrl, UriKind.Absolute);
                    bitmap.EndInit();
                    // When no download is pending, the completion handler will not fire, so the
                    // crop runs now.
                    if (!bitmap.IsDownloading)
                    {
                        SetClip(bitmap.Width, bitmap.Height);
                    }
                }
                //加载病例 病例状态 0 未审核 1有效病历 2无效病历
                if (userCase.status == 0)
                {
                    cbValid.IsChecked = false;
                    cbUnValid.IsChecked = false;
                }
                else if (userCase.status == 1)
                {
                    cbValid.IsChecked = true;
                    cbUnValid.IsChecked = false;
                }
                else if (userCase.status == 2)
                {
                    cbValid.IsChecked = false;
                    cbUnValid.IsChecked = true;
                }
                // Only the first picture is loaded here; the others are loaded when the user pages
                // to them.
                if (userCase.casePicList != null && userCase.casePicList.Count > 0)
                {
                    caseBitmap = new BitmapImage();
                    caseBitmap.BeginInit();
                    caseBitmap.UriSource = new Uri(userCase.casePicList[0].picUrl);
                    caseBitmap.EndInit();
                    this.imgPic.Source = caseBitmap;
                }
                else
                {
                    this.imgPic.Source = null;
                }
                // Paging always restarts at the first picture, so Previous is hidden and Next
                // shows only when there are at least two pictures.
                this.btnPrevPage.Visibility = Visibility.Hidden;
                if (userCase.casePicList == null || userCase.casePicList.Count <= 1)
                {
                    this.btnNextPage.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.btnNextPage.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 头像加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void bitmap_DownloadCompleted(object sender, object data)
        {
            // Posts the crop through BeginInvoke so it runs on the window's thread; SetClip reads
            // the pixel size from the bitmap field.
            this.Dispatcher.BeginInvoke(new SetClipEvent(SetClip), bitmap.Width, bitmap.Height);
        }

        private void SetClip(double Width, double Height)
        {
            try
            {
                // Scales the shorter side to 72 pixels and crops the centred 72x72 square. For
                // example, a 100x200 portrait gives scale 0.72, a 72x144 image, and a crop that
                // starts at y=36.
                if (bitmap.PixelHeight >= bitmap.PixelWidth)
                {
                    double scale = 72.0 / bitmap.PixelWidth;
                    TransformedBitmap tb = new TransformedBitmap(bitmap, new ScaleTransform(scale, scale));
                    CroppedBitmap cb = new CroppedBitmap(tb, new Int32Rect(0, tb.PixelHeight / 2 - 36, 72, 72));
                    Avatar.Source = cb;
                }
                else
                {
                    // Landscape example: a 300x150 image gives scale 0.48, a 144x72 image, and a
                    // crop that starts at x=36.
                    double scale = 72.0 / bitmap.PixelHeight;
                    TransformedBitmap tb = new TransformedBitmap(bitmap, new ScaleTransform(scale, scale));
                    CroppedBitmap cb = new CroppedBitmap(tb, new Int32Rect(tb.PixelWidth / 2 - 36, 0, 72, 72));
                    Avatar.Source = cb;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 上一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The index is decremented before loading; Previous is visible only while picIdx
                // is above 0.
                picIdx--;
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(userCase.casePicList[picIdx].picUrl);
                bitmap.EndInit();
                this.imgPic.Source = bitmap;
                if (picIdx == 0)
                {
                    this.btnPrevPage.Visibility = Visibility.Hidden;
                }
                // Stepping back from the last picture makes Next visible again.
                if (picIdx < userCase.casePicList.Count - 1)
                {
                    this.btnNextPage.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The index is incremented before loading; Next is visible only while a later
                // picture exists.
                picIdx++;
                caseBitmap = new BitmapImage();
                caseBitmap.BeginInit();
                caseBitmap.UriSource = new Uri(userCase.casePicList[picIdx].picUrl);
                caseBitmap.EndInit();
                this.imgPic.Source = caseBitmap;
                // At the last index Next hides; with three pictures, for example, it hides when
                // picIdx reaches 2.
                if (picIdx == userCase.casePicList.Count - 1)
                {
                    this.btnNextPage.Visibility = Visibility.Hidden;
                }
                if (picIdx > 0)
                {
                    this.btnPrevPage.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        private void imgPic_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the picture at picIdx, the one currently shown, in the image viewer; with no
            // pictures nothing happens.
            if(userCase?.casePicList != null)
            {
                if (userCase?.casePicList.Count > 0)
                {
                    Controler.GetInstance().LoadImageViewWindow(userCase.casePicList[this.picIdx].picUrl, true, this);
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Places the window at the top-left corner and sizes it to the system work area,
                // the screen minus the taskbar.
                this.Left = 0;
                this.Top = 0;
                Rect area = SystemParameters.WorkArea;
                this.Width = area.Width;
                this.Height = area.Height;
            }
            catch
            {
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hides the window without closing it, so the instance and its fields stay alive until
            // the next ShowCaseInfo.
            this.Hide();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //确认
            if (this.status == 0)
            {
                // A choice is required: with status 0 only a notice is shown and nothing is sent.
                Controler.GetInstance().ShowNotice("请选择有效性后再保存", 1.5);
                return;
            }
            // The window is passed as the receiver of the result. The buttons are disabled to
            // block a second save while the request is pending, and ShowConfirmResult enables them
            // again.
            Business.GetInstance().ConfirmPcUserCasePic(userCase.id, this.status, tempRemark, this);
            this.btnSave.IsEnabled = false;
            this.btnCancel.IsEnabled = false;
        }

        private void cbValid_Click(object sender, RoutedEventArgs e)
        {
            // Ticking Valid clears Invalid; unticking it leaves neither ticked, so status goes
            // back to 0.
            if (this.cbValid.IsChecked.Value)
            {
                this.cbUnValid.IsChecked = false;
                status = 1;
            }
            else
            {
                this.status = 0;
            }
        }

        private void cbUnValid_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors cbValid_Click, using status 2.
            if (this.cbUnValid.IsChecked.Value)
            {
                this.cbValid.IsChecked = false;
                this.status = 2;
            }
            else
            {
                this.status = 0;
            }
        }

        /// <summary>
        /// Save result, posted to the dispatcher because it changes controls. On success the
        /// UserCaseVo takes the new status and remark before the callback fires, so a callback that
        /// re-reads the case sees the saved values; on failure error.Message is shown and the
        /// window stays open.
        /// </summary>
        public void ShowConfirmResult(bool result, Exception error, int status)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.btnSave.IsEnabled = true;
                this.btnCancel.IsEnabled = true;
                if (result)
                {
                    userCase.status = status;
                    userCase.remark = tempRemark;
                    confirmCallback?.Invoke(status);
                    Controler.GetInstance().ShowNotice("保存成功", 1.5);
                    this.Hide();
                }
                else
                {
                    Controler.GetInstance().ShowError(error.Message,1.5);
                }
            }));
        }

        private void tbRemark_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps tempRemark current so that Save sends what is typed.
            tempRemark = this.tbRemark.Text;
        }
    }
}
