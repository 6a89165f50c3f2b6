/*
 * A user control that lists nearby hospitals. When it loads, it asks the business layer for
 * hospitals near its coordinates, unless a list has already been shown. ShowNearHos then builds
 * one INTHosControl row per hospital. Each row gets an image, the name, a grade label, the
 * address, the distance and service badges, and is stacked into the list area. The public
 * coordinate fields must be set before the control's Loaded event fires.
 */
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTNearHospital.xaml 的交互逻辑
    /// </summary>
    public partial class INTNearHospital : UserControl
    {
        public INTNearHospital()
        {
            InitializeComponent();
        }

        #region 显示附近医院
        public string tokenId;
        public double longitude;
        public double latitude;

        /// <summary>
        /// 是否已经加载附近医院(不重复加载)
        /// </summary>
        private Boolean bLoaded;

        /// <summary>
        /// 展示附近医院列表
        /// </summary>
        /// <param name="nearhos"></param>
        public void ShowNearHos(List<INTNearHos> nearhos)
        {
            bLoaded = true;
            if (nearhos == null)
            {
                this.hosCount.Content = "共 0 家";
            }
            else
            {
                try
                {
                    this.hosCount.Content = string.Format("共{0}家", nearhos.Count);
                    for (int i = 0; i < nearhos.Count; i++)
                    {
                        INTHosControl hos = new INTHosControl();

                        // The picture is loaded from its URI. If it is still downloading after
                        // EndInit, the DownloadCompleted handler assigns it once it arrives;
                        // otherwise it is assigned at once.
                        if (!string.IsNullOrEmpty(nearhos[i].titlePic))
                        {
                            BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.UriSource = new Uri(nearhos[i].titlePic);
                            bitmapImage.EndInit();
                            bitmapImage.DownloadCompleted += (sender, args) =>
                            {
                                hos.hosImage.Source = (BitmapImage)sender;
                            };
                            if (!bitmapImage.IsDownloading)
                            {
                                hos.hosImage.Source = bitmapImage;
                            }
                        }
                        hos.hosName.Text = nearhos[i].cnName;
                        hos.hosLevel.Content = GetHosGrade(nearhos[i].grade);
                        hos.hosAdd.Text = nearhos[i].addr;
                        // The distance is divided by 1000 and shown with two decimals and a
                        // kilometre suffix, so 3000 becomes "3.00千米".
                        hos.distance.Text = string.Format("{0:F2}", (nearhos[i].distance / 1000)) + "千米";
                        // Each service badge is hidden when its flag is 0 and shown for any other
                        // value.
                        hos.consult.Visibility = nearhos[i].report == 0 ? Visibility.Collapsed : Visibility.Visible;
                        hos.checkUp.Visibility = nearhos[i].physical == 0 ? Visibility.Collapsed : Visibility.Visible;
                        hos.regist.Visibility = nearhos[i].apot == 0 ? Visibility.Collapsed : Visibility.Visible;
                        hos.shuttle.Visibility = nearhos[i].shuttle == 0 ? Visibility.Collapsed : Visibility.Visible;
                        // The "no service" marker is only shown when all four flags are 0.
                        if (nearhos[i].report == 0 && nearhos[i].physical == 0 && nearhos[i].apot == 0 && nearhos[i].shuttle == 0)
                        {
                            hos.noService.Visibility = Visibility.Visible;
                        }
                        // Rows are sized from this control's current ActualWidth, less 30, to
                        // allow for their 10-unit side margins.
                        hos.Width = this.ActualWidth - 30;
                        hos.Margin = new Thickness(10, 10, 10, 0);
                        this.nearHosArea.Children.Add(hos);

                        this.Scroll.InvalidateVisual();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Maps the numeric grade to its display label. Codes 8 and 9 share a label, and any code
        /// not listed falls back to the default label.
        /// </summary>
        private string GetHosGrade(int grade)
        {
            switch (grade)
            {
                case 0:
                    return "无等级";
                case 6:
                    return "体检机构";
                case 7:
                    return "社区医院";
                case 8:
                    return "专科医院";
                case 9:
                    return "专科医院";
                case 10:
                    return "一级丙等";
                case 11:
                    return "一级乙等";
                case 12:
                    return "一级甲等";
                case 13:
                    return "二级丙等";
                case 14:
                    return "二级乙等";
                case 15:
                    return "二级甲等";
                case 16:
                    return "三级丙等";
                case 17:
                    return "三级乙等";
                case 18:
                    return "三级甲等";
                case 19:
                    return "三级特等";
                default:
                    return "暂无";
            }
        }

        /// <summary>
        /// Requests the hospital list only if none has been shown yet, passing this control
        /// together with the stored longitude and latitude.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
            {
                BusinessModule.Business.GetInstance().INTGetNearHos(this.longitude, this.latitude, this);
            }
        }
        #endregion
    }
}
