/*
 * Shows diagnosis suggestions as a scrolling list of SymptonAssociationItem rows, each 20 pixels
 * high, with one row highlighted as the pending choice. ReadyToSelect moves the highlight and the
 * scroll position, and SelectReadyToSelect fires the highlighted row as if it had been clicked.
 * Reaching the bottom of the scroll raises GetOtherItems so that more rows can be added through
 * AppendItems. Row clicks are passed on through ItemSelectedEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WorkStation;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// SymptonAssociation.xaml 的交互逻辑
    /// </summary>
    public partial class SymptonAssociation : UserControl
    {
        /// <summary>
        /// Rows subscribe the handlers present when they are built, because inside this class the
        /// event is read as its delegate; handlers added later do not reach existing rows.
        /// </summary>
        public event EventHandler<DiagnosisItemSelectArgs> ItemSelectedEvent;

        public event EventHandler GetOtherItems;

        /// <summary>
        /// On a non-empty list the value is clamped to the row range, so 9 with 5 rows becomes 4.
        /// Every row then loses its highlight and the chosen row gets it. On an empty list the raw
        /// value is kept.
        /// </summary>
        public int ReadyToSelect
        {
            get
            {
                return readyToSelect;
            }
            set
            {
                readyToSelect = value;
                if(ListArea.Children.Count != 0)
                {
                    if (readyToSelect < 0)
                    {
                        readyToSelect = 0;
                    }
                    else if (readyToSelect > ListArea.Children.Count - 1)
                    {
                        readyToSelect = ListArea.Children.Count - 1;
                    }

                    foreach (var item in ListArea.Children)
                    {
                        if(item is SymptonAssociationItem)
                        {
                            (item as SymptonAssociationItem).CancelReadyToSelect();
                        }
                    }

                    if (ListArea.Children[readyToSelect] is SymptonAssociationItem)
                    {
                        (ListArea.Children[readyToSelect] as SymptonAssociationItem).SetReadyToSelect();

                        // Keeps the row's bottom edge in view: with a 100-pixel viewport, row 6
                        // ends at 140, so the offset becomes 40. A row ending above the viewport
                        // height scrolls back to the top, and an exact fit leaves the offset
                        // alone.
                        if ((readyToSelect+1) * 20 > Scroll.ActualHeight)
                        {
                            Scroll.ScrollToVerticalOffset((readyToSelect + 1) * 20 - Scroll.ActualHeight);
                        }
                        else if((readyToSelect + 1) * 20 < Scroll.ActualHeight)
                        {
                            Scroll.ScrollToVerticalOffset(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 加载的所有症状联想内容中，作为将要选中的，是输出面板的第几个元素
        /// 效果为背景色变化
        /// </summary>
        private int readyToSelect = -1;

        public SymptonAssociation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选择即将被选择中的输出面板元素，
        /// </summary>
        public void SelectReadyToSelect()
        {
            // A value of -1 means no pending row, and the value returns to -1 after the row fires.
            // If the row lookup or the cast fails, the error is swallowed and the value is kept.
            if(readyToSelect != -1)
            {
                try
                {
                    (ListArea.Children[readyToSelect] as SymptonAssociationItem).OutsideSelect();
                    readyToSelect = -1;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 第一次显示
        /// </summary>
        /// <param name="diags"></param>
        public void ShowItems(List<RALTEVEX.Domain.WebService.Diagnosis> diags)
        {
            // A null or empty list keeps the rows already shown.
            if (diags == null || diags.Count == 0)
            {
                return;
            }

            ListArea.Children.Clear();
            foreach (RALTEVEX.Domain.WebService.Diagnosis diag in diags)
            {
                SymptonAssociationItem item = new SymptonAssociationItem(diag);
                item.ItemSelectedEvent += ItemSelectedEvent;
                item.Width = ListArea.ActualWidth;
                ListArea.Children.Add(item);
            }

            ReadyToSelect = 0;
            Scroll.ScrollToTop();
        }

        public void ClearItems()
        {
            ListArea.Children.Clear();
            ReadyToSelect = 0;
            Scroll.ScrollToTop();
        }

        /// <summary>
        /// 附加加载诊断数据
        /// </summary>
        /// <param name="diags"></param>
        public void AppendItems(List<RALTEVEX.Domain.WebService.Diagnosis> diags)
        {
            if (diags == null || diags.Count == 0)
            {
                return;
            }
            foreach (RALTEVEX.Domain.WebService.Diagnosis diag in diags)
            {
                SymptonAssociationItem item = new SymptonAssociationItem(diag);
                item.ItemSelectedEvent += ItemSelectedEvent;
                item.Width = ListArea.ActualWidth;
                ListArea.Children.Add(item);
            }

            // The counts are equal only when the list was empty before this call, so the first
            // batch gets its top row highlighted.
            if(ListArea.Children.Count == diags.Count)
            {
                ReadyToSelect = 0;
                Scroll.ScrollToTop();
            }
            // Height follows the row count; for example, 12 rows give 240 pixels.
            this.Height = ListArea.Children.Count * 20;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Sets the field rather than the property, so the highlight colors stay while no row
            // counts as pending.
            readyToSelect = -1;
        }

        private void Scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollView = (ScrollViewer)sender;
            // Only a change of the vertical offset counts, so a change of extent or viewport alone
            // does not ask for more rows.
            if (e.VerticalChange != 0 && scrollView.VerticalOffset == scrollView.ScrollableHeight)
            {
                GetOtherItems?.Invoke(this, null);
            }
        }
    }
}
