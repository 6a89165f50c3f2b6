/*
 * Opens a training web page for an account in a browser shipped with the application. The page
 * address is read from TrainingConfig.xml when the control is created. ShowInfo appends the
 * escaped account, logs the URL, ends running browser processes of the matching name and then
 * starts the bundled executable with that URL.
 */
using Common.Tools;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace WorkStation.UI.Training
{
    /// <summary>
    /// TrainingControl.xaml 的交互逻辑
    /// </summary>
    public partial class TrainingControl : UserControl
    {
        /// <summary>
        /// Read once per control instance, so later edits to the config file are not seen by an
        /// existing control.
        /// </summary>
        private string baseUrl = ConfigHelper.GetXmlConfig("TrainingConfig.xml", "PageUrl");

        public TrainingControl()
        {
            InitializeComponent();
        }

        protected void  KillChrome()
        {
 	     try
            {
                // One try covers the whole scan, so an exception from any Kill ends the loop and
                // later matching processes keep running.
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
                string str = "chrome";
                for (int i = 0; i < processes.Length; i++)
                {
                    var process = processes[i];
                    if (process.ProcessName == str)
                    {
                        process.Kill();
                    }
                }
            }
            catch (Exception) { }
        }

        public void ShowInfo(string account)
        {
            // A null account becomes an empty value, and escaping keeps characters such as spaces
            // or '&' inside the parameter, e.g. "a b" becomes "a%20b".
            string url = baseUrl + "?account=" + Uri.EscapeDataString(account ?? "");
            CommandLog.GetLog().WriteLog("Training ShowInfo url:" + url);
            KillChrome();
            // Quoting the URL passes it to the browser as a single command-line argument.
            Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Chrome49\\chrome.exe", "\"" + url + "\"");
        }
    }
}
