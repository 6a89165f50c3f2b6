/*
 * Runs a business-evaluation dialog driven by messenger notifications. The constructor subscribes
 * to an upload-finished message and a new-task message, and Window_Closing unsubscribes both.
 * Submit disables its button until the upload reply arrives. A successful reply closes the window
 * with DialogResult true and records in IsSave whether data was saved, while a failed reply
 * re-enables the button. A new-task message closes the window and sets IsNewTaskCancel so the
 * caller can tell why it closed. Check boxes inside list items act as a single choice by
 * unchecking one another.
 */
using RALTEVEX.Domain;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// EvalWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EvalWindow : Window
    {

        /// <summary>
        /// Taken from the second element of the upload reply and read through IsSave after the
        /// dialog returns.
        /// </summary>
        bool _isSave = false;
        /// <summary>
        /// 新业务到达而关闭
        /// </summary>
        public bool IsNewTaskCancel
        {
            get { return _isNewTaskCancel; }
        }

        /// <summary>
        /// Set before closing on a new-task message, so callers can tell this close apart from a
        /// submit or a cancel.
        /// </summary>
        private bool _isNewTaskCancel = false;
        public EvalWindow()
        {
            InitializeComponent();

            // Messenger.Default is static, so these registrations stay active until Window_Closing
            // removes them with the same tokens and handlers.
            Messenger.Default.Register<object[]>(this, "UploadBusiEvaluationOver", OnUploadBusiEvaluationOver);
            Messenger.Default.Register<object>(this, "AcceptConsultWndShow", OnNewTask);
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        public bool IsSave
        {
            get { return _isSave; }
        }

        private void OnNewTask(object paras)
        {

            // BeginInvoke runs the work on this window's UI thread, whichever thread sent the
            // message.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                _isNewTaskCancel = true;
                if (this.IsLoaded)
                {
                    if (this.Visibility == Visibility.Visible)
                    {
                        // Setting DialogResult on a modal window also closes it. The Close call
                        // that follows covers a window that is loaded but hidden.
                        this.DialogResult = true;
                    }
                    this.Close();
                }
                PelveNo.Instance.WriteLog("新业务到达,关闭评价界面 EvalWindow！");
            }));
        }

        private void OnUploadBusiEvaluationOver(object[] paras)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A missing or short payload re-enables Submit so the user can try again.
                if (paras == null || paras.Count() < 2)
                {
                    this.btnSubmit.IsEnabled = true;
                }
                try
                {
                    // The payload's first element is the upload result and its second is the saved
                    // flag.
                    bool result = (bool)paras[0];
                    _isSave = (bool)paras[1];
                    if (result)
                    {
                        if (this.IsLoaded)
                        {
                            if (this.Visibility == Visibility.Visible)
                            {
                                this.DialogResult = true;
                            }
                            this.Close();
                        }
                    }
                    else
                    {
                        this.btnSubmit.IsEnabled = true;
                    }
                }
                catch
                {

                }
            }));
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Stays disabled until OnUploadBusiEvaluationOver reports a failed upload or a
            // malformed payload.
            this.btnSubmit.IsEnabled = false;
        }

        /// <summary>
        /// Finds the panel holding the ListBoxItem of the checked box and unchecks the check box in
        /// every other item. This gives single-choice behaviour across the list.
        /// </summary>
        private void myEvalCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            //得到父级的DependencyO对象 
            FrameworkElement MyTemplate = getParent((DependencyObject)e.Source);
            if (MyTemplate == null)
            {
                return;
            }
            //在template中循环浏览所有的控件
            int count = VisualTreeHelper.GetChildrenCount(MyTemplate);
            for (int i = 0; i < count; i++)
            {
                DependencyObject childDependencyObject = VisualTreeHelper.GetChild(MyTemplate, i);
                //得到当前的checkbox对象
                CheckBox childCheckBox = getChild(childDependencyObject);
                if (childCheckBox != null && childCheckBox.GetHashCode() != e.Source.GetHashCode())
                {
                    childCheckBox.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Walks up the visual tree recursively until it reaches a ListBoxItem, then returns that
        /// item's parent, which holds all the items.
        /// </summary>
        private FrameworkElement getParent(DependencyObject dependencyObject)
        {
            DependencyObject root = VisualTreeHelper.GetParent(dependencyObject);
            if (root.GetType() == typeof(System.Windows.Controls.ListBoxItem))
            {
                return VisualTreeHelper.GetParent(root) as FrameworkElement;
            }
            return getParent(root);
        }

        /// <summary>
        /// Descends through the first child at each level until it reaches a CheckBox, ignoring any
        /// other children.
        /// </summary>
        private CheckBox getChild(DependencyObject dependencyObject)
        {
            DependencyObject childDependencyObject = VisualTreeHelper.GetChild(dependencyObject, 0);

            if (childDependencyObject.GetType() == typeof(CheckBox))
            {
                return childDependencyObject as CheckBox;
            }
            return getChild(childDependencyObject);
        }

        /// <summary>
        /// Removing both registrations stops the static messenger from calling into a closed
        /// window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Messenger.Default.Unregister<object[]>(this, "UploadBusiEvaluationOver", OnUploadBusiEvaluationOver);
            Messenger.Default.Unregister<object>(this, "AcceptConsultWndShow", OnNewTask);

        }
    }
}
