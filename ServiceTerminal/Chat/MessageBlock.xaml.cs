/*
 * Renders one chat message of one of several kinds into the Message panel: text, a clickable
 * prescription link, an image with progress and retry, drug recommendations, evaluations,
 * measurement or case details, and electronic prescription review. For images, ShowImage
 * normalizes the address, starts an asynchronous BitmapImage load, and the load events go through
 * the Dispatcher to PictureCompelete, which may add pass/reject buttons, or to PictureFailed,
 * which schedules another ShowImage. The buttons lead to Confrim_Click or Refuse_Click. These
 * confirm, save the shown image under TempPcPres, run identity checks chosen by login type and
 * send AuthPicture. ShowPictureConfirmed later reports the result and swaps in the returned image.
 * The img, picId, imageUrl and operate fields carry state between these steps, so ShowImage must
 * have run before any review handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Drawing.Imaging;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using RALTEVEX.Domain;
using RALTEVEX.ExtDpd.SDK;
using Common;
using Common.Tools;
using System.IO;
using BusinessModule;
using RALTEVEX.Domain.Common;
using BusinessModule.WebService;
using System.Collections.Generic;
using RALTEVEX.Domain.WebService;
using WorkStation.UI.Common;

namespace WorkStation.UI.Chat
{
    public partial class MessageBlock : UserControl
    {
        /// <summary>
        /// Holds the most recent reason label added by ShowReason; each call with a non-empty
        /// reason adds a new one.
        /// </summary>
        private Label lbReason;
        public delegate void PictureProgressEvent(int progress);
        /// <summary>
        /// Used as the parameterless delegate type for BeginInvoke by both the success and the
        /// failure handlers of the image load.
        /// </summary>
        public delegate void PictureCompleteEvent();

        private int mMessageType;   // 0 聊天   1 系统  2 错误
        /// <summary>
        /// Created on the first ShowImagePercent call and reused afterwards; ShowImage clears it
        /// from the panel but the field keeps its reference.
        /// </summary>
        private CircleProgressBar proBar;
        /// <summary>
        /// Row of pass/reject buttons, null until ShowPictureOperate runs. It is collapsed once a
        /// decision is sent and made visible again when the server reports failure.
        /// </summary>
        private StackPanel operate;
        private TextBox tbReason;
        private BitmapImage bitmap;
        private Image img;
        private string picPath = "";
        /// <summary>
        /// Stays -1 until ShowImage stores the id; AuthPicture receives it after a newline,
        /// following the saved file path.
        /// </summary>
        private long picId = -1;
        private string imageUrl = "";
        private int tryCount = 0;
        /// <summary>
        /// Set only by ShowElectPres; ShowElectPresConfirmed adds its result label only when this
        /// is non-null.
        /// </summary>
        private ElectPresAuth electAuth = null;
        /// <summary>
        /// Read once in the constructor; when it equals 1, login types other than 1 to 3 must also
        /// pass a fingerprint check before a review is sent.
        /// </summary>
        private int needFinger;
        public int MessageType
        {
            get { return mMessageType; }
            set { mMessageType = value; }
        }

        public MessageBlock(int msgType = 0)
        {
            mMessageType = msgType;
            this.InitializeComponent();
            try
            {
                // A non-numeric value throws and is swallowed, so needFinger keeps its default of
                // 0.
                needFinger = Convert.ToInt32(ConfigHelper.GetXmlConfig("FunctionConfig.xml", "AuthNeedFinger"));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the title as "name：time", using the current system time when messageTime is
        /// empty. The text goes into a wrapping TextBlock inside a Label capped at this control's
        /// MaxWidth, so long messages wrap. Type 1 is drawn in blue, type 2 in red, and any other
        /// value keeps the default colors.
        /// </summary>
        public void ShowTextMessage(string userName, string message, string messageTime = "")
        {
            title.Content = ((messageTime == "") ?
                (userName + "：" + systemDmn.Instance.DateTimeNow.ToString("yyyy-MM-dd HH:mm:ss"))
                : (userName + "：" + messageTime));
            Label mes = new Label();
            mes.MaxWidth = MaxWidth;
            TextBlock text = new TextBlock();
            text.TextWrapping = TextWrapping.Wrap;
            text.Text = message;
            mes.Content = text;
            if (mMessageType == 1)
            {
                title.Foreground = Brushes.Blue;
                mes.Foreground = Brushes.Blue;
            }
            else if (mMessageType == 2)
            {
                title.Foreground = Brushes.Red;
                mes.Foreground = Brushes.Red;
            }
            Message.Children.Add(mes);
        }

        /// <summary>
        /// The title puts the time before the user name, the reverse of ShowTextMessage. The URL is
        /// kept in the label's Tag so that Mes_MouseDown can open it when clicked.
        /// </summary>
        public void ShowOutPresMessage(string url, string userName, string message, string messageTime = "")
        {
            title.Content = ((messageTime == "") ?
                (systemDmn.Instance.DateTimeNow.ToString("yyyy-MM-dd HH:mm:ss") + "：" + userName) :
                (messageTime + "：" + userName));
            Label mes = new Label();

            mes.Tag = url;
            mes.MaxWidth = MaxWidth;
            TextBlock text = new TextBlock();
            text.TextWrapping = TextWrapping.Wrap;
            text.Text = message;
            mes.Content = text;
            mes.Cursor = System.Windows.Input.Cursors.Hand;
            title.Foreground = Brushes.Blue;
            mes.Foreground = Brushes.Blue;
            mes.MouseDown += Mes_MouseDown;
            Message.Children.Add(mes);
        }

        private void Mes_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var mes = sender as Label;
            string url = mes?.Tag as string;
            // The window is fetched from the view container by name. It is shown only if hidden,
            // and then asked to display the URL, which is null when the Tag is not a string.
            var window = RALTEVEX.IocFactory.ViewIocFactory.GetInstance("OutPresWindow", false) as RALTEVEX.ChatUI.Views.OutPresWindow;
            if (window != null)
            {
                if (!window.IsVisible)
                {
                    window?.Show();
                }
                window.ShowOutPres(url);
            }
        }

        /// <summary>
        /// Each call updates the same progress bar, so repeated progress reports do not add more
        /// controls.
        /// </summary>
        public void ShowImagePercent(double percent)
        {
            if (proBar == null)
            {
                proBar = new CircleProgressBar();
                Message.Children.Add(proBar);
            }
            proBar.ShowPercent(percent);
        }

        public void ShowImage(string url, long picId)
        {
            imageUrl = url;
            try
            {
                if (BusinessDmn.Instance.busiType == 1 ||
                        BusinessDmn.Instance.busiType == 9)
                {
                    if (imageUrl.Substring(0,5)=="group")
                    {
                        string ip = ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerAddr");
                        int port = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "DownloadPort"));
                        imageUrl = string.Format("http://{0}:{1}/{2}",ip,port,imageUrl);
                    }
                    else if(imageUrl.Substring(0, 5) != "http:")
                    {
                        imageUrl = ResolveLocalImagePath(imageUrl);
                        System.Drawing.Image img = System.Drawing.Image.FromFile(imageUrl);
                        ImageHelper.AutoRotatePicture(ref img);
                        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(img, img.Width, img.Height);
                        MemoryStream ms = new MemoryStream();
                        bitmap.Save(ms, ImageFormat.Jpeg);
                        img.Dispose();
                        bitmap.Dispose();
                        FileStream fs = new FileStream(imageUrl, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                        ms.WriteTo(fs);
                        ms.Close();
                        fs.Close();
                    }
                }
                this.picId = picId;
                // The handlers are attached between BeginInit and EndInit, so they are in place
                // before loading begins.
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(imageUrl, UriKind.Absolute);
                bitmap.DownloadCompleted += bitmap_DownloadCompelete;
                bitmap.DownloadFailed += bitmap_DownloadFaild;
                bitmap.EndInit();
                img = new Image();
                img.Height = 400;
                img.Stretch = Stretch.Uniform;
                img.Source = bitmap;
                img.Tag = imageUrl;
                img.MouseUp += Img_MouseUp;


                // Clearing first means a retry or a later call replaces the progress bar and any
                // earlier image rather than stacking them.
                Message.Children.Clear();
                Message.Children.Add(img);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends the relative path to the base directory, which is forced to end with a
        /// separator, then normalizes it with GetFullPath so ".." segments collapse. The result
        /// must still start with the base directory. "pics\a.jpg" passes, but "..\a.jpg" resolves
        /// to the parent folder and throws, and ShowImage swallows that. The trailing separator
        /// stops a sibling folder such as "AppX" from matching the prefix "App".
        /// </summary>
        private static string ResolveLocalImagePath(string relativePath)
        {
            string baseDir = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += System.IO.Path.DirectorySeparatorChar;
            }
            string fullPath = System.IO.Path.GetFullPath(baseDir + relativePath);
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("图片路径不在程序目录内");
            }
            return fullPath;
        }

        private void Img_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The Tag holds the normalized address, or after a confirmed review the processed
                // image path, and the viewer opens it. Failures are only logged.
                string path = (sender as Image).Tag as string;
                Controler.GetInstance().LoadImageViewWindow(path, false, null);
            }
            catch (Exception eex)
            {
                UILog.GetLog().WriteLog(eex.ToString());
            }
        }

        private void PicturePercent(int per)
        {
            ShowImagePercent(per);
        }

        /// <summary>
        /// Runs on the UI thread once the image has loaded. The buttons appear only for PC business
        /// and only when CanDoctorAuth is 1 or the doctor is a pharmacist; a missing or bad setting
        /// counts as 0.
        /// </summary>
        private void PictureCompelete()
        {
            int isPCAuth = 0;
            try
            {
                isPCAuth = Convert.ToInt32(ConfigHelper.GetXmlConfig("FunctionConfig.xml", "CanDoctorAuth"));
            }
            catch
            {
                isPCAuth = 0;
            }
            if (BusinessDmn.Instance.IsPcBusiness())
            {
                if (isPCAuth == 1 || DoctorDmn.Instance.IsPharmacist)
                {
                    ShowPictureOperate((string)img.Tag, picId);
                }
            }
        }

        /// <summary>
        /// Each failed download retries the same URL and picId, at most 20 times in total. The
        /// one-second wait runs on a dispatcher timer, so the window stays responsive meanwhile.
        /// tryCount is never reset, so the limit covers the whole life of this block.
        /// </summary>
        private void PictureFailed()
        {
            if (tryCount < 20)
            {
                var retryTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                retryTimer.Tick += (s, args) =>
                {
                    retryTimer.Stop();
                    ShowImage(imageUrl, picId);
                };
                retryTimer.Start();
                UserLog.GetLog().WriteLog("加载图片失败，重新加载第" + ((tryCount + 1).ToString()) + "次");
                tryCount++;
            }
        }

        private void bitmap_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
        }

        private void bitmap_DownloadCompelete(object sender, object data)
        {
            // Queued with BeginInvoke, so PictureCompelete runs later on the control's dispatcher
            // rather than inside the event.
            Dispatcher.BeginInvoke(new PictureCompleteEvent(PictureCompelete));
        }

        private void bitmap_DownloadFaild(object sender, object data)
        {
            // PictureFailed is queued the same way, so its retry timer is created on the UI
            // dispatcher.
            Dispatcher.BeginInvoke(new PictureCompleteEvent(PictureFailed));
        }

        /// <summary>
        /// Builds a right-aligned row with reject on the left and confirm on the right. Both are
        /// StackPanels reacting on MouseUp, and each is tagged "url\npicId". The image address is
        /// also kept in picPath.
        /// </summary>
        private void ShowPictureOperate(string imageUrl, long picId)
        {
            operate = new StackPanel();
            operate.Orientation = Orientation.Horizontal;
            operate.HorizontalAlignment = HorizontalAlignment.Right;

            StackPanel refuse = new StackPanel();
            refuse.Width = 120;
            refuse.Cursor = Cursors.Hand;
            refuse.HorizontalAlignment = HorizontalAlignment.Right;
            refuse.Background = new SolidColorBrush(Color.FromRgb(231, 116, 60));
            Label lbLeft = new Label();
            lbLeft.Content = "不通过";
            lbLeft.FontSize = 14;
            lbLeft.Foreground = Brushes.White;
            lbLeft.HorizontalContentAlignment = HorizontalAlignment.Center;
            refuse.Children.Add(lbLeft);
            refuse.MouseUp += Refuse_Click;
            refuse.Tag = imageUrl + "\n" + picId.ToString();
            operate.Children.Add(refuse);

            StackPanel confirm = new StackPanel();
            confirm.Width = 120;
            confirm.Cursor = Cursors.Hand;
            confirm.HorizontalAlignment = HorizontalAlignment.Right;
            confirm.Background = new SolidColorBrush(Color.FromRgb(50, 150, 242));
            Label lbRight = new Label();
            lbRight.Content = "通  过";
            lbRight.FontSize = 14;
            lbRight.Foreground = Brushes.White;
            lbRight.HorizontalContentAlignment = HorizontalAlignment.Center;
            confirm.Children.Add(lbRight);
            confirm.MouseUp += Confrim_Click;
            confirm.Tag = imageUrl + "\n" + picId.ToString();
            operate.Children.Add(confirm);

            Message.Children.Add(operate);
            picPath = imageUrl;
        }

        private void ShowReason(string reason)
        {
            // An empty reason adds no label; any other value is shown in red after a fixed prefix.
            if (reason != "")
            {
                lbReason = new Label();
                lbReason.HorizontalAlignment = HorizontalAlignment.Center;
                lbReason.Foreground = Brushes.Red;
                lbReason.Content = "审核理由:" + reason;
                Message.Children.Add(lbReason);
            }
        }

        /// <summary>
        /// On success, comPicPath is relative to the program folder. The image and its Tag switch
        /// to that file, so the viewer opens the processed picture, and the buttons are hidden. On
        /// failure the error shows for 1.5 seconds and the buttons are shown again so the user can
        /// resubmit.
        /// </summary>
        public void ShowPictureConfirmed(bool bSuc, Exception error, int result, string comPicPath, string reason)
        {
            if (bSuc)
            {
                if (comPicPath != null)
                {
                    BitmapImage newbitmap = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory+comPicPath, UriKind.Absolute));
                    if (newbitmap != null)
                    {
                        img.Source = newbitmap;
                        img.Tag = AppDomain.CurrentDomain.BaseDirectory + comPicPath;
                    }
                    ShowReason(reason);
                }
                if (this.operate != null && this.operate.Visibility == Visibility.Visible)
                {
                    this.operate.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
                this.operate.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A result of 1 adds a dark green pass label. Any other result adds a dark red refusal
        /// label with the reason appended. Nothing is added if no electronic prescription was
        /// shown.
        /// </summary>
        public void ShowElectPresConfirmed(bool bSuc, Exception error, int result, string reason)
        {
            if (bSuc)
            {
                if (electAuth != null)
                {
                    electAuth.Confirmed();
                    Label info = new Label();
                    info.Content = result == 1 ? "审核通过" : "审核不通过," + reason;
                    info.Foreground = result == 1 ? Brushes.DarkGreen : Brushes.DarkRed;
                    Message.Children.Add(info);
                }
            }
            else
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
                if (this.operate != null)
                {
                    this.operate.Visibility = Visibility.Visible;
                }
            }
        }

        public void ShowRecommand(DrugInfo[] drugs)
        {
            // The title uses the logged-in doctor's full name and the current time. The drug list
            // is set read-only before the drugs are added.
            title.Content = DoctorDmn.Instance.fullName + "：" + systemDmn.Instance.DateTimeNow.ToString("yyyy-MM-dd HH:mm:ss");
            DrugSearch.SelectDrugs drugList = new DrugSearch.SelectDrugs();
            Message.Children.Add(drugList);
            drugList.SetReadOnly();
            Message.Background = Brushes.White;
            foreach (var i in drugs)
            {
                drugList.AddDrug(i, i.value, false, false, 1);
            }
        }

        public void ShowINTRecommand(List<JSSimpleDrugInfo> drugs)
        {
            // The recommendation control is added to the panel before its drugs are filled in.
            title.Content = DoctorDmn.Instance.fullName + "：" + systemDmn.Instance.DateTimeNow.ToString("yyyy-MM-dd HH:mm:ss");
            INTConsult.INTDrugRecommand drugList = new INTConsult.INTDrugRecommand();
            Message.Children.Add(drugList);
            drugList.ShowDrugs(drugs);
            Message.Background = Brushes.White;
        }

        /// <summary>
        /// Hides the title area so only the evaluation form shows. The caller's callback is
        /// subscribed to the form's submit event.
        /// </summary>
        public void ShowEvaluation(long busiId, int busiType, string userFlag ,Action<string,bool> callback)
        {
            TitleArea.Visibility = Visibility.Collapsed;
            Evaluation.EvalControl eval = new Evaluation.EvalControl(busiId,busiType,userFlag);
            eval.SubmmitedEvent += callback;
            Message.Children.Add(eval);
        }

        /// <summary>
        /// The control is added first and then filled with the stored grade and text, with no
        /// callback.
        /// </summary>
        public void ShowINTEvaluation(long busiId ,int grade ,string content)
        {
            INTConsult.INTConsultEval eval = new INTConsult.INTConsultEval();
            Message.Children.Add(eval);
            eval.ShowEval(busiId, grade, content ,null);
        }

        public void ShowMeasureInfo(MeasureDetail measure)
        {
            MeasureInfo info = new MeasureInfo(measure);
            Message.Children.Add(info);
        }

        public void ShowCaseInfo(CaseDetail treat)
        {
            TreatInfo info = new TreatInfo(treat);
            Message.Children.Add(info);
        }

        /// <summary>
        /// Only the title and background are set; no question content is added to the panel.
        /// </summary>
        public void ShowQuestion(BusinessModule.WebService.INTConsultWebService.INTQuestion question)
        {
            title.Content = question.createDate;
            Message.Background = Brushes.White;
        }

        /// <summary>
        /// Replaces the panel content and keeps the control in electAuth so a later confirmation
        /// can reach it. The block's Tag becomes the current business id as text. Any error is
        /// swallowed and may leave the panel empty.
        /// </summary>
        public void ShowElectPres(string presUrl)
        {
            try
            {
                Message.Children.Clear();
                electAuth = new ElectPresAuth(presUrl);
                Message.Children.Add(electAuth);
                this.Tag = BusinessModule.Business.GetInstance().GetBusinessId().ToString();
            }
            catch 
            {
            }
        }
        /// <summary>
        /// The steps run in order: confirmation prompt, saving the shown image, an identity check
        /// chosen by login type, then AuthPicture with result 1 and an empty reason. If any check
        /// is declined, the method returns with the buttons still visible and nothing sent. Login
        /// type 1 needs a fingerprint, 2 a face check, and 3 a face check then a fingerprint. Other
        /// types need a fingerprint only when needFinger is 1.
        /// </summary>
        private void Confrim_Click(object sender, RoutedEventArgs e)
        {
           if(!Controler.GetInstance().ShowChoice("您确定要让此处方图片通过审核吗？"))
            {
                return;
            }
            string savePath = string.Empty;
            if (SavePicToFile(ref savePath))
            {
                bool isSure = false;
                if (DoctorDmn.Instance.loginType == 1)
                {
                    Controler.GetInstance().ShowFingerAuth(ref isSure);
                    if (!isSure)
                    {
                        return;
                    }
                }
                else if (DoctorDmn.Instance.loginType == 2)
                {

                    // The video is closed before the face check and reopened right after it,
                    // before isSure is tested, so the video comes back even when the check fails.
                    BusinessModule.ConsultSDK.PharmacistCloseVideo();
                    Controler.GetInstance().ShowFaceReCompare(ref isSure, "审方面部验证");
                    BusinessModule.Business.GetInstance().OpenVideo(BusinessDmn.Instance.talkparam.localscreen, BusinessDmn.Instance.talkparam.remotescreen, false);
                    if (!isSure)
                    {
                        return;
                    }
                }
                else if (DoctorDmn.Instance.loginType == 3)
                {
                    BusinessModule.ConsultSDK.PharmacistCloseVideo();
                    Controler.GetInstance().ShowFaceReCompare(ref isSure, "审方面部验证");
                    BusinessModule.Business.GetInstance().OpenVideo(BusinessDmn.Instance.talkparam.localscreen, BusinessDmn.Instance.talkparam.remotescreen, false);
                    if (!isSure)
                    {
                        return;
                    }
                    Controler.GetInstance().ShowFingerAuth(ref isSure);
                    if (!isSure)
                    {
                        return;
                    }
                }
                else if (needFinger == 1)
                {
                    Controler.GetInstance().ShowFingerAuth(ref isSure);
                    if (!isSure)
                    {
                        return;
                    }
                }
                
                // The payload is the saved path and the id joined by a newline, for example
                // "TempPcPres\a.jpg\n42". 1 marks a pass, and Refuse_Click sends 2.
                Business.GetInstance().AuthPicture(savePath + "\n" + picId.ToString(), 1, "");
                this.operate.Visibility = Visibility.Collapsed;
            }
            else
            {
                Controler.GetInstance().ShowError("处理图片出现异常", 1.5);
            }
        }

        /// <summary>
        /// The reason dialog comes first; cancelling it sends nothing and leaves the buttons.
        /// isSure is then reused for the same identity checks as Confrim_Click, and a refusal is
        /// sent with result 2 and the entered reason.
        /// </summary>
        private void Refuse_Click(object sender, RoutedEventArgs e)
        {
            bool isSure = false;
            string reason = string.Empty;
            Controler.GetInstance().ShowUnadoptReason(ref isSure, ref reason, this);
            if (isSure)
            {
                string savePath = string.Empty;
                if (SavePicToFile(ref savePath))
                {
                    if (DoctorDmn.Instance.loginType == 1)
                    {
                        Controler.GetInstance().ShowFingerAuth(ref isSure);
                        if (!isSure)
                        {
                            return;
                        }
                    }
                    else if (DoctorDmn.Instance.loginType == 2)
                    {

                        BusinessModule.ConsultSDK.PharmacistCloseVideo();
                        Controler.GetInstance().ShowFaceReCompare(ref isSure, "审方面部验证");
                        BusinessModule.Business.GetInstance().OpenVideo(BusinessDmn.Instance.talkparam.localscreen, BusinessDmn.Instance.talkparam.remotescreen, false);
                        if (!isSure)
                        {
                            return;
                        }
                    }
                    else if (DoctorDmn.Instance.loginType == 3)
                    {
                        BusinessModule.ConsultSDK.PharmacistCloseVideo();
                        Controler.GetInstance().ShowFaceReCompare(ref isSure, "审方面部验证");
                        BusinessModule.Business.GetInstance().OpenVideo(BusinessDmn.Instance.talkparam.localscreen, BusinessDmn.Instance.talkparam.remotescreen, false);
                        if (!isSure)
                        {
                            return;
                        }
                        Controler.GetInstance().ShowFingerAuth(ref isSure);
                        if (!isSure)
                        {
                            return;
                        }
                    }
                    else if (needFinger == 1)
                    {
                        Controler.GetInstance().ShowFingerAuth(ref isSure);
                        if (!isSure)
                        {
                            return;
                        }
                    }
                    Business.GetInstance().AuthPicture(savePath + "\n" + picId.ToString(), 2, reason);
                    this.operate.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Controler.GetInstance().ShowError("处理图片出现异常", 1.5);
                }
            }
        }

        private bool SavePicToFile(ref string savePath)
        {
            try
            {
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                //the bitmap image object that will be saved
                encoder.Frames.Add(BitmapFrame.Create((BitmapSource)img.Source));
                if (!Directory.Exists("TempPcPres\\"))
                {
                    Directory.CreateDirectory("TempPcPres\\");
                }
                savePath = "TempPcPres\\" + System.IO.Path.GetFileName(img.Tag as string);

                FileStream file = new FileStream(savePath, FileMode.Create);
                encoder.Save(file);
                file.Flush();
                file.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
