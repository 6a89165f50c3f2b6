/*
 * Hosts the local and remote video surfaces of a consult window and switches which panels are
 * visible in response to MVVM Light Messenger messages. Setting parentWindowName records the
 * handles of the local and remote elements in shared dictionaries under that window's name. Each
 * message handler moves its work onto the UI thread, and ShowVideo then chooses between
 * audio-only, local-only and full video layouts. The NewTask handler relies on parentWindowName
 * having been set to decide which window reacts. Loading the control broadcasts VideoWindowShow.
 */
using Common.Tools;
using CommonServiceLocator;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RALTEVEX.ChatUI
{
    /// <summary>
    /// VideoControl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoControl : UserControl
    {

        private string _parentWindowName;
        /// <summary>
        /// Any earlier entries under the same key are removed from both dictionaries before adding,
        /// so assigning a name again replaces its handles instead of hitting an existing key in
        /// Add. The handles are read at the moment of assignment.
        /// </summary>
        public string parentWindowName
        {
            set
            {
                _parentWindowName = value;
                if (systemDmn.Instance.LocalHandleDic.ContainsKey(_parentWindowName))
                {
                    systemDmn.Instance.LocalHandleDic.Remove(_parentWindowName);
                }
                if (systemDmn.Instance.RemoteHandleDic.ContainsKey(_parentWindowName))
                {
                    systemDmn.Instance.RemoteHandleDic.Remove(_parentWindowName);
                }
                systemDmn.Instance.LocalHandleDic.Add(_parentWindowName, this.local.Handle);
                systemDmn.Instance.RemoteHandleDic.Add(_parentWindowName, this.remote.Handle);
                PelveNo.Instance.WriteLog(string.Format("{0} LocalHandleDic 添加:{1}", _parentWindowName, this.local.Handle), PelveNoTypeEnum.None);
                PelveNo.Instance.WriteLog(string.Format("{0} RemoteHandleDic 添加:{1}", _parentWindowName, this.remote.Handle), PelveNoTypeEnum.None);
            }
            get
            {
                return _parentWindowName;
            }
        }

        public VideoControl()
        {
            InitializeComponent();

            #region 可视区域

            // Each handler is registered with this control as recipient and a string token, so
            // only sends with the same token and payload type reach it. Handlers may run on the
            // sender's thread, so each one posts to a dispatcher before touching controls.
            Messenger.Default.Register<string>(this, "VideoShowErrorInfo", (errorInfo) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Hidden instances ignore the error; only a visible video area shows the text
                    // and falls back to the layout without the remote picture.
                    if (this.Visibility == Visibility.Visible)
                    {
                        this.videoError.Text = errorInfo;
                        this.videoError.Visibility = Visibility.Visible;
                        this.ShowVideo(false);
                    }
                }));
            });

            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", (busiData) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A new task opens video only in the window whose business mode matches:
                    // VideoConsultWindow when IsVideoConsultViewDeal is true, or
                    // GalvaRexConsultWindow when IsBravoLorBusiness() is true. If the name is
                    // unset, neither comparison matches. Any earlier error text and the audio
                    // panel are cleared first.
                    if ((BusinessDmn.Instance.IsVideoConsultViewDeal&&parentWindowName == "VideoConsultWindow")
                        || (BusinessDmn.Instance.IsBravoLorBusiness()&&parentWindowName == "GalvaRexConsultWindow"))
                    {
                        this.videoError.Text = "";
                        this.OnlyAudioArea.Visibility = Visibility.Collapsed;
                        this.videoError.Visibility = Visibility.Collapsed;
                        this.ShowVideo(true);
                    }
                }));
            });

            Messenger.Default.Register<Object>(this, "OpenVideoSuccess", (busiData) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.Visibility == Visibility.Visible)
                    {
                        this.ShowVideo(true);
                    }
                }));
            });

            Messenger.Default.Register<Object>(this, "WxOpenCam", (obj) =>
            {
                // Swaps the camera-closed placeholder for the remote window, but only on a visible
                // control while IsWxBusiness() is true; each change is logged.
                DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.Visibility == Visibility.Visible && BusinessDmn.Instance.IsWxBusiness())
                    {
                        this.winRemote.Visibility = Visibility.Visible;
                        UILog.GetLog().WriteLog("WxOpenCam winRemote.Visibility = Visibility.Visible;");
                        this.CamCloseArea.Visibility = Visibility.Collapsed;
                        UILog.GetLog().WriteLog("WxOpenCam CamCloseArea.Visibility = Visibility.Collapsed;");
                    }
                }));
            });
            Messenger.Default.Register<Object>(this, "WxCloseCam", (obj) =>
            {
                // Unlike the other handlers this one uses Invoke, so the sending thread waits
                // until the panels have been switched.
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    if (this.Visibility == Visibility.Visible&& BusinessDmn.Instance.IsWxBusiness())
                    {
                        this.winRemote.Visibility = Visibility.Collapsed;
                        UILog.GetLog().WriteLog("WxCloseCam winRemote.Visibility = Visibility.Collapsed;");
                        this.CamCloseArea.Visibility = Visibility.Visible;
                        UILog.GetLog().WriteLog("WxCloseCam CamCloseArea.Visibility = Visibility.Visible;");
                    }
                });
            });
            #endregion
        }

        /// <summary>
        /// The work is posted to the dispatcher again, so even a caller already on the UI thread
        /// sees the change applied after it returns.
        /// </summary>
        private void ShowVideo(bool isVideoOpenSuccess)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ConsultArea.Visibility = Visibility.Visible;
                // Audio-only talk takes priority over the success flag: both video windows are
                // hidden and the audio panel is shown whatever isVideoOpenSuccess says.
                if (BusinessDmn.Instance.IsTalkOnlyAudio)
                {
                    PelveNo.Instance.WriteLog("VideoControl receive OnlyAudioTalk event", PelveNoTypeEnum.None);
                    this.OnlyAudioArea.Visibility = Visibility.Visible;
                    this.winLocal.Visibility = Visibility.Collapsed;
                    this.winRemote.Visibility = Visibility.Collapsed;
                    return;
                }
                else
                {
                    this.winLocal.Visibility = Visibility.Visible;
                    // On success every overlay that could cover the remote picture is cleared. On
                    // failure only the remote window is hidden, so the local preview stays and any
                    // error text set by VideoShowErrorInfo remains.
                    if (isVideoOpenSuccess)
                    {
                        if (this.OnlyAudioArea.Visibility == Visibility.Visible)
                        {
                            this.OnlyAudioArea.Visibility = Visibility.Collapsed;
                        }
                        if (this.CamCloseArea.Visibility == Visibility.Visible)
                        {
                            this.CamCloseArea.Visibility = Visibility.Collapsed;
                        }
                        if (!string.IsNullOrEmpty(this.videoError.Text))
                        {
                            this.videoError.Text = "";
                        }
                        this.winRemote.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.winRemote.Visibility = Visibility.Collapsed;
                    }
                }

            }));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // Sends a null payload under the VideoWindowShow token; an exception from a
                // recipient is logged instead of escaping the Loaded handler.
                Messenger.Default.Send<Object>(null, "VideoWindowShow");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("VideoControl.xaml.cs UserControl_Loaded", ex);
            }
        }
    }
}
