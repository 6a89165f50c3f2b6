/*
 * Fills the view state for the current consultation: the contact name, head image, source label
 * and icon, address, pay label and type colour. The constructor registers Messenger handlers keyed
 * by string tokens, and those handlers read the shared singletons BusinessDmn, StoreDmn, UserDmn
 * and PatientDmn. Each handler chooses one of two display paths: a store path for PC consultations
 * or a phone-user path for WeChat and app ones. Both paths run their work on the UI dispatcher,
 * set their own fields and then call ShowCommonInfo for the fields they share. A new task clears
 * the fields first, and the blacklist command sends the current user flag to a web service.
 */
using BusinessModule;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RALTEVEX.Domain.Command;
using GalaSoft.MvvmLight.Threading;

namespace RALTEVEX.ChatUI
{
    public class ShowBussinessViewModel : ViewModelBase
    {
        BusinessModule.Business business = BusinessModule.Business.GetInstance();

        private string address;

        /// <summary>
        /// Each registration uses this instance as the recipient and a string token, so a handler
        /// only receives messages sent with exactly that token. The token, not the payload type,
        /// decides which display path runs.
        /// </summary>
        public ShowBussinessViewModel()
        {
            // Resets the displayed fields so values from the previous business are not shown for
            // the new one.
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", busiData =>
            {
                ClearData();
            });
            // The result argument is never read; ShowConsultReqInfo reads StoreDmn again, so the
            // store data must already be in that singleton when this message is sent.
            Messenger.Default.Register<ResultEventArgs>(this, "WebGetPcStoreInfo", ShowConsultReqInfo);
            // The payload is ignored and the phone user is built from the UserDmn singleton
            // instead.
            Messenger.Default.Register<ResultEventArgs>(this, "WebGetMobileUserInfo", busiData =>
            {
                ShowWeChatInfo(UserDmn.Instance.ToPhoneUser());
            });
            // The type fields are copied here on the sending thread and again inside the
            // dispatched display method. WeChat, app and B-mode app businesses take the phone-user
            // path; all other businesses take the store path, which ignores its null argument.
            Messenger.Default.Register<ResultEventArgs>(this, "ReceiveTask", error =>
            {
                BusinessType = BusinessDmn.Instance.busiType;
                PcBusinessType = BusinessDmn.Instance.secBusinessType;
                if (BusinessDmn.Instance.IsWxBusiness() ||
                    BusinessDmn.Instance.IsAppBusiness() ||
                    BusinessDmn.Instance.IsBModeAppBusiness())
                {
                    ShowWeChatInfo(UserDmn.Instance.ToPhoneUser());
                }
                else
                {
                    ShowConsultReqInfo(null);
                }
                
            });
            TipOffCommand = new RelayCommand(OnTipOffEvent);
            AlarmCommand = new RelayCommand(OnAlarm);
        }

        /// <summary>
        /// HeadImgUrl, BusinessTypeStr and BusinessTypeColor are not reset here, so their previous
        /// values stay until the next display call sets them.
        /// </summary>
        private void ClearData()
        {
            BusinessType = 0;
            PcBusinessType = 0;
            Name = "";
            BusinessSourceStr = "";
            BusinessSourceIcon = "";
            IsVip = false;
            WayOfPaying = "";
            Address = "";
        }

        /// <summary>
        /// Cuts names longer than 19 characters to their first 19 characters plus an ellipsis: a
        /// 25-character store name is shown as 19 characters followed by "···", while a name of
        /// exactly 19 characters is shown unchanged. A null or empty input is passed through as it
        /// is.
        /// </summary>
        private void SetName(string strSrc)
        {
            int len = 19;
            string strDec = "";
            if (!string.IsNullOrEmpty(strSrc) && strSrc.Length > len)
            {
                strDec = strSrc.Substring(0, len) + "···";
            }
            else
            {
                strDec = strSrc;
            }

            Name = strDec;
        }

        /// <summary>
        /// For app or WeChat businesses this only refreshes the type fields and the common info and
        /// leaves the name, image, source and address as they were. An exception anywhere in the
        /// block is caught and ends the update at that point, so assignments made before it remain.
        /// </summary>
        private void ShowConsultReqInfo(ResultEventArgs resultEventArgs)
        {
            // Runs the action inline when already on the UI thread and otherwise queues it, so the
            // BitmapImage and the bound properties are always created and set on the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    BusinessType = BusinessDmn.Instance.busiType;
                    PcBusinessType = BusinessDmn.Instance.secBusinessType;
                    if (!BusinessDmn.Instance.IsAppBusiness() && !BusinessDmn.Instance.IsWxBusiness())
                    {
                        // When the store ID is negative the name is left unchanged, which after
                        // ClearData means it stays empty.
                        if (StoreDmn.Instance.ID >= 0)
                        {
                            SetName(StoreDmn.Instance.storeName);
                        }
                        // If the resource key is missing, the as-cast yields null and the Uri
                        // constructor throws; the catch below then skips the source label, icon
                        // and address.
                        HeadImgUrl = new BitmapImage(new Uri(Application.Current.Resources["AcceptConsultStoreHeadPng"] as string, UriKind.RelativeOrAbsolute));
                        BusinessSourceStr = Application.Current.Resources["PCBusiSourceStr"] as string;
                        BusinessSourceIcon = Application.Current.Resources["AcceptConsultStoreBusinessPng"] as string;
                        Address = StoreDmn.Instance.address;
                    }

                    ShowCommonInfo();
                }
                catch (Exception exp)
                {
                    string msg = exp.Message;
                }
            });
        }

        /// <summary>
        /// The user argument is only used in the WeChat branch. App and B-mode app businesses show
        /// the store name and the web source label instead.
        /// </summary>
        private void ShowWeChatInfo(PhoneUser user)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    BusinessType = BusinessDmn.Instance.busiType;
                    PcBusinessType = BusinessDmn.Instance.secBusinessType;
                    if (BusinessDmn.Instance.IsWxBusiness())
                    {
                        SetUserInfo(user);
                        BusinessSourceStr = Application.Current.Resources["WechatBusiSourceStr"] as string;
                        BusinessSourceIcon = Application.Current.Resources["AcceptConsultWechatBusinessPng"] as string;
                        Address = PatientDmn.Instance.Address;
                    }
                    else
                    {
                        if (StoreDmn.Instance.ID >= 0)
                        {
                            SetName(StoreDmn.Instance.storeName);
                        }
                        HeadImgUrl = new BitmapImage(new Uri(Application.Current.Resources["AcceptConsultStoreHeadPng"] as string, UriKind.RelativeOrAbsolute));
                        BusinessSourceStr = Application.Current.Resources["WebBusiSourceStr"] as string;
                        BusinessSourceIcon = Application.Current.Resources["AcceptConsultStoreBusinessPng"] as string;
                        // Both branches take the address from PatientDmn, not from StoreDmn.
                        Address = PatientDmn.Instance.Address;
                    }

                    ShowCommonInfo();
                }
                catch (Exception exp)
                {
                    string msg = exp.Message;
                }
            });
        }

        /// <summary>
        /// A non-zero videoPayId selects the charged label whatever IsNeedPayUser holds. With
        /// videoPayId equal to 0, IsNeedPayUser true still selects the charged label, and false
        /// selects the free label.
        /// </summary>
        private void ShowCommonInfo()
        {
            if (BusinessDmn.Instance.videoPayId != 0)
            {
                WayOfPaying = "收费";
            }
            else
            {
                if (BusinessDmn.Instance.IsNeedPayUser)
                {
                    WayOfPaying = "收费";
                }
                else
                {
                    WayOfPaying = "免费";
                }
            }

            BusinessTypeStr = BusinessDmn.Instance.BusinessTypeString;
            BusinessTypeColor = BusinessDmn.Instance.BusinessTypeColor;
            // IsVip is reset to false on every display; nothing in this class sets it to true.
            IsVip = false;
        }

        /// <summary>
        /// The default patient head is assigned first, so it stays in place when the avatar is
        /// empty or the image helper returns null.
        /// </summary>
        private void SetUserInfo(PhoneUser user = null)
        {
            HeadImgUrl = new BitmapImage(new Uri(Application.Current.Resources["AcceptConsultDefaultPatientHeadPng"] as string, UriKind.RelativeOrAbsolute));
            // The name comes from BusinessDmn, not from the user argument.
            SetName(BusinessDmn.Instance.BusinessSourceName);
            if (!string.IsNullOrEmpty(user?.avatar))
            {
                BitmapImage imageSrc = NetImageHelper.GetBitmapImageByUrl(user.avatar);
                if (imageSrc != null)
                {
                    HeadImgUrl = imageSrc;
                }
            }
        }

        /// <summary>
        /// MvvmLight's Set assigns the field and raises PropertyChanged only when the new value
        /// differs from the stored one.
        /// </summary>
        public string Address
        {
            get { return address; }
            set { Set("Address", ref address, value); }
        }

        private string businessSourceStr;
        public string BusinessSourceStr
        {
            get { return businessSourceStr; }
            set { Set("BusinessSourceStr", ref businessSourceStr, value); }
        }

        private string businessSourceIcon;

        public string BusinessSourceIcon
        {
            get { return businessSourceIcon; }
            set { Set("BusinessSourceIcon", ref businessSourceIcon, value); }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { Set("Name", ref name, value); }
        }

        private int businessType;
        public int BusinessType
        {
            get { return businessType; }
            set { Set("BusinessType", ref businessType, value); }
        }

        private int pcBusinessType;
        public int PcBusinessType
        {
            get { return pcBusinessType; }
            set { Set("PcBusinessType", ref pcBusinessType, value); }
        }

        private string businessTypeStr;
        public string BusinessTypeStr
        {
            get { return businessTypeStr; }
            set { Set("BusinessTypeStr", ref businessTypeStr, value); }
        }     

        /// <summary>
        /// Starts with a fixed colour, and a null assignment restores that colour instead of
        /// storing null.
        /// </summary>
        private string businessTypeColor = "#15293e";
        public string BusinessTypeColor
        {
            get { return businessTypeColor; }
            set
            {
                if (value != null)
                {
                    Set("BusinessTypeColor", ref businessTypeColor, value);
                    return;
                }

                Set("BusinessTypeColor", ref businessTypeColor, "#15293e");
            }
        }

        private string wayOfPaying;
        public string WayOfPaying
        {
            get { return wayOfPaying; }
            set { Set("WayOfPaying", ref wayOfPaying, value); }
        }

        private bool isVip;
        public bool IsVip
        {
            get { return isVip; }
            set { Set("IsVip", ref isVip, value); }
        }

        private BitmapImage headImgUrl;
        public BitmapImage HeadImgUrl
        {
            get
            {
                return headImgUrl;
            }
            set
            {
                Set("HeadImgUrl", ref headImgUrl, value);
            }
        }

        private RelayCommand loadedCommand;
        public RelayCommand LoadCommand
        {
            get
            {
                return loadedCommand
                    ?? (loadedCommand = new RelayCommand(
                    () =>
                    {

                    }));
            }
        }

        public RelayCommand TipOffCommand { private set; get; }

        /// <summary>
        /// 举报
        /// </summary>
        public void OnTipOffEvent()
        {
            // Only writes a log entry; no request is sent.
            PelveNo.Instance.WriteLog("咨询界面， 用户点击了举报按钮, 触发OnTipOffEvent！");
        }
        
        /// <summary>
        /// 拉黑
        /// </summary>
        public RelayCommand AlarmCommand { private set; get; }

        /// <summary>
        /// 拉黑
        /// </summary>
        public void OnAlarm()
        {
            try
            {
                // 加入黑名单
                SimpleRequest req = new SimpleRequest();
                // The current user's flag is the only data sent to the blacklist service.
                req.data = UserDmn.Instance.UserFlag;
                // On failure the callback reads error.Message, so a false result must come with a
                // non-null error. The message is shown to the user and the full error is logged.
                BusinessWrapper.AsyncExecute("WebSaveBlackList", req, (rsp, result, error) =>
                {
                    if (result)
                    {
                        Messenger.Default.Send<string>("举报成功", "ShowNotice");
                    }
                    else
                    {
                        Messenger.Default.Send<string>(error.Message, "ShowError");
                        PelveNo.Instance.WriteLog(error.ToString(), PelveNoTypeEnum.None);
                    }
                });
            }
            catch (Exception exp)
            {
                // Catches exceptions thrown while building or starting the request.
                PelveNo.Instance.WriteLog("RALTEVEX.ChatUIShowBussinessViewModel  OnAlarm", exp);
            }
        }
    }
}
