/*
 * Declares the managed side of consult_client_sdk.dll: static P/Invoke entry points for SDK setup,
 * pharmacist login and session control, UDP audio/video, recording and custom messaging, plus the
 * delegate types the native library calls back through and enums of event codes. ConsultSDK holds
 * no state and adds no checks; apart from PharmacistEndTask, every member is an extern whose int
 * result comes straight from the native call, so any order of calls is kept only by callers and
 * the library. Delegates handed to the library must stay referenced on the managed side for as
 * long as native code may invoke them, or the garbage collector can reclaim them.
 */
using System;
using System.Runtime.InteropServices;
using Common.Tools;

namespace BusinessModule
{
    public class ConsultSDK
    {
        #region 初始化

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ConsultSdkInit();

        /// <summary>
        /// Unlike the other imports in this class, no CallingConvention is named here, so the
        /// DllImport default, Winapi, applies to this export.
        /// </summary>
        [DllImport("consult_client_sdk.dll")]
        public static extern int ConsultSdkUnit();

        /// <summary>
        /// The delegate must stay referenced while it is registered; userdata is a raw pointer that
        /// this binding does not interpret.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ConsultSetLogMsgCallback(LogCallBack2 callback, IntPtr userdata);

        #endregion

        #region 连接

        /// <summary>
        /// Strings marshal as ANSI by default and bool as a 4-byte BOOL; open_heart is optional, so
        /// callers that omit it send true.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistLogin(
            string server_ip, int server_port, string name,
            string company, string druggist_id, int druggist_type,
            int service_type, string json_str, DataCallBack2 callback, IntPtr user, bool open_heart = true);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistLogout();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistReceiveTask(string bId, string jsonparam);

        /// <summary>
        /// EntryPoint maps the export PharmacistEndTask to this renamed method, which leaves the
        /// name free for the wrapper below, since two methods with one name and a single int
        /// parameter cannot share a class.
        /// </summary>
        [DllImport("consult_client_sdk.dll", EntryPoint = "PharmacistEndTask", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistEndTask_Sdk(int errcode);

        /// <summary>
        /// Passes errcode straight to the renamed import and returns its int result with no extra
        /// handling.
        /// </summary>
        public static int PharmacistEndTask(int errcode)
        {
            return PharmacistEndTask_Sdk(errcode);
        }

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistHeartbeat();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistFree();

        #endregion

        #region 音视频连接

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistCreateUdpConnection();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistCloseUdpConnection();

        /// <summary>
        /// Window handles pass as raw IntPtr values; all video and audio settings travel in this
        /// one call, whereas PharmacistOpenVideo and PharmacistOpenAudio split them across two
        /// calls.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistStartVideoIntercom(IntPtr local_hwnd, IntPtr remote_hwnd,
            int width, int height, int frame_rate, int video_bitrate, int crop_width, int crop_height,
            int sample_rate, int channels, int audio_bitrate, int angle);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistStopVideoIntercom();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistVideoStreamControl(bool open);

        /// <summary>
        /// The array is passed as a pointer to its first byte with no length argument, so its size
        /// is not conveyed by this call.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistPushDrug(byte[] drugInfo);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistRecordStart(int frame_rate, int video_bitrate, int sample_rate, int channels,
            int audio_bitrate, string video_file_path, string audio_file_path);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistRecordStop();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistSetCMSCallback(DruggistCMSCallback callback, IntPtr user);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistPrescriptionCheckResult(string str);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistToLeave();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistReportUser(string user_id);

        /// <summary>
        /// The VolumCallback delegate must stay referenced for as long as native code may call it.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistAudioRecordStart(string audio_file_path, VolumCallback callback, IntPtr user);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistAudioRecordStop();

        #endregion

        #region 追加

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistPauseService(bool pause);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistCallbackPhoneUser(string phone_num);

        #endregion

        #region 视频接口


        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistOpenFCTalker();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistOpenAudio(IntPtr remote_hwnd, int sample_rate, int channels, int audio_bitrate);

        /// <summary>
        /// Takes the same video settings as PharmacistStartVideoIntercom, with camera_index added
        /// and every audio field dropped; audio settings go to PharmacistOpenAudio instead.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistOpenVideo(IntPtr local_hwnd, IntPtr remote_hwnd,
                                                     int width, int height, int frame_rate, int video_bitrate, int crop_width, int crop_height, int angle,
                                                     int camera_index);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistCloseVideo();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistCloseUdpConnectionImmediate();

        #endregion

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistVideoOpenNotification();

        #region switchlines

        /// <summary>
        /// result is passed by reference, so the string the native side leaves behind is marshalled
        /// back into the caller's variable after the call.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTransServers(string server_ip, int server_port, ref string result);

        #endregion

        #region 业务扩展

        /// <summary>
        /// msg_block goes out as one ANSI string; its inner format is up to the caller.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistSendCustomMsg(string msg_block);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PharmacistSetReview(bool state);

        #endregion
    }

    #region 回调

    /// <summary>
    /// str and json arrive as raw pointers paired with the lengths strlen and jsonlen, so the
    /// handler converts them itself, for example by copying that many bytes with Marshal.Copy.
    /// </summary>
    public delegate void DataCallBack2(int cmd, int integervalue, IntPtr str, int strlen, IntPtr json, int jsonlen, IntPtr userdata);

    /// <summary>
    /// Unlike the other callbacks, the user argument here is marshalled as a string, not an IntPtr.
    /// </summary>
    public delegate void DruggistCMSCallback(IntPtr buff, int len, string user);

    public delegate void LogCallBack2(int level, string log, IntPtr userdata);

    public delegate void VolumCallback(int volume, IntPtr user);

    #endregion

    #region 响应事件

    /// <summary>
    /// 响应事件
    /// </summary>
    public enum PharmacistCallbackEvent
    {
        /// <summary>
        /// 匹配成功
        /// </summary>
        PE_MATCH_SUCCEED = 0,

        /// <summary>
        /// 通信白板信令控制
        /// </summary>
        PE_AV_CONTROL = 1,

        /// <summary>
        /// 推送大药房图片文件的链接
        /// </summary>
        PE_FILE_URL,
        /// <summary>
        /// 大药房获取顾客的gps信息
        /// </summary>
        PE_GPS_INFO,
        /// <summary>
        /// 顾客结束任务
        /// </summary>
        PE_CLIENT_END_TASK,
        /// <summary>
        /// 顾客上线离线通知
        /// </summary>
        PE_CLIENT_OFFLINE,

        /// <summary>
        /// 体验顾客结束咨询通知执行端
        /// </summary>
        PE_CLIENT_EXCEPTION_END,

        /// <summary>
        /// 服务器断开连接
        /// </summary>
        PE_DISCONNECTED,

        /// <summary>
        /// 音视频连接建立通知
        /// </summary>
        PE_UDP_ESTABLISH,

        /// <summary>
        /// 执行端离开通知
        /// </summary>
        PE_LEAVE,

        /// <summary>
        /// 推送执行端的消息
        /// </summary>
        PE_PUSH_MESSAGE,

        /// <summary>
        /// 排队人数变化
        /// </summary>
        PE_WAIT,

        /// <summary>
        /// 流量统计
        /// </summary>
        PE_FLOW_STAT,

        /// <summary>
        /// 登录系统返回结果
        /// </summary>
        PE_LOGIN_RSP,

        /// <summary>
        /// 接受自定义的消息
        /// </summary>
        PE_CUSTOM_SEND_CUSTOM_MSG
    }

    #endregion

    #region Agora
    /// <summary>
    /// data and datalen describe a native buffer; code is an int that can be cast to AgoraNotice.
    /// </summary>
    public delegate void AgoraCall(int code, IntPtr data, int datalen);

    /// <summary>
    /// Values are explicit and out of order; EID_REJOINCHANNEL_SUCCESS and EID_ERROR take 2 and 3
    /// by following 1, and an unlisted code still casts to AgoraNotice but matches no name.
    /// </summary>
    public enum AgoraNotice { EID_JOINCHANNEL_SUCCESS = 1, EID_REJOINCHANNEL_SUCCESS, EID_ERROR, EID_LEAVE_CHANNEL = 9, EID_USER_OFFLINE = 18, EID_CONNECTION_LOST = 25, EID_FIRST_REMOTE_VIDEO_DECODED = 15 }
    #endregion
}
