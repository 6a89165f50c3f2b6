/*
 * Shows one MeasureDetail record as a panel of labels. A record passed to the constructor is
 * rendered when the control loads. A caller can also pass a record to ShowMeasureInfo at any time,
 * which overwrites every label. GetBloodType turns the record's bloodType code into the text shown
 * beside the blood value.
 */
using RALTEVEX.Domain.WebService;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.Chat {
    /// <summary>
    /// MeasureInfo.xaml 的交互逻辑
    /// </summary>
    public partial class MeasureInfo : UserControl {
        public MeasureDetail measure = null;

        public MeasureInfo(MeasureDetail measure = null) {
            InitializeComponent();
            this.measure = measure;
        }

        /// <summary>
        /// With no record from the constructor, the labels keep their XAML content until
        /// ShowMeasureInfo is called.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            if (this.measure != null) {
                ShowMeasureInfo(measure);
            }
        }

        /// <summary>
        /// Each code from "0" to "8" maps to a fixed label. Any other code, null included, matches
        /// no case and yields an empty string.
        /// </summary>
        public string GetBloodType(string bloodType) {
            string bType = "";
            switch (bloodType) {
                case "0":
                    bType = "空腹";
                    break;
                case "1":
                    bType = "餐后";
                    break;
                case "2":
                    bType = "早餐前";
                    break;
                case "3":
                    bType = "早餐后";
                    break;
                case "4":
                    bType = "午餐前";
                    break;
                case "5":
                    bType = "午餐后";
                    break;
                case "6":
                    bType = "晚餐前";
                    break;
                case "7":
                    bType = "晚餐后";
                    break;
                case "8":
                    bType = "睡前";
                    break;
            }
            return bType;
        }

        /// <summary>
        /// There is no null check here, so measure must be non-null. Fields are shown as they are,
        /// with units appended to the pressure, rate and age.
        /// </summary>
        public void ShowMeasureInfo(MeasureDetail measure) {
            MeasureTime.Content = measure.measureTime;
            Address.Content = measure.addr;
            BloodPressure.Content = measure.hbp + " / " + measure.lbp + " mmHg";
            Rate.Content = measure.pr + " bpm";
            ANSAge.Content = measure.measureAge + "岁";
            ANSPeace.Content = measure.ansBal;
            Doctor.Content = measure.fullName;
            Advice.Content = measure.pharmAdvice;

            // For a numeric value this format gives two decimals, so 65.5 shows as 65.50.
            weight.Content = string.Format("{0:0.00}", measure.weight);
            height.Content = string.Format("{0:0.00}", measure.height);
            blood.Content = string.Format("{0:0.00}", measure.blood);

            bloodType.Content = GetBloodType(measure.bloodType);
        }
    }
}
