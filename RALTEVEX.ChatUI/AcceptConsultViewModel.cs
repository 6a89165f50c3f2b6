/*
 * Drives the pop-up that announces a newly arrived consultation and the step that accepts it. A
 * "NewTask" message clears the bound fields, shows the notice window on the UI thread and fills
 * its header from the business type. Later "WebGetPcStoreInfo" and "WebGetMobileUserInfo" messages
 * replace the shown name and head image. The task is accepted by the button command, an
 * "EnterKeyRecvTask" message or, in test mode, automatically from Init. All three lead to
 * OnRecvTask, which opens the consultation window, sends the accept request for the business kind
 * and closes the notice. The window fields and the shared domain singletons carry state between
 * these message handlers.
 */
using System;
using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using BusinessModule;
using Common.Tools;
using GalaSoft.MvvmLight.Threading;
using RALTEVEX.Domain;
using RALTEVEX.Log;
using RALTEVEX.IocFactory;
using GalaSoft.MvvmLight.Messaging;
using RALTEVEX.Domain.Common;
using RALTEVEX.Trade.OldWebService;
using RALTEVEX.ChatUI.Views;
using RALTEVEX.Domain.WebService;
using BusinessModule.WebService;
using RALTEVEX.Domain.Command;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Tools;
using RALTEVEX.Utility;
using RALTEVEX.Domain.Business;

namespace RALTEVEX.ChatUI
{
    public class AcceptConsultViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared business object: OnRecvTask uses it for the common accept path, and the
        /// "ReceiveTask" handler uses it to end the business after a failed accept.
        /// </summary>
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();

        /// <summary>
        /// The notice window for the current task. It is set on each "NewTask" and set back to null
        /// whenever it is closed, so later close attempts see null and do nothing.
        /// </summary>
        private Window missionWindow = null;
        /// <summary>
        /// The consultation window that OnRecvTask picks. It is kept after the notice closes so
        /// that the "ReceiveTask" handler can turn the end-consult button back on.
        /// </summary>
        private Window ConsultText = null;

        /// <summary>
        /// True only when the FunctionConfig.xml "TestMode" value is exactly "1". Init then accepts
        /// each new task without a click.
        /// </summary>
        private bool bAuto = false;

        /// <summary>
        /// Backing field for CanClick. Each "NewTask" sets it to true, and nothing in this class
        /// sets it back to false.
        /// </summary>
        private bool canClick = false;

        private string businessSourceStr;
        private string businessSourceIcon;
        private string name;

        /// <summary>
        /// Copied from BusinessDmn.busiType, together with pcBusinessType from secBusinessType. The
        /// header branches and the consultation window factory both read these values, so they must
        /// be filled before OnRecvTask runs.
        /// </summary>
        private int businessType;
        private int pcBusinessType;

        private BitmapImage headImgUrl;
        private string businessSourceImgUrl;

        /// <summary>
        /// Registers every message handler and the accept command, then reads the test-mode switch.
        /// The registrations are all keyed by string tokens, so a handler runs only for messages
        /// sent with that exact token.
        /// </summary>
        public AcceptConsultViewModel()
        {
            // ClearData runs on the sending thread, and the window work is then queued to the UI
            // thread. Inside that lambda the code is already on the UI thread, so the
            // CheckBeginInvokeOnUI call inside ShowConsultReqBaseInfo runs at once, and the header
            // fields are filled before Show.
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", (busiData) =>
            {
                ClearData();
                CanClick = true;
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // A window is fetched from the view factory for every arriving task. The close
                    // paths set the field back to null afterwards.
                    missionWindow = ViewIocFactory.GetInstance("AcceptConsultWindow", true) as Window;

                    ShowConsultReqBaseInfo(null);
                    // Called before Show, so any store notice it stores in StoreDmn is already set
                    // when the notice window appears.
                    GetStoreNoticeInfo();
                    
                    PelveNo.Instance.WriteLog("业务到达,弹出接收业务通知窗口 AcceptConsultWindow！", PelveNoTypeEnum.None);
                    missionWindow.Show();
                    missionWindow.Topmost = true;
                    // Topmost and SetForegroundWindow bring the notice in front of other
                    // applications. The native handle exists only after Show has created the
                    // window, which is why these lines come after Show.
                    WindowsApi.SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(missionWindow).Handle);

                    Messenger.Default.Send<object>(null, "AcceptConsultWndShow");

                    // Init runs last so that auto-accept in test mode sees a shown window and
                    // filled header fields. OnRecvTask then closes the window it just opened.
                    Init();
                });
            });

            // These two handlers arrive after the header is set. They overwrite only the name, or
            // the name and the head image, for the current task.
            Messenger.Default.Register<ResultEventArgs>(this, "WebGetPcStoreInfo", ShowPCInfo);
            Messenger.Default.Register<ResultEventArgs>(this, "WebGetMobileUserInfo", ShowMobileUserInfo);

            // The Enter-key path calls OnRecvTask directly. It skips the click log that
            // OnRecvTaskClick writes.
            Messenger.Default.Register<object>(this, "EnterKeyRecvTask", busiData =>
            {
                OnRecvTask();
            });

            RegisterWindowOperateEvent();

            ReceiveTaskCommand = new RelayCommand(OnRecvTaskClick);

            try
            {
                // If the config read throws, or returns anything other than "1", auto-accept stays
                // off.
                this.bAuto = ConfigHelper.GetXmlConfig("FunctionConfig.xml", "TestMode") == "1";
            }
            catch
            {
                this.bAuto = false;
            }
        }


        // 获取药店公告
        private void GetStoreNoticeInfo()
        {
            // Store notices are fetched only on the doctor side, and not for Mode C or
            // BravoLor consultations.
            if (DoctorDmn.Instance.IsPharmacist)
            {
                // A pharmacist session skips the notice request entirely.
                return;
            }

            if (BusinessDmn.Instance.IsModeCBusiness() || BusinessDmn.Instance.IsBravoLorBusiness())
            {
                return;
            }

            // Store IDs of zero or less count as invalid here. The method logs and returns without
            // making a request.
            if (StoreDmn.Instance.ID <= 0)
            {
                PelveNo.Instance.WriteLog("GetStoreNoticeInfo 药店ID为无效值，则直接返回。");
                return;
            }

            // req 赋值       
            SimpleRequest simpleReq = new SimpleRequest();
            // The request carries only the store ID, under the parameter name "storeId".
            simpleReq.paras.Add("storeId", StoreDmn.Instance.ID);

            // On success with a StoreNoticeRsp payload, the notice and file are copied into
            // StoreDmn and IsNotice is set. A failed call, or a payload of another type, changes
            // nothing, so values from an earlier task stay in place.
            BusinessWrapper.SyncExecute("GetStoreNotice", simpleReq, (rsp, result, error) =>
            {
                if (result)
                {
                    var rspData = (rsp as SimpleRespone)?.data as StoreNoticeRsp;

                    if (rspData != null)
                    {
                        StoreDmn.Instance.IsNotice = true;
                        StoreDmn.Instance.notice = rspData.notice;
                        StoreDmn.Instance.file = rspData.file;
                    }
                }
            });
        }



        private void RegisterWindowOperateEvent()
        {
            // Handles the result of the common accept. It closes the notice window and turns the
            // video window's end-consult button back on, since OnRecvTask had turned it off. On
            // failure it ends the business and shows any error text.
            Messenger.Default.Register<ResultEventArgs>(this, "ReceiveTask", resultEvent =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    CloseWindow();
                    if (ConsultText != null && ConsultText is VideoConsultWindow)
                    {
                        (ConsultText as VideoConsultWindow).EndConsult.IsEnabled = true;
                    }
                    if (!resultEvent.result)
                    {
                        // Passes status 2, the same value that ResetConsultStatus gets on the
                        // platform accept failures below.
                        business.EndBusiness(2);

                        if (resultEvent.error != null)
                        {
                            Messenger.Default.Send<string>(resultEvent.error.Message, "ShowSysMessage");
                            PelveNo.Instance.WriteLog("ReceiveTask 失败，异常信息：" + resultEvent.error.Message);
                        }
                    }
                });
            });


            // This handler and the five after it treat each message as "the pending task is gone".
            // Each one only closes the notice window.
            Messenger.Default.Register<object>(this, "PharmacistLeave", (busiData) =>
            {
                CloseWindow();
            });

            Messenger.Default.Register<object>(this, "EndBusiness", (busiData) =>
            {
                CloseWindow();
            });

            Messenger.Default.Register<ResultEventArgs>(this, "SpecialBusiEnd", resultEvent =>
            {
                CloseWindow();
            });

            Messenger.Default.Register<object>(this, "UserCancel", (busiData) =>
            {
                CloseWindow();
            });

            Messenger.Default.Register<object>(this, "NotHere", (busiData) =>
            {
                CloseWindow();
            });

            Messenger.Default.Register<ResultEventArgs>(this, "Leave", busiData =>
            {
                CloseWindow();
            });



        }


        /// <summary>
        /// The close is queued to the UI thread. The null check and the reset to null make repeated
        /// calls from several messages harmless.
        /// </summary>
        private void CloseWindow()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (missionWindow != null)
                {
                    missionWindow.Close();
                    missionWindow = null;
                }
            });
        }

        /// <summary>
        /// Resets the type fields, the name and the three source fields so that nothing from the
        /// previous task shows. HeadImgUrl is not touched here.
        /// </summary>
        private void ClearData()
        {
            BusinessType = 0;
            PcBusinessType = 0;
            Name = "";

            BusinessSourceStr = "";
            BusinessSourceIcon = "";
            BusinessSourceImgUrl = "";
        }



        /// <summary>
        /// The name comes from BusinessSourceName for Wx or BModeApp business, and from the
        /// customer name for all other kinds. SetUserInfo then sets the head image from the user's
        /// avatar.
        /// </summary>
        private void ShowMobileUserInfo(ResultEventArgs resultEventArgs)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    BusinessType = BusinessDmn.Instance.busiType;
                    PcBusinessType = BusinessDmn.Instance.secBusinessType;

                    if (BusinessDmn.Instance.IsWxBusiness() || BusinessDmn.Instance.IsBModeAppBusiness())
                    {
                        SetName(BusinessDmn.Instance.BusinessSourceName);
                    }
                    else
                    {
                        SetName(UserDmn.Instance.CustName);
                    }

                    SetUserInfo();
                }
                catch (Exception e)
                {
                    // Any exception ends the block early and is discarded. Properties assigned
                    // before the throw keep their new values.
                    var msg = e.Message;
                }
            });
        }
        /// <summary>
        /// Maps BusinessType to the header image, source text, icon and illustration. Types 2, 9,
        /// 1, 17 and 15 have their own branches, and any other value falls to SetDefualtInfo. For
        /// example, type 17 with PcBusinessType 1 gets its own head and web source text, while type
        /// 17 with PcBusinessType 3 gets the defaults.
        /// </summary>
        private void ShowConsultReqBaseInfo(ResultEventArgs resultEventArgs)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    BusinessType = BusinessDmn.Instance.busiType;
                    PcBusinessType = BusinessDmn.Instance.secBusinessType;

                    if (BusinessType == 2)
                    {
                        HeadImgUrl = new BitmapImage(new Uri(Application.Current.Resources["AcceptConsultStoreHeadPng"] as string, UriKind.RelativeOrAbsolute));
                        BusinessSourceStr = Application.Current.Resources["PCBusiSourceStr"] as string;
                        BusinessSourceIcon = Application.Current.Resources["AcceptConsultStoreBusinessPng"] as string;
                        BusinessSourceImgUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/RevConsult/咨询机配图.png";
                    }
                    else if (BusinessType == 9)
                    {
                        // Within type 9, a head image is set only for Mode C, BravoLor, or a quick
                        // prescription without user info. Other type 9 tasks leave HeadImgUrl
                        // unchanged here.
                        if (BusinessDmn.Instance.IsModeCBusiness()) // Mode C模式
                        {
                            HeadImgUrl = new BitmapImage(new Uri("pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Icon/32px/logo@2x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (BusinessDmn.Instance.IsBravoLorBusiness())
                        {
                            HeadImgUrl = new BitmapImage(new Uri("pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Icon/32px/药房网头像@2x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (BusinessDmn.Instance.IsWxQuickPres() && (!BusinessDmn.Instance.HasUserInfo))
                        {
                            HeadImgUrl = new BitmapImage(new Uri(Application.Current.Resources["AcceptConsultDefaultPatientHeadPng"] as string, UriKind.RelativeOrAbsolute));  // 没有患者数据的快处方
                        }

                        // These three source fields are set for every type 9 task, whichever
                        // head-image case applied.
                        BusinessSourceStr = Application.Current.Resources["WechatBusiSourceStr"] as string;
                        BusinessSourceIcon = Application.Current.Resources["AcceptConsultWechatBusinessPng"] as string;
                        BusinessSourceImgUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/RevConsult/小程序配图.png";
                    }
                    else if (BusinessType == 1) // APP
                    {
                        // Type 1 sets only the source text, icon and illustration. No head image
                        // is assigned in this branch.
                        BusinessSourceStr = Application.Current.Resources["AppBusiSourceStr"] as string;
                        BusinessSourceIcon = Application.Current.Resources["AcceptConsultAppBusinessPng"] as string;
                        BusinessSourceImgUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/RevConsult/APP配图.png";
                    }
                    else if (BusinessType == 17)
                    {
                        // Only sub-type 1 has its own head image under type 17. Every other
                        // sub-type uses the defaults.
                        if (PcBusinessType == 1) //饿了么
                        {
                            HeadImgUrl = new BitmapImage(new Uri(Application.Current.Resources["AcceptConsultELMHeadPng"] as string, UriKind.RelativeOrAbsolute));
                            BusinessSourceStr = Application.Current.Resources["WebBusiSourceStr"] as string;
                            BusinessSourceIcon = Application.Current.Resources["AcceptConsultStoreBusinessPng"] as string;
                            BusinessSourceImgUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/RevConsult/其他pc来源配图.png";
                        }
                        else
                        {
                            SetDefualtInfo();
                        }
                    }
                    else if (BusinessType == 15)
                    {
                        HeadImgUrl = new BitmapImage(new Uri(Application.Current.Resources["AcceptConsultStoreHeadPng"] as string, UriKind.RelativeOrAbsolute));
                        BusinessSourceStr = Application.Current.Resources["BAppBusiSourceStr"] as string;
                        BusinessSourceIcon = Application.Current.Resources["AcceptConsultAppBusinessPng"] as string;
                        BusinessSourceImgUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/RevConsult/APP配图.png";
                    }
                    else
                    {
                        SetDefualtInfo();
                    }

                    // Runs after every branch, so each type first shows BusinessSourceName,
                    // trimmed by SetName. ShowPCInfo or ShowMobileUserInfo may replace it later.
                    SetName(BusinessDmn.Instance.BusinessSourceName);
                }
                catch (Exception e)
                {
                    // An exception from a resource lookup or URI constructor skips the remaining
                    // assignments, including SetName, and is discarded.
                    var msg = e.Message;
                }
            });
        }

        /// <summary>
        /// 初始化默认数据
        /// </summary>
        private void SetDefualtInfo()
        {
            // Shared defaults for unmatched business types and for type 17 sub-types other than 1:
            // the store head image, the web source text and the other-source illustration.
            HeadImgUrl = new BitmapImage(new Uri(Application.Current.Resources["AcceptConsultStoreHeadPng"] as string, UriKind.RelativeOrAbsolute));
            BusinessSourceStr = Application.Current.Resources["WebBusiSourceStr"] as string;
            BusinessSourceIcon = Application.Current.Resources["AcceptConsultStoreBusinessPng"] as string;
            BusinessSourceImgUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/RevConsult/其他pc来源配图.png";
        }

        /// <summary>
        /// Only offline business with a store ID of zero or more replaces the name with the store
        /// name. Note that an ID of 0 passes here, while GetStoreNoticeInfo treats 0 as invalid.
        /// </summary>
        private void ShowPCInfo(ResultEventArgs resultEventArgs)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    BusinessType = BusinessDmn.Instance.busiType;
                    PcBusinessType = BusinessDmn.Instance.secBusinessType;

                    // 只有药店的需要修改
                    if (BusinessDmn.Instance.IsOfflineBusiType && StoreDmn.Instance.ID >= 0)
                    {
                        SetName(StoreDmn.Instance.storeName);
                    }
                }
                catch (Exception e)
                {
                    var msg = e.Message;
                }
            });

        }

        private void SetUserInfo()
        {
            // The default patient head is set first. A null or empty avatar, or an avatar that
            // fails to load as a non-null image, then still leaves a picture in place.
            HeadImgUrl = new BitmapImage(new Uri(Application.Current.Resources["AcceptConsultDefaultPatientHeadPng"] as string, UriKind.RelativeOrAbsolute)); ;
            if (!string.IsNullOrEmpty(UserDmn.Instance.Avatar))
            {
                BitmapImage tmpImageUser = NetImageHelper.GetBitmapImageByUrl(UserDmn.Instance.Avatar);
                if (tmpImageUser != null)
                {
                    HeadImgUrl = tmpImageUser;
                }
            }
        }

        /// <summary>
        /// Names longer than 13 characters keep their first 13 and get "···" appended. For example,
        /// a 15-character name becomes 13 characters plus the marker, 16 in total. Null or empty
        /// input is passed through as it is, so Name can become null.
        /// </summary>
        private void SetName(string strSrc)
        {
            string strTemp = "";
            if (!string.IsNullOrEmpty(strSrc) && (strSrc.Length > 13))
            {
                strTemp = strSrc.Substring(0, 13) + "···";
            }
            else
            {
                strTemp = strSrc;
            }

            Name = strTemp;
        }

        public bool CanClick
        {
            get { return canClick; }
            // MvvmLight's Set stores the value and raises PropertyChanged only when the new value
            // differs from the old one. The same holds for the other Set-based properties below.
            set { Set(() => this.CanClick, ref canClick, value); }
        }
        public string BusinessSourceStr
        {
            get { return businessSourceStr; }
            set
            {
                Set(() => this.BusinessSourceStr, ref businessSourceStr, value);
            }
        }
        public string BusinessSourceIcon
        {
            get
            {
                return businessSourceIcon;
            }
            set { Set(() => this.BusinessSourceIcon, ref businessSourceIcon, value); }
        }
        public string Name
        {
            get { return name; }
            set
            {
                Set(() => this.Name, ref name, value);
            }
        }

        public int BusinessType
        {
            get { return businessType; }
            set { Set(() => this.BusinessType, ref businessType, value); }
        }
        public int PcBusinessType
        {
            get { return pcBusinessType; }
            set { Set(() => this.PcBusinessType, ref pcBusinessType, value); }
        }
        public BitmapImage HeadImgUrl
        {
            get { return headImgUrl; }

            set
            {
                Set(() => this.HeadImgUrl, ref headImgUrl, value);
            }
        }

        public string BusinessSourceImgUrl
        {
            get { return this.businessSourceImgUrl; }

            set
            {
                // Unlike the Set-based properties, this setter raises PropertyChanged on every
                // assignment, even when the value is the same.
                this.businessSourceImgUrl = value;
                this.RaisePropertyChanged(() => this.BusinessSourceImgUrl);
            }
        }

        /// <summary>
        /// Defaults to one second. The setter notifies on every assignment.
        /// </summary>
        private Duration animationDuration = new Duration(new TimeSpan(0, 0, 1));
        public Duration AnimationDuration
        {
            get { return this.animationDuration; }

            set
            {
                this.animationDuration = value;
                this.RaisePropertyChanged(() => this.AnimationDuration);
            }
        }


        private RelayCommand loadedCommand;
        /// <summary>
        /// Gets the LoadedCommand.
        /// </summary>
        public RelayCommand LoadedCommand
        {
            get
            {
                // Created on the first get and reused after that. Running it does nothing.
                return loadedCommand
                    ?? (loadedCommand = new RelayCommand(
                                          () =>
                                          {
                                          }));
            }
        }

        private RelayCommand unloadedCommand;
        /// <summary>
        /// Gets the UnloadedCommand.
        /// </summary>
        public RelayCommand UnloadedCommand
        {
            get
            {
                // Lazily created like LoadedCommand, and it also does nothing when run.
                return unloadedCommand
                    ?? (unloadedCommand = new RelayCommand(
                                          () =>
                                          {
                                          }));
            }
        }

        /// <summary>
        /// Does something only in test mode: it logs and accepts the task at once. Otherwise the
        /// task waits for the button or the Enter key.
        /// </summary>
        public void Init()
        {
            if (bAuto)
            {
                PelveNo.Instance.WriteLog("接收业务窗口 配置文件配置自动接收业务！", PelveNoTypeEnum.None);
                OnRecvTask();
                return;
            }
        }


        /// <summary>
        /// Bound to the accept button and set once in the constructor, to OnRecvTaskClick.
        /// </summary>
        public RelayCommand ReceiveTaskCommand { get; private set; }

        /// <summary>
        /// Writes a click log line, then takes the same path as the Enter key.
        /// </summary>
        public void OnRecvTaskClick()
        {
            PelveNo.Instance.WriteLog("接收业务窗口 用户点击接收按钮！", PelveNoTypeEnum.None);
            OnRecvTask();
        }


        /// <summary>
        /// The order matters. The consultation window is created first, synchronously on the UI
        /// thread, because the accept callbacks hide it on failure. Then the accept request for
        /// this business kind is sent. Then the UI block closes the notice and shows the
        /// consultation window. The quick-prescription flag is set last.
        /// </summary>
        public void OnRecvTask()
        {
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                // The factory picks the window type from BusinessType and PcBusinessType, passed
                // as strings, so ClearData and ShowConsultReqBaseInfo must already have set these
                // for the current task.
                ConsultText = RALTEVEX.IocFactory.ConsultWndFactory.Instance.GetInstance("ConsultWindow", BusinessType.ToString(), PcBusinessType.ToString(), false) as Window;
            });

            // Eleme, Mode C and BravoLor non-video consultations are accepted through their
            // own platform requests, and the reminder light is switched off first; all other types
            // go through the common ReceiveTask.
            if (BusinessDmn.Instance.IsElemeBusiness())
            {
                // The reminder light is stopped only if it is lit, before the accept request is
                // sent.
                if (LightSdk.GetInstance().IsLighting)
                {
                    LightSdk.GetInstance().StopLight();
                }
                // The request is asynchronous, so the UI block below opens the consultation window
                // without waiting for the result. A failure then hides that window again.
                BusinessWrapper.AsyncSerialExecute("ElemeReceiveTask", null, (rsp, result, error) =>
                {
                    if (result)
                    {
                        // Marks the session as busy and clears the reassigned flag before the
                        // response data is sent on to the window.
                        StatusInfoDmn.Instance.IsInBusiness = true;			//已接业务中的标志
                        StatusInfoDmn.Instance.isAssign = false;         //已改派标志
                        // 原始报文
                        var rspData = (rsp as SimpleRespone)?.data as ELeMeGetBusiInfoRsp;
                        Messenger.Default.Send<object>(rspData, "ShowElmBusinessData");
                    }
                    else
                    {
                        // On failure the window is hidden, ElemeEndTask is sent with no callback,
                        // and the error text is shown.
                        ConsultText?.Hide();
                        BusinessWrapper.AsyncSerialExecute("ElemeEndTask", null, null);
                        Messenger.Default.Send<string>(error.Message, "ShowError");
                    }

                });

            }
            else if (BusinessDmn.Instance.IsModeCBusiness())
            {
                if (LightSdk.GetInstance().IsLighting)
                {
                    LightSdk.GetInstance().StopLight();
                }

                SimpleRequest request = new SimpleRequest();
                // Mode C accept uses the external platform's business ID, not an internal one.
                request.paras.Add("busiId", BusinessDmn.Instance.ExternalPlatformBusiId);

                BusinessWrapper.AsyncSerialExecute("ModeCReceiveTask", request, (rsp, result, error) =>
                {
                    if (result)
                    {
                        StatusInfoDmn.Instance.IsInBusiness = true;		    //已接业务中的标志
                        StatusInfoDmn.Instance.isAssign = false;            //已改派标志
                        // 原始报文
                        var rspData = (rsp as SimpleRespone)?.data as FastPresDetail;
                        Messenger.Default.Send<object>(rspData, "ShowModeCBusinessData");
                    }
                    else
                    {
                        ConsultText?.Hide();
                        // Clears both status flags and tells ConsultSDK to end the task with
                        // status 2 and free the pharmacist.
                        ResetConsultStatus(2);
                        Messenger.Default.Send<string>(error.Message, "ShowError");
                    }
                });

            }
            else if (BusinessDmn.Instance.IsBravoLorBusiness())
            {
                // 药房网的视频业务走原来的逻辑
                if (BusinessDmn.Instance.IsWxAudioOrVideoBusiness == true)
                {
                    // Audio or video tasks here use the common ReceiveTask command, and the light
                    // is not stopped on this path. Success sends ftDataType 2 with the wxParam
                    // data.
                    BusinessWrapper.AsyncSerialExecute("ReceiveTask", null, (rsp, result, error) =>
                    {
                        if (result)
                        {
                            var msg = new FTMessengerData();
                            msg.ftDataType = 2;
                            msg.ftData = BusinessDmn.Instance.wxParam?.data;  // 为了保持核心层和UI层之间的数据传递时独立传递业务的数据即可
                            PelveNo.Instance.WriteLog("药房网视频业务 开始ShowBravoLorBusi");
                            Messenger.Default.Send<FTMessengerData>(msg, "ShowBravoLorBusi");
                        }
                        else
                        {
                            ConsultText?.Hide();
                            ResetConsultStatus(2);
                            Messenger.Default.Send<string>(error.Message, "ShowError");
                        }
                    });
                }
                else
                {
                    if (LightSdk.GetInstance().IsLighting)
                    {
                        LightSdk.GetInstance().StopLight();
                    }

                    SimpleRequest request = new SimpleRequest();
                    request.paras.Add("busiId", BusinessDmn.Instance.ExternalPlatformBusiId);

                    // Success sends ftDataType 1 with the BravoLorPresInfo payload. The 1/2 values
                    // let "ShowBravoLorBusi" receivers tell this payload apart from the video case
                    // above.
                    BusinessWrapper.AsyncSerialExecute("BravoLorReceiveTask", request, (rsp, result, error) =>
                    {
                        if (result)
                        {
                            StatusInfoDmn.Instance.IsInBusiness = true;       //已接业务中的标志
                            StatusInfoDmn.Instance.isAssign = false;         //已改派标志
                            var rspData = (rsp as SimpleRespone)?.data as BravoLorPresInfo;
                            FTMessengerData resData = new FTMessengerData();
                            resData.ftDataType = 1;
                            resData.ftData = rspData;
                            Messenger.Default.Send<FTMessengerData>(resData, "ShowBravoLorBusi"); // 打开"图文聊天窗口"
                        }
                        else
                        {
                            ConsultText?.Hide();
                            ResetConsultStatus(2);
                            Messenger.Default.Send<string>(error.Message, "ShowError");
                        }
                    });
                }
            }
            else
            {
                // Every other business kind uses the shared accept. The reminder light is not
                // stopped on this path.
                business.ReceiveTask();
            }

            // Invoke blocks until the UI work is done. This is why the quick-prescription flag
            // below is set only after the window is shown.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                PelveNo.Instance.WriteLog("OnRecvTask 开始关闭 接收业务窗口！", PelveNoTypeEnum.None);
                // The notice is closed directly here rather than through CloseWindow. That way it
                // is already gone before the consultation window appears.
                if (missionWindow != null)
                {
                    missionWindow.Close();
                    missionWindow = null;
                }

                // A valid ID number from either the patient record or the wx customer info marks
                // the patient as real-name. A missing wxParam or custInfo passes null to the
                // check. The flag is only ever set to true here.
                if (IDCardNoCheckImp.CheckIDCardNo(PatientDmn.Instance.IDCardNo) ||
                    IDCardNoCheckImp.CheckIDCardNo(BusinessDmn.Instance.wxParam?.custInfo?.custID)) // 如果有实名的数据过来，则直接设置需要实名
                {
                    PatientInfoDmn.Instance.IsRealName = true;
                }

                // Stays off until the "ReceiveTask" handler turns it back on after the common
                // accept result arrives.
                if (ConsultText is VideoConsultWindow)
                {
                    (ConsultText as VideoConsultWindow).EndConsult.IsEnabled = false;
                }
                // If Show throws (for example because the cached window was closed and cannot be
                // reopened), a fresh instance is requested with the last argument set to true and
                // shown; the DoNew calls below then run on that new instance.
                try
                {
                    ConsultText.Show();
                }
                catch
                {
                    ConsultText = RALTEVEX.IocFactory.ConsultWndFactory.Instance.GetInstance("ConsultWindow", BusinessType.ToString(), PcBusinessType.ToString(), true) as Window;
                    ConsultText.Show();
                }


                // Three window types get DoNew after Show, presumably to start the new session, on
                // whichever instance is now held, including a freshly created one. Other window
                // types are only shown.
                if (ConsultText is RALTEVEX.ChatUI.Views.ElemeConsultWindow)
                {
                    (ConsultText as RALTEVEX.ChatUI.Views.ElemeConsultWindow).DoNew();
                }
                else if (ConsultText is RALTEVEX.ChatUI.Views.ModeCConsultWindow)
                {
                    (ConsultText as RALTEVEX.ChatUI.Views.ModeCConsultWindow).DoNew();
                }
                else if (ConsultText is RALTEVEX.ChatUI.Views.GalvaRexConsultWindow)
                {
                    (ConsultText as RALTEVEX.ChatUI.Views.GalvaRexConsultWindow).DoNew();
                }

                PelveNo.Instance.WriteLog("OnRecvTask 打开 ConsultWindow！", PelveNoTypeEnum.None);

                // 通知界面上方显示提示语
                string strNotice = String.Format("【{0}】业务，请注意服务质量！", BusinessDmn.Instance.BusinessTypeString);
                if (!string.IsNullOrWhiteSpace(strNotice))
                {
                    // Sends a banner text built from BusinessTypeString to whatever listens for
                    // "ShowBusiTypeTips".
                    Messenger.Default.Send<string>(strNotice, "ShowBusiTypeTips");
                }
            });

            // Runs on the calling thread after the UI block. The flag is set only for the PC fast
            // sub-type and is never cleared here.
            if (BusinessDmn.Instance.secBusinessType == (int)PcSecBusiType.PC_FAST_BUSINESS)
            {
                PatientInfoDmn.Instance.IsQuickPrescription = true;
            }
        }

        /// <summary>
        /// 获取药店支持策略
        /// </summary>
        private void GetStoreSupportCfg()
        {
            // 医生端不需要获取
            if (DoctorDmn.Instance.IsPharmacist)
            {
                // Pharmacist sessions skip the support-config request.
                return;
            }

            // A return code of 0 counts as success and copies codeList and virtualChainId into
            // StoreDmn. Any other code leaves StoreDmn unchanged. Exceptions are logged, not
            // thrown.
            try
            {
                StoreConfigParam param = new StoreConfigParam();
                param.storeId = StoreDmn.Instance.ID;

                StoreSupportCfg rspData = new StoreSupportCfg();
                if (APPMWebService.GetInstance().GetStoreSupportCfg(param, ref rspData) == 0) // 获取成功
                {
                    StoreDmn.Instance.SupportCfgList = rspData.codeList;
                    StoreDmn.Instance.VirtChainId = rspData.virtualChainId;
                }
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog($"GetStoreSupportCfg 调用接口获取数据异常:{e.Message}！");
            }
        }

        /// <summary>
        /// Used by the platform accept failures. It clears both status flags, then calls
        /// PharmacistEndTask with the given status and then PharmacistFree, in that order.
        /// </summary>
        private static void ResetConsultStatus(int iStatus)
        {
            StatusInfoDmn.Instance.IsInBusiness = false;
            StatusInfoDmn.Instance.isAssign = false;
            ConsultSDK.PharmacistEndTask(iStatus);
            ConsultSDK.PharmacistFree();
        }
    }
}
