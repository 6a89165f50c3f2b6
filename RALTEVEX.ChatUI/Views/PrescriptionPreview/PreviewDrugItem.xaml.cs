/*
 * Renders one drug line of the prescription preview from either a local DrugItem or a
 * BusinessDrug, depending on which constructor built it. When the control loads, it fills the name
 * line and the dosage from whichever source is set, checking the DrugItem first. Herbal medicines
 * omit the specification and the "x" separator. Any exception while filling is swallowed, leaving
 * later fields unset.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using System.Windows;
using System.Windows.Controls;

namespace RALTEVEX.ChatUI.Views.PrescriptionPreview
{
    /// <summary>
    /// PreviewDrugItem.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewDrugItem : UserControl
    {
        private DrugItem drug;
        private BusinessDrug bdrug;
        public PreviewDrugItem(DrugItem drug)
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
                if (this.drug != null)
                {
                    if (this.drug.IsChineseHerb)
                    {
                        this.DrugName.Text = this.drug.Name + "  " + this.drug.Number + this.drug.Unit;
                    }
                    else
                    {
                        // For example, Name "Amoxicillin", Specification "0.25g", Number 2 and
                        // Unit "box" give "Amoxicillin  (0.25g)  x  2box".
                        this.DrugName.Text = this.drug.Name + "  (" + this.drug.Specification + ")" + "  x  " + this.drug.Number + this.drug.Unit;
                    }
                    this.Dosage.Text = this.drug.Dosage;
                }
                else if (this.bdrug != null)
                {
                    if (this.bdrug.isChineseHerb)
                    {
                        // Same layout as the DrugItem branch, using the BusinessDrug field names.
                        this.DrugName.Text = this.bdrug.drugName + "  " + this.bdrug.drugNum + this.bdrug.drugUnit;
                    }
                    else
                    {
                        this.DrugName.Text = this.bdrug.drugName + "  (" + this.bdrug.spec + ")" + "  x  " + this.bdrug.drugNum + this.bdrug.drugUnit;
                    }
                    this.Dosage.Text = this.bdrug.dosage;
                }
            }
            catch
            {

            }
        }
    }
}
