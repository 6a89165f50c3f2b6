/*
 * Renders one prescription line in PresPreviewWindow from either a live DrugInfo or a stored
 * BusinessDrug, whichever constructor was used. The text is built in the Loaded handler, so it
 * appears once the control joins the visual tree, not at construction.
 */
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// PreviewDrugItem.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewDrugItem : UserControl
    {
        /// <summary>
        /// Exactly one of these is set by the constructors; Loaded checks drug first.
        /// </summary>
        DrugInfo drug = null;
        BusinessDrug bdrug = null;
        public PreviewDrugItem(DrugInfo drug)
        {
            InitializeComponent();
            this.drug = drug;
        }

        public PreviewDrugItem(BusinessDrug bdrug)
        {
            InitializeComponent();
            this.bdrug = bdrug;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Western drugs read "name  (spec)  x  quantityunit", for example "Amoxicillin
                // (0.25g)  x  2box"; Chinese herbs skip the spec and read "name  quantityunit".
                StringBuilder sb = new StringBuilder();
                if (this.drug != null)
                {
                    sb.Append(drug.commonName);
                    if (!drug.isChineseHerb)
                    {
                        sb.Append("  (");
                        sb.Append(drug.spec);
                        sb.Append(")  x  ");
                    }
                    else
                    {
                        sb.Append("  ");
                    }
                    sb.Append(drug.value);
                    sb.Append(drug.unit);
                    this.DrugName.Text = sb.ToString();
                    // Dosage goes to its own text block, separate from the name line.
                    this.Dosage.Text = drug.dosage;
                }
                else if (this.bdrug != null)
                {
                    sb.Append(bdrug.drugName);
                    // This test is the inverse of the one for DrugInfo above, but the two branches
                    // give the same layout.
                    if (bdrug.isChineseHerb)
                    {
                        sb.Append("  ");
                    }
                    else
                    {
                        sb.Append("  (");
                        sb.Append(bdrug.spec);
                        sb.Append(")  x  ");
                    }
                    sb.Append(bdrug.drugNum);
                    sb.Append(bdrug.drugUnit);
                    this.DrugName.Text = sb.ToString();
                    // An exception during formatting is swallowed, leaving both text blocks as
                    // defined in XAML.
                    this.Dosage.Text = bdrug.dosage;
                }
            }
            catch
            {
            }
        }
    }
}
