/*
 * Shows one prescription template as a collapsible section. Its body, DrugArea, holds one
 * SymptonDrugItem row per drug, and each row is 42 pixels high. When the header is first clicked
 * with nothing cached, the section shows a loading ring in a one-row body and raises itemExpanded
 * so the owner can fetch drugs. The owner answers through SetDrugs, which caches the matching list
 * and renders it with ShowPresDrugs. Later clicks reuse the cached list, or show the no-data row
 * once noData is set, and each click flips bExpand between expanding and retracting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WorkStation.UI.Sympton;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// PresTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class PresTemplate : UserControl
    {
        /// <summary>
        /// Drugs cached by SetDrugs; while this is null or empty, opening the section asks the
        /// owner for data again unless noData is set.
        /// </summary>
        List<RALTEVEX.Domain.WebService.DBDrugInfo> drugs = null;
        /// <summary>
        /// True while the section is open; Grid_PreviewMouseUp flips it after every click,
        /// whichever branch ran.
        /// </summary>
        bool bExpand = false;
        bool autoLoad = false;
        /// <summary>
        /// Set by SetNoDrug or by an empty reply; it makes expansion show lbNodata instead of
        /// raising itemExpanded.
        /// </summary>
        bool noData = false;
        /// <summary>
        /// Also the key compared with KeywordDrug.key in SetDrugs, so it must equal the key carried
        /// by the reply data.
        /// </summary>
        public string templateName = "";
        public Action remarkChanged;//追加备注变更委托

        public Action<RALTEVEX.Domain.WebService.DBDrugInfo> drugSelected;

        private long storeId = -1;

        /// <summary>
        /// Raised with this section when it opens with no cached drugs and noData unset, so the
        /// receiver can load the list and pass it to SetDrugs.
        /// </summary>
        public Action<PresTemplate> itemExpanded;

        public PresTemplate(string templateName, long storeId,bool autoLoad)
        {
            InitializeComponent();
            this.templateName = templateName;
            this.storeId = storeId;
            this.autoLoad = autoLoad;
        }

        public void SetNoDrug()
        {
            noData = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                TemplateName.Content = templateName;
            }
            catch { }
        }

        /// <summary>
        /// Handles a lookup reply. On failure it shows the error for 1.5 seconds and collapses the
        /// body. On an empty list it sets noData and shows the one-row no-data body. Otherwise it
        /// takes the first entry whose key equals templateName; if no key matches, nothing changes
        /// and the loading ring stays visible.
        /// </summary>
        public void SetDrugs(bool result, Exception error, List<RALTEVEX.Domain.WebService.KeywordDrug> drugs)
        {
            try
            {
                if (!result)
                {
                    WorkStation.Controler.GetInstance().ShowError(error.Message, 1.5);
                    RetractContentArea(0.1);
                    return;
                }
                else if (drugs == null || drugs.Count == 0)
                {
                    noData = true;
                    loadRing.Visibility = Visibility.Hidden;
                    lbNodata.Visibility = Visibility.Visible;
                    ExpandContentArea(1 * 42, 0.1);
                    return;
                }
                else
                {
                    bool found = false;
                    foreach (RALTEVEX.Domain.WebService.KeywordDrug d in drugs)
                    {
                        if (d.key == this.templateName)
                        {
                            found = true;
                            lbNodata.Visibility = Visibility.Hidden;
                            this.drugs = d.drugs;

                            // Before the control is loaded, the list is only cached and no rows
                            // are built here.
                            if (!this.IsLoaded)
                            {
                                return;
                            }
                            ShowPresDrugs(d.drugs);
                            return;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        public void ShowPresDrugs(List<RALTEVEX.Domain.WebService.DBDrugInfo> drugs)
        {
            try
            {
                // An empty list returns at once, leaving the earlier rows and the loading ring as
                // they were.
                if (drugs == null || drugs.Count == 0) return;
                DrugArea.Children.Clear();

                foreach (RALTEVEX.Domain.WebService.DBDrugInfo drug in drugs)
                {
                    SymptonDrugItem item = new SymptonDrugItem(drug, 0);
                    item.Margin = new Thickness(0, 0, 0, 0);
                    // Combining delegates takes the handlers as they are at this moment, so
                    // drugSelected must be assigned before the rows are built for selections to
                    // reach it.
                    item.itemSelectedAction += this.drugSelected;
                    DrugArea.Children.Add(item);
                }

                loadRing.Visibility = Visibility.Hidden;
                // Body height grows by 42 pixels per row; for example, 3 drugs give 126.
                ExpandContentArea(drugs.Count * 42, 0.1);
            }
            catch { }
        }

        public void DrugSelectedFunc(object sender, SymptonDrugEventArgs args)
        {

        }

        public void DrugUnSelectedFunc(object sender, SymptonDrugEventArgs args)
        {

        }

        private void ExpandContentArea(double desireHeight, double duringTime = 0.1)
        {
            this.lbPlus.Visibility = Visibility.Hidden;
            this.lbMinus.Visibility = Visibility.Visible;
            DrugArea.Height = desireHeight;
        }

        private void RetractContentArea(double duringTime = 0.1)
        {
            this.lbPlus.Visibility = Visibility.Visible;
            this.lbMinus.Visibility = Visibility.Hidden;
            DrugArea.Height = 0;
        }

        private void Grid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!this.bExpand)
            {
                double desireHeight = 0;

                if (this.drugs != null && this.drugs.Count > 0)
                {
                    loadRing.Visibility = Visibility.Hidden;
                    desireHeight = drugs.Count * 42;
                    ExpandContentArea(desireHeight, 0.1);
                }
                else if (!this.noData)
                {
                    if (this.drugs == null || this.drugs.Count == 0)
                    {
                        loadRing.Visibility = Visibility.Visible;
                        desireHeight = 1 * 42;
                        ExpandContentArea(desireHeight, 0.1);
                        this.itemExpanded?.Invoke(this);
                    }
                }
                else if (this.noData)
                {
                    lbNodata.Visibility = Visibility.Visible;
                    desireHeight = 1 * 42;
                    ExpandContentArea(desireHeight, 0.1);
                }
            }
            else
            {
                this.RetractContentArea(0.1);
            }

            this.bExpand = !this.bExpand;
        }

        private void cbSelectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in DrugArea.Children)
            {
            }
        }
    }
}
