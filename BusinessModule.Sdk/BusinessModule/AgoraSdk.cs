/*
 * Declares entry points of the native AgoraSdk.dll for initializing a session, joining and leaving
 * a channel, starting and ending audio or video talk with local and remote window handles,
 * recording audio to a local file and registering a message callback. It adds one managed call,
 * NoticeToRecord, which asks an HTTP recording service to start recording a channel. The native
 * functions are plain declarations with no managed logic around them. NoticeToRecord uses the
 * static HttpWebService and the record URL that is read from configuration when the class is first
 * used.
 */
using RALTEVEX.Domain.WebService;
using BusinessModule.WebService;
using Common.Tools;
using System;
using System.Runtime.InteropServices;

namespace BusinessModule
{
    public class AgoraSdk
    {
        /// <summary>
        /// One HttpWebService instance is shared by every NoticeToRecord call, since the field is
        /// static.
        /// </summary>
        private static HttpWebService web = new HttpWebService();
        /// <summary>
        /// Read once from the RecordUrl entry of AgoraConfig.xml when the class initializes, so
        /// later edits to the file are not seen by NoticeToRecord in the same process.
        /// </summary>
        private static string recordUrl = ConfigHelper.GetXmlConfig("AgoraConfig.xml", "RecordUrl");

        #region 声网提供的方法
        /// <summary>
        /// SDK初始化 
        /// </summary>
        /// <param name="appId">appkey</param>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Init(string appId);
        /// <summary>
        /// 加入频道
        /// </summary>
        /// <param name="channelname">频道号</param>
        /// <returns></returns>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JoinChannel(string channelname);

        /// <summary>
        /// 从频道中离开
        /// </summary>
        /// <returns></returns>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LeaveChannel();

        /// <summary>
        /// 网络摄像头会话
        /// </summary>
        /// <returns></returns>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartAudioTalk();
        /// <summary>
        /// 结束网络（摄像头）会话
        /// </summary>
        /// <returns></returns>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int EndAudioTalk();
        /// <summary>
        /// 通过网络传输视频
        /// </summary>
        /// <param name="localview">本地窗口</param>
        /// <param name="remoteview">远程窗口</param>
        /// <returns></returns>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartTalk(IntPtr localview, IntPtr remoteview);
        /// <summary>
        /// 结束视频传输
        /// </summary>
        /// <returns></returns>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int EndTalk();
        /// <summary>
        /// 重置资源
        /// </summary>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnInit();

        /// <summary>
        /// 设置消息回调函数
        /// </summary>
        /// <param name="callback">回调函数</param>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetMessageCallback(AgoraCall callback);
        /// <summary>
        /// 开始录制存储到本地音频
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartAudioRecord(string filepath);
        /// <summary>
        /// 结束录制存储本地音频
        /// </summary>
        /// <returns></returns>
        [DllImport(@"AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StopAudioRecord();
        #endregion
        /// <summary>
        /// 通知录音服务开始录制
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="channelId"></param>
        /// <returns></returns>
        public static bool NoticeToRecord(long busiId, string channelId)
        {
            // Created up front and passed by reference to GetHttpData, which can fill it in or
            // replace it.
            Result<string> result = new Result<string>();

            // Example: busiId 42 and channelId "room7" give recordUrl followed by
            // "?busiId=42&channel=room7"; the channel text is inserted as given.
            string url = string.Format("{0}?busiId={1}&channel={2}", recordUrl, busiId, channelId);

            CommandLog.GetLog().WriteLog("NoticeToRecord url:" + url);
            web.GetHttpData(url, ref result, 15000);
            // Because result is passed by reference it may come back null, and that case throws
            // instead of returning false.
            if (result == null)
            {
                throw new Exception("返回结果为空");
            }

            CommandLog.GetLog().WriteLog(string.Format("NoticeToRecord resultCode:{0}, result.msg:{1}", result?.resultCode, result?.msg));
            // Any resultCode other than the string "0", including null, throws with the service's
            // msg as the exception message. The method therefore reports failure only by exception
            // and returns true otherwise.
            if (result?.resultCode != "0")
            {
                throw new Exception(result?.msg);
            }

            return true;
        }
    }
}
