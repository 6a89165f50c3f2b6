/*
 * Displays one consultation record in a WPF user control. ShowConsultRecord copies the record's
 * doctor, time, title, grade, symptom and advice into labels, builds double-clickable thumbnails
 * for image links, and asks the business singleton for drugs according to the record's user type.
 * ShowBusinessDrugs fills the drug area from such a list. The avatar is loaded from a URL and,
 * once its download completes, scaled and center-cropped to a 64-pixel square on the UI thread.
 * The play button streams the record's audio through the mini player, whose end and error events,
 * hooked on Loaded, restore the button; unloading stops playback still running.
 */
using Finger;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Tasks.BgTimeTask;
using System;
using System.Collections.Generic;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using RALTEVEX.Domain.WebService;
using ServiceTerminal.HistoryBusiness;
using System.Diagnostics.Eventing.Reader;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// ConsultInfo.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultInfo : System.Windows.Controls.UserControl
    {
        #region 成员
        /// <summary>
        /// Record shown last; btnPlay_Click reads its audio link from here, and null blocks
        /// playback.
        /// </summary>
        HistoryBusiness m_busi = null;
        /// <summary>
        /// True from the play click until the player ends or fails, so Unloaded knows whether to
        /// stop it.
        /// </summary>
        bool bPlay = false;
        /// <summary>
        /// Owner handed to the image viewer on a thumbnail double-click; this class never sets it.
        /// </summary>
        public System.Windows.Window window;
        /// <summary>
        /// Held as a field so the download-complete handler and SetClip work on the same image
        /// ShowAvatar started.
        /// </summary>
        BitmapImage bitmap;
        #endregion 成员


        public ConsultInfo()
        {
            InitializeComponent();
        }

        public void ShowConsultRecord(HistoryBusiness busi)
        {
            m_busi = busi;
            if (m_busi == null) return;
            DurgsArea.Children.Clear();
            // userType 0 and 1 choose different drug queries; any other value requests none,
            // leaving the drug area empty.
            if (busi.userType == 0)
            {
                BusinessModule.Business.GetInstance().GetBusinessDrugs(busi.busiId, this);
            }
            else if(busi.userType == 1)
            {
                BusinessModule.Business.GetInstance().GetPCBusinessDrugs(busi.busiId,this);
            }

            this.ShowAvatar(busi.avatar);
            this.DoctorName.Content = busi.fullname;
            this.ConsultTime.Content = busi.startTime;
            if (busi.dpmtName != null && busi.dpmtName.Length > 0)
            {
                TitleName.Content = busi.dpmtName + " " + busi.title;
            }
            else
            {
                TitleName.Content = busi.title;
            }
            // A grade of 0 leaves the label's earlier content unchanged.
            if(busi.grade != 0)
            {
                this.Pts.Content = busi.grade.ToString();
            }
            this.Description.Text = busi.symptom;
            this.Diagnosis.Content = busi.syptmFlag;
            this.Advice.Text = busi.pharmAdvice;

            // Old thumbnails are cleared for every record, with or without images.
            this.PicsArea.Children.Clear();
            if(busi.list != null && busi.list.Count > 0)
            {
                foreach(var processUrl in busi.list)
                {
                    var ext = System.IO.Path.GetExtension(processUrl).ToLower();
                    // Extensions are compared lower-cased, so "x/a.PNG" gets a thumbnail while
                    // "x/a.mp3" is skipped.
                    if (ext != ".jpg" && ext != ".png" && ext != ".bmp" && ext != ".gif" && ext != ".jpeg") continue;

                    // The thumbnail loads the URL with "?type=1" appended, while Tag keeps the
                    // plain URL for the full-size viewer.
                    BitmapImage logo = new BitmapImage(new Uri(processUrl + "?type=1", UriKind.Absolute));
                    Image img = new Image();
                    img.Source = logo;
                    img.Tag = processUrl;
                    img.Width = 40;
                    img.Height = 40;
                    img.Margin = new Thickness(4, 4, 4, 4);
                    img.MouseDown += Img_MouseDown;

                    this.PicsArea.Children.Add(img);
                }
            }
        }

        public void ShowBusinessDrugs(List<BusinessDrug> drugs)
        {
            // Earlier drug labels are cleared first; an empty or null list then shows none.
            DurgsArea.Children.Clear();
            if (drugs == null || drugs.Count == 0)
                return;
            foreach (BusinessDrug drug in drugs)
            {
                Label lab = new Label();
                lab.Margin = new Thickness(10, 0, 10, 0);
                lab.FontSize = 13;
                lab.Content = drug.drugName;
                DurgsArea.Children.Add(lab);
            }
        }
        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only double clicks (ClickCount 2 or more) open the viewer.
            if (e.ClickCount < 2)
                return;
            try
            {
                string url = (sender as Image).Tag as string;
                Controler.GetInstance().LoadImageViewWindow(url, false, window);
            }
            catch(Exception) { }            
        }

        private void ShowAvatar(string uri, int type = 0)
        {
            try
            {
                bitmap = new BitmapImage();
                bitmap.DownloadCompleted += new EventHandler(bitmap_DownloadProgress);
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(uri, UriKind.Absolute);
                bitmap.EndInit();

                // With no download pending the image is shown at once; a pending one is shown
                // later, cropped, through the completion handler and SetClip.
                if (!bitmap.IsDownloading)
                {
                    Avatar.Source = bitmap;
                }
            }
            catch (Exception)
            {
                // A null or relative URI makes the Uri constructor throw, so the avatar keeps its
                // previous image.
                return;
            }
        }

        void bitmap_DownloadProgress(object sender, object data)
        {
            // Dispatched so SetClip runs on the UI thread that owns Avatar.
            Dispatcher.BeginInvoke(new SetClipEvent(SetClip), bitmap.Width, bitmap.Height);
        }

        public delegate void SetClipEvent(double Width, double Height);
        private void SetClip(double Width, double Height)
        {
            try
            {
                // Portrait or square: width is scaled to 64 and the middle 64 rows are kept, e.g.
                // 100x200 gives zoom 0.64, 64x128, crop from y=32.
                if (bitmap.PixelHeight >= bitmap.PixelWidth)
                {
                    var zoom = 64.0 / bitmap.PixelWidth;
                    var temp = new TransformedBitmap(bitmap, new ScaleTransform(zoom, zoom));
                    var bitmap1 = new CroppedBitmap(temp, new Int32Rect(0, temp.PixelHeight / 2 - 32, 64, 64));
                    Avatar.Source = bitmap1;
                }
                else
                {
                    // Landscape: height is scaled to 64 and the middle 64 columns are kept, e.g.
                    // 300x150 gives about 128x64, crop from x=32.
                    var zoom = 64.0 / bitmap.PixelHeight;
                    var temp = new TransformedBitmap(bitmap, new ScaleTransform(zoom, zoom));
                    var bitmap2 = new CroppedBitmap(temp, new Int32Rect(temp.PixelWidth / 2 - 32, 0, 64, 64));
                    Avatar.Source = bitmap2;
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (m_busi == null) return;

            bPlay = true;
            // The button is hidden while the player shows; PlayEnded and PlayError swap them back.
            this.btnPlay.Visibility = System.Windows.Visibility.Hidden;
            miniPlayer.Visibility = Visibility.Visible;
            miniPlayer.OpenMp3(m_busi.record);
            miniPlayer.PlayMp3();
        }

        void PlayEnded(object sender, object data)
        {
            bPlay = false;
            this.btnPlay.Visibility = System.Windows.Visibility.Visible;
            this.miniPlayer.Visibility = Visibility.Hidden;
        }
        void PlayError(object sender, object data)
        {
            bPlay = false;
            this.btnPlay.Visibility = System.Windows.Visibility.Visible;
            this.miniPlayer.Visibility = Visibility.Hidden;
            // Besides restoring the button, an error shows a message for 1.5 seconds.
            Controler.GetInstance().ShowError("播放音频失败", 1.5);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            miniPlayer.Mp3MediaEnded += PlayEnded;
            miniPlayer.Mp3MediaError += PlayError;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops only when playback was started and has not yet ended or failed.
            if(bPlay == true)
            {
                miniPlayer.StopPlay();
            }
        }
    }
}
