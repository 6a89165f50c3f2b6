/*
 * Diagnosis search box: the typed text is trimmed and passed to DiagnosisHelper.GetDiagnoses, and
 * the matches fill a list box under the input. A keyboard cursor, separate from the list's real
 * selection, is kept by setting an item container's Tag to "1". Mouse hover and the Up/Down keys
 * move that cursor, and Return turns it into the SelectedIndex. A pick from the list is wrapped in
 * a TentativeDiagnosis and raised as the bubbling SelectDiagnosEvent, after which the input and
 * list are cleared. A pick from the modal TDTableWindow raises the same event, and a
 * "PatientInfoClear" message empties the input.
 */
using RALTEVEX.Domain.WebService;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using RALTEVEX.Tools;
using GalaSoft.MvvmLight.Messaging;
using RALTEVEX.Domain;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// SearchDiagnosisCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class SearchDiagnosisCtrl : UserControl
    {
        public SearchDiagnosisCtrl()
        {
            InitializeComponent();

            // Makes the text box's bindings resolve against this control instead of an inherited
            // DataContext.
            tdInputTextBox.DataContext = this;

            // Registered under the "PatientInfoClear" token with this control as recipient, so any
            // object sent with that token clears the input; the payload itself is ignored.
            Messenger.Default.Register<object>(this, "PatientInfoClear", PatientInfoClear);
        }

        private void PatientInfoClear(object obj)
        {
            // BeginInvoke queues the work on this control's UI thread, whatever thread sent the
            // message. Text is set to null and pushed to the bound source, so the source sees the
            // cleared value, and is then left as an empty string.
            Dispatcher.BeginInvoke((Action)(() => { this.tdInputTextBox.Text = null; InputTextUpdateSrc(this.tdInputTextBox); this.tdInputTextBox.Text = ""; }));
        }

        /// <summary>
        /// Fires for a user pick and again when ItemsSource is set to null below; in that second
        /// pass SelectedItem is no longer a Diagnosis, so only the clearing runs.
        /// </summary>
        private void selectingListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.selectingListBox.SelectedItem is Diagnosis sD)
            {
                // Copies name, id and sex into a new TentativeDiagnosis; the listed Diagnosis
                // object itself is not passed on.
                var tD = new TentativeDiagnosis();
                tD.DiagnosisName = sD.name;
                tD.DiagnosisID = sD.id;
                tD.sex = sD.sex;

                // The payload travels in FtRoutedEventArgs.data; the event is registered with a
                // plain RoutedEventHandler, so handlers must cast the args to read it.
                FtRoutedEventArgs args = new FtRoutedEventArgs();
                args.data = tD;
                args.RoutedEvent = SelectDiagnosEvent;
                this.RaiseEvent(args);

                // Pushes the current input text to its binding before the box is emptied below.
                this.InputTextUpdateSrc(tdInputTextBox);
            }

            // Runs whether or not a Diagnosis was picked, so any selection change closes the
            // suggestions.
            this.tdInputTextBox.Text = "";
            this.selectingListBox.ItemsSource = null;
        }

        private void PopTDSelectingList()
        {
            // Because of Trim, whitespace-only input counts as empty and drops the list instead of
            // querying.
            string text = this.tdInputTextBox.Text.Trim();
            if (!string.IsNullOrEmpty(text))
            {
                this.selectingListBox.ItemsSource = diagnosisHelper.GetDiagnoses(text);
                // Forces item containers to be generated now; without it ContainerFromIndex(0) can
                // return null right after ItemsSource changes, and the first match would not be
                // marked.
                this.selectingListBox.UpdateLayout();

                var fstListItem = this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (fstListItem != null)
                {
                    // A fresh result list starts with the Tag "1" cursor on the first match.
                    fstListItem.Tag = "1";
                }
            }
            else
            {
                this.selectingListBox.ItemsSource = null;
            }
        }

        /// <summary>
        /// Marks whichever generated container is under the mouse and clears the mark on every
        /// other one, so hover and the arrow keys share one cursor.
        /// </summary>
        private void selectingListItemBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            foreach (var item in this.selectingListBox.Items)
            {
                if (this.selectingListBox.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem lbi)
                {
                    if (lbi.IsMouseOver)
                    {
                        lbi.Tag = "1";
                    }
                    else
                    {
                        lbi.Tag = null;
                    }
                }
            }
        }

        private void selectingListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Up/Down step from the marked item. At either end SetCurrentReadySelectIndex ignores
            // the out-of-range index and the cursor stays put; for example, in a three-item list
            // Down from 0 gives 1, while Up from 0 gives -1 and nothing changes.
            int preSelectIndex = this.GetCurrentReadySelectIndex();
            if (e.Key == Key.Down)
            {
                preSelectIndex = preSelectIndex + 1;
                this.SetCurrentReadySelectIndex(preSelectIndex);
                return;
            }
            if (e.Key == Key.Up)
            {
                preSelectIndex = preSelectIndex - 1;
                this.SetCurrentReadySelectIndex(preSelectIndex);
                return;
            }
            if (e.Key == Key.Return)
            {
                // Setting SelectedIndex raises SelectionChanged, which performs the actual pick.
                this.selectingListBox.SelectedIndex = preSelectIndex;
            }
        }

        /// <summary>
        /// Returns the first index whose container is tagged "1", or 0 when none is tagged or no
        /// containers exist, so Return with no cursor picks the first item.
        /// </summary>
        private int GetCurrentReadySelectIndex()
        {
            for (int i = 0; i < this.selectingListBox.Items.Count; i++)
            {
                if (this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem lbi && (string)lbi.Tag == "1")
                {
                    return i;
                }
            }
            return 0;
        }

        private void SetCurrentReadySelectIndex(int index)
        {
            // Out-of-range indexes return before any mark is cleared, so an invalid step leaves
            // the current cursor intact.
            if (index < 0 || index > this.selectingListBox.Items.Count - 1)
            {
                return;
            }

            for (int i = 0; i < this.selectingListBox.Items.Count; i++)
            {
                if (this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem lbi && (string)lbi.Tag == "1")
                {
                    lbi.Tag = null;
                }
            }

            // If the target has no generated container, the old mark is already gone and nothing
            // gets marked, so the next lookup falls back to index 0.
            var selectedListBoxItem = this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            if (selectedListBoxItem != null)
            {
                selectedListBoxItem.Tag = "1";
            }
        }

        /// <summary>
        /// Pushes the text box's current Text to its bound source on demand; a box with no Text
        /// binding is left alone.
        /// </summary>
        private void InputTextUpdateSrc(TextBox textBox)
        {
            System.Windows.Data.BindingExpression be = null;
            be = textBox.GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            {
                be.UpdateSource();
            }
        }

        private void tdInputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.PopTDSelectingList();
        }

        private void tdInputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keeps the list while the pointer is over it, so a click on an item that takes focus
            // from the text box can still select it.
            if (!this.selectingListBox.IsMouseOver)
            {
                this.selectingListBox.ItemsSource = null;
            }
        }

        private void tdInputTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.PopTDSelectingList();
        }

        /// <summary>
        /// Bubbling event, so any ancestor can handle a pick through AddHandler or through the
        /// OnSelectDiagnos wrapper below.
        /// </summary>
        public static readonly RoutedEvent SelectDiagnosEvent = EventManager.RegisterRoutedEvent("OnSelectDiagnos", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchDiagnosisCtrl));

        /// <summary>
        ///  类似于Click回调
        /// </summary>
        public event RoutedEventHandler OnSelectDiagnos
        {
            add { this.AddHandler(SelectDiagnosEvent, value); }
            remove { this.RemoveHandler(SelectDiagnosEvent, value); }
        }

        private void addBtn_Click(object sender, RoutedEventArgs e)
        {
            // Shows TDTableWindow modally, then reads the pick from the shared
            // TDTableWindowViewMode.Instance once it closes; a null pick, or one with an empty
            // name, raises nothing.
            var parentWindow = Window.GetWindow(this);
            TDTableWindow tableDlg = new TDTableWindow();
            tableDlg.ShowDialog();
            if (TDTableWindowViewMode.Instance.SelectedSickness != null && !string.IsNullOrEmpty(TDTableWindowViewMode.Instance.SelectedSickness.name))
            {
                var tD = new TentativeDiagnosis();
                tD.DiagnosisName = TDTableWindowViewMode.Instance.SelectedSickness.name;
                tD.DiagnosisID = TDTableWindowViewMode.Instance.SelectedSickness.id;
                tD.sex = TDTableWindowViewMode.Instance.SelectedSickness.sex;
                FtRoutedEventArgs args = new FtRoutedEventArgs();
                args.data = tD;
                args.RoutedEvent = SelectDiagnosEvent;
                this.RaiseEvent(args);
                this.InputTextUpdateSrc(tdInputTextBox);
            }
        }

        public string InputText { get; set; }

        RALTEVEX.Tools.DiagnosisHelper diagnosisHelper = new DiagnosisHelper();

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
