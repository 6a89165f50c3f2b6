/*
 * Shows one CaseDetail treatment record: date, hospital, department, doctor, diagnosis, an
 * optional symptom block and a row of 40 by 40 thumbnails for image attachments. The record given
 * to the constructor is rendered on load. Double-clicking a thumbnail asks the Controler instance
 * to open an image viewer for that attachment's path.
 */
using RALTEVEX.Domain.WebService;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace WorkStation.UI.Chat {
    /// <summary>
    /// TreatInfo.xaml 的交互逻辑
    /// </summary>
    public partial class TreatInfo : UserControl {
        private CaseDetail treat = default(CaseDetail);

        public TreatInfo(CaseDetail treat = null) {
            this.treat = treat;
            InitializeComponent();
        }

        /// <summary>
        /// A null record leaves the control unchanged.
        /// </summary>
        public void ShowTreatInfo(CaseDetail treat) {
            if (treat != null) {
                // Keeps only the first 10 characters, so a 19-character timestamp is cut to its
                // first 10. A shorter or null value leaves the label as it was.
                if (treat.trtmtTime != null && treat.trtmtTime.Length >= 10) {
                    this.TreatTime.Content = treat.trtmtTime.Substring(0, 10);
                }
                this.Hospital.Content = treat.hospital;
                this.Depart.Content = treat.dept;
                this.Doctor.Content = treat.doctorName;
                this.Diagnosis.Content = treat.diagnose;
                // The block is only made visible here. An empty symptom leaves its visibility as
                // it was.
                if (treat.symptom != null && treat.symptom.Length > 0) {
                    this.Symptom.Visibility = Visibility.Visible;
                    this.SymptomText.Text = treat.symptom;
                }

                // Old thumbnails are cleared for every record, with or without images.
                this.PicsArea.Children.Clear();
                if (treat.list != null && treat.list.Count > 0) {
                    foreach (string path in treat.list) {
                        // The extension check is case-insensitive, so .JPG passes, and other files
                        // are skipped. Each path must form an absolute URI or the Uri constructor
                        // throws. The thumbnail loads the path with ?type=1 appended, while Tag
                        // keeps the bare path for the viewer.
                        string extName = Path.GetExtension(path).ToLower();
                        if (extName == ".jpg" || extName == ".png" || extName == ".bmp" || extName == ".gif" || extName == ".jpeg") {
                            BitmapImage src = new BitmapImage(new Uri(path + "?type=1", UriKind.Absolute));
                            Image img = new Image();
                            img.Source = src;
                            img.Tag = path;
                            img.Width = 40;
                            img.Height = 40;
                            img.Margin = new Thickness(4);
                            img.MouseDown += Img_MouseDown;
                            this.PicsArea.Children.Add(img);
                        }
                    }
                }
            }
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e) {
            // Single clicks are ignored; only a click count of 2 or more opens the viewer. Any
            // exception from opening it is swallowed.
            if (e.ClickCount < 2) {
                return;
            }
            try {
                string path = (sender as Image).Tag as string;
                Controler.GetInstance().LoadImageViewWindow(path, false);
            } catch (Exception) {

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            ShowTreatInfo(this.treat);
        }
    }
}
