/*
 * Shows one herb of a traditional prescription as a name, with the dosage in brackets when
 * present, plus separate quantity and unit labels. The source is either a DrugInfo or a
 * BusinessDrug, and the text is filled when the control loads.
 */
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// TradPreviewDrugItem.xaml 的交互逻辑
    /// </summary>
    public partial class TradPreviewDrugItem : UserControl
    {
        DrugInfo drug = null;
        BusinessDrug bdrug = null;
        public TradPreviewDrugItem(DrugInfo drug)
        {
            InitializeComponent();
            this.drug = drug;
        }

        public TradPreviewDrugItem(BusinessDrug bdrug)
        {
            InitializeComponent();
            this.bdrug = bdrug;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only one source is set; DrugInfo is checked first, and if both are null the
                // labels keep their XAML defaults.
                if (this.drug != null)
                {
                    // 药品名称和用量
                    this.tbDrugName.Text = drug.commonName;
                    // The dosage is appended only when it is non-empty: name "A" with dosage "B"
                    // gives "A(B)", and name "A" with an empty dosage stays "A".
                    if (!string.IsNullOrEmpty(drug.dosage))
                    {
                        this.tbDrugName.Text += string.Format("({0})", drug.dosage);
                    }
                    // The quantity and the unit go into two labels, which keeps them apart from
                    // the name text.
                    this.DrugNumber.Content = drug.value.ToString();
                    this.DrugUnit.Content = drug.unit;
                }
                else if (this.bdrug != null)
                {
                    // 药品名称和用量
                    this.tbDrugName.Text = bdrug.drugName;
                    if (!string.IsNullOrEmpty(bdrug.dosage))
                    {
                        this.tbDrugName.Text += string.Format("({0})", bdrug.dosage);
                    }
                    this.DrugNumber.Content = bdrug.drugNum.ToString();
                    this.DrugUnit.Content = bdrug.drugUnit;
                }
            }
            catch
            {
            }
        }
    }
}
