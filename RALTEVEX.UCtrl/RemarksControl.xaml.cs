/*
 * Suggests remarks for a text box from the shared remark list held by systemDmn.Instance and lets
 * the user pick one by mouse or keyboard. Focus and typing call PopRemarkSelectingList, which
 * fills selectingListBox through GetMatchedRemarks. Picking an item copies its remark into the box
 * and empties the list. Mouse hover and the arrow keys share one marker, the ListBoxItem whose Tag
 * is "1": GetCurrentReadySelectIndex reads it, SetCurrentReadySelectIndex and the hover handler
 * move it, and Return turns it into the real selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RALTEVEX.Domain.Common;
using RALTEVEX.Tools;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.WebService;
using Common.Tools;
using GalaSoft.MvvmLight.Threading;
using RALTEVEX.Domain;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// RemarksControl.xaml 的交互逻辑
    /// </summary>
    public partial class RemarksControl : UserControl
    {
        /// <summary>
        /// Upper bound on suggestions shown across all matching passes.
        /// </summary>
        int limit = 30;//搜索个数限
        public RemarksControl()
        {
            InitializeComponent();
        }
        public void SetToolTip(string toolTip)
        {
            this.RemarkText.ToolTip = toolTip;
        }
        private void PopRemarkSelectingList()
        {
            // Runs on the UI thread because it touches the list box and its item containers.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                string text = RemarkText.Text.Trim();
                // A new collection replaces the list's items on each call, so earlier suggestions
                // never carry over.
                this.selectingListBox.ItemsSource = GetMatchedRemarks(text, limit);

                //默认选中第一条
                ListBoxItem item = this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                // The container can be null when the items were just replaced and not yet
                // generated; the first item is then left unmarked, and the key handler still falls
                // back to index 0.
                if (item != null)
                {
                    item.Tag = "1";
                }
            });

        }
        /// <summary>
        /// Fills the list in priority order: exact match, prefix, inner substring, then similarity
        /// of at least 0.8, skipping duplicates and stopping at the limit. Empty text matches every
        /// remark as a prefix.
        /// </summary>
        private ObservableCollection<RemarkCach> GetMatchedRemarks(string text, int limit)
        {
            ObservableCollection<RemarkCach> list = new ObservableCollection<RemarkCach>();
            // When the shared list is null, `h1 < remarkList?.Count` compares against null and is
            // false, so every pass runs zero times and an empty collection is returned.
            List<RemarkCach> remarkList = systemDmn.Instance.remarks;
            string str = text;

            for (int h1 = 0; h1 < remarkList?.Count; h1++)
            {
                RemarkCach remarkbook = remarkList[h1];
                if (remarkbook.remark.Length >= str.Length && remarkbook.remark == str)
                {
                    list.Add(remarkbook);
                    // The break ends only the current pass; the count checks before each later
                    // pass keep those passes from running once the limit is reached.
                    if (list.Count >= limit)
                    {
                        break;
                    }
                }
            }

            if (list.Count < limit)
            {
                for (int h1 = 0; h1 < remarkList?.Count; h1++)
                {
                    RemarkCach remarkbook = remarkList[h1];
                    // The length test keeps Substring from throwing when a remark is shorter than
                    // the text. Example: text "ab" and remark "a" are skipped instead of failing.
                    if (remarkbook.remark.Length >= str.Length && remarkbook.remark.Substring(0, str.Length) == str && !list.Contains(remarkbook))
                    {
                        list.Add(remarkbook);
                        if (list.Count >= limit)
                        {
                            break;
                        }
                    }
                }

                if (list.Count < limit)
                {
                    for (int h1 = 0; h1 < remarkList?.Count; h1++)
                    {
                        RemarkCach remarkbook = remarkList[h1];
                        // IndexOf greater than zero leaves out prefix matches, which the previous
                        // pass already took.
                        if (remarkbook.remark.Length >= str.Length && remarkbook.remark.IndexOf(str, 0) > 0 && !list.Contains(remarkbook))
                        {
                            list.Add(remarkbook);
                            if (list.Count >= limit)
                            {
                                break;
                            }
                        }
                    }

                    if (list.Count < limit)
                    {
                        for (int h1 = 0; h1 < remarkList?.Count; h1++)
                        {
                            RemarkCach remarkbook = remarkList[h1];
                            // The similarity pass also needs the remark to be at least as long as
                            // the text. The Contains test skips entries that an earlier pass
                            // already added.
                            if (remarkbook.remark.Length >= str.Length && DiagnosisHelper.GetSimilarIndex(str, remarkbook.remark) >= 0.8 && !list.Contains(remarkbook))
                            {
                                list.Add(remarkbook);
                                if (list.Count >= limit)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        private void selectingListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.selectingListBox.SelectedItem != null)
            {
                var remarkCach = this.selectingListBox.SelectedItem as RemarkCach;
                // Setting Text raises TextChanged, but the text box is not focused while the list
                // holds focus, so the list is not reopened.
                this.RemarkText.Text = remarkCach.remark;
            }
            // Clearing the source closes the list after any selection, including one that set the
            // text.
            this.selectingListBox.ItemsSource = null;
        }

        /// <summary>
        /// Hover marks the item under the pointer and clears every other marker, so a following
        /// arrow key starts from the hovered item. Items with no generated container are skipped.
        /// </summary>
        private void selectingListItemBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            foreach (object item in this.selectingListBox.Items)
            {
                ListBoxItem listBoxItem = this.selectingListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (listBoxItem != null)
                {
                    if (listBoxItem.IsMouseOver)
                    {
                        listBoxItem.Tag = "1";
                    }
                    else
                    {
                        listBoxItem.Tag = null;
                    }
                }
            }
        }

        private void RemarkText_GotFocus(object sender, RoutedEventArgs e)
        {
            // When the box shows the placeholder "暂无", the patient's Remark in the domain is
            // cleared before suggestions are built.
            if (this.RemarkText.Text == "暂无")
            {
                PatientInfoDmn.Instance.Remark = "";
            }
            PopRemarkSelectingList();
        }

        private void RemarkText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keeps the list while the mouse is over it so a click can still select an item.
            if (this.selectingListBox.IsMouseOver == false)
            {
                this.selectingListBox.ItemsSource = null;
            }
        }

        private void RemarkText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only typing in a focused box opens suggestions, not text set from code or a
            // selection.
            if (this.RemarkText.IsFocused)
            {
                PopRemarkSelectingList();
            }
        }

        private void selectingListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The starting point is the marked item, or 0 when none is marked. Example: with the
            // marker on item 2, Down asks for item 3, and the move is ignored if item 3 does not
            // exist.
            int index = GetCurrentReadySelectIndex();
            if (e.Key == Key.Down)
            {
                index++;
                SetCurrentReadySelectIndex(index);
            }
            else if (e.Key == Key.Up)
            {
                index--;
                SetCurrentReadySelectIndex(index);
            }
            else if (e.Key == Key.Return)
            {
                // Return with no marked item selects index 0, which GetCurrentReadySelectIndex
                // falls back to.
                this.selectingListBox.SelectedIndex = index;
            }
        }
        private int GetCurrentReadySelectIndex()
        {
            for (int i = 0; i < selectingListBox.Items.Count; i++)
            {
                ListBoxItem item = this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (item != null && (string)item.Tag == "1")
                {
                    return i;
                }
            }
            // An empty list or a list with no marked item also gives 0.
            return 0;
        }
        private void SetCurrentReadySelectIndex(int index)
        {
            // Out-of-range moves are ignored, so the marker stops at the first and last items.
            if (index < 0 || index > selectingListBox.Items.Count - 1)
            {
                return;
            }
            // Every existing marker is cleared first, so only one item carries "1" after the move.
            for (int i = 0; i < selectingListBox.Items.Count; i++)
            {
                ListBoxItem item = this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (item != null && (string)item.Tag == "1")
                {
                    item.Tag = null;
                }
            }

            // If the target container is not generated, no item is marked, and the next key press
            // starts again from index 0.
            ListBoxItem readyItem = this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            if (readyItem != null)
            {
                readyItem.Tag = "1";
            }
        }
    }
}
