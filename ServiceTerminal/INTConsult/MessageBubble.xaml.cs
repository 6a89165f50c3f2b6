/*
 * Draws one consultation chat message as a bubble, on the patient side (type 0, aligned left) or
 * the doctor side (type 1, aligned right). SetMessage must run before any Show method and before
 * the control loads, because both read type. Loaded then builds the right-click menu, picks the
 * visible grid and loads the avatar. The menu reports copy (0) or withdraw (1) through a callback:
 * copy puts text-box text on the clipboard, and withdraw raises OnDeleteMessage. Failed image
 * downloads are retried through a dispatcher timer, and the doctor avatar is scaled and
 * center-cropped to 48×48.
 */
using static BusinessModule.WebService.INTConsultWebService;
using Common.Tools;
using RALTEVEX.Domain;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.IO;
using RALTEVEX.Domain.Common;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// MessageBubble.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBubble : UserControl
    {
        /// <summary>
        /// Set only by SetMessage. It is read by Loaded and by every Show method to choose between
        /// UserArea and DoctorArea.
        /// </summary>
        private int type; //0是Patient, 1是Doctor
        /// <summary>
        /// Raised with Message when the withdraw item is chosen. If it is left null, choosing
        /// withdraw does nothing.
        /// </summary>
        public Action<INTMessage> OnDeleteMessage;
        public INTMessage Message
        {
            get { return message; }
            set { message = value; }
        }
        /// <summary>
        /// Must be set before Loaded. Null leaves the patient avatar as defined in XAML.
        /// </summary>
        public string userAvatar;
        /// <summary>
        /// These two fields hold ShowImage's arguments so that PictureFailed can call it again with
        /// the same values.
        /// </summary>
        private string imageUrl = "";
        private string messageTime = "";
        /// <summary>
        /// The doctor avatar source, shared by Loaded, bi_DownloadCompleted and SetClip.
        /// </summary>
        private BitmapImage bi;

        /// <summary>
        /// Created in Loaded. Until then, the right-click handler does nothing.
        /// </summary>
        private MessageBubblePopMenu popMenu;
        private INTMessage message;
        /// <summary>
        /// Together with hasPic and hasWithdraw, these flags decide in the right-click handler
        /// whether the menu opens at all.
        /// </summary>
        private bool hasText;
        private bool hasPic;
        private bool hasWithdraw; //能否撤回的标志位
        public MessageBubble()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only stores the values. The layout is applied later by Loaded and by the Show methods.
        /// </summary>
        public void SetMessage(int type, INTMessage message)
        {
            this.type = type;
            this.message = message;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Menu ids come from the Tag of the clicked label in MessageBubblePopMenu: 0 copies
            // and 1 withdraws.
            popMenu = new MessageBubblePopMenu(menuId =>
            {
                try
                {
                    switch (menuId)
                    {
                        case 0: //复制文本
                            var text = "";
                            if (type == 0)
                            {
                                // Copies the selection if there is one, otherwise the whole text.
                                // If the first child is not a TextBox, such as an image, the cast
                                // yields null, the exception is swallowed, and nothing is copied.
                                text = (UserArea.Children[0] as TextBox).SelectedText.Length > 0
                                    ? (UserArea.Children[0] as TextBox).SelectedText
                                    : (UserArea.Children[0] as TextBox).Text;
                            }
                            else
                            {
                                text = (DoctorArea.Children[0] as TextBox).SelectedText.Length > 0
                                    ? (DoctorArea.Children[0] as TextBox).SelectedText
                                    : (DoctorArea.Children[0] as TextBox).Text;
                            }

                            Clipboard.SetText(text);
                            break;
                        case 1: //撤回文本
                            if (OnDeleteMessage != null)
                            {
                                OnDeleteMessage(Message);
                            }

                            break;
                    }
                }
                catch
                {
                }
            });
            if (UserArea.Children.Count > 0)
            {
                hasText = type == 0 ? UserArea.Children[0] is TextBox : DoctorArea.Children[0] is TextBox;
            }
            // hasText looks at children already added by a Show method, so content must be shown
            // before the control loads. If the flag is false, the copy item is removed and the
            // menu shrinks.
            if (!hasText)
            {
                popMenu.DisableCopyText();
            }
            // Only doctor bubbles offer withdraw.
            this.hasWithdraw = this.type == 1;
            if (!this.hasWithdraw)
            {
                popMenu.DisableWithdraw();
            }

            if (type == 1) //如果是医生
            {
                DoctorGrid.Visibility = Visibility.Visible;
                UserGrid.Visibility = Visibility.Hidden;
                this.HorizontalAlignment = HorizontalAlignment.Right;
                try
                {
                    // The avatar URI comes from DoctorDmn.Instance.avatar. While it is
                    // downloading, SetClip runs from bi_DownloadCompleted; if the image is already
                    // available, SetClip is queued on the dispatcher right away.
                    bi = new BitmapImage();
                    bi.DownloadCompleted += bi_DownloadCompleted;
                    bi.BeginInit();
                    bi.UriSource = new Uri(DoctorDmn.Instance.avatar);
                    bi.EndInit();
                    if (!bi.IsDownloading)
                    {
                        // Width and Height are passed along, but SetClip ignores them and reads
                        // the pixel size from bi.
                        this.Dispatcher.BeginInvoke((Delegate)new SetClipEvent(SetClip), bi.Width, bi.Height);
                    }
                }
                catch{}
            }
            else
            {
                this.HorizontalAlignment = HorizontalAlignment.Left;
                try
                {
                    // The patient avatar is shown uncropped. It is assigned now if it is not
                    // downloading, otherwise in ubi_DownloadCompleted.
                    if (userAvatar != null)
                    {
                        BitmapImage ubi = new BitmapImage();
                        ubi.DownloadCompleted += ubi_DownloadCompleted;
                        ubi.BeginInit();
                        ubi.UriSource = new Uri(userAvatar);
                        ubi.EndInit();
                        if (!ubi.IsDownloading)
                        {
                            this.Avatar.Source = ubi;
                        }
                    }
                }
                catch{}
            }
        }

        /// <summary>
        /// Encodes the current img as JPEG into savePath, overwriting any existing file. On failure
        /// it returns false and shows the error through Controler. img is only set by ShowImage, so
        /// before that call the cast fails.
        /// </summary>
        private bool SavePicToFile(string savePath)
        {
            try
            {
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(
                    BitmapFrame.Create(
                        (BitmapSource)img.Source));
                var stream2 = new FileStream(savePath, FileMode.Create);
                encoder.Save(stream2);
                stream2.Flush();
                stream2.Close();
                return true;
            }
            catch (System.Exception ex)
            {
                Controler.GetInstance().ShowError(ex.Message, 1.5);
                return false;
            }
        }

        private void ubi_DownloadCompleted(object sender, EventArgs e)
        {
            Avatar.Source = sender as BitmapImage;
        }

        private void bi_DownloadCompleted(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke((Delegate)new SetClipEvent(SetClip), bi.Width, bi.Height);
        }

        /// <summary>
        /// Scales the avatar so its shorter side is 48 px, then crops the centered 48×48 square.
        /// Example: a 96×200 image scales by 0.5 to 48×100, and the crop starts at y = 100/2 − 24 =
        /// 26. Any exception leaves DocAvatar unchanged.
        /// </summary>
        private void SetClip(double Width, double Height)
        {
            try
            {
                if (bi.PixelHeight >= bi.PixelWidth)
                {
                    double ratio1 = 48 / (double)bi.PixelWidth;
                    TransformedBitmap tb = new TransformedBitmap(bi, new ScaleTransform(ratio1, ratio1));
                    CroppedBitmap cb = new CroppedBitmap(tb, new Int32Rect(0, tb.PixelHeight / 2 - 24, 48, 48));
                    DocAvatar.Source = cb;
                }
                else
                {
                    double ratio1 = 48 / (double)bi.PixelHeight;
                    TransformedBitmap tb = new TransformedBitmap(bi, new ScaleTransform(ratio1, ratio1));
                    CroppedBitmap cb = new CroppedBitmap(tb, new Int32Rect(tb.PixelWidth / 2 - 24, 0, 48, 48));
                    DocAvatar.Source = cb;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends a read-only, borderless, wrapping TextBox without clearing the area. Patient
        /// text gets a light grey background and doctor text a light blue one.
        /// </summary>
        public void ShowTextMessage(string textMessage,string messageTime)
        {
            try
            {
                TextBox tb = new TextBox();
                tb.VerticalContentAlignment = VerticalAlignment.Center;
                tb.MinHeight = 40;
                tb.Text = textMessage;
                tb.IsReadOnly = true;
                tb.TextWrapping = TextWrapping.Wrap;
                tb.ContextMenu = null;
                tb.BorderThickness = new Thickness(0);
                if (type == 0)
                {
                    tb.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                    UserArea.Children.Add(tb);
                }
                else
                {
                    tb.Background = new SolidColorBrush(Color.FromRgb(178, 210, 242));
                    DoctorArea.Children.Add(tb);
                }
            }
            catch{}
        }

        /// <summary>
        /// Same as ShowTextMessage but with a caller-chosen colour. On the patient side it also
        /// recolours the bubble's polygon and border to match.
        /// </summary>
        public void ShowTextMessageLeft(string textMessage, System.Windows.Media.Color color)
        {
            try
            {
                TextBox tb = new TextBox();
                tb.VerticalContentAlignment = VerticalAlignment.Center;
                tb.MinHeight = 40;
                tb.Text = textMessage;
                tb.IsReadOnly = true;
                tb.TextWrapping = TextWrapping.Wrap;
                tb.ContextMenu = null;
                tb.BorderThickness = new Thickness(0);
                if (type == 0)
                {
                    UserPolygon.Stroke = new SolidColorBrush(color);
                    UserPolygon.Fill = new SolidColorBrush(color);
                    UserBorder.Background = new SolidColorBrush(color);
                    tb.Background = new SolidColorBrush(color);
                    UserArea.Children.Add(tb);
                }
                else
                {
                    tb.Background = new SolidColorBrush(color);
                    DoctorArea.Children.Add(tb);
                }
            }
            catch { }
        }

        public void ShowImage(string imageUrl,string messageTime)
        {
            try
            {
                this.messageTime = messageTime;
                // The field keeps the URL as passed, before the "group" expansion below, so a
                // retry through PictureFailed expands it again.
                this.imageUrl = imageUrl;

                if (imageUrl.Substring(0, 5) == "group")
                {
                    var ipAddr = ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerAddr");
                    var port = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "DownloadPort"));
                    //拼接URL
                    imageUrl = string.Format("http://{0}:{1}/{2}", ipAddr, port, imageUrl);
                }
                // Each call, including each retry, creates a new BitmapImage and Image and
                // replaces the area's content.
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(imageUrl, UriKind.Absolute);
                // The failure handler is attached before EndInit, which starts the load.
                bitmap.DownloadFailed += bitmap_DownloadFaild;
                bitmap.EndInit();
                img = new Image();
                img.Margin = new Thickness(5);
                img.Height = 120;
                img.Stretch = Stretch.Uniform;
                img.Source = bitmap;
                // Tag holds the expanded URL for the double-click viewer.
                img.Tag = imageUrl;
                img.MouseDown += Img_MouseDown;
                if (type == 0)
                {
                    UserArea.Children.Clear();
                    UserArea.Children.Add(img);
                }
                else
                {
                    DoctorArea.Children.Clear();
                    DoctorArea.Children.Add(img);
                }
            }
            catch
            {

            }
        }
        private BitmapImage bitmap;
        /// <summary>
        /// Counts retries for this bubble across all ShowImage calls and is never reset.
        /// </summary>
        private int tryCount = 0;

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount < 2)
            {
                return;
            }

            try
            {
                var imageUrl = (sender as Image).Tag as string;
                // Removes any "?type=1" suffix so the viewer gets the full image URL.
                imageUrl = imageUrl.Replace("?type=1", "");
                Controler.GetInstance().LoadImageViewWindow(imageUrl, false);
            }
            catch
            {
            }
        }

        private void bitmap_DownloadFaild(object sender, object data)
        {
            // Queues PictureFailed on the dispatcher instead of retrying inside the failure event.
            this.Dispatcher.BeginInvoke((Delegate)new PictureCompleteEvent(PictureFailed));
        }

        public delegate void PictureCompleteEvent();
        public delegate void SetClipEvent(double Width, double Height);
        private Image img;

        /// <summary>
        /// Up to three retries. Each waits one second on a dispatcher timer, so the UI thread is
        /// not blocked. imageUrl is already the expanded URL, so the "group" prefix is not applied
        /// again.
        /// </summary>
        private void PictureFailed()
        {
            if (tryCount < 3)
            {
                // Each failure gets its own timer, which stops itself on the first tick so that
                // ShowImage runs once per timer.
                var retryTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                retryTimer.Tick += (s, args) =>
                {
                    retryTimer.Stop();
                    this.ShowImage(imageUrl, messageTime);
                };
                retryTimer.Start();
                UserLog.GetLog().WriteLog("加载图片失败，重新加载第" + (tryCount + 1) + "次");
                // The counter is raised when the retry is scheduled, not when it runs. Values 0, 1
                // and 2 schedule retries 1 to 3, and a fourth failure does nothing, not even a log
                // entry.
                tryCount++;
            }
        }

        /// <summary>
        /// Replaces UserArea's content whatever the type. The handler is subscribed to replyEvent
        /// before ShowEval runs.
        /// </summary>
        public void ShowINTEvaluation(long busiId, int grade, string content, INTQuestion question, EventHandler handler)
        {
            try
            {
                var intConsultEval = new INTConsultEval();
                intConsultEval.replyEvent += handler;

                UserArea.Children.Clear();
                UserArea.Children.Add(intConsultEval);

                intConsultEval.ShowEval(busiId, grade, content, question);
            }
            catch
            {
            }
        }

        public void DisableEval()
        {
            try
            {
                // Only the first INTConsultEval found in UserArea is disabled.
                foreach (var item in UserArea.Children)
                {
                    if (item is INTConsultEval)
                    {
                        (item as INTConsultEval).DisableEval();
                        break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 显式用户控件
        /// </summary>
        /// <param name="control"></param>
        public void ShowUserControl(UserControl control, string messageTime)
        {
            try
            {
                // Unlike ShowTextMessage, this replaces the area's content instead of appending to
                // it.
                control.Margin = new Thickness(5);
                if (type == 0)
                {
                    UserArea.Children.Clear();
                    UserArea.Children.Add(control);
                }
                else
                {
                    DoctorArea.Children.Clear();
                    DoctorArea.Children.Add(control);
                }
            }
            catch
            {
            }
        }

        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (popMenu != null)
            {
                // The menu opens only after Loaded has built it, and only if at least one flag
                // allows an item.
                if (this.hasText || this.hasPic || this.hasWithdraw) //判断是否弹出复制的菜单
                {
                    // The cursor position relative to the clicked element is converted to screen
                    // coordinates, because the menu is a separate Window placed by Left and Top.
                    var point = (e.Source as FrameworkElement).PointToScreen(
                        Mouse.GetPosition(e.Source as FrameworkElement));
                    popMenu.Left = point.X;
                    popMenu.Top = point.Y;
                    popMenu.Show();
                }
            }
        }
    }
}
