/*
 * Shows a scrollable list of name suggestions and tracks one highlighted index, readyToSelect.
 * Callers move that index through the ReadyToSelect property and confirm it with
 * SelectReadyToSelect. ShowItems rebuilds the rows and wires each row's ItemSelectedEvent to this
 * control's subscribers, so a click or a confirmed highlight reaches the same handlers. The value
 * -1 means nothing is highlighted; it is set on mouse leave and after a confirmed selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// NameAssociations.xaml 的交互逻辑
    /// </summary>
    public partial class NameAssociations : UserControl
    {
        public event Action<string> ItemSelectedEvent;

        private int readyToSelect = -1;

        public int ReadyToSelect
        {
            get
            {
                return readyToSelect;
            }
            set
            {
                // The raw value is stored before the empty check, so with no rows the index keeps
                // whatever was assigned, for example 0 after ClearItems.
                readyToSelect = value;

                if (ListArea.Children.Count == 0)
                {
                    return;
                }

                // Clamps to the row range: with 5 rows, -1 becomes 0 and 7 becomes 4.
                if (readyToSelect < 0)
                {
                    readyToSelect = 0;
                }
                else if (readyToSelect > ListArea.Children.Count - 1)
                {
                    readyToSelect = ListArea.Children.Count - 1;
                }

                foreach ( var item in ListArea.Children)
                {
                    if (item is NameAssciationItem)
                    {
                        (item as NameAssciationItem).CancelReadyToSelect();
                    }
                }

                if (ListArea.Children[readyToSelect] is NameAssciationItem)
                {
                    (ListArea.Children[readyToSelect] as NameAssciationItem).SetReadyToSelect();

                    // Rows are taken as 32 units tall. For index 9 the row bottom is 320, and with
                    // a 200-high viewport the list scrolls to 120 so that row sits at the bottom.
                    // A row whose bottom lies within the viewport height resets the scroll to the
                    // top.
                    if ((readyToSelect+1)*32>Scroll.ActualHeight)
                    {
                        Scroll.ScrollToVerticalOffset((readyToSelect+1)*32 - Scroll.ActualHeight);
                    }
                    else if ((readyToSelect + 1) * 32 < Scroll.ActualHeight)
                    {
                        Scroll.ScrollToVerticalOffset(0);
                    }
                }
            }
        }

        public NameAssociations()
        {
            InitializeComponent();
        }

        public void SelectReadyToSelect()
        {
            // With -1 there is nothing to confirm. Exceptions from an out-of-range index, or from
            // a child that is not a NameAssciationItem, are swallowed.
            if (readyToSelect != -1)
            {
                try
                {
                    (ListArea.Children[readyToSelect] as NameAssciationItem).OutsideSelect();
                    readyToSelect = -1;
                }
                catch
                {

                }

            }
        }

        public void ShowItems(List<string> names )
        {
            ListArea.Children.Clear();

            if (names == null || names.Count == 0)
            {
                return;
            }

            foreach ( var name in names)
            {
                NameAssciationItem item = new NameAssciationItem(name);
                // This copies the handlers subscribed at this moment into the row; handlers added
                // to this control later do not reach rows already shown.
                item.ItemSelectedEvent += ItemSelectedEvent;
                item.HorizontalAlignment = HorizontalAlignment.Stretch;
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

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only the index is reset; the highlighted row keeps its highlight colour.
            readyToSelect = -1;
        }
    }
}
