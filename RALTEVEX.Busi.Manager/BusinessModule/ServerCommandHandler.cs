/*
 * Turns callbacks that arrive with native memory pointers into updates of the shared singleton
 * domain objects (BusinessDmn, StatusInfoDmn, StoreDmn, UserDmn) and into CbCommandType commands
 * or Messenger messages for the UI. DisaptcherServerHandleFunc copies the native string and JSON
 * bytes into managed strings, logs the event and switches on its type. A business assignment is
 * handed to DoWaitToReceive on a new thread. That thread resets business state, maps the
 * assignment kind to busiType, parses the kind-specific '|' string and JSON payload, and finally
 * raises a new-task command or queues a ReceiveTask directly. Client-end and client-offline events
 * stop the light, abort that thread if it is still running, and end, stop or cancel the business
 * depending on the assign, business and talk flags. CMSHandleFunc separately parses
 * newline-separated push messages, and DispatcherLogHandleFunc forwards SDK log lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Log;
using RALTEVEX.Domain.Business;
using RALTEVEX.Busi.Poster;
using BusinessModule;
using BusinessModule.WebService;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using RALTEVEX.IocFactory;
using RALTEVEX.Busi.Manager;


namespace BusinessModule
{
    /// <summary>
    /// Event codes that arrive as the type argument of DisaptcherServerHandleFunc, which casts the
    /// raw int straight to this enum, so the numbers must match the sender. There is no member 6.
    /// Any number not listed is only logged by the first switch and matches no handler in the
    /// second.
    /// </summary>
    [Serializable]
    enum PharmacistCallbackEvent
    {
        PE_BUSINESS_ASSIGNNED = 0,//业务分配
        PE_AV_CONTROL = 1,//第三方应用的业务控制
        PE_CMS_USR_BASIC_INFO = 2,
        PE_CMS_USR_LOCATION = 3,//返回用户当前地址
        PE_CLIENT_END_TASK = 4, //Client进程异常结束，比如：药师在接起电话时，App收到异常，进程退出。此时需要发送业务结束。
        PE_CLIENT_OFFLINE_TASK = 5,//业务进行中，第三方医药公司的进程崩溃
        PE_TCP_CONN_ERROR = 7,//tcp连接
        PE_BUSINESS_UDP_SEND_OK = 8,
        PE_USERLOGOUT = 9,//退出登录
        PE_WECHAT_TEXT = 10,//开方卡的相关业务如采集处方时推送文本信息过来
        PE_WAIT_BUSI_CNT = 11,//等待线排队数
        PE_SDK_STAT_INFO = 12,//SDK统计信息
        PE_BUSINESS_SHOW_IMAGE = 13,//显示图像采集窗口
        PE_CUSTOM_SEND_CUSTOM_MSG = 14 //C端发送的自定义消息通知
    }
}

namespace RALTEVEX.Busi.Manager
{
    /// <summary>
    /// Singleton dispatcher whose state is almost entirely in shared domain singletons. The
    /// exception is th, which links the assignment thread to the client-end and client-offline
    /// handlers.
    /// </summary>
    internal class ServerCommandHandler
    {
        
        private static ServerCommandHandler instance = null;
        public static ServerCommandHandler Instance
        {
            get 
            {
                // If two threads see null together, both construct an instance, but
                // CompareExchange stores only the first one. The other instance is discarded, and
                // both threads return the stored one.
                if (instance == null)
                    System.Threading.Interlocked.CompareExchange(ref instance, new ServerCommandHandler(), null);
                return instance;
            }
        }

        /// <summary>
        /// 耗时操作不能放入回调函数，在后台重新立项完成
        /// </summary>
        /// <param name="type"></param>
        /// <param name="intvalue"></param>
        /// <param name="str"></param>
        /// <param name="strlen"></param>
        /// <param name="json"></param>
        /// <param name="jsonlen"></param>
        /// <param name="userdata"></param>
        public void DisaptcherServerHandleFunc(int type, int intvalue, IntPtr str, int strlen, IntPtr json, int jsonlen, IntPtr userdata)
        {
            #region 1:业务分配
            // The raw type is cast without a range check. The first switch only decides logging:
            // waiting-count and SDK statistics events are not written to the command log, while
            // every other value, including unknown ones, is.
            PharmacistCallbackEvent e = (PharmacistCallbackEvent)type;
            switch(e)
            {
                case PharmacistCallbackEvent.PE_WAIT_BUSI_CNT:
                    break;
                case PharmacistCallbackEvent.PE_SDK_STAT_INFO:
                    break;
                default:
                    CommandLog.GetLog().WriteLog(String.Format("收到服务器命令{0}", e.ToString()));
                    break;
            }

            #endregion
            try
            {
                
                string strvalue = "";
                byte[] strbuffer = null;
                // For PE_SDK_STAT_INFO, strlen is not a byte count but a second numeric value,
                // used further down as a rate divided by 1024, so str is never read for it. For
                // other events the native bytes are copied to a managed array and decoded as
                // UTF-8. A length of zero or less leaves strvalue empty and strbuffer null.
                if (strlen > 0 && e != PharmacistCallbackEvent.PE_SDK_STAT_INFO)
                {
                    strbuffer = new byte[strlen];
                    Marshal.Copy(str, strbuffer, 0, strlen);
                    strvalue = System.Text.Encoding.UTF8.GetString(strbuffer, 0, strlen);
                }

                string jsonvalue = "";
                byte[] jsonbuffer = null;
                // The raw JSON bytes are kept in jsonbuffer alongside the UTF-8 string because the
                // assignment path decodes them again as gb2312 in DeserializeConsultJson.
                if (jsonlen > 0)
                {
                    jsonbuffer = new byte[jsonlen];
                    Marshal.Copy(json, jsonbuffer, 0, jsonlen);    
                    jsonvalue = System.Text.Encoding.UTF8.GetString(jsonbuffer, 0, jsonlen);                
                }
                // Each case runs on the callback thread. Any exception thrown in a case, including
                // the deliberate one for a bad location payload, is caught at the end and logged
                // with the event name, and nothing further is posted for that event.
                switch (e)
                {
                    case PharmacistCallbackEvent.PE_BUSINESS_ASSIGNNED:                        
                        
                        // Assignment work moves to a background thread so the callback can return.
                        // The array order (string, int, JSON string, JSON bytes) must match the
                        // casts at the start of DoWaitToReceive. The thread is kept in th so the
                        // client-end and client-offline handlers can abort it if the assignment is
                        // cancelled while it is still parsing.
                        LightSdk.GetInstance().StartLight(-1);
                        object[] objs = new object[] { strvalue, intvalue, jsonvalue,jsonbuffer};
                        th = new Thread(DoWaitToReceive);                        
                        th.Start(objs);
                        
                        // isAssign is set here as well as inside DoWaitToReceive. This means a
                        // show-image event that arrives before the worker thread runs already sees
                        // the business as assigned.
                        StatusInfoDmn.Instance.isAssign = true;
                        break;
                    case PharmacistCallbackEvent.PE_BUSINESS_UDP_SEND_OK:

                        // A pending refresh turns the next UDP-ready event into a one-shot
                        // RefreshUDPFinish notice and clears the flag, skipping all of the talk
                        // logic below.
                        if (StatusInfoDmn.Instance.isRefreshingUdp)
                        {
                            StatusInfoDmn.Instance.isRefreshingUdp = false;
                            CommandPoster.Instance.PostCommand(CbCommandType.RefreshUDPFinish, intvalue);
                        }
                        else
                        {
                            #region udp检测
                            // UDP readiness and PE_AV_CONTROL parameters can arrive in either
                            // order. PE_AV_CONTROL stores talkparam and requests talk only if
                            // isUdpReady is already true; otherwise the request is issued here
                            // once UDP becomes ready. While a talk is already running, nothing
                            // more is requested.
                            StatusInfoDmn.Instance.isUdpReady = true;
                            if (StatusInfoDmn.Instance.isInTalk)
                                break;
                            // For app and Android-PC businesses, talk is requested only when
                            // talkparam already exists and the business is not a prescription
                            // audit. The flag passed to RequestTalk is false here and true in the
                            // B-mode branch.
                            if (BusinessDmn.Instance.IsAppBusiness() || BusinessDmn.Instance.IsAndroidPcBusiness())
                            {
                                if (BusinessDmn.Instance.talkparam != null && !BusinessDmn.Instance.IsPresAudit())
                                {
                                    CommandPoster.Instance.PostCommand(CbCommandType.RequestTalk, false);
                                }
                            }
                            else if (BusinessDmn.Instance.IsBModeAppBusiness())
                            {
                                if (BusinessDmn.Instance.talkparam != null && !BusinessDmn.Instance.IsPresAudit())
                                {
                                    CommandPoster.Instance.PostCommand(CbCommandType.RequestTalk, true);
                                }
                            }
                            else
                            {
                                // All remaining business kinds request talk at once. They create a
                                // default talkparam if none exists and force video on.
                                if (BusinessDmn.Instance.talkparam == null)
                                    BusinessDmn.Instance.talkparam = new ReceiveTalkRequest();
                                BusinessDmn.Instance.talkparam.havevideo = true;
                                CommandPoster.Instance.PostCommand(CbCommandType.RequestTalk, false);
                            }
                            #endregion
                        }                       
                        break;                    
                    case PharmacistCallbackEvent.PE_AV_CONTROL:
                        #region 3:第三方应用的业务控制
                        AVControlParam para = null;
                        Thread.Sleep(500);
                        // result is not checked. Only a non-null para leads to a new talk request.
                        bool result = JsonHelper.ReadObjectFromStringUtf8<AVControlParam>(jsonvalue, ref para);
                        if (para != null)
                        {
                            // Builds a fresh talk request from the third-party screen size,
                            // orientation and video flag. It replaces any earlier talkparam, so a
                            // later UDP-ready event uses these values.
                            ReceiveTalkRequest talkreq = new ReceiveTalkRequest();
                            talkreq.videotranstype = 1;
                            talkreq.cutwidth = para.screenWidth;
                            talkreq.cutheight = para.screenHeight;
                            talkreq.audiotype = "1";
                            //视频方向,""不改变，
                            //8:竖屏正向home键在上
                            //9:竖屏反向home键在上
                            //10:横屏home键在左
                            //11:横屏home键在右               
                            talkreq.talkangle = para.videoOrientation;

                            PelveNo.Instance.WriteLog(string.Format("PE_AV_CONTROL talkreq.talkangle={0}", talkreq.talkangle), PelveNoTypeEnum.None);
                            talkreq.havevideo = para.video;
                            BusinessDmn.Instance.talkparam = talkreq;
                            if (StatusInfoDmn.Instance.isUdpReady)
                            {
                                CommandPoster.Instance.PostCommand(CbCommandType.RequestTalk, para.video);
                            }
                        }
                        #endregion
                        break;
                    case PharmacistCallbackEvent.PE_CMS_USR_LOCATION:
                        #region 4：用户位置
                        CoordinateInfo location = null;
                        // A payload that fails to parse throws, and the outer catch logs it,
                        // leaving the stored position unchanged.
                        JsonHelper.ReadObjectFromStringUtf8<CoordinateInfo>(jsonvalue, ref location);
                        if (location == null)
                            throw new Exception("用户位置参数异常");
                        UserDmn.Instance.PhoneSpecialData.Longitude = location.longitude.ToString();
                        UserDmn.Instance.PhoneSpecialData.Latitude = location.latitude.ToString();
                        PatientDmn.Instance.Address = location.address;
                        // The store id is only overwritten when the payload carries a positive
                        // one, so a zero keeps the store already known.
                        if (location.storeId > 0)
                            UserDmn.Instance.PhoneSpecialData.StoreId = location.storeId;

                        // Nearby stores are looked up only after the coordinates and store id have
                        // been stored. The UI then receives the address.
                        OldDataOperator.Instance.GetNearByStore();

                        CommandPoster.Instance.PostCommand(CbCommandType.UserPositon, location.address);
                        break;
                        #endregion
                   
                    case PharmacistCallbackEvent.PE_CMS_USR_BASIC_INFO:
                        #region 9:获取图像、处方等图片
                        {
                            // Every received image string is appended to pictures, including
                            // prescription audits, which then skip the rest.
                            BusinessDmn.Instance.pictures.Add(strvalue);

                            object[] paras = new object[2];

                            if (BusinessDmn.Instance.IsPresAudit())
                            {
                                // For an audit, the electronic prescription is posted only when
                                // originBusiId is zero or less. The break below leaves the switch,
                                // so RecvPicFinish is not posted.
                                if (BusinessDmn.Instance.originBusiId <= 0)
                                {
                                    CommandPoster.Instance.PostCommand(CbCommandType.ElecPres, strvalue);
                                }
                                //处方审核开启业务不需要保存图片
                                break;
                            }
                            else if (BusinessDmn.Instance.IsOfflineBusiness())
                            {
                                // Offline businesses send "text\nid". For "a.jpg\n42", paras
                                // becomes [42L, "a.jpg"]. With fewer than two parts both entries
                                // stay null, but RecvPicFinish is still posted. A non-numeric id
                                // throws and is logged by the outer catch.
                                string[] temps = strvalue.Split('\n');
                                if (temps.Length >= 2)
                                {
                                    paras[0] = Convert.ToInt64(temps[1]);
                                    paras[1] = temps[0];
                                }
                            }
                            else
                            {
                                // Other businesses post id 0 together with the whole string as the
                                // picture.
                                paras[0] = 0L;
                                paras[1] = strvalue;
                            }
                            CommandPoster.Instance.PostCommand(CbCommandType.RecvPicFinish, paras);
                        }
                        break;
                        #endregion
                        
                    case PharmacistCallbackEvent.PE_CLIENT_END_TASK: //C端结束
                        ClientEndTaskHandler();
                        break;
                    case PharmacistCallbackEvent.PE_CLIENT_OFFLINE_TASK://C端掉线
                        ClientOffLineHandler();
                        break;
                    case PharmacistCallbackEvent.PE_TCP_CONN_ERROR:
                        // The isConnect guard makes the disconnect sequence run once per
                        // connection. Repeated errors while already disconnected do nothing.
                        if (StatusInfoDmn.Instance.isConnect)
                        {
                            StatusInfoDmn.Instance.isConnect = false;
                            CommandWorker.Instance.DisConnect();
                            CommandPoster.Instance.PostCommand(CbCommandType.DisConnect, null);
                            // Besides the DisConnect command, a "Disconnect" Messenger message is
                            // sent for view listeners. The account is read with a null-conditional
                            // access, so a missing doctor only blanks the log text.
                            Messenger.Default.Send<object>(null, "Disconnect");
                            string log = String.Format("账号\"{0}\"当前已断线。", DoctorDmn.Instance?.account);
                            RegulatorLog.GetLog().WriteLog(log);
                            
                        }                        
                        break;
                    case PharmacistCallbackEvent.PE_USERLOGOUT:
                        // A running business is finished before leaving. The UI is then told that
                        // the server login was lost, and the account is logged.
                        if (StatusInfoDmn.Instance.IsInBusiness)
                        {
                            CommandWorker.Instance.FinallyEnd();
                        }
                        CommandWorker.Instance.Leave(0);
                        CommandPoster.Instance.PostCommand(CbCommandType.DisServerLoginFailed, null);
                        {
                            string log = String.Format("账号\"{0}\"当前已离线。", DoctorDmn.Instance?.account);
                            RegulatorLog.GetLog().WriteLog(log);
                        }
                        break;
                    case PharmacistCallbackEvent.PE_WECHAT_TEXT:
                        #region 11:推送消息命令
                        // The UTF-8 text is turned back into bytes with the system default code
                        // page and decoded again as UTF-8, then split on '|'. Index 0 is the
                        // business id, 2 a Windows file time converted to local time text, 3 the
                        // account and 5 the type; indexes 1 and 4 are not read. With fewer than
                        // six parts an empty PushMessage is still posted.
                        string[] temp = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Default.GetBytes(strvalue)).Split('|');
                        PushMessage msg = new PushMessage();
                        if (temp.Length >= 6)
                        {
                            msg.busiId = Convert.ToInt64(temp[0]);
                            msg.sendTime = DateTime.FromFileTime(Convert.ToInt64(temp[2])).ToString("yyyy-MM-dd HH:mm:ss");
                            msg.account = temp[3];
                            msg.type = Convert.ToInt32(temp[5]);
                        }
                        CommandPoster.Instance.PostCommand(CbCommandType.PushMessage, msg);                        
                        break;
                        #endregion

                    case PharmacistCallbackEvent.PE_WAIT_BUSI_CNT://排队数变更
                         // The queue count is both stored for later readers and posted to the UI.
                         BusinessDmn.Instance.waitNum = intvalue;
                        CommandPoster.Instance.PostCommand(CbCommandType.WaitNum, intvalue);
                        break;
                    
                    case PharmacistCallbackEvent.PE_SDK_STAT_INFO:
                        // Both values are divided by 1024 before posting. For example, intvalue
                        // 2048 and strlen 512 give [2.0, 0.5].
                        double[] pa = new double[2];
                        pa[0] = intvalue / 1024.0;
                        pa[1] = strlen / 1024.0;
                        CommandPoster.Instance.PostCommand(CbCommandType.AVBitrats, pa);

                        break;
                    case PharmacistCallbackEvent.PE_BUSINESS_SHOW_IMAGE: //显示图像采集窗口
                        // The image-capture window opens only for intvalue 1, and only when no
                        // business is assigned or running.
                        if (intvalue == 1 && StatusInfoDmn.Instance.isInBusiness == false && StatusInfoDmn.Instance.isAssign == false)
                        {
                            CommandPoster.Instance.PostCommand(CbCommandType.ShowPic, null);
                        }
                        break;
                    case PharmacistCallbackEvent.PE_CUSTOM_SEND_CUSTOM_MSG:
                        {
                            PelveNo.Instance.WriteLog(string.Format("PE_CUSTOM_SEND_CUSTOM_MSG 收到终端发送的选药信息，strvalue={0}", strvalue),PelveNoTypeEnum.None);
                            CustomMsg msgData = new CustomMsg();
                            try
                            {
                                // The payload is first decoded from the raw bytes as gb2312 and
                                // parsed with Newtonsoft. If that throws, the UTF-8 string is
                                // parsed instead. This includes bad JSON, and the case where
                                // strlen was 0 so strbuffer is null.
                                msgData = JsonHelper.NewtonsoftDeserialize<CustomMsg>(Encoding.GetEncoding("gb2312").GetString(strbuffer, 0, strlen));
                            }
                            catch
                            {
                                JsonHelper.ReadObjectFromStringUtf8<CustomMsg>(strvalue, ref msgData);
                            }
                            // A non-zero code is a camera command: -1 sends WxCloseCam, 1 sends
                            // WxOpenCam, and other non-zero codes do nothing. Only code 0 with at
                            // least one drug forwards the whole message.
                            if (msgData?.code != 0) {
                                if (msgData.code == -1)
                                {
                                    Messenger.Default.Send<object>(null, "WxCloseCam");
                                }
                                else if (msgData.code == 1)
                                {
                                    Messenger.Default.Send<object>(null, "WxOpenCam");
                                }
                            }
                            else if (msgData?.Drugs?.Count > 0)
                            {
                                Messenger.Default.Send<CustomMsg>(msgData, "CustomSendCustomMsg");
                            }
							
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the event name, and the exception is not rethrown to
                // the callback's caller.
                string r = string.Format("处理服务器命令失败，命令:{0}，", e);
                BusinessLog.GetLog().WriteLog(r, ex);
            }
        }
        /// <summary>
        /// 结束业务处理
        /// </summary>
        private void ClientEndTaskHandler()
        {            
            // Stops the light started on assignment, then aborts the assignment thread if it is
            // still alive, so it cannot raise a new task after the client has ended. th is cleared
            // only when the thread was alive.
            if (LightSdk.GetInstance().IsLighting)
            {
                LightSdk.GetInstance().StopLight();
            }
            if (th != null && th.IsAlive)
            {
                th.Abort();
                th = null;
            }
            #region 结束业务处理
            // Outside the video-consult view, BravoLor businesses are ended here only if assigned
            // but not yet running. They always send SpecialBusiEnd with data 1. Other kinds simply
            // end with code 0.
            if (!BusinessDmn.Instance.IsVideoConsultViewDeal)
            {
                if (BusinessDmn.Instance.IsBravoLorBusiness())
                {
                    if (StatusInfoDmn.Instance.isAssign && !StatusInfoDmn.Instance.isInBusiness)
                    {
                        CommandWorker.Instance.EndBusiness(0);
                    }
                    ResultEventArgs p = new ResultEventArgs();
                    p.data = 1;
                    Messenger.Default.Send<ResultEventArgs>(p, "SpecialBusiEnd");
                }
                else
                {
                    CommandWorker.Instance.EndBusiness(0);
                }
            }
            else
            {
                // In the consult view the outcome depends on state. A running business with talk
                // stops the talk with code 0, and a running business without talk ends with 0. An
                // assigned business that has not started is reported as a user cancel and ended
                // with code 3; it also flags isAgCancelJoin if a join was in progress. With
                // neither flag set, it ends with 0.
                if (StatusInfoDmn.Instance.isInBusiness)
                {
                    if (StatusInfoDmn.Instance.IsTalk())
                    {
                        CommandWorker.Instance.StopTalk(0);
                    }
                    else
                    {
                        CommandWorker.Instance.EndBusiness(0);
                    }
                }
                else if (StatusInfoDmn.Instance.isAssign)
                {
                    CommandPoster.Instance.PostCommand(CbCommandType.UserCancel, null);
                    if (BusinessDmn.Instance.isAgJoining)
                    {
                        BusinessDmn.Instance.isAgCancelJoin = true;
                        CommandLog.GetLog().WriteLog("UserCancel isAgCancelJoin = true");
                    }
                    CommandWorker.Instance.EndBusiness(3);
                }
                else
                {
                    CommandWorker.Instance.EndBusiness(0);
                }
            }
            #endregion
        }
        /// <summary>
        /// 掉线业务处理
        /// </summary>
        private void ClientOffLineHandler()
        {
            
            // Same cleanup as ClientEndTaskHandler. On this path every end or stop call passes
            // code 2, and SpecialBusiEnd carries data 2.
            if (LightSdk.GetInstance().IsLighting)
            {
                LightSdk.GetInstance().StopLight();
            }
            if (th != null && th.IsAlive)
            {
                th.Abort();
                th = null;
            }
            #region 掉线业务处理
            if (!BusinessDmn.Instance.IsVideoConsultViewDeal)
            {
                if (BusinessDmn.Instance.IsBravoLorBusiness())
                {
                    if (StatusInfoDmn.Instance.isAssign && !StatusInfoDmn.Instance.isInBusiness)
                    {
                        CommandWorker.Instance.EndBusiness(2);
                    }
                    ResultEventArgs p = new ResultEventArgs();
                    p.data = 2;
                    Messenger.Default.Send<ResultEventArgs>(p, "SpecialBusiEnd");
                }
                else
                {
                    CommandWorker.Instance.EndBusiness(2);
                }
            }
            else
            {
                // Unlike the end handler, the assigned-but-not-started case is tested before talk
                // state, and it ends with code 2 rather than 3.
                if (StatusInfoDmn.Instance.isAssign && !StatusInfoDmn.Instance.isInBusiness)
                {
                    CommandPoster.Instance.PostCommand(CbCommandType.UserCancel, null);
                    if (BusinessDmn.Instance.isAgJoining)
                    {
                        BusinessDmn.Instance.isAgCancelJoin = true;
                        CommandLog.GetLog().WriteLog("UserCancel isAgCancelJoin = true");
                    }
                    CommandWorker.Instance.EndBusiness(2);
                }
                else if (StatusInfoDmn.Instance.IsTalk())
                {
                    CommandWorker.Instance.StopTalk(2);
                }
                else
                {
                    CommandWorker.Instance.EndBusiness(2);
                }
            }
            #endregion
        }
        /// <summary>
        /// Thread running DoWaitToReceive for the latest assignment. Each assignment overwrites it,
        /// so only the most recent thread can be aborted.
        /// </summary>
        private Thread th;
        /// <summary>
        /// Static lock that serialises DoWaitToReceive runs. A second assignment waits until the
        /// previous one has finished parsing and raised its task.
        /// </summary>
        protected static System.Object threadLock = new System.Object();
        public void DoWaitToReceive(object obj)
        {
            lock (threadLock)
            {
                #region  异步调用
                try
                {
                    object[] objs = (object[])obj;                 
                    string strvalue = (string)objs[0];
                    // These casts must match the array built in the assignment case; a different
                    // order throws InvalidCastException, which the catch below turns into an ended
                    // business.
                    int intvalue = (int)objs[1];
                    string jsonvalue = (string)objs[2];
                    byte[] jsonbuffer = (byte[])objs[3];

                    // Each assignment starts from cleared business and store state, so values from
                    // a previous business do not carry over. Everything below writes into these
                    // shared singletons.
                    BusinessDmn.Instance.Clear();
                    StoreDmn.Instance.ClearEx();
                    StatusInfoDmn.Instance.isAssign = true;
                    // busicount identifies this assignment. It is passed on with ReceiveTask
                    // further down.
                    BusinessDmn.Instance.busicount++;

                    // Initial busiType by kind: 0→2, 5→5, 7→7, 9 and 13→9, 10→10, anything else→1.
                    // Later branches may override it: kind 1 in B mode becomes 15, and kind 9/13
                    // picture audits become 10. Kind 17 falls into the final else here as 1 and is
                    // set to 17 further down.
                    if (intvalue == 0)//远程触屏
                    {
                        BusinessDmn.Instance.busiType = 2;
                        // The JSON text is compared literally with "TaijiConsult", which sets
                        // isTaiji and secBusinessType 8 before any parsing.
                        if (jsonvalue == "TaijiConsult")//太极草
                        {
                            BusinessDmn.Instance.isTaiji = true;
                            BusinessDmn.Instance.secBusinessType = 8;
                        }
                    }                    
                    else if (intvalue == 5)
                    {
                        BusinessDmn.Instance.busiType = 5;
                    }
                    else if (intvalue == 7)
                    {
                        BusinessDmn.Instance.busiType = 7;
                    }
                    else if (intvalue == 9)
                    {
                        BusinessDmn.Instance.busiType = 9;
                    }
                    else if (intvalue == 13)
                    {
                        BusinessDmn.Instance.busiType = 9;
                    }
                    else if (intvalue == 10)
                    {
                        BusinessDmn.Instance.busiType = 10;
                    }
                    else
                    {
                        BusinessDmn.Instance.busiType = 1;
                    }
                    CommandLog.GetLog().WriteLog("DoWaitToReceive BusinessInfoDmn.Instance.busiType = " + BusinessDmn.Instance.busiType);
                    PelveNo.Instance.WriteLog(string.Format("DoWaitToReceive BusinessInfoDmn.Instance.busiType = {0},jsonvalue:{1}",
                        BusinessDmn.Instance.busiType, jsonvalue),PelveNoTypeEnum.None);
                    // Origin-related ids are reset to 0; only the kind 1 branch fills them from
                    // originType.
                    BusinessDmn.Instance.startType = 0;
                    BusinessDmn.Instance.measureId = 0;
                    BusinessDmn.Instance.treatId = 0;

                    // The heartbeat with 1 is sent only when neither pause flag is set.
                    if (!StatusInfoDmn.Instance.isPharWaitPause && !StatusInfoDmn.Instance.isPharPause)
                    {
                        CommandWorker.Instance.SendHeart(1);//开始专家网诊状态心跳
                    }
                    PatientInfoDmn.Instance.Clear();

                    #region 根据业务类型，解析不同的参数
                    if (intvalue == 0)//远程触屏
                    {
                        // Kinds 0, 5 and 7 share a '|' layout: store id, hospital id, picture-only
                        // flag ('1' means true) and origin business id. Empty fields are skipped.
                        // For "1001|22|1|90001", the store is 1001, hospital 22, onlyPicture true
                        // and originBusiId 90001. Non-numeric ids throw, and the catch below ends
                        // the business.
                        if (!string.IsNullOrEmpty(strvalue))
                        {
                            CommandLog.GetLog().WriteLog("DoWaitToReceive strvalue：" + strvalue);
                            string[] temps = strvalue.Split('|');
                            GetPCStoreInfo(temps[0]);
                            if (temps.Length >= 2 && temps[1].Length != 0)
                            {
                                BusinessDmn.Instance.hospitalId = Convert.ToInt64(temps[1]);
                                UserLog.GetLog().WriteLog("DoWaitToReceive hospitalId " + BusinessDmn.Instance.hospitalId.ToString());
                            }
                            if (temps.Length >= 3 && temps[2].Length != 0)
                            {
                                // For kind 0, a picture-only business also gets secBusinessType 2
                                // and loads the store configuration.
                                BusinessDmn.Instance.onlyPicture = temps[2].Trim() == "1";
                                if (BusinessDmn.Instance.onlyPicture)
                                {
                                    BusinessDmn.Instance.secBusinessType = 2;//纯图片问诊
                                    OldDataOperator.Instance.WebGetStoreConfigInfo(temps[0]);
                                }
                            }
                            if (temps.Length >= 4 && temps[3].Length != 0)
                            {
                                BusinessDmn.Instance.originBusiId = Convert.ToInt64(temps[3]);
                                CommandLog.GetLog().WriteLog("DoWaitToReceive set BusinessDmn.Instance.originBusiId = " + BusinessDmn.Instance.originBusiId);
                            }
                        }
                        //解析json参数
                        if (!String.IsNullOrEmpty(jsonvalue))
                        {
                            // JSON parsing runs after the string fields, so any secBusinessType,
                            // onlyPicture or originBusiId it sets replaces the values above.
                            DeserializeConsultJson(jsonvalue, jsonbuffer);
                        }

                        if (BusinessDmn.Instance.onlyPicture)
                        {
                            // For picture-only kind 0 that is not an outside PC prescription, the
                            // server is asked whether the origin business was already audited. If
                            // it was, CheckBusiAuditStatus ends the business itself and the thread
                            // returns without raising a task. The && skips the server call for
                            // outside prescriptions.
                            if (!BusinessDmn.Instance.IsPCOutPres() && CheckBusiAuditStatus()) return;
                        }
                    }
                    else if (intvalue == 1) //APP
                    {
                        UserParam objParam = null;
                        JsonHelper.ReadObjectFromStringUtf8<UserParam>(jsonvalue, ref objParam);
                        // B-mode app assignments carry a nested WxExtendParam. busiType becomes
                        // 15, and payment, coupon and customer data are taken from it. An empty
                        // ticketId gives videoPayId 0.
                        if (objParam.isBMode)//是否来自B模式
                        {
                            WxExtendParam<object> wxParam = objParam.bModeParam;
                            BusinessDmn.Instance.busiType = 15;
                            BusinessDmn.Instance.wxParam = wxParam;
                            if (wxParam.custInfo != null) {
                                UserDmn.Instance.CopyFromWxCust(wxParam.custInfo, true);
                            }
                            BusinessDmn.Instance.videoPayId = string.IsNullOrEmpty(wxParam.ticketId) ? 0 : Convert.ToInt64(wxParam.ticketId);
                            BusinessDmn.Instance.couponId = wxParam.actCouponId;
                            BusinessDmn.Instance.couponCode = wxParam.couponCode;
                            CommandLog.GetLog().WriteLog($"App微信小程序json参数, {jsonvalue}");
                            BusinessDmn.Instance.secBusinessType = 101;
                            if (BusinessDmn.Instance.wxParam.consultType == 4)//合理用药
                            {
                                BusinessDmn.Instance.subBusinessType = 4;
                            }

                            if (wxParam.kLocalPharmCheck == "thirdAudit")
                            {
                                BusinessDmn.Instance.presAuditType = 1;//第三方审方模式需要传审方方式为药师审方
                            }

                            // When customer info arrived with the parameters, the light is
                            // switched off.
                            if (BusinessDmn.Instance.wxParam != null && BusinessDmn.Instance.wxParam.custInfo != null && LightSdk.GetInstance().IsLighting)
                            {
                                LightSdk.GetInstance().StopLight();
                            }
                            // B-mode app businesses load the store by id; otherwise user info is
                            // loaded by device id.
                            if (BusinessDmn.Instance.IsBModeAppBusiness())
                                GetPCStoreInfo(wxParam.storeId.ToString());
                            else
                                WebGetMobileUserInfo(wxParam.deviceId);
                        }
                        else//1:APP直接发起
                        {                            
                            if (objParam != null)
                            {
                                // Direct app assignments look up the user by account, falling back
                                // to deviceId when the account is null or empty. A banned user
                                // ends the business with code 1, and the thread returns before any
                                // task is raised.
                                OldDataOperator.Instance.WebGetMobileUserInfo(
                                    objParam.account == null || objParam.account.Length==0 ? objParam.deviceId:objParam.account); //默认是同步调用
                                if (UserDmn.Instance.IsBand)
                                {
                                    EarlyEndBusiness(1);
                                    BusinessLog.GetLog().WriteLog(string.Format("用户{0}被禁用，忽略该业务",UserDmn.Instance.UserFlag));
                                    return;
                                }

                                BusinessDmn.Instance.startType = objParam.originType;
                                BusinessDmn.Instance.channel = objParam.channel;
                                if (BusinessDmn.Instance.channel == "fsk")
                                {
                                    BusinessDmn.Instance.secBusinessType = 1;
                                }
                                // originId is routed by originType: 3 or 10 to measureId (as an
                                // int), 4 to treatId, 7 to checkId, 1000 to foxId; all others get
                                // 0 or empty. A non-numeric originId for types 3, 4 or 10 throws,
                                // and the catch ends the business with code 2.
                                BusinessDmn.Instance.measureId = (objParam.originType == 3 || objParam.originType == 10) ? Convert.ToInt32(objParam.originId) : 0;
                                BusinessDmn.Instance.treatId = objParam.originType == 4 ? Convert.ToInt32(objParam.originId) : 0;
                                BusinessDmn.Instance.checkId = objParam.originType == 7 ? objParam.originId : "";
                                BusinessDmn.Instance.foxId = objParam.originType == 1000 ? objParam.originId : "";
                                // For app ids in dyAppNames, the account, or else the device id,
                                // becomes dyUserId.
                                if (dyAppNames.Contains(objParam.appId))
                                {
                                    if (!string.IsNullOrEmpty(objParam.account))
                                    {
                                        BusinessDmn.Instance.dyUserId = objParam.account;
                                    }
                                    else if (!string.IsNullOrEmpty(objParam.deviceId))
                                    {
                                        BusinessDmn.Instance.dyUserId = objParam.deviceId;
                                    }
                                }
                                BusinessDmn.Instance.appName = objParam.appId;
                                BusinessDmn.Instance.deviceType = objParam.deviceType;
                                // A non-zero videoPayId already present is kept; only 0 is
                                // replaced by the ticket id.
                                if (BusinessDmn.Instance.videoPayId == 0)
                                {
                                    BusinessDmn.Instance.videoPayId = objParam.ticketId;
                                }
                            }
                        }
                    }
                    else if (intvalue == 5)//AndroidPC
                    {
                        // Kind 5 uses the same '|' layout as kind 0, without the extra store
                        // configuration, and only when strvalue is non-empty.
                        if (!string.IsNullOrEmpty(strvalue))
                        {
                            string[] temps = strvalue.Split('|');
                            GetPCStoreInfo(temps[0]);
                            if (temps.Length >= 2 && temps[1].Length != 0)
                            {
                                BusinessDmn.Instance.hospitalId = Convert.ToInt64(temps[1]);
                            }
                            if (temps.Length >= 3 && temps[2].Length != 0)
                            {
                                BusinessDmn.Instance.onlyPicture = temps[2].Trim() == "1";
                            }
                            if (temps.Length >= 4 && temps[3].Length != 0)
                            {
                                BusinessDmn.Instance.originBusiId = Convert.ToInt64(temps[3]);
                                CommandLog.GetLog().WriteLog("DoWaitToReceive set BusinessInfoDmn.Instance.originBusiId = " + BusinessDmn.Instance.originBusiId);
                            }
                        }
                    }
                    else if (intvalue == 7)//线下
                    {
                        // Kind 7 splits even an empty string. "" gives one empty element, so
                        // GetPCStoreInfo sets the store id to -1.
                        string[] temps = strvalue.Split('|');
                        GetPCStoreInfo(temps[0]);
                        if (temps.Length >= 2 && temps[1].Length != 0)
                        {
                            BusinessDmn.Instance.hospitalId = Convert.ToInt64(temps[1]);
                        }
                        if (temps.Length >= 3 && temps[2].Length != 0)
                        {
                            BusinessDmn.Instance.onlyPicture = temps[2].Trim() == "1";
                        }
                        if (temps.Length >= 4 && temps[3].Length != 0)
                        {
                            BusinessDmn.Instance.originBusiId = Convert.ToInt64(temps[3]);
                            CommandLog.GetLog().WriteLog("DoWaitToReceive set BusinessDmn.Instance.originBusiId = " + BusinessDmn.Instance.originBusiId);
                        }
                    }
                    else if (intvalue == 9 || intvalue == 13)//微信小程序
                    {
                        CommandLog.GetLog().WriteLog($"微信小程序审方str字符串, {strvalue}");
                        CommandLog.GetLog().WriteLog($"微信小程序json字符串, {jsonvalue}");
                        // DealPresTypeValue sets onlyPicture and onlyPictureType from field 2
                        // before the JSON branch below reads them. temps is null when strvalue is
                        // empty.
                        string[] temps = DealPresTypeValue(strvalue);

                        if (!String.IsNullOrEmpty(jsonvalue))//解析json参数
                        {
                            if (!BusinessDmn.Instance.onlyPicture)//药师视频咨询小程序业务
                            {
                                WxExtendParam<object> wxParam = null;
                                JsonHelper.ReadObjectFromStringUtf8<WxExtendParam<object>>(jsonvalue, ref wxParam);
                                if (wxParam != null)
                                {
                                    BusinessDmn.Instance.wxParam = wxParam;
                                    StoreDmn.Instance.ID = wxParam.storeId;
                                    // consultType 5 records the parameter busiId as
                                    // ExternalPlatformBusiId, and so does 6 unless consultWay is
                                    // 2. consultWay 2 instead parses the JSON again with a typed
                                    // data section and stores that data in wxParam.
                                    if (BusinessDmn.Instance.wxParam.consultType == 5)//服务外购且包含视频咨询
                                    {
                                        BusinessDmn.Instance.secBusinessType = 5;
                                        BusinessDmn.Instance.ExternalPlatformBusiId = BusinessDmn.Instance.wxParam.busiId;
                                    }
                                    else if (BusinessDmn.Instance.wxParam.consultType == 6)//药房网服务
                                    {
                                        BusinessDmn.Instance.secBusinessType = 6;
                                        if (BusinessDmn.Instance.wxParam.consultWay == 2) //新增模式2：审方拿药模式，处方信息存储在wxParam.data中
                                        {
                                            WxExtendParam<WxYaoFangPresReq> wxPresInfo = null;
                                            JsonHelper.ReadObjectFromStringUtf8<WxExtendParam<WxYaoFangPresReq>>(jsonvalue, ref wxPresInfo);
                                            BusinessDmn.Instance.wxParam.data = wxPresInfo.data;
                                        }
                                        else
                                        {
                                            BusinessDmn.Instance.ExternalPlatformBusiId = BusinessDmn.Instance.wxParam.busiId;
                                        }
                                    }
                                    else//消费者小程序视频咨询业务
                                    {
                                        // Consumer path: user info is loaded by device id when
                                        // HasUserInfo is true, and customer data is copied when
                                        // present. Payment and coupon fields are set, and then
                                        // SetWxBusinesType picks secBusinessType.
                                        if(BusinessDmn.Instance.HasUserInfo)
                                        {
                                            WebGetMobileUserInfo(wxParam.deviceId);
                                        }
                                        if(wxParam.custInfo!=null)
                                        {
                                            UserDmn.Instance.CopyFromWxCust(wxParam.custInfo, true);
                                        }
                                        BusinessDmn.Instance.videoPayId = string.IsNullOrEmpty(wxParam.ticketId) ? 0 : Convert.ToInt64(wxParam.ticketId);
                                        BusinessDmn.Instance.couponId=  wxParam.actCouponId;
                                        BusinessDmn.Instance.couponCode = wxParam.couponCode;
                                        CommandLog.GetLog().WriteLog($"微信小程序json参数, deviceId:{wxParam.deviceId}");

                                        SetWxBusinesType();

                                        if (wxParam.kLocalPharmCheck == "thirdAudit")
                                        {
                                            BusinessDmn.Instance.presAuditType = 1;//第三方审方模式需要传审方方式为药师审方
                                        }
                                    }
                                    // The common-drug flag is applied for every parsed parameter
                                    // set, whatever the consultType.
                                    SetIsCommonDrug(wxParam.isCommonDrug, wxParam.commonDrugChainId);
                                }
                                else
                                {
                                    PelveNo.Instance.WriteLog("DoWaitToReceive 小程序 解析Json异常，wxParam 设置为空", PelveNoTypeEnum.None);
                                    BusinessDmn.Instance.wxParam = null;
                                }
                            }
                            else
                            {
                                // Mini-program picture audits are switched to busiType 10 and
                                // handled like kind 10. IsContinueDealPres returns false when the
                                // business was already audited and has been ended.
                                BusinessDmn.Instance.busiType = 10;
                                if (!IsContinueDealPres(jsonvalue, temps)) return;
                            }
                        }
                        else
                        {
                            // Without JSON, any earlier wxParam is dropped.
                            BusinessDmn.Instance.wxParam = null;
                        }
                    }
                    else if (intvalue == 10) //审方
                    {
                        CommandLog.GetLog().WriteLog($"微信小程序审方str字符串, {strvalue}");
                        CommandLog.GetLog().WriteLog($"微信小程序审方json字符串, {jsonvalue}");
                        string[] temps = DealPresTypeValue(strvalue);
                        if(!IsContinueDealPres(jsonvalue, temps)) return;
                    }
                    else if(intvalue == 17)
                    {
                        BusinessDmn.Instance.busiType = 17;
                        ElmExtendParam extend = new ElmExtendParam();
                        JsonHelper.ReadObjectFromStringUtf8<ElmExtendParam>(jsonvalue, ref extend);
                        // Kind 17 takes secBusinessType from the type field of its JSON.
                        BusinessDmn.Instance.secBusinessType = extend.type;
                    }
                    #endregion

                    var curDocType = DoctorDmn.Instance?.doctorType;
                    // The window type is chosen from busiType, secBusinessType and the doctor type
                    // after all parsing, so every override above affects it. Outside the
                    // picture-only path, 0 posts NewTask through CommandPoster and any other value
                    // sends NewTask through Messenger.
                    int wndType = ConsultWndFactory.Instance.GetWndType(
                        BusinessDmn.Instance.busiType.ToString(),
                        BusinessDmn.Instance.secBusinessType.ToString(),
                        curDocType);
                    
                    if (BusinessDmn.Instance.onlyPicture)
                    {
                        string log = String.Format("账号\"{0}\"，已分配审方业务。", DoctorDmn.Instance.account);
                        RegulatorLog.GetLog().WriteLog(log);
                        // For picture-only tasks with auto handling enabled and a C-mode
                        // mini-program prescription, a ReceiveTask command tagged with the current
                        // busicount is queued directly, without showing the new-task prompt.
                        // Otherwise NewTask is posted, and either the picture list (type "2") or
                        // the id/url list (paper prescriptions without video) is shown.
                        if (systemDmn.Instance.AutoDealWxCModePres && BusinessDmn.Instance.IsWxCModePres())
                        {
                            #region 直接处理任务
                            var cmd = new OldCommand();
                            cmd.type = OpCommandType.ReceiveTask;
                            cmd.busicount = BusinessDmn.Instance.busicount;                                               
                            CommandWorker.Instance.AddCommand(cmd, false);                                         
                            #endregion
                        }
                        else
                        {
                            CommandPoster.Instance.PostCommand(CbCommandType.NewTask, null);
                            if (BusinessDmn.Instance.onlyPictureType == "2")
                            {
                                Messenger.Default.Send<List<string>>(BusinessDmn.Instance.picBusinessInfo.imgList, "ShowPicList");
                            }
                            else if (BusinessDmn.Instance.IsPCPaperNoVideoPres())
                            {
                                Messenger.Default.Send<Object>(null, "ShowPicIdAndUrlList");
                            }
                        }
                    }
                    else
                    {
                        if (wndType == 0)
                        {
                            CommandPoster.Instance.PostCommand(CbCommandType.NewTask, null);
                        }
                        else
                        {
                            Messenger.Default.Send<BusinessInfoDmn>(null, "NewTask");
                        }
                    }
                }
                catch (Exception err)
                {
                    // A failure anywhere in parsing ends the business with code 2 and logs it,
                    // instead of leaving it assigned.
                    PelveNo.Instance.WriteLog(string.Format("DoWaitToReceive 异常：{0}", err.Message), PelveNoTypeEnum.None);
                    CommandWorker.Instance.EndBusiness(2);
                    BusinessLog.GetLog().WriteLog("WaitToReceiveTaskError,", err);
                }
                #endregion
            }
        }

        private static void SetIsCommonDrug(string strIsCommonDrug, string strCommonDrugChainId)
        {
            try
            {
                // Only the exact string "1" turns the feature on; null, empty or any other value
                // removes "UseCommonDrugs". The Contains checks keep the list free of duplicates.
                // A chain id that does not parse sets VirtChainId to 0.
                if (strIsCommonDrug == "1")
                {
                    if (!StoreDmn.Instance.SupportCfgList.Contains("UseCommonDrugs"))
                    {
                        StoreDmn.Instance.SupportCfgList.Add("UseCommonDrugs");
                    }
                    long id = 0;
                    long.TryParse(strCommonDrugChainId, out id);
                    StoreDmn.Instance.VirtChainId = id;
                }
                else
                {
                    if (StoreDmn.Instance.SupportCfgList.Contains("UseCommonDrugs"))
                    {
                        StoreDmn.Instance.SupportCfgList.Remove("UseCommonDrugs");
                    }
                }
            }
            catch (Exception e)
            {
                CommandLog.GetLog().WriteLog(string.Format("微信小程序 isCommonDrug 解析异常:{0}", e.Message));
            }
        }

        /// <summary>
        /// 判断是否要继续处理，true 继续，false 不继续
        /// </summary>
        /// <param name="jsonvalue"></param>
        /// <param name="temps"></param>
        /// <returns></returns>
        private bool IsContinueDealPres(string jsonvalue, string[] temps)
        {
            // Returns true when jsonvalue is empty or parsing finishes. It returns false only
            // after CheckBusiAuditStatus reports the origin business as already audited, in which
            // case the business has already been ended. The branch is chosen by the
            // onlyPictureType set in DealPresTypeValue.
            if (!String.IsNullOrEmpty(jsonvalue))
            {
                if (BusinessDmn.Instance.onlyPictureType == "2")//非链接图片化
                {
                    PicPresBusinessInfo picBusinessInfo = null;
                    JsonHelper.ReadObjectFromStringUtf8<PicPresBusinessInfo>(jsonvalue, ref picBusinessInfo);
                    if (picBusinessInfo != null)
                    {
                        BusinessDmn.Instance.picBusinessInfo = picBusinessInfo;
                    }
                }
                else if(BusinessDmn.Instance.onlyPictureType == "3"|| BusinessDmn.Instance.onlyPictureType == "5")//链接图片化,BusinessDmn.Instance.onlyPictureType = 5 为开方卡到处方
                {
                    WxPresInfo wxPresInfo = null;
                    JsonHelper.ReadObjectFromStringUtf8<WxPresInfo>(jsonvalue, ref wxPresInfo);
                    if (wxPresInfo != null)
                    {
                        // busiId arrives as a string; a value that does not parse gives
                        // originBusiId 0.
                        Int64.TryParse(wxPresInfo.busiId, out long busiId);
                        BusinessDmn.Instance.originBusiId = busiId;
                    }
                    // C-mode prescriptions take both the store id and the store name from the
                    // payload.
                    if (BusinessDmn.Instance.IsWxCModePres())
                    {
                        StoreDmn.Instance.ID = wxPresInfo.storeId;
                        PelveNo.Instance.WriteLog($"set storeId C模式小程序审方 ,storeId={wxPresInfo.storeId}",PelveNoTypeEnum.None);
                        StoreDmn.Instance.storeName = wxPresInfo.storeName;//小程序发起的时候已经带有门店名称，审方确认的时候，需要展示，但PC发起的门店名称为空 需要获取
                    }
                    else if (BusinessDmn.Instance.IsGalvaRexPres())
                    {
                        PelveNo.Instance.WriteLog($"药房网小程序审方 ,BusiId={BusinessDmn.Instance.originBusiId}", PelveNoTypeEnum.None);
                    }
                    BusinessDmn.Instance.presUrl = wxPresInfo.presUrl;
                }
                else if (BusinessDmn.Instance.onlyPictureType == "6")
                {
                    DispatcherPicPresInfo dispatcherPicInfo = null;
                    JsonHelper.ReadObjectFromStringUtf8<DispatcherPicPresInfo>(jsonvalue, ref dispatcherPicInfo);
                    if (dispatcherPicInfo != null)
                    {
                        BusinessDmn.Instance.picBusinessInfo = new PicPresBusinessInfo();
                        BusinessDmn.Instance.picBusinessInfo.CopyFromDispatcherPic(dispatcherPicInfo);
                    }
                    // Type "6" maps the dispatcher payload into a new picBusinessInfo and takes
                    // the origin id from businessId.
                    Int64.TryParse(dispatcherPicInfo.businessId, out long busiId);
                    BusinessDmn.Instance.originBusiId = busiId;
                }
                else//老模式
                {
                    UserParam userParam = null;
                    JsonHelper.ReadObjectFromStringUtf8<UserParam>(jsonvalue, ref userParam);
                    // Old mode first tries a UserParam wrapper. In B mode the nested parameters
                    // are used, the docking type is forced to "B00130006" and onlyPictureType
                    // becomes "4". Field 3 of the string gives the origin id, which is checked
                    // against the audit status before the store is loaded.
                    if (userParam?.isBMode == true)//b模式连接所作的审方
                    {
                        WxExtendParam<object> wxParam = userParam.bModeParam;
                        if (wxParam != null)
                        {
                            BusinessDmn.Instance.wxParam = wxParam;
                        }
                        BusinessDmn.Instance.wxParam.docking_type = "B00130006";
                        BusinessDmn.Instance.onlyPictureType = "4";
                        BusinessDmn.Instance.originBusiId = Convert.ToInt64(temps[3]);
                        if (CheckBusiAuditStatus())
                        {
                            return false;
                        }
                        GetPCStoreInfo(wxParam.storeId.ToString());
                    }
                    else
                    {
                        WxExtendParam<object> wxParam = null;
                        JsonHelper.ReadObjectFromStringUtf8<WxExtendParam<object>>(jsonvalue, ref wxParam);
                        if (wxParam != null)
                        {
                            BusinessDmn.Instance.wxParam = wxParam;
                            CommandLog.GetLog().WriteLog($"微信小程序审方json参数, deviceId:{wxParam.deviceId}");
                            // Otherwise the JSON is read directly as mini-program parameters.
                            // Docking type "B00130006" with a non-empty field 3 sets the origin id
                            // and runs the audit check. For that docking type the store is loaded
                            // after the user info.
                            if (wxParam.docking_type == "B00130006")
                            {
                                if (temps.Length >= 4 && temps[3].Length != 0)
                                {
                                    BusinessDmn.Instance.originBusiId = Convert.ToInt64(temps[3]);
                                    if (CheckBusiAuditStatus())
                                    {
                                        return false;
                                    }
                                    CommandLog.GetLog().WriteLog("DoWaitToReceive set BusinessDmn.Instance.originBusiId = " + BusinessDmn.Instance.originBusiId);
                                }
                            }
                            WebGetMobileUserInfo(wxParam.deviceId);

                            if (wxParam.docking_type == "B00130006")//连接B模式审方
                            {
                                GetPCStoreInfo(wxParam.storeId.ToString());
                            }
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("DoWaitToReceive 小程序 解析Json异常，wxParam 设置为空", PelveNoTypeEnum.None);
                            BusinessDmn.Instance.wxParam = null;
                        }
                    }                    
                }
            }
            return true;
        }


        /// <summary>
        /// 小程序审方业务后台用type区分多种审方类型
        /// </summary>
        /// <param name="strvalue"></param>
        /// <returns>分割后的字符串</returns>
        private static string[] DealPresTypeValue(string strvalue)
        {
            string[] temps = null;
            if (!string.IsNullOrEmpty(strvalue))
            {
                // Field 2 of the '|' string is the picture type: after trimming, "1" to "6" mean
                // picture-only, and anything else clears onlyPicture. The trimmed text is stored
                // either way. For "x|y| 3 |z", onlyPicture is true and onlyPictureType is "3". An
                // empty field 2, or fewer than three fields, leaves both unchanged.
                temps = strvalue.Split('|');
                if (temps.Length >= 3 && temps[2].Length != 0)
                {
                    BusinessDmn.Instance.onlyPicture = temps[2].Trim() == "1" || temps[2].Trim() == "2" || temps[2].Trim() == "3"
                                                       || temps[2].Trim() == "4" || temps[2].Trim() == "5"|| temps[2].Trim() == "6";
                    BusinessDmn.Instance.onlyPictureType = temps[2].Trim();
                }
            }
            return temps;
        }

        private void SetWxBusinesType()
        {
            // The checks run in order: a quick prescription wins over businessType 7, which wins
            // over the presence of customer info. With none of them, secBusinessType is 1.
            // subBusinessType and mInsuranceType are then taken from wxParam in every case.
            if (BusinessDmn.Instance.IsWxQuickPres())
            {
                BusinessDmn.Instance.secBusinessType = 101;//快处方业务
                GetPCStoreInfo(BusinessDmn.Instance.wxParam.storeId.ToString());
                CommandLog.GetLog().WriteLog($"GetPCStoreInfo param.storeId = {BusinessDmn.Instance.wxParam.storeId}");
            }
            else if (BusinessDmn.Instance.wxParam.businessType == 7)
            {
                //复诊开药类型为7.复诊开药，直接取用户传过来的业务类型
                BusinessDmn.Instance.secBusinessType = BusinessDmn.Instance.wxParam.businessType;
            }
            else if (BusinessDmn.Instance.wxParam != null && BusinessDmn.Instance.wxParam.custInfo != null)
            {
                //小程序开启的业务
                BusinessDmn.Instance.secBusinessType = 2;
            }
            else
            {
                //小程序开启的远程视频开药
                BusinessDmn.Instance.secBusinessType = 1;
            }
            if (BusinessDmn.Instance.wxParam.consultType == 4)
            {
                BusinessDmn.Instance.subBusinessType = 4;
            }
            BusinessDmn.Instance.mInsuranceType = BusinessDmn.Instance.wxParam.mInsuranceType;
        }

        private bool CheckBusiAuditStatus()
        {
            try
            {
                // Status starts at -1, so a call that leaves it untouched counts as not audited. A
                // status of 1 or 2 ends the business with code 1 and returns true. Any exception
                // returns false, so the assignment goes on.
                int iStatus = -1;
                APPMWebService.GetInstance().GetBusiAuditStatus(BusinessDmn.Instance.originBusiId, ref iStatus);
                CommandLog.GetLog().WriteLog($"GetBusiAuditStatus status = {iStatus}");
                if (iStatus == 1 || iStatus == 2)
                {
                    EarlyEndBusiness(1);//业务已经被审核通过
                    PelveNo.Instance.WriteLog($"DoWaitToReceive busiId:{BusinessDmn.Instance.originBusiId}, 处方已被审核不处理此业务", PelveNoTypeEnum.None);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        private static void EarlyEndBusiness(int code)
        {
            // The light is turned off before ending, so an early-ended assignment does not leave
            // it running.
            if (LightSdk.GetInstance().IsLighting)
            {
                LightSdk.GetInstance().StopLight();
            }
            
            CommandWorker.Instance.EndBusiness(code);
        }

        private void WebGetMobileUserInfo(string deviceId)
        {
            OldDataOperator.Instance.WebGetMobileUserInfo(deviceId);
        }

        private void GetPCStoreInfo(string storeId)
        {
            // A non-numeric id sets StoreDmn.ID to -1, but TryParse leaves result at 0, so the
            // store request is sent for "0". For "abc", the log shows storeId=abc and id=0.
            if(Int64.TryParse(storeId, out long result))
            {
                StoreDmn.Instance.ID = result;
            }
            else
            {
                StoreDmn.Instance.ID = -1;
            }
            PelveNo.Instance.WriteLog($"set storeId GetPCStoreInfo ,storeId={storeId}, id={result}",PelveNoTypeEnum.None);
            OldDataOperator.Instance.WebGetPcStoreInfo(result.ToString());
        }

        private void GetPCStoreName(string storeId)
        {

            // Runs the store-name request asynchronously. On success the callback sends
            // ShowStoreInfo, and it always sends WebGetPcStoreInfo with null to sync the store
            // data.
            var request = new SimpleRequest();
            request.paras["storeId"] = storeId;
            BusinessWrapper.AsyncSerialExecute("WebGetPcStoreName", request, (rsp, result, exception) =>
            {
                if (result)
                {
                    Messenger.Default.Send<Object>(null, "ShowStoreInfo");
                }
                Messenger.Default.Send<ResultEventArgs>(null, "WebGetPcStoreInfo");//同步门店信息
            });
        }

        /// <summary>
        /// App ids for which DoWaitToReceive copies the account or device id into dyUserId.
        /// </summary>
        private readonly List<string> dyAppNames = new List<string> { "com.valrator.ralsalia", "net.DalvaniaApp.RalsaLia", "com.eldenor.app" ,"com.garvivio.JKLF"};
        private void DeserializeConsultJson(string parajsonvalue, byte[] jsonbuffer)
        {
            // The payload is decoded twice: jsonvalue here is the raw bytes read as gb2312, and
            // parajsonvalue is the UTF-8 text. The first pass reads busiType from the gb2312 text
            // and falls back to Newtonsoft on the UTF-8 text; exceptions from either are
            // swallowed.
            ConsultJsonReq<Object> cParam = new ConsultJsonReq<Object>();
            bool bResult = false;
            bool bResult2 = false;
            // jsonbuffer is non-null here because the only caller passes a non-empty jsonvalue,
            // which is produced only after the bytes were copied.
            string jsonvalue = Encoding.GetEncoding("gb2312").GetString(jsonbuffer, 0, jsonbuffer.Length);
            try
            {
                bResult2 = JsonHelper.ReadObjectFromString<ConsultJsonReq<Object>>(jsonvalue, ref cParam);                
            }
            catch
            {

            }
            try
            {
                if (!bResult2)
                {
                    cParam = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<Object>>(parajsonvalue);

                    PelveNo.Instance.WriteLog("utf8 DeserializeConsultJson:"+ parajsonvalue, PelveNoTypeEnum.None);
                }
            }
            catch
            {

            }


            // busiType 20 and 21 are parsed again, preferring UTF-8. The order is Newtonsoft on
            // the UTF-8 text, then the other reader on the same text, then Newtonsoft on the
            // gb2312 text.
            if (cParam.busiType == 20 || cParam.busiType == 21)
            {
                try
                {
                    cParam = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<Object>>(parajsonvalue);
                    bResult = true;
                    PelveNo.Instance.WriteLog("utf-8 DeserializeConsultJson:" + parajsonvalue, PelveNoTypeEnum.None);
                }
                catch(Exception e3)
                {
                    bResult = false;
                    PelveNo.Instance.WriteLog("DeserializeConsultJson utf-8 异常:" + e3.Message, PelveNoTypeEnum.None);
                }

                if (!bResult)
                {
                    try
                    {
                        PelveNo.Instance.WriteLog("utf8 DeserializeConsultJson:" + parajsonvalue, PelveNoTypeEnum.None);
                        bResult = JsonHelper.ReadObjectFromString<ConsultJsonReq<Object>>(parajsonvalue, ref cParam);                        
                    }
                    catch 
                    {

                    }
                }

                if (!bResult)//如果奇数的特定业务走不通，尝试以gb2312走
                {
                    try
                    {
                        cParam = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<Object>>(jsonvalue);
                        bResult = true;
                        PelveNo.Instance.WriteLog("gb2312 DeserializeConsultJson:" + jsonvalue, PelveNoTypeEnum.None);
                    }
                    catch (Exception e2)
                    {                        
                        PelveNo.Instance.WriteLog("DeserializeConsultJson gb2312 异常:" + e2.Message, PelveNoTypeEnum.None);
                        bResult = false;
                    }
                }
            }
            else
            {
                // Every other busiType is parsed again from the gb2312 text, falling back to the
                // other reader if Newtonsoft throws.
                PelveNo.Instance.WriteLog("gb2312 DeserializeConsultJson:" + jsonvalue, PelveNoTypeEnum.None);
                try
                {
                    cParam = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<Object>>(jsonvalue);
                }
                catch
                {
                    bResult = JsonHelper.ReadObjectFromString<ConsultJsonReq<Object>>(jsonvalue, ref cParam);
                }                
            }

            // User data is copied from whatever cParam the passes produced, before the busiType
            // split.
            UserDmn.Instance.CopyFromPcConsultJson<Object>(cParam, true);
            // A busiType above 0 fills the business type fields. Type-specific data is then read
            // again from the gb2312 text with a typed busiData. A busiType of 0 or less is treated
            // as Android PC extension data further down.
            if (cParam.busiType > 0)
            {
                BusinessDmn.Instance.secBusinessType = cParam.busiType;
                BusinessDmn.Instance.subBusinessType = cParam.subBusiType;
                BusinessDmn.Instance.diseaseClassifyId = cParam.diseaseClassifyId;
                BusinessDmn.Instance.presAuditType = cParam.prescriptionAuditType;//审方方式 1药师审方
                BusinessDmn.Instance.mInsuranceType = cParam.mInsuranceType;//B5保险业务类型
                SetIsCommonDrug(cParam.isCommonDrug, cParam.commonDrugChainId);
                if (!string.IsNullOrEmpty(cParam.ftId))
                {
                    BusinessDmn.Instance.ftId = cParam.ftId;
                }
                if (BusinessDmn.Instance.secBusinessType == 7)//名医指导门诊
                {
                    // Type 7 reads the ticket id from its typed busiData into videoPayId.
                    ConsultJsonReq<FamousDoctorReq> famousDoctorReq = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<FamousDoctorReq>>(jsonvalue);
                    BusinessDmn.Instance.videoPayId = famousDoctorReq.busiData.TicketID;
                }
                else if (BusinessDmn.Instance.secBusinessType == 3)//复诊开药
                {
                    ConsultJsonReq<RepeatDoctorReq> repeatJson = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<RepeatDoctorReq>>(jsonvalue);
                    BusinessDmn.Instance.originBusiCode = repeatJson.busiData.code;
                }
                else if (BusinessDmn.Instance.secBusinessType == (int)PcSecBusiType.PC_DTP_BUSINESS)//DTP药品开具推荐
                {
                    ConsultJsonReq<DtpDrugModel> dtpJson = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<DtpDrugModel>>(jsonvalue);
                    // A single-drug DTP payload becomes a one-element dtpDrugs array. A
                    // non-numeric drug_id gives drugid 0.
                    BusinessDmn.Instance.dtpDrugs = new DrugInfo[1];
                    BusinessDmn.Instance.dtpDrugs[0] = new DrugInfo();
                    BusinessDmn.Instance.dtpDrugs[0].apprcode = dtpJson.busiData.appr_number;
                    BusinessDmn.Instance.dtpDrugs[0].commonName = dtpJson.busiData.drug_name;
                    BusinessDmn.Instance.dtpDrugs[0].companyName = dtpJson.busiData.drug_compay;
                    long drugid = 0;
                    Int64.TryParse(dtpJson.busiData.drug_id, out drugid);
                    BusinessDmn.Instance.dtpDrugs[0].drugid = drugid;
                    BusinessDmn.Instance.dtpDrugs[0].value = dtpJson.busiData.drug_num;
                    BusinessDmn.Instance.dtpDrugs[0].unit = dtpJson.busiData.drug_unit;
                    BusinessDmn.Instance.dtpDrugs[0].dosage = dtpJson.busiData.dosage;
                    BusinessDmn.Instance.dtpDrugs[0].price = dtpJson.busiData.drug_amt;
                    BusinessDmn.Instance.dtpDrugs[0].otc =dtpJson.busiData.otc;
                    BusinessDmn.Instance.dtpDrugs[0].picpath = dtpJson.busiData.pic_path;
                    BusinessDmn.Instance.dtpDrugs[0].spec = dtpJson.busiData.spec;
                }
                else if (BusinessDmn.Instance.secBusinessType == 11)
                {
                    try
                    {
                        CommandLog.GetLog().WriteLog("pcBusinessType==11");
                        // Type 11 carries a list of drugs. Each one is mapped like the single DTP
                        // drug, and an empty or missing list gives an empty array. The type is
                        // then rewritten to 9. Errors here are logged and leave secBusinessType at
                        // 11.
                        var dtpDrugLists = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<List<DtpDrugModel>>>(jsonvalue);
                        var drugInfos = new List<DrugInfo>();
                        if (dtpDrugLists?.busiData != null && dtpDrugLists.busiData.Count > 0)
                        {
                            foreach (var item in dtpDrugLists.busiData)
                            {
                                var drugInfo = new DrugInfo();
                                drugInfo.apprcode = item.appr_number;
                                drugInfo.commonName = item.drug_name;
                                drugInfo.companyName = item.drug_compay;
                                long drugid = 0;
                                Int64.TryParse(item.drug_id, out drugid);
                                drugInfo.drugid = drugid;
                                drugInfo.value = item.drug_num;
                                drugInfo.unit = item.drug_unit;
                                drugInfo.dosage = item.dosage;
                                drugInfo.price = item.drug_amt;
                                drugInfo.otc = item.otc;
                                drugInfo.picpath = item.pic_path;
                                drugInfo.spec = item.spec;
                                drugInfos.Add(drugInfo);
                            }
                        }
                        BusinessDmn.Instance.dtpDrugs = drugInfos.ToArray();
                        BusinessDmn.Instance.secBusinessType = 9;
                        CommandLog.GetLog().WriteLog("pcBusinessType(11)改成9");
                    }
                    catch (Exception ex)
                    {
                        CommandLog.GetLog().WriteLog("pcBusinessType==11", ex);
                    }
                }
                else if (BusinessDmn.Instance.secBusinessType == (int)PcSecBusiType.PC_FAST_BUSINESS)//小程序处方
                {
                    // The customer object from busiData is completed with name, age, sex and
                    // weight from the outer request before being copied to the user.
                    ConsultJsonReq<WxCust> wxMsg = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<WxCust>>(jsonvalue);
                    WxCust cust = null;
                    if (wxMsg?.busiData != null)
                    {
                        cust = wxMsg.busiData as WxCust;
                        cust.custName = wxMsg.custName;
                        cust.custAge = wxMsg.age.ToString();
                        cust.custSex = wxMsg.sex;
                        cust.custWeight = wxMsg.weight.ToString();
                    }
                    if (cust != null)
                    {
                        UserDmn.Instance.CopyFromWxCust(cust, true);
                    }
                    
                    if (wxMsg.subBusiType == 4)//小程序合理用药点分析
                    {
                        BusinessDmn.Instance.subBusinessType = 4;
                    }
                }
                else
                {
                    // For outside PC prescriptions, the origin id and URL come from busiData, and
                    // onlyPicture is forced on; DoWaitToReceive checks this flag after the call
                    // returns.
                    if (BusinessDmn.Instance.IsPCOutPres())
                    {
                        ConsultJsonReq<WxThirdPartyData> thirdMsg = JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<WxThirdPartyData>>(jsonvalue);
                        long busiId = 0;
                        Int64.TryParse(thirdMsg?.busiData?.busiId, out busiId);
                        BusinessDmn.Instance.originBusiId = busiId;
                        BusinessDmn.Instance.presUrl = thirdMsg?.busiData?.url;
                        BusinessDmn.Instance.onlyPicture = true;
                    }
                    else if (BusinessDmn.Instance.IsShanDongSBBusiness())
                    {
                        ConsultJsonReq<MedicalInsuranceBusinessData> shanDongSBMsg =
                            JsonHelper.NewtonsoftDeserialize<ConsultJsonReq<MedicalInsuranceBusinessData>>(jsonvalue);
                        BusinessDmn.Instance.medicalInsuranceBusinessData = shanDongSBMsg?.busiData;
                    }
                    else if (BusinessDmn.Instance.IsZenvobexBusiness())
                    {
                        BusinessDmn.Instance.zenvobexChatType = cParam.videoChatType;
                    }
                }
            }
            else
            {
                // Without a business type, the JSON is read as Android PC extension data. A
                // non-zero ticket id sets secBusinessType 7.
                AndroidPcExtendParam pcParam = new AndroidPcExtendParam();
                JsonHelper.ReadObjectFromString<AndroidPcExtendParam>(jsonvalue, ref pcParam);
                BusinessDmn.Instance.videoPayId = pcParam.ticketId;
                if (!string.IsNullOrEmpty(pcParam.ftId))
                {
                    BusinessDmn.Instance.ftId = pcParam.ftId;
                }
                if (BusinessDmn.Instance.videoPayId != 0)
                {
                    BusinessDmn.Instance.secBusinessType = 7;
                }
            }
        }

        public void DispatcherLogHandleFunc(int level, string log, IntPtr userdata)
        {
            try
            {
                // Exceptions from logging are swallowed, so nothing escapes this callback.
                SdkLog.GetLog().WriteLog(string.Format("级别[{0}],{1}。", level, log));
            }
            catch 
            {

            }            
        }

        public void CMSHandleFunc(IntPtr buff, int len, String user)
        {
            
            try
            {                
                // Push text is newline-separated: 0 is the account, 1 the title, 2 the content
                // (JSON for business_record), 3 the push type and 4 JSON. Too few lines throws on
                // indexing and falls to the catch, which posts an empty PushMessage.
                PushMessage msgJson = new PushMessage();
                string strvalue = "";
                byte[] strbuffer = new byte[len];
                System.Runtime.InteropServices.Marshal.Copy(buff, strbuffer, 0, len);
                strvalue = System.Text.Encoding.UTF8.GetString(strbuffer, 0, len);
                string[] arr = strvalue.Split('\n');
                string pushtype = arr[3];

                // Cancel and busy pushes post UserCancel (0 for cancel, 1 for busy) when the push
                // type does not start with this doctor's account. Both spellings of busy are
                // matched. These branches do not return, so the message is then also parsed and
                // posted as a PushMessage below.
                if (pushtype.IndexOf("consult_cancel") != -1 && pushtype.IndexOf(DoctorDmn.Instance.account) != 0)
                {
                    CommandPoster.Instance.PostCommand(CbCommandType.UserCancel, 0);//本坐席任务被抢
                }
                else if (pushtype.IndexOf("consult_ busy") != -1 && pushtype.IndexOf(DoctorDmn.Instance.account) != 0)
                {
                    string p = arr[2] ;
                    CommandPoster.Instance.PostCommand(CbCommandType.UserCancel, 1); //本坐席任务被抢
                }
                else if (pushtype.IndexOf("consult_busy") != -1 && pushtype.IndexOf(DoctorDmn.Instance.account) != 0)
                {
                    CommandPoster.Instance.PostCommand(CbCommandType.UserCancel, 1); //本坐席任务被抢
                }
                else if (pushtype == "business_record")//业务完成推送
                {
                    INTConsultWebService.PcLogVo pcLogVo = null;
                    JsonHelper.ReadObjectFromStringUtf8<INTConsultWebService.PcLogVo>(arr[2], ref pcLogVo);
                    CommandLog.GetLog().WriteLog($"收到服务器命令business_record, 业务id: {pcLogVo?.BusiId},  json内容:{arr[2]}");

                    if (pcLogVo != null)
                    {
                        // The business log is saved only for user type 0, for picture type "2", or
                        // for paper prescriptions without video. business_record returns here
                        // without posting a PushMessage or starting the light.
                        if (pcLogVo.UserType == 0 || 
                            BusinessDmn.Instance.onlyPictureType == "2" || 
                            BusinessDmn.Instance.IsPCPaperNoVideoPres())
                        {
                            CommandPoster.Instance.PostCommand(CbCommandType.PCBusiLogInfo, pcLogVo);//保存业务日志
                        }
                        else
                        {
                            CommandLog.GetLog().WriteLog($"用户类型{pcLogVo.UserType}不需要保存业务日志");
                        }
                    }
                    return;
                }

                strvalue = arr[4];
                // Everything after the first '}' is cut off, so '{"busiId":5}xx' becomes
                // '{"busiId":5}'. With no '}', IndexOf gives -1 and Substring(0, 0) yields an
                // empty string.
                strvalue = strvalue.Substring(0, strvalue.IndexOf('}') + 1);
                bool result = JsonHelper.ReadObjectFromStringUtf8<PushMessage>(strvalue, ref msgJson);
                if (!result)
                {
                    // When the JSON does not parse, the business id is taken from the push type
                    // after its first nine characters. A push type of nine characters or fewer
                    // drops the message without posting.
                    if (arr[3].Length > 9)
                        msgJson.busiId = Convert.ToInt64(arr[3].Substring(9, arr[3].Length - 9));
                    else
                        return;
                }
                msgJson.pushtitle = arr[1];
                msgJson.pushcontent = arr[2];
                msgJson.account = arr[0];
                CommandPoster.Instance.PostCommand(CbCommandType.PushMessage, msgJson);
                
                // Parsed pushes start the light with 3 after posting.
                LightSdk.GetInstance().StartLight(3);
            }
            catch (Exception )
            {
                // On any failure, an empty PushMessage is still posted.
                PushMessage msgJson = new PushMessage();
                CommandPoster.Instance.PostCommand(CbCommandType.PushMessage, msgJson);               
            }
        }
    }
}
