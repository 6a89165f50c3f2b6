/*
 * Fills a card with a patient's question when the control loads: the name, a sex and age line, the
 * disease name, the question text, and a strip of 40×40 thumbnails for image attachments. Each
 * thumbnail keeps its plain URL in Tag, and a double click on it opens that URL in the image
 * viewer through Controler. Any exception while filling the card is swallowed, so a failure part
 * way through leaves the card partly filled.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BusinessModule;
using static BusinessModule.WebService.INTConsultWebService;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTQuestionItem.xaml 的交互逻辑
    /// </summary>
    public partial class INTQuestionItem : UserControl
    {
        private INTQuestion question;

        public INTQuestionItem(INTQuestion question)
        {
            // The question is stored here but only read in the Loaded handler.
            this.question = question;
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                UserName.Content = question.patientName;
                // Joins the sex text from Business, a full-width comma, the age and 岁. For
                // example, age 35 ends the line with "，35岁".
                Title.Content = (Business.GetInstance().GetSexStr(question.patientSex) +
                                 "，" + question.patientAge + "岁");
                DeaseaseName.Content = question.diseaseName;
                Question.Text = question.question;
                // The panel is made visible and cleared only when there is at least one
                // attachment. With null or empty imgs it keeps its XAML state.
                if (question.imgs != null && question.imgs.Count > 0)
                {
                    PicPanel.Visibility = Visibility.Visible;
                    PicPanel.Children.Clear();
                    foreach (var item in question.imgs)
                    {
                        // The extension is lower-cased, so ".JPG" and ".Png" also match.
                        // Attachments with any other extension get no thumbnail.
                        var ext = Path.GetExtension(item).ToLower();
                        if (ext == ".jpg" || ext == ".bmp" || ext == ".png" || ext == ".jpeg")
                        {
                            // The thumbnail requests the URL with "?type=1" appended, while Tag
                            // keeps the URL without it for the viewer. A relative URL makes the
                            // Uri constructor throw, and the outer catch then ends the whole load.
                            BitmapImage bi = new BitmapImage(new Uri(item + "?type=1", UriKind.Absolute));
                            Image img = new Image();
                            img.Source = bi;
                            img.Tag = item;
                            img.Width = 40;
                            img.Height = 40;
                            img.Margin = new Thickness(4);
                            img.Stretch = Stretch.UniformToFill;
                            img.MouseDown += Img_MouseDown;
                            PicPanel.Children.Add(img);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // MouseDown fires on every click with a growing ClickCount, so only the second click
            // of a double click reaches the viewer.
            if (e.ClickCount < 2)
            {
                return;
            }

            try
            {
                var imageUrl = (sender as Image).Tag as string;
                Controler.GetInstance().LoadImageViewWindow(imageUrl, false);
            }
            catch (Exception)
            {
            }
        }
    }
}
