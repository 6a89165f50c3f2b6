/*
 * Shows an evaluation form for one business record in a draggable window. It passes the submitted
 * evaluation string to SubmmitedEvent subscribers and then closes. SetBusiParam builds the form
 * and hooks its submit to OnEvalSubmit, which records the outcome in flag and forcesave.
 */
using RALTEVEX.IocFactory;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.Evaluation
{
    /// <summary>
    /// EvaluationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluationWindow : Window
    {
        /// <summary>
        /// Set only by OnEvalSubmit, so after the window closes a caller can tell a submitted form
        /// from a dismissed one.
        /// </summary>
        public bool flag = false;
        private long busiId = -1;                //服务ID
        private int busiType = -1;              //业务类型
        private string userFlag = "";

        public event Action<string> SubmmitedEvent;

        public bool forcesave = true;

        public EvaluationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears MainArea first, so calling this again leaves only the newest EvalControl.
        /// </summary>
        public void SetBusiParam(long busiId, int busiType,string userFlag)
        {
            this.busiId = busiId;
            this.busiType = busiType;
            this.userFlag = userFlag;
            EvalControl evalControl = new EvalControl(busiId, busiType, userFlag);
            evalControl.SubmmitedEvent += OnEvalSubmit;
            MainArea.Children.Clear();
            MainArea.Children.Add(evalControl);
        }


        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if(SubmmitedEvent != null)
            {
                // Drops every subscriber, so closing with the button reports no evaluation.
                SubmmitedEvent -= SubmmitedEvent;
                SubmmitedEvent = null;
            }
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        /// <summary>
        /// Subscribers are notified before the window closes; bSave is kept in forcesave for the
        /// caller to read.
        /// </summary>
        public void OnEvalSubmit(string eval,bool bSave)
        {
            if (SubmmitedEvent != null)
            {
                SubmmitedEvent(eval);
            }
            this.flag = true;
            this.forcesave = bSave;
            this.Close();
        }
    }
}
