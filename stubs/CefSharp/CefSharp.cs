// Stand-in for the CefSharp browser engine (Chromium Embedded Framework for .NET: CefSharp,
// CefSharp.Core and CefSharp.Wpf), which needs the native Chromium runtime and is not available
// here. It holds only the types and members the program calls or implements. There is no engine:
// ChromiumWebBrowser (CefSharp.Wpf.cs) shows nothing, loads no page and raises no load events,
// and every script evaluation answers that it failed.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// Empty here, while CefSharp's IWebBrowser carries the address, loading state, navigation and
    /// script members; code that holds only this interface can do nothing with it.
    /// </summary>
    public interface IWebBrowser : IDisposable
    {
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }

        IFrame GetFrame(string name);

        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        void SendKeyEvent(int message, int wParam, int lParam);
    }

    public interface IFrame
    {
        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null);
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public object Result { get; set; }

        public string Message { get; set; }
    }

    public enum CefErrorCode
    {
        None = 0,
        Failed = -2,
        Aborted = -3,
    }

    public enum CefReturnValue
    {
        Cancel = 0,
        Continue = 1,
        ContinueAsync = 2,
    }

    public enum CefMenuCommand
    {
        NotFound = -1,
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
    }

    public enum CefTerminationStatus
    {
        AbnormalTermination = 0,
        ProcessWasKilled = 1,
        ProcessCrashed = 2,
    }

    public enum UrlRequestStatus
    {
        Unknown = 0,
        Success = 1,
        IoPending = 2,
        Canceled = 3,
        Failed = 4,
    }

    public enum WindowOpenDisposition
    {
        Unknown = 0,
        CurrentTab = 1,
        NewForegroundTab = 3,
        NewBackgroundTab = 4,
        NewPopup = 5,
        NewWindow = 6,
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Only the error code is carried, while CefSharp's LoadErrorEventArgs also gives the
        /// frame, the failed address and the error text.
        /// </summary>
        public LoadErrorEventArgs(CefErrorCode errorCode)
        {
            ErrorCode = errorCode;
        }

        public CefErrorCode ErrorCode { get; private set; }
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IRunContextMenuCallback
    {
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);

        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);

        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IResponse
    {
        int StatusCode { get; }

        string StatusText { get; }
    }

    public interface IRequestCallback
    {
    }

    public interface IAuthCallback
    {
    }

    public interface ISslInfo
    {
    }

    public interface ISelectClientCertificateCallback
    {
    }

    public interface ICookieAccessFilter
    {
    }

    public interface IResourceHandler
    {
    }

    public interface IResponseFilter
    {
    }

    public interface IResourceRequestHandler : IDisposable
    {
        ICookieAccessFilter GetCookieAccessFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);

        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);

        IResourceHandler GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);

        void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl);

        bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);

        IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);

        void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength);

        bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);

        bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture);

        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);

        bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback);

        bool OnQuotaRequest(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, long newSize, IRequestCallback callback);

        bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback);

        bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback);

        void OnPluginCrashed(IWebBrowser chromiumWebBrowser, IBrowser browser, string pluginPath);

        void OnRenderViewReady(IWebBrowser chromiumWebBrowser, IBrowser browser);

        void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status);
    }

    /// <summary>
    /// Settings shared by the browser front ends; CefSharp.Wpf.CefSettings derives from it.
    /// </summary>
    public abstract class CefSettingsBase
    {
        private readonly Dictionary<string, string> cefCommandLineArgs = new Dictionary<string, string>();

        /// <summary>Command-line switches; Add throws for a switch that is already present.</summary>
        public IDictionary<string, string> CefCommandLineArgs
        {
            get { return cefCommandLineArgs; }
        }

        public string Locale { get; set; }

        public string AcceptLanguageList { get; set; }
    }

    public static class Cef
    {
        private static readonly object initLock = new object();

        private static CefSettingsBase settings;

        /// <summary>
        /// Takes the process-wide settings. As with the engine, this may happen once per process;
        /// a second call throws.
        /// </summary>
        public static bool Initialize(CefSettingsBase cefSettings)
        {
            if (cefSettings == null)
            {
                throw new ArgumentNullException("cefSettings");
            }
            lock (initLock)
            {
                if (settings != null)
                {
                    throw new InvalidOperationException("Cef can only be initialized once per process.");
                }
                // The settings are only stored; no engine is started and Locale,
                // AcceptLanguageList and the command-line switches are never read here.
                settings = cefSettings;
            }
            // True whatever the settings hold, while CefSharp's Initialize starts the engine's
            // processes and gives false when that fails.
            return true;
        }
    }
}
