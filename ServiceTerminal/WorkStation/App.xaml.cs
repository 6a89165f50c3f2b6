/*
 * Starts the WPF workstation client and prepares the dispatcher helper before startup runs.
 * Application_Startup registers crash logging and reads an optional account and password from the
 * first command-line argument. It exits at once if another ServiceTerminal process is running.
 * Otherwise it initializes the IoC container, the controller and the process monitor, then shows
 * one of two login windows depending on whether both credentials were supplied. Each exception
 * handler writes to the UI log, and the AppDomain handler also writes a minidump.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace WorkStation
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        static App()
        {
            // Static constructors run before any instance code, so the dispatcher helper is ready
            // before the constructor and startup code execute.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
        }

        /// <summary>
        /// Filled only by Application_Startup from the command line; while empty, the normal login
        /// window is chosen.
        /// </summary>
        public string account = "";
        public string password = "";
        public App()
        {
            try
            {
                // Any failure while clearing old logs is swallowed so it cannot stop the
                // application from being constructed.
                RALTEVEX.Log.LogMananger.ClearHistoryLogFile();
            }
            catch
            {
            }
        }
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                //设置当有未处理的异常时进行记录
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
                // Registered before anything else so that later failures on other threads or tasks
                // still get logged.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                if (e.Args.Count() > 0)
                {
                    // The argument is split on '-', so "x-user1-pw1" gives account "user1" and
                    // password "pw1"; the first part is ignored and parts after the third are
                    // dropped.
                    string[] argsarr = e.Args[0].Split('-');
                    // With fewer than three parts both credentials stay empty.
                    if (argsarr.Length >= 3)
                    {
                        account = argsarr[1];
                        password = argsarr[2];
                    }
                }

                //查询程序的进程是否存在（只允许一个程序存在）
                Process[] processModule = Process.GetProcesses();
                Process RuningInstance = null;
                // Compared against ProcessName, which carries no file extension.
                string processname = "ServiceTerminal";
                bool isexits = false;
                for (int i = 0; i < processModule.Length; i++)
                {
                    RuningInstance = processModule[i];
                    //与当前程序的进程名（除后缀）相同且进程ID不同
                    if (RuningInstance.ProcessName == processname && RuningInstance.Id != Process.GetCurrentProcess().Id)
                    {
                        isexits = true;
                        break;
                    }
                }
                if (isexits == true)
                {
                    UI.Message mgs = new UI.Message("已经有一个相同程序在运行!", UI.MessageType.Notice, false);
                    mgs.ShowDialog();
                    // A process with no main window has a zero handle, so the restore and
                    // bring-to-front calls are skipped.
                    if (RuningInstance.MainWindowHandle != IntPtr.Zero)
                    {
                        Common.Tools.WindowsApi.ShowWindow(RuningInstance.MainWindowHandle, 1); //显示
                        Common.Tools.WindowsApi.SetForegroundWindow(RuningInstance.MainWindowHandle); //当到最前端
                    }
                    // Ends the process with -1 before any of the remaining startup work runs.
                    Environment.Exit(-1);
                }
                // These singletons are set up before the view factory is asked for a window below.
                RALTEVEX.IocFactory.IocManager.Instance.Init();

                var controler = Controler.GetInstance();

                RALTEVEX.Busi.Manager.ProcessMonitor.Instance.SetAppFree();

                System.Windows.Window w = null;
                // Both values must be non-empty to get OldLoginWindow; if either is empty,
                // LoginWindow opens.
                if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(password))
                {
                    w = RALTEVEX.IocFactory.ViewIocFactory.GetInstance("OldLoginWindow", false) as System.Windows.Window;
                }
                else
                {
                    w = RALTEVEX.IocFactory.ViewIocFactory.GetInstance("LoginWindow", false) as System.Windows.Window;
                }
                // If the factory returns null or a non-Window object, this throws and the catch
                // below logs it and shuts down.
                w.Show();

                GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
            }
            catch (Exception ex)
            {
                // Any startup failure is logged and the application shuts down with exit code -1.
                Common.Tools.UILog.GetLog().WriteLog("StartupException:" + ex.ToString());
                Shutdown(-1);
            }
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                Common.Tools.UILog.GetLog().WriteLog("UnhandledExecption:" + e.Exception.ToString());
                // Marking the exception handled keeps the application running after a UI-thread
                // exception.
                e.Handled = true;//接续运行
            }
            catch
            {
            }
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Each inner exception is logged separately with its type, source and message.
            foreach (var exception in e.Exception.InnerExceptions)
            {
                string message = string.Format("异常类型：{0}{1}来自：{2}{3}异常内容：{4}",
                    exception.GetType(), Environment.NewLine,
                    exception.Source, Environment.NewLine,
                    exception.Message);
                Common.Tools.UILog.GetLog().WriteLog("未处理线程异常", message);
            }
            // Marking the exception observed stops the task scheduler from escalating it further.
            e.SetObserved();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Common.Tools.UILog.GetLog().WriteLog(string.Format("Unhandled exception {0}  e.IsTerminating: {1}", e.ExceptionObject.ToString(), e.IsTerminating));
            // The dump is written to the current directory with a yyyyMMdd-HHmmss local-time stamp
            // in its name.
            RALTEVEX.Tools.MiniDump.Write(System.IO.Path.Combine(Environment.CurrentDirectory, string.Format("crash-dump-{0}.dmp", DateTime.Now.ToString("yyyyMMdd-HHmmss"))));
        }
    }
}
