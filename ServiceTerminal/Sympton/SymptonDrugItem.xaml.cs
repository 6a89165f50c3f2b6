/*
 * Shows one drug as a row with a type badge letter, the name and spec colored by the otc field,
 * and the maker name. In type 1 the row shows an unselect button instead of a select button. The
 * buttons report through two callback fields that the owner assigns after construction: select
 * hands over the drug, and unselect hands over the row itself. A click on the name opens the drug
 * detail window by the drug's id.
 */
using RALTEVEX.Domain.WebService;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// SymptonDrugItem.xaml 的交互逻辑
    /// </summary>
    public partial class SymptonDrugItem : UserControl
    {
        public DBDrugInfo drug;
        /// <summary>
        /// Only the value 1 changes anything at load, where it swaps the buttons.
        /// </summary>
        int type = 0;               // 0 搜索药品 1 推荐药品

        public SymptonDrugItem(DBDrugInfo drug, int type = 0)
        {
            this.InitializeComponent();

            this.drug = drug;
            this.type = type;
        }

        /// <summary>
        /// Maps drugType codes 1 to 4 to one letter, so 2 gives "S". Any other code gives an empty
        /// string.
        /// </summary>
        string GetDrugTypeString(int type)
        {
            string str = "";

            switch (type)
            {
                case 1:     //基药
                    str = "K";
                    break;
                case 2:     //医保
                    str = "S";
                    break;
                case 3:     //省标
                    str = "P";
                    break;
                case 4:     //院标
                    str = "X";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Uses the same codes as GetDrugTypeString so that the letter and its color match. Unknown
        /// codes stay black.
        /// </summary>
        Brush GetDrugTypeColor(int type)
        {
            Brush brush = Brushes.Black;
            switch (type)
            {
                case 1:
                    brush = Brushes.DarkGreen;
                    break;
                case 2:
                    brush = Brushes.Red;
                    break;
                case 3:
                    brush = Brushes.Green;
                    break;
                case 4:
                    brush = Brushes.Orange;
                    break;
            }

            return brush;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Other type values keep the button visibility set in the XAML.
                if (type == 1)
                {
                    BtnSelect.Visibility = System.Windows.Visibility.Hidden;
                    BtnUnSelect.Visibility = System.Windows.Visibility.Visible;
                }
                // For drugType 0 the badge is left as the XAML sets it.
                if (drug.drugType != 0)
                {
                    DrugType.Visibility = System.Windows.Visibility.Visible;
                    DrugType.Content = GetDrugTypeString(drug.drugType);
                    DrugType.Foreground = GetDrugTypeColor(drug.drugType);
                }


                // Overrides the badge text with "A" but keeps any color set above. For example,
                // drugType 3 with isHighSale 1 shows a green "A".
                if (drug.isHighSale != 0)
                {
                    DrugType.Visibility = System.Windows.Visibility.Visible;
                    DrugType.Content = "A";
                }


                // A drug with commonName "Aspirin" and spec "100mg" shows as "Aspirin(100mg)".
                DrugName.Content = string.Format("{0}({1})", drug.commonName, drug.spec);

                // otc "0" is red and "2" is orange. Any other value, null included, falls to the
                // default blue RGB(5,137,246).
                switch (drug.otc)
                {
                    case "0":
                        DrugName.Foreground = System.Windows.Media.Brushes.Red;
                        break;
                    case "2":
                        DrugName.Foreground = System.Windows.Media.Brushes.Orange;
                        break;
                    default:
                        DrugName.Foreground = new SolidColorBrush(Color.FromRgb(5, 137, 246));
                        break;
                }

                // Newlines become spaces so the maker name stays on one line. A null companyName
                // throws, and the catch below takes it.
                Factory.Content = drug.companyName.Replace('\n', ' ');
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// 药品详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DrugName_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (null != drug)
            {
                // Passes only the drug id, with null as the second argument.
                Controler.GetInstance().LoadDrugDtailWindow(drug.id, null);
            }
        }

        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Hands over the drug object, while unselect hands over this row control.
            if (null != itemSelectedAction)
            {
                itemSelectedAction(drug);
            }
        }
        private void BtnUnSelect_Click(object sender, RoutedEventArgs e)
        {
            if (null != itemDeletedAction)
            {
                itemDeletedAction(this);
            }
        }

        /// <summary>
        /// Both callbacks start null, and a click does nothing until the owner assigns them.
        /// </summary>
        public Action<DBDrugInfo> itemSelectedAction = null;

        public Action<SymptonDrugItem> itemDeletedAction = null;
    }
}
