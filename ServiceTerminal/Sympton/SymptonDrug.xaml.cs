/*
 * Shows one keyword as a heading above a collapsible list of drug rows. The constructor only
 * stores the keyword and the drug list. The Loaded handler fills the heading and builds one
 * SymptonDrugItem per drug in DrugArea, with a count label above them. A click on the header grid
 * toggles the list by animating DrugArea's height between 0 and 42 per drug, and it swaps the plus
 * and minus labels. DrugUnSelectedFunc clears the held selection when the unselected drug is the
 * current one, then calls remarkChanged.
 */
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// SymptonDrug.xaml 的交互逻辑
    /// </summary>
    public partial class SymptonDrug : UserControl
    {
        /// <summary>
        /// Set once in the constructor. Both the Loaded handler and the expand animation read it,
        /// and the animation sizes the area from its Count.
        /// </summary>
        List<DBDrugInfo> drugs = null;

        /// <summary>
        /// The shown code resets this only in DrugUnSelectedFunc. Otherwise it is assigned through
        /// SelectDrug.
        /// </summary>
        DBDrugInfo selectDrug = null;

        string keyword = "";

        public DBDrugInfo SelectDrug
        {
            get { return selectDrug; }
            set { selectDrug = value; }
        }

        /// <summary>
        /// Only stores the values. They are shown when the Loaded event fires.
        /// </summary>
        public SymptonDrug(string keyword, List<DBDrugInfo> drugs)
        {
            this.InitializeComponent();

            this.keyword = keyword;
            this.drugs = drugs;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Keyword.Content = keyword;
                ShowSymptonDrugs(drugs);
            }
            catch (Exception ex)
            {
            }
        }

        void ShowSymptonDrugs(List<DBDrugInfo> drugs)
        {
            try
            {
                // On a null or empty list the label turns red and the method returns before
                // DrugArea is cleared, so any rows already there remain.
                if (drugs == null || drugs.Count == 0)
                {
                    lbCount.Foreground = System.Windows.Media.Brushes.Red;
                    lbCount.Content = "(没有药品)";
                    return;
                }

                lbCount.Foreground = System.Windows.Media.Brushes.DarkGreen;
                // With 3 drugs the label reads "(3种药品)" in dark green.
                lbCount.Content = string.Format("({0}种药品)", drugs.Count);

                DrugArea.Children.Clear();
                foreach (DBDrugInfo dr in drugs)
                {
                    // Each row uses the default type 0, so it keeps its select button rather than
                    // the unselect one.
                    SymptonDrugItem item = new SymptonDrugItem(dr);

                    item.Margin = new Thickness(0, 0, 0, 0);

                    DrugArea.Children.Add(item);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void DrugSelectedFunc(object sender, SymptonDrugEventArgs args)
        {
        }

        public void DrugUnSelectedFunc(object sender, SymptonDrugEventArgs args)
        {
            // Only a match with the current selection clears it and notifies. Unselecting any
            // other drug changes nothing.
            if (selectDrug == args.drug)
            {
                selectDrug = null;

                if (null != remarkChanged)
                {
                    remarkChanged();
                }
            }
        }

        /// <summary>
        /// Called with no arguments, and only after a matching selection has been cleared.
        /// </summary>
        public Action remarkChanged;

        #region 展开收缩

        /// <summary>
        /// Starts false, so the first header click expands the list.
        /// </summary>
        bool bExpand = false;

        private void Grid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!bExpand)
            {
                lbPlus.Visibility = System.Windows.Visibility.Hidden;
                lbMinus.Visibility = System.Windows.Visibility.Visible;

                double dEnd = 0d;
                if (drugs != null)
                {
                    // Each row counts as 42 units. For 5 drugs the target is 210, and a null list
                    // gives 0.
                    dEnd = drugs.Count * 42;
                }

                DoubleAnimation da = new DoubleAnimation(0, dEnd, new Duration(TimeSpan.FromSeconds(0.1)));
                DrugArea.BeginAnimation(StackPanel.HeightProperty, da);
            }
            else
            {
                lbPlus.Visibility = System.Windows.Visibility.Visible;
                lbMinus.Visibility = System.Windows.Visibility.Hidden;

                // Starts from the current animated height, so the collapse begins where the
                // expansion ended.
                DoubleAnimation da = new DoubleAnimation(DrugArea.Height, 0, new Duration(TimeSpan.FromSeconds(0.1)));
                DrugArea.BeginAnimation(StackPanel.HeightProperty, da);
            }

            // Flipped after the animation starts, so the next click takes the other branch.
            bExpand = !bExpand;
        }
        #endregion
    }
}
