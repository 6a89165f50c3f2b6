// Stand-in for CefSharp.Wpf (the WPF front end of the CefSharp browser engine): a control that
// shows nothing. Setting Address stores the address but loads nothing, so no load event is
// raised; scripts run in no page and every evaluation answers that it failed.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }

    public class ChromiumWebBrowser : UserControl, IWebBrowser
    {
        private const double ZoomStep = 0.5;

        private readonly StandInBrowser browser = new StandInBrowser();

        private double zoomLevel;

        public ChromiumWebBrowser()
        {
            ZoomInCommand = new ZoomCommand(() => zoomLevel += ZoomStep);
            ZoomOutCommand = new ZoomCommand(() => zoomLevel -= ZoomStep);
        }

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<LoadErrorEventArgs> LoadError;

        /// <summary>The address to show. Without an engine the page is never loaded.</summary>
        public string Address { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public ICommand ZoomInCommand { get; private set; }

        public ICommand ZoomOutCommand { get; private set; }

        public IBrowser GetBrowser()
        {
            return browser;
        }

        /// <summary>There is no page to inspect, so no developer tools window opens.</summary>
        public void ShowDevTools()
        {
        }

        /// <summary>No engine holds a browser for this control, so there is nothing to release.</summary>
        public void Dispose()
        {
        }

        private class ZoomCommand : ICommand
        {
            private readonly Action execute;

            public ZoomCommand(Action execute)
            {
                this.execute = execute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                execute();
            }
        }

        private class StandInBrowser : IBrowser, IBrowserHost
        {
            private readonly StandInFrame mainFrame = new StandInFrame(string.Empty);

            public IFrame MainFrame
            {
                get { return mainFrame; }
            }

            public IFrame GetFrame(string name)
            {
                return new StandInFrame(name);
            }

            public IBrowserHost GetHost()
            {
                return this;
            }

            /// <summary>No page has focus, so key events go nowhere.</summary>
            public void SendKeyEvent(int message, int wParam, int lParam)
            {
            }
        }

        private class StandInFrame : IFrame
        {
            private readonly string name;

            public StandInFrame(string name)
            {
                this.name = name;
            }

            public Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null)
            {
                JavascriptResponse response = new JavascriptResponse();
                response.Success = false;
                response.Message = string.Format("No browser engine: frame '{0}' has no page to run the script in.", name);
                return Task.FromResult(response);
            }
        }
    }
}
