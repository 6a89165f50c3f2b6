/*
 * Shows a two-level diagnosis picker. On load, the window takes the shared diagnosis list, puts
 * entries whose id has at most three characters into DepartmentList and selects the first one.
 * Each department selection then fills SicknessList with the entries whose id extends that
 * department's id by exactly three characters. The view model is a lazily created process-wide
 * singleton, so every window instance binds to the same object and its lists remain set after a
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using Common.Tools;
using RALTEVEX.Domain;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// TDTableWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TDTableWindow : Window
    {
        /// <summary>
        /// Shared singleton, so whatever this window sets here is also seen by later TDTableWindow
        /// instances.
        /// </summary>
        private TDTableWindowViewMode viewMode = TDTableWindowViewMode.Instance;
        /// <summary>
        /// Full diagnosis list, searched again on every department selection to find its children.
        /// </summary>
        private List<Diagnosis> userDiags = new List<Diagnosis>();
        public TDTableWindow()
        {
            InitializeComponent();
            this.DataContext = this.viewMode;
        }
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.userDiags = systemDmn.Instance.diagnosis;
            // Ids of up to three characters count as top-level departments. A diagnosis with a
            // null id throws here.
            viewMode.DepartmentList = this.userDiags.Where(p => p.id.Length <= 3).ToList();
            if (viewMode.DepartmentList.Count() > 0)
            {
                // Selecting the first department lets the selection handler fill SicknessList
                // straight away, so the user never sees an empty second list.
                this.departmentListBox.SelectedIndex = 0;
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {

        }

        private void departmentListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var parentDiag = this.departmentListBox.SelectedItem as Diagnosis;
            // SelectedItem is null when the selection is cleared. SicknessList then keeps its
            // previous contents.
            if (parentDiag != null)
            {
                ShowSicknessList(parentDiag);
            }
        }
        private void ShowSicknessList(Diagnosis parentDiag)
        {
            List<Diagnosis> sicknessList = new List<Diagnosis>();

            foreach (var item in this.userDiags)
            {
                // For example, parent "A01" matches "A01123" (length 6, prefix "A01") but not
                // "A0112" or "B01123". The length test runs first, so Substring always has enough
                // characters.
                if (item.id.Length == (parentDiag.id.Length + 3)
                    && item.id.Substring(0, parentDiag.id.Length) == parentDiag.id)
                {
                    sicknessList.Add(item);
                }
            }

            // A new list is assigned rather than the old one being filled, because plain List
            // raises no change events. Only the setter's RaisePropertyChanged tells the bindings
            // to refresh.
            viewMode.SicknessList = sicknessList;
        }
    }
    public class TDTableWindowViewMode : GalaSoft.MvvmLight.ObservableObject
    {
        #region 单例模式
        private static TDTableWindowViewMode instance;
        private static object SyncRoot = new Object();
        public static TDTableWindowViewMode Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists, and the
                // second null test stops two threads from each creating one.
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                            instance = new TDTableWindowViewMode();
                    }
                }
                return TDTableWindowViewMode.instance;
            }
        }
        #endregion
        /// <summary>
        /// The constructor is public, so instances created directly are separate from the shared
        /// Instance.
        /// </summary>
        public TDTableWindowViewMode()
        {
        }

        private List<Diagnosis> departmentList = new List<Diagnosis>();
        public List<Diagnosis> DepartmentList
        {
            get
            {
                return this.departmentList;
            }
            set
            {
                this.departmentList = value;
                RaisePropertyChanged(() => this.DepartmentList);
            }
        }
        private List<Diagnosis> sicknessList = new List<Diagnosis>();
        public List<Diagnosis> SicknessList
        {
            get
            {
                return this.sicknessList;
            }
            set
            {
                this.sicknessList = value;
                RaisePropertyChanged(() => this.SicknessList);
            }
        }
        private Diagnosis selectedSickness;
        public Diagnosis SelectedSickness
        {
            get
            {
                return this.selectedSickness;
            }
            set
            {
                this.selectedSickness = value;
                RaisePropertyChanged(() => this.SelectedSickness);
            }
        }


    }
}
