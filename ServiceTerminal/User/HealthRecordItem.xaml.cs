/*
 * Renders one health record as a row with a type label, time, title, content and a strip of
 * attachments, all built when the control loads. Image paths become 40×40 thumbnails, and
 * double-clicking one opens the image viewer. PDF paths become buttons that launch the file's URL
 * once TryGetPdfUri accepts it. Double-clicking the row, or any mouse-down on the type label,
 * opens the detail window for the record's type and id.
 */
using BusinessModule;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WorkStation.UI.Chat;
using System.IO;
using System.Diagnostics;

namespace WorkStation.UI.User
{
    /// <summary>
    /// HealthRecordItem.xaml 的交互逻辑
    /// </summary>
    public partial class HealthRecordItem : UserControl
    {
        /// <summary>
        /// The record given at construction; it is read when the control loads and again by the
        /// click handlers.
        /// </summary>
        RALTEVEX.Domain.WebService.HealthRecord record;

        public HealthRecordItem(RALTEVEX.Domain.WebService.HealthRecord record)
        {
            InitializeComponent();
            this.record = record;
        }

        /// <summary>
        /// 加载健康记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Content is filled on Loaded rather than in the constructor.
                Type.Content = GetTypeName(record.dataType);               
                OperTime.Content = record.createTime;
                OperContent.Content = record.title;
                OperRemark.Content = record.content;
                
                if (record.list != null && record.list.Count > 0)
                {
                    PicPanel.Visibility = Visibility.Visible;
                    // Clearing first keeps a repeated Loaded event from adding the thumbnails
                    // twice.
                    PicPanel.Children.Clear();
                    foreach (string path in record.list)
                    {
                        // The extension is lowercased before matching, so "scan.JPG" counts as
                        // ".jpg"; extensions other than the image types and .pdf are skipped
                        // without any display.
                        string ext = System.IO.Path.GetExtension(path).ToLower();
                        if (ext == ".jpg" || ext == ".png" || ext == ".bmp" || ext == ".gif" || ext == ".jpeg")
                        {
                            BitmapImage bi = new BitmapImage();
                            bi.BeginInit();
                            // The thumbnail loads from the path with "?type=1" appended, while Tag
                            // keeps the bare path that the viewer opens.
                            bi.UriSource = new Uri(path + "?type=1");
                            bi.EndInit();
                            Image img = new Image();
                            img.Source = bi;
                            img.Tag = path;
                            img.Width = 40;
                            img.Height = 40;
                            img.Margin = new Thickness(4);
                            img.MouseDown += Img_MouseDown;
                            PicPanel.Children.Add(img);
                        }
                        else if(ext == ".pdf")
                        {
                            Button btn = new Button();
                            btn.Width = 40;
                            btn.Height = 40;
                            // The button's look comes from the "BtnPdf" resource on this control,
                            // and its Tag carries the path for btnPdf_Click.
                            btn.Style = (Style)this.Resources["BtnPdf"];
                            btn.Margin = new Thickness(4);
                            btn.Click += btnPdf_Click;
                            btn.Tag = path;
                            PicPanel.Children.Add(btn);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// Maps the dataType string to a bracketed label, with "1", "2" and "6" sharing the consult
        /// label; a null or unlisted value gives the unknown label.
        /// </summary>
        public string GetTypeName(string type)
        {
            string name = "";
            switch (type)
            {
                case "1":
                case "2":
                case "6":
                    name = "[咨询]";
                    break;
                case "3":
                    name = "[FT-Health]";
                    break;
                case "4":
                    name = "[就医]";
                    break;
                case "5":
                    name = "[回访]";
                    break;
                case "7":
                    name = "[体检]";
                    break;
                case "8":
                    name = "[图文]";
                    break;
                case "9":
                    name = "[有附件]";
                    break;
                case "10":
                    name = "[测量]";
                    break;
                case "11":
                    name = "[电子处方]";
                    break;
                default:
                    name = "[未知]";
                    break;
            }
            return name;
        }

        /// <summary>
        /// 打开PDF附件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnPdf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string picPath = (sender as Button).Tag as string;
                Uri pdfUri;
                // Only a URL that TryGetPdfUri accepts is launched; any other path makes the click
                // do nothing.
                if (!TryGetPdfUri(picPath, out pdfUri))
                {
                    return;
                }
                // The URL itself is used as the process file name, and Close then releases this
                // Process object without ending whatever was launched.
                Process process = new Process();
                string filePath = pdfUri.AbsoluteUri;
                process.StartInfo.FileName = filePath;
                //打开文件类型设置
                process.StartInfo.Arguments = @"rundll32.exe C://WINDOWS//system32//shimgvw.dll,ImageView_Fullscreen";
                //窗口状态设置
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                process.Close();
            }
            catch (Exception exp)
            {
            }
        }

        private static bool TryGetPdfUri(string path, out Uri uri)
        {
            uri = null;
            Uri parsed;
            if (string.IsNullOrEmpty(path) || !Uri.TryCreate(path, UriKind.Absolute, out parsed))
            {
                return false;
            }
            if (parsed.Scheme != Uri.UriSchemeHttp && parsed.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }
            if (!parsed.AbsolutePath.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            uri = parsed;
            return true;
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the second click of a double-click goes on; a single click returns here.
            if (e.ClickCount < 2)
            {
                return;
            }
            try
            {
                string picPath = (sender as Image).Tag as string;
                // Opens the viewer with the untouched path from Tag, not the thumbnail URL.
                Controler.GetInstance().LoadImageViewWindow(picPath, false, null);
            }
            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// 双击查看详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The row opens details only on a double-click.
            if (e.ClickCount < 2)
            {
                return;
            }
            Controler.GetInstance().LoadBusiDetailWindow(record.dataType, record.dataId, "", record.account);
        }

        private void Type_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike the row handler, this opens the details on any mouse-down, without waiting
            // for a second click.
            Controler.GetInstance().LoadBusiDetailWindow(record.dataType, record.dataId, "", record.account);
        }
    }
}
