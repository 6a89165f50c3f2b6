/*
 * Shows one recommended drug as a label with its Chinese name, coloured by its otc code when the
 * control loads. The constructor only stores the drug info, and the Loaded handler is the only
 * reader.
 */
using System.Windows;
using System.Windows.Media;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTDrugRecommandItem.xaml 的交互逻辑
    /// </summary>
    public partial class INTDrugRecommandItem
    {
        private JSSimpleDrugInfo drugInfo;

        public INTDrugRecommandItem(JSSimpleDrugInfo drugInfo)
        {
            InitializeComponent();
            this.drugInfo = drugInfo;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DrugName.Content = drugInfo.cnName;
            // An otc of 0 gives red and 2 gives orange. Every other value, including 1, falls
            // through to the default blue (5, 137, 246).
            switch (drugInfo.otc)
            {
                case 0:
                    DrugName.Foreground = Brushes.Red;
                    break;
                case 2:
                    DrugName.Foreground = Brushes.Orange;
                    break;
                default:
                    DrugName.Foreground = new SolidColorBrush(Color.FromRgb(5, 137, 246));
                    break;
            }
        }
    }
}
