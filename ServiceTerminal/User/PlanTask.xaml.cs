/*
 * Collects a plan task's name, brief and execution hour, and leaves the result on TaskInfo and
 * Flag for the caller to read after the window closes. Flag becomes true only after a submit that
 * passes CheckInput. BtnClose sets it to false.
 */
using RALTEVEX.Domain.WebService;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.User
{
    /// <summary>
    /// PlanTask.xaml 的交互逻辑
    /// </summary>
    public partial class PlanTask : Window
    {
        public JSTaskInfo TaskInfo
        {
            get { return taskInfo; }
            set { taskInfo = value; }
        }
        /// <summary>
        /// 24 stands for no hour chosen. It covers both an empty selection and index 24.
        /// </summary>
        private int currentTime = 24;
        /// <summary>
        /// Starts as a new instance, so TaskInfo is not null unless a caller assigns null. A submit
        /// overwrites only execClock, taskName and taskBrief and keeps the other fields.
        /// </summary>
        private JSTaskInfo taskInfo = new JSTaskInfo();

        //标记操作
        private bool flag = false;
        public bool Flag
        {
            get { return flag; }
            set { flag = value; }
        }
        
        public PlanTask()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Index 24 is the default, the same index Submmit_Click treats as no hour chosen.
            this.cbHour.SelectedIndex = 24;
        }

        //输入检查
        public bool CheckInput()
        {
            if (this.TaskName.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入计划名称", 1.5);
                return false;
            }

            if (this.TaskDesc.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入计划简介", 1.5);
                return false;
            }

            return true;
        }

        //提交
        private void Submmit_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckInput())
            {
                return;
            }

            // Indexes 0 to 23 are stored as the hour itself. For example, index 9 gives execClock
            // 9.
            if (this.cbHour.SelectedIndex == -1 || this.cbHour.SelectedIndex == 24)//用户没有选择
            {
                currentTime = 24;
            }
            else
            {
                currentTime = this.cbHour.SelectedIndex;
            }
            taskInfo.execClock = currentTime;
            taskInfo.taskName = this.TaskName.Text.Trim();
            taskInfo.taskBrief = this.TaskDesc.Text.Trim();
                     
            flag = true;
            this.Close();
        }
       
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            flag = false;
            this.Close();
        }
       
    }
}
