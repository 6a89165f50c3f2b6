/*
 * Handles the talk, video and work-status commands of OldCmmandExecutor; each returns true on
 * success or throws, and fills the response passed by ref. HandleReceiveTalk and HandleEndTalk
 * form a pair. Both choose AgoraSdk or ConsultSDK with the same business test, and the start step
 * stores audioFile and videoFile in shared fields. The end step stops, converts or renames those
 * files and publishes one as BusinessDmn.recordFile, with recordMethod choosing the recorder on
 * both sides. The status commands (logout, heartbeat, leave, back, pause, resume) update flags on
 * StatusInfoDmn, then notify ConsultSDK and appm, and the heartbeat they send is derived from
 * those same flags.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BusinessModule;
using Common.Tools;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.ExtDpd.SDK;
using RALTEVEX.Log;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace RALTEVEX.Busi.Manager
{
    public partial class OldCmmandExecutor
    {
        /// <summary>
        /// Starts a talk at most once per session: it checks preconditions, opens the SDK that fits
        /// the business, starts recording according to recordMethod, then returns true or throws.
        /// </summary>
        public bool HandleReceiveTalk(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                // Every check below throws, and the outer catch then clears isInTalk and rethrows,
                // so a failed precondition also leaves the talk flag false.
                if (!StatusInfoDmn.Instance.isInit)
                    throw new Exception("尚未初始化");

                if (!StatusInfoDmn.Instance.IsInBusiness)
                    throw new Exception("网络异常，业务已结束");

                // An empty camera or microphone list ends the command before any SDK call is made.
                if (Common.Tools.Camera.Count() == 0)
                    throw new Exception("没有摄像头");
                if (Common.Tools.Mics.Count() == 0)
                    throw new Exception("没有麦克风");

                // talkparam is dereferenced here, so it must be assigned with both window handles;
                // HandleEndTalk sets it to null, so a fresh one is needed for each talk.
                if (BusinessDmn.Instance.talkparam.localscreen == IntPtr.Zero || BusinessDmn.Instance.talkparam.remotescreen == IntPtr.Zero)
                    throw new Exception("窗口句柄为空");
                // All six AV values are read on every call and parsed with Convert.ToInt32, so a
                // non-numeric value throws and aborts the talk. Bitrates are later multiplied by
                // 1024, e.g. VideoBitrate 512 becomes 524288.
                int videobrate = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "VideoBitrate"));
                int videowidth = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "VideoWidth"));
                int videoheight = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "VideoHeight"));
                int videoframes = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "VideoFrames"));
                int recordBitrate = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "RecordBitrate"));
                int recordFrames = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "RecordFrames"));

                // When a talk is already running, nothing is started and the method still returns
                // true, so a repeated command changes nothing.
                if (!StatusInfoDmn.Instance.isInTalk)
                {
                    // The flag is set before any SDK call, so a failure anywhere below is undone
                    // by the outer catch.
                    StatusInfoDmn.Instance.isInTalk = true;
                    // Agora is used for the Wx business and for Zenvobex with zenvobexChatType 1.
                    // Every other business goes through ConsultSDK. HandleEndTalk uses the same
                    // condition, so start and end pick the same SDK.
                    if (BusinessDmn.Instance.IsWxBusiness() || (BusinessDmn.Instance.IsZenvobexBusiness() && BusinessDmn.Instance.zenvobexChatType == 1))
                    {
                        CommandLog.GetLog().WriteLog("isAgCancelJoin" + BusinessDmn.Instance.isAgCancelJoin);
                        // A business that was already cancelled on the channel side refuses to
                        // open the talk.
                        if (BusinessDmn.Instance.isAgCancelJoin)
                        {
                            CommandLog.GetLog().WriteLog("isAgCancelJoin throw new Exception");
                            throw new Exception("声网启动对讲失败,业务已取消");
                        }
                        //声网开始通话
                        try
                        {
                            CommandLog.GetLog().WriteLog("AgoraSdk.StartTalk");
                            int ret = -1;
                            // consultWay 1 selects the audio-only talk. A null wxParam makes the
                            // comparison false and falls through to the audio-video call with both
                            // window handles.
                            if (BusinessDmn.Instance.wxParam?.consultWay == 1)
                            {
                                // 接通对讲后，退出声网频道，重新加入音频频道
                                ret = AgoraSdk.StartAudioTalk();
                            }
                            else
                            {
                                // 接通对讲后，退出声网频道，重新加入音视频频道
                                ret = AgoraSdk.StartTalk(BusinessDmn.Instance.talkparam.localscreen, BusinessDmn.Instance.talkparam.remotescreen);
                            }
                            // A non-zero code is thrown here and caught just below, so the final
                            // exception message wraps this one.
                            if (ret != 0)
                                throw new Exception("声网启动对讲失败，错误码：" + ret);
                            Thread.Sleep(100);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("声网启动对讲失败，" + ex.ToString());
                        }

                        // recordMethod below 1 has AgoraSdk write a local WAV and requests cloud
                        // recording; HandleEndTalk later turns the WAV into MP3.
                        if (recordMethod < 1) // 声网边写边传录像
                        {
                            string now = systemDmn.Instance.DateTimeNowString;
                            // Paths are relative to the working folders; ConvertToMp3 later
                            // prefixes the application base directory.
                            audioFile = "TempMp3\\" + now + ".wav";
                            try
                            {
                                CommandLog.GetLog().WriteLog("AgoraSdk.StartAudioRecord");
                                // The return code is only logged, so a non-zero result does not
                                // stop the talk; only an exception does.
                                int ret = AgoraSdk.StartAudioRecord(audioFile);
                                CommandLog.GetLog().WriteLog("AgoraSdk.StartAudioRecord result:" + ret);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("AgoraSdk.StartAudioRecord failed error:" + ex.ToString());
                            }
                            //开启云端录制
                            try
                            {
                                // A cloud-recording failure is logged and the talk continues.
                                AgoraSdk.NoticeToRecord(BusinessDmn.Instance.busiId, BusinessDmn.Instance.agChannelId);
                            }
                            catch (Exception ex)
                            {
                                Common.Tools.BusinessLog.GetLog().WriteLog("声网启动录像失败，" + ex.Message, ex.ToString());
                            }
                        }
                        else if (recordMethod == 1)// 本地录像、录音后上传
                        {
                            // recordMethod 1 records locally with FtCodecSdk into an MP3 and an
                            // MP4 that share the same timestamp name.
                            string now = systemDmn.Instance.DateTimeNowString;
                            audioFile = "TempMp3\\" + now + ".mp3";
                            videoFile = "TempVideo\\" + now + ".mp4";

                            // The arguments follow the same pattern as PharmacistRecordStart
                            // below: frame rate, bitrate scaled by 1024, then the same three audio
                            // constants.
                            FtCodecSdk.GetInstance().SetRecordConfig(recordFrames, recordBitrate * 1024, 16000, 1, 32768);
                            int ret = FtCodecSdk.GetInstance().StartRecord(audioFile, videoFile);
                            // A recorder failure is only logged; the talk goes on unrecorded.
                            if (ret != 0)
                            {
                                BusinessLog.GetLog().WriteLog("调用FtCodecSdk.StartRecord接口 失败，错误吗" + ret);
                            }
                            else
                            {
                                BusinessLog.GetLog().WriteLog(string.Format("调用FtCodecSdk.StartRecord接口 成功，videoFile:{0}, audioFile:{1}", videoFile, audioFile));
                            }
                        }
                    }
                    else
                    {

                        //WflwWebService服务对讲
                        int nr = BusinessModule.ConsultSDK.PharmacistOpenFCTalker();
                        PelveNo.Instance.WriteLog(string.Format("HandleReceiveTalk PharmacistOpenFCTalker nr = {0}", nr), PelveNoTypeEnum.None);
                        // Each ConsultSDK step is compared with ResultEnum.SUCCESS, and the first
                        // failure throws, which also clears isInTalk.
                        if (nr != (int)ResultEnum.SUCCESS)
                            throw new Exception("调用SDK启动对讲接口失败");
                        // 初始化麦克风\音频
                        nr = BusinessModule.ConsultSDK.PharmacistOpenAudio(BusinessDmn.Instance.talkparam.remotescreen, 16000, 1, 32768);
                        PelveNo.Instance.WriteLog(string.Format("HandleReceiveTalk PharmacistOpenAudio nr = {0}", nr), PelveNoTypeEnum.None);
                        if (nr != (int)ResultEnum.SUCCESS)
                            throw new Exception("调用SDK启动音频失败");
                        // 初始化摄像头\视频
                        if (BusinessDmn.Instance.talkparam.havevideo)
                        {
                            // Video is opened only when talkparam.havevideo is set. Width, height
                            // and frame rate come from AVConfig.xml; crop size and angle come from
                            // talkparam.
                            nr = BusinessModule.ConsultSDK.PharmacistOpenVideo(BusinessDmn.Instance.talkparam.localscreen, BusinessDmn.Instance.talkparam.remotescreen,
                               videowidth, videoheight, videoframes, videobrate * 1024,
                               BusinessDmn.Instance.talkparam.cutwidth, BusinessDmn.Instance.talkparam.cutheight, BusinessDmn.Instance.talkparam.talkangle, -1);
                            PelveNo.Instance.WriteLog(string.Format("HandleReceiveTalk PharmacistOpenVideo nr={0}, talkangle={1},  localscreen={2}, remotescreen={3}",
                                nr, BusinessDmn.Instance.talkparam.talkangle, BusinessDmn.Instance.talkparam.localscreen, BusinessDmn.Instance.talkparam.remotescreen), PelveNoTypeEnum.None);

                            if (nr != (int)ResultEnum.SUCCESS)
                                throw new Exception("调用SDK启动视频失败");
                        }
                        // 开启WflwWebService录像
                        if (recordMethod < 2)
                        {
                            // ConsultSDK records for recordMethod 0 and 1. recordMethod 2 is
                            // handled after this branch with FtCodecSdk, and values of 3 or more
                            // record nothing on this path.
                            string now = systemDmn.Instance.DateTimeNowString;
                            audioFile = "TempMp3\\" + now + ".mp3";
                            videoFile = "TempVideo\\" + now + ".mp4";
                            nr = BusinessModule.ConsultSDK.PharmacistRecordStart(recordFrames, recordBitrate * 1024, 16000, 1, 32768, videoFile, audioFile);

                            if (nr != (int)ResultEnum.SUCCESS)
                            {
                                BusinessLog.GetLog().WriteLog("调用PharmacistRecordStart接口 失败，错误吗" + nr);
                            }
                            else
                            {
                                BusinessLog.GetLog().WriteLog(string.Format("调用PharmacistRecordStart接口 成功，videoFile:{0}, audioFile:{1}", videoFile, audioFile));
                            }
                        }
                    }
                    // The start time is stamped only after the SDK opened the talk, so a failed
                    // start leaves it unchanged.
                    StatusInfoDmn.Instance.talkStartTime = DateTime.Now;
                    // This runs on both SDK paths. With AgoraSdk and recordMethod 2, neither inner
                    // recorder branch matched, so FtCodecSdk is the only recorder.
                    if (recordMethod == 2)
                    {
                        string now = systemDmn.Instance.DateTimeNowString;
                        audioFile = "TempMp3\\" + now + ".mp3";
                        videoFile = "TempVideo\\" + now + ".mp4";
                        FtCodecSdk.GetInstance().SetRecordConfig(recordFrames, recordBitrate * 1024, 16000, 1, 32768);
                        int ret = FtCodecSdk.GetInstance().StartRecord(audioFile, videoFile);
                        if (ret != 0)
                        {
                            BusinessLog.GetLog().WriteLog("调用FtCodecSdk.StartRecord接口 失败，错误吗" + ret);
                        }
                        else
                        {
                            BusinessLog.GetLog().WriteLog(string.Format("调用FtCodecSdk.StartRecord接口 成功，videoFile:{0}, audioFile:{1}", videoFile, audioFile));
                        }

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The flag is reset for every failure, including precondition failures before it
                // was set.
                StatusInfoDmn.Instance.isInTalk = false;
                throw ex;
            }
        }
        public bool HandleOpenVideo(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                // cmd.data must be a boxed bool; any other type throws InvalidCastException.
                bool bOpen = (bool)cmd.data;
                if (bOpen)
                {
                    // Only IsWxBusiness is tested here, so a Zenvobex business still calls
                    // ConsultSDK.
                    if (!BusinessDmn.Instance.IsWxBusiness())
                    {
                        BusinessModule.ConsultSDK.PharmacistVideoOpenNotification();
                    }
                }
                else
                {
                    if (!BusinessDmn.Instance.IsWxBusiness())
                    {
                        int videobrate = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "VideoBitrate"));
                        int videowidth = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "VideoWidth"));
                        int videoheight = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "VideoHeight"));
                        int videoframes = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "VideoFrames"));
                        int recordBitrate = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "RecordBitrate"));
                        int recordFrames = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("AVConfig.xml", "RecordFrames"));

                        // For the off case, the video is closed and reopened at a fixed 320x240;
                        // only frame rate and bitrate come from the config.
                        int nr = BusinessModule.ConsultSDK.PharmacistCloseVideo();
                        // 初始化摄像头\视频
                        nr = BusinessModule.ConsultSDK.PharmacistOpenVideo(BusinessDmn.Instance.talkparam.localscreen, BusinessDmn.Instance.talkparam.remotescreen,
                           320, 240,
                           videoframes, videobrate * 1024,
                           BusinessDmn.Instance.talkparam.cutwidth, BusinessDmn.Instance.talkparam.cutheight, BusinessDmn.Instance.talkparam.talkangle, -1);
                        PelveNo.Instance.WriteLog(string.Format("HandleReceiveTalk PharmacistOpenVideo nr={0}, talkangle={1}, localscreen={2}, remotescreen={3}",
                            nr, BusinessDmn.Instance.talkparam.talkangle, BusinessDmn.Instance.talkparam.localscreen, BusinessDmn.Instance.talkparam.remotescreen), PelveNoTypeEnum.None);
                    }
                }
                // The requested state is echoed back, also for Wx businesses where no SDK call is
                // made.
                response = bOpen;
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool HandleCloseVideo(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                // The SDK return code is ignored; only an exception fails the command.
                BusinessModule.ConsultSDK.PharmacistCloseVideo();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Waits for the WAV to become readable, then runs lame.exe from the base directory. It
        /// returns true only when the encoder exits with code 0 within 30 seconds; any exception is
        /// logged and gives false.
        /// </summary>
        private bool ConvertToMp3(string wavFile, string mp3File)
        {
            try
            {
                bool exists = false;
                int count = 0;
                // Polls up to five times and sleeps one second after each check, even a successful
                // one. A file valid at once costs 1 s; a file never valid costs 5 s, and encoding
                // is attempted anyway.
                do
                {
                    count++;
                    exists = WindowsApi.IsValidMediaFile(wavFile);
                    Thread.Sleep(1000);
                } while (!exists && count < 5);

                System.Diagnostics.Process p = new Process();
                p.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + @"lame.exe";
                // -V8 is the LAME variable-bitrate quality switch. Both paths are quoted and made
                // absolute because wavFile and mp3File are relative.
                string strCmd = string.Format("-V8 \"{0}\" \"{1}\"", AppDomain.CurrentDomain.BaseDirectory + wavFile, AppDomain.CurrentDomain.BaseDirectory + mp3File);

                p.StartInfo.Arguments = strCmd;
                p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized;
                p.Start();
                // WaitForExit returns false on timeout, which gives false without reading
                // ExitCode.
                exists = p.WaitForExit(30000);
                if (exists)
                    return p.ExitCode == 0 ? true : false;
                return false;
            }
            catch (Exception ex)
            {
                Common.Tools.BusinessLog.GetLog().WriteLog(ex.ToString());
                return false;
            }

        }
        /// <summary>
        /// Ends the current talk with the SDK chosen at start, stops recording and decides which
        /// file becomes recordFile; talkparam is cleared on every exit.
        /// </summary>
        public bool HandleEndTalk(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                // This throws, but the finally block still clears talkparam and sets the response.
                if (!StatusInfoDmn.Instance.isInit)
                    throw new Exception("尚未初始化");
                // With no active talk nothing is stopped, and the method returns true after the
                // finally block.
                if (StatusInfoDmn.Instance.isInTalk)
                {
                    // cmd.data is null or a boxed int. USERCANCELWAIT skips the end-status update
                    // and the EndBusinessStatus post; any other value ends the business.
                    if (cmd.data == null || (int)cmd.data != (int)(EndStatus.USERCANCELWAIT))
                    {
                        PelveNo.Instance.WriteLog("Set BusinessInfoDmn.Instance.endStatus = 1", PelveNoTypeEnum.None);

                        // An earlier network-exception or break-available status is kept, so
                        // USERHANDEND does not overwrite that more specific cause.
                        if (BusinessDmn.Instance.endStatus != (int)EndStatus.USERNETEXCEPTION
                        && BusinessDmn.Instance.endStatus != (int)EndStatus.USERBREAKAVAILABLE)
                        {
                            BusinessDmn.Instance.endStatus = (int)EndStatus.USERHANDEND;
                        }
                        CommandPoster.Instance.PostCommand(CbCommandType.EndBusinessStatus, 1);
                    }
                    StatusInfoDmn.Instance.isInTalk = false;
                    StatusInfoDmn.Instance.talkEndTime = DateTime.Now;
                    // This is the same test HandleReceiveTalk used, so the talk is ended through
                    // the SDK that opened it.
                    if (BusinessDmn.Instance.IsWxBusiness() || (BusinessDmn.Instance.IsZenvobexBusiness() && BusinessDmn.Instance.zenvobexChatType == 1))
                    {
                        if (recordMethod < 1) // 声网将录音文件直接转为MP3格式
                        {
                            try
                            {
                                CommandLog.GetLog().WriteLog("AgoraSdk.StopAudioRecord");
                                // Stop errors are swallowed so that the conversion and leaving the
                                // channel still run.
                                AgoraSdk.StopAudioRecord();
                            }
                            catch
                            {
                            }

                            // Example: TempMp3\X.wav gives TempMp3\X.mp3. Both names are copied to
                            // locals, so the task keeps them even if audioFile is reassigned
                            // later.
                            string mp3FileName = audioFile.Replace(".wav", ".mp3");
                            string wavFileName = audioFile;
                            // The conversion takes several seconds, so it runs in the background
                            // and the command returns at once. The MP3 name is used only if
                            // conversion succeeds; otherwise the WAV is kept. recordFile
                            // is set only after that, so it names whichever file is left.
                            Task task = new Task(() =>
                            {
                                try
                                {
                                    string uploadFile = wavFileName;
                                    if (ConvertToMp3(wavFileName, mp3FileName))
                                    {
                                        FileInfo wavfile = new FileInfo(wavFileName);
                                        wavfile.Delete();
                                        uploadFile = mp3FileName;
                                    }
                                    else
                                    {
                                        Common.Tools.CommandLog.GetLog().WriteLog("wav转换mp3文件失败，直接上传wav文件");
                                    }
                                    // 提前记录录像文件，减少上次耗时
                                    BusinessDmn.Instance.recordFile = uploadFile;
                                    Common.Tools.CommandLog.GetLog().WriteLog("HandleEndTalk set BusinessInfoDmn.Instance.recordFile = ", BusinessDmn.Instance.recordFile);
                                }
                                catch
                                {
                                }
                            });
                            // The task is not awaited. An exception inside it is swallowed, and
                            // recordFile then keeps its previous value.
                            task.Start();
                        }
                        else // 声网上传本地录像文件
                        {
                            // recordMethod 1 and above stop FtCodecSdk on this path; for
                            // recordMethod 2 that is the recorder started at the end of
                            // HandleReceiveTalk.
                            FtCodecSdk.GetInstance().StopRecord();

                            // 录像文件上传改为了单个文件上传，并以文件的名字作为标记，所以不能提前设置，否则结束业务失败时会上传一次录像
                            // 为了实现声网录像和WSDK센터录像相同名字的目的
                            BusinessDmn.Instance.recordFile = audioFile;
                            Common.Tools.CommandLog.GetLog().WriteLog("HandleEndTalk set BusinessInfoDmn.Instance.recordFile = ", BusinessDmn.Instance.recordFile);
                            // Rename example: videoFile TempVideo\abc.mp4, SaveVideoBusiType T and
                            // busiId 42 give TempVideo\T_42_<yyyyMMdd>_abc.mp4, with the date
                            // taken from systemDmn. A busiId of -1 or an empty videoFile skips the
                            // rename.
                            if (BusinessDmn.Instance.busiId != -1 && !string.IsNullOrEmpty(videoFile))
                            {
                                int indx = videoFile.LastIndexOf('\\');
                                string movefileName = videoFile.Substring(0, indx + 1) +
                                    BusinessDmn.Instance.SaveVideoBusiType + "_"
                                    + BusinessDmn.Instance.busiId.ToString() + "_" +
                                   systemDmn.Instance.DateTimeNow.ToString("yyyyMMdd")
                                   + "_" + videoFile.Substring(indx + 1, videoFile.Length - indx - 1);
                                try
                                {
                                    File.Move(videoFile, movefileName);
                                    // videoFile is cleared only after a successful move, so a
                                    // later call cannot rename the file again; a failed move keeps
                                    // the old name and is ignored.
                                    videoFile = "";
                                }
                                catch
                                {
                                }
                            }
                        }

                        CommandLog.GetLog().WriteLog("AgoraSdk.EndTalk");
                        int ret = -1;
                        // Leaves the talk with the same audio or audio-video variant chosen at
                        // start.
                        if (BusinessDmn.Instance.wxParam?.consultWay == 1)
                        {
                            ret = AgoraSdk.EndAudioTalk();
                        }
                        else
                        {
                            ret = AgoraSdk.EndTalk();

                        }
                        // The end result is only logged; a failure here does not fail the command.
                        CommandLog.GetLog().WriteLog("AgoraSdk.EndTalk result:" + ret);
                    }
                    else
                    {
                        int nr = -1;
                        // recordMethod 0 and 1 recorded through ConsultSDK, so that recorder is
                        // stopped first. A stop failure is only logged, while a failure to end the
                        // intercom throws.
                        if (recordMethod < 2)
                        {
                            nr = BusinessModule.ConsultSDK.PharmacistRecordStop();
                            if (nr != (int)ResultEnum.SUCCESS)
                            {
                                BusinessLog.GetLog().WriteLog("调用PharmacistRecordStop接口失败 错误码:" + nr);
                            }
                            nr = BusinessModule.ConsultSDK.PharmacistStopVideoIntercom();
                            if (nr != (int)ResultEnum.SUCCESS)
                                throw new Exception("调用SDK结束对讲接口异常");
                        }
                        else
                        {
                            // recordMethod 2 recorded with FtCodecSdk, so that recorder is
                            // stopped. The ConsultSDK intercom is stopped as well.
                            FtCodecSdk.GetInstance().StopRecord();
                            nr = BusinessModule.ConsultSDK.PharmacistStopVideoIntercom();
                            if (nr != (int)ResultEnum.SUCCESS)
                                throw new Exception("调用SDK结束对讲接口异常");
                        }
                        // 录像文件上传改为了单个文件上传，并以文件的名字作为标记，所以不能提前设置，否则结束业务失败时会上传一次录像
                        // 为了实现声网录像和WSDK센터录像相同名字的目的
                        BusinessDmn.Instance.recordFile = audioFile;
                        Common.Tools.CommandLog.GetLog().WriteLog("HandleEndTalk set BusinessInfoDmn.Instance.recordFile = ", BusinessDmn.Instance.recordFile);
                        // The MP4 is renamed the same way as on the AgoraSdk path above.
                        if (BusinessDmn.Instance.busiId != -1 && !string.IsNullOrEmpty(videoFile))
                        {
                            int indx = videoFile.LastIndexOf('\\');
                            string movefileName = videoFile.Substring(0, indx + 1) +
                                BusinessDmn.Instance.SaveVideoBusiType + "_"
                                + BusinessDmn.Instance.busiId.ToString() + "_" +
                               systemDmn.Instance.DateTimeNow.ToString("yyyyMMdd")
                               + "_" + videoFile.Substring(indx + 1, videoFile.Length - indx - 1);
                            try
                            {
                                File.Move(videoFile, movefileName);
                                videoFile = "";
                            }
                            catch
                            {
                            }
                        }

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on every exit, including errors and the not-in-talk case, so the next
                // HandleReceiveTalk needs a newly assigned talkparam.
                BusinessDmn.Instance.talkparam = null;
                // The response always echoes cmd.data, whatever the outcome.
                response = cmd.data;
            }
        }

        public bool HandleLogout(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                    throw new Exception("尚未初始化");

                // The doctor data must convert; a null result aborts before any state changes.
                Domain.WebService.Doctor doct = DoctorDmn.Instance.ConvertToDoctor();
                if (doct == null)
                    throw new Exception("医药师信息异常");
                // isLogin is cleared before the SDK and server calls, so it stays false even if
                // either call throws.
                StatusInfoDmn.Instance.isLogin = false;
                // 通知FTservice处理
                // FTservice中禁用等待到来业务，清除已有业务
                BusinessModule.ConsultSDK.PharmacistLogout();
                appm.Logout(doct.account);

                // 记录调单日志
                Common.Tools.RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"登出成功", doct?.account));

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool HandleHeart(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                    throw new Exception("尚未初始化");

                // cmd.data must be a boxed int. Any value other than -1 is sent to appm unchanged;
                // -1 recomputes the status from StatusInfoDmn.
                int workstatus = (int)cmd.data;
                // PharmacistHeart中healthstatus = 2， 禁用后台自动处理逻辑
                // FTservice 禁用等待到来业务，
                if (workstatus != -1)
                {
                    appm.Heart(workstatus);
                }
                else
                {
                    // 恢复心跳
                    if (StatusInfoDmn.Instance.isLogin)
                    {
                        // Worked cases: any pause flag gives BREAK; logged in with isAssign true
                        // gives BUSINESS; logged in with nothing pending gives READYTOASSIGN; not
                        // logged in sends no heartbeat.
                        if (StatusInfoDmn.Instance.isPharWaitPause || StatusInfoDmn.Instance.isPharPause)
                        {
                            appm.Heart((int)OldWorkStatus.BREAK);
                        }
                        else
                        {
                            appm.Heart(StatusInfoDmn.Instance.isLogin && (StatusInfoDmn.Instance.isInBusiness
                            || StatusInfoDmn.Instance.isAssign || StatusInfoDmn.Instance.isWaitToEnd) ? (int)OldWorkStatus.BUSINESS : (int)OldWorkStatus.READYTOASSIGN);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool HandleLeave(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                    throw new Exception("尚未初始化");

                // cmd.data must be a boxed int. A value of 1 also tells ConsultSDK to leave; other
                // values only update local and server state.
                int workstatus = (int)cmd.data;
                // Flags are set first, so they stay changed even if a later call throws.
                StatusInfoDmn.Instance.isPharLeave = true;
                StatusInfoDmn.Instance.IsInBusiness = false;
                StatusInfoDmn.Instance.isAssign = false;

                // FTservice中禁用等待到来业务，清除已有业务
                if (workstatus == 1)
                {
                    BusinessModule.ConsultSDK.PharmacistToLeave();
                }
                // The server logout uses the stored account and runs for every workstatus value.
                appm.Logout(DoctorDmn.Instance.account);

                // A business waiting to be closed is finished now, after the flags have been
                // cleared.
                if (StatusInfoDmn.Instance.isWaitToEnd)
                {
                    CommandWorker.Instance.FinallyEnd();
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool HandleBack(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                    throw new Exception("尚未初始化");

                // The login method is picked in order: password, then finger code, then face
                // comparison. The first non-empty credential decides.
                Doctor doct = DoctorDmn.Instance.ConvertToDoctor();
                int ret = -1;
                //重新向服务端登录
                if (doct.password != null && doct.password.Length > 0)
                {
                    ret = appm.Login(doct.account, doct.password, NetHelper.GetIpAddress(),
                        doct.version, systemDmn.Instance.netip, systemDmn.Instance.netaddr,
                        systemDmn.Instance.netname, ref doct);
                }
                else if (doct.fingerCode != null && doct.fingerCode.Length > 0)
                {
                    ret = appm.LoginByFinger(doct.account, doct.fingerCode, NetHelper.GetIpAddress(),
                        doct.version, systemDmn.Instance.netip, systemDmn.Instance.netaddr,
                        systemDmn.Instance.netname, ref doct);
                }
                else
                {
                    // 人脸验证登录
                    string xml = "";
                    // The face path parses the returned JSON directly. An empty reply or a parse
                    // failure leaves ret at -1, which throws below.
                    FTFaceImp.ReFaceComparison(ref xml);
                    if (!string.IsNullOrEmpty(xml))
                    {
                        try
                        {
                            //  这里返回数据和WS模式返回数据不一致，直接解析
                            Result<Doctor> result = null;
                            Common.Tools.JsonHelper.ReadObjectFromStringUtf8(xml, ref result);
                            doct = result.resultObject;
                            appm.TokenId = doct.loginId;
                            PelveNo.Instance.WriteLog(string.Format("HandleBack 人脸方式登录，set appm.TokenId = doct.loginId{0}", doct.loginId));
                            ret = (int)ResultEnum.SUCCESS;
                        }
                        catch
                        {
                        }
                    }
                }

                // GetWebServiceErr turns the code into the message; -1 means no login path
                // succeeded.
                if (ret != (int)ResultEnum.SUCCESS)
                    throw new Exception(GetWebServiceErr(ret));

                //调用SDK接口，恢复状态
                ret = BusinessModule.ConsultSDK.PharmacistFree();
                // isPharLeave is cleared only after both the server login and PharmacistFree
                // succeed, so a failure leaves the pharmacist marked as away.
                if (ret != (int)ResultEnum.SUCCESS)
                    throw new Exception("调用SDK接口失败，" + ret);
                StatusInfoDmn.Instance.isPharLeave = false;

                // 记录调单日志
                Common.Tools.RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"当前已恢复在线。", DoctorDmn.Instance?.account));
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool HandlePause(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                    throw new Exception("尚未初始化");

                // 正在发送业务信息
                if (BusinessDmn.Instance.endStatus != (int)EndStatus.CAPP_NODEAL
                    && BusinessDmn.Instance.endStatus != (int)EndStatus.USERCANCELWAIT
                    && BusinessDmn.Instance.endStatus != (int)EndStatus.USERNETEXCEPTION
                    && BusinessDmn.Instance.endStatus != (int)EndStatus.USERBREAKAVAILABLE)
                {
                    // Pause is refused unless endStatus is CAPP_NODEAL, USERCANCELWAIT,
                    // USERNETEXCEPTION or USERBREAKAVAILABLE; any other status counts as business
                    // data still being submitted.
                    throw new Exception("暂停服务失败，正在提交业务信息请稍后重试");
                }
                // The pause is immediate only when nothing is queued, no business runs and none
                // waits to end; otherwise isPharWaitPause defers it. Example: waitNum 2 while idle
                // sets isPharWaitPause.
                if (BusinessDmn.Instance.waitNum == 0 && !StatusInfoDmn.Instance.isInBusiness && !StatusInfoDmn.Instance.isWaitToEnd)
                {
                    PelveNo.Instance.WriteLog("HandlePause set ispharwaitpause false", PelveNoTypeEnum.None);
                    StatusInfoDmn.Instance.isPharWaitPause = false;
                    PelveNo.Instance.WriteLog("HandlePause set ispharpause true", PelveNoTypeEnum.None);
                    StatusInfoDmn.Instance.isPharPause = true;
                }
                else
                {
                    PelveNo.Instance.WriteLog("HandlePause set ispharwaitpause true", PelveNoTypeEnum.None);
                    StatusInfoDmn.Instance.isPharWaitPause = true;
                    PelveNo.Instance.WriteLog("HandlePause set ispharpause false", PelveNoTypeEnum.None);
                    StatusInfoDmn.Instance.isPharPause = false;
                }

                // 通知FTservice处理
                // 下面接口内部将healthstatus = 2
                int ret = BusinessModule.ConsultSDK.PharmacistPauseService(true);
                // The flags above are already set when this check throws, and the catch does not
                // undo them.
                if (ret != (int)ResultEnum.SUCCESS)
                    throw new Exception("调用SDK接口PharmacistPauseService失败," + ret);
                // health=2
                appm.Heart((int)OldWorkStatus.BREAK);
                // Listeners registered under the "HandlePause" token receive a null object.
                Messenger.Default.Send<object>(null, "HandlePause");

                Common.Tools.RegulatorLog.GetLog().WriteLog($"账号\"{DoctorDmn.Instance.account}\"请求暂停服务 。");

                // The log line tells whether the pause took effect at once or waits for the queued
                // businesses.
                if (StatusInfoDmn.Instance.isPharPause)
                {
                    Common.Tools.RegulatorLog.GetLog().WriteLog($"账号\"{DoctorDmn.Instance.account}\"已处于暂停服务状态 。");
                }
                else
                {
                    Common.Tools.RegulatorLog.GetLog().WriteLog($"账号\"{DoctorDmn.Instance.account}\"需要等待当前和排队业务全部完成 。");
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure is written to the regulator log before rethrowing, so every pause
                // request is recorded.
                Common.Tools.RegulatorLog.GetLog().WriteLog($"账号\"{DoctorDmn.Instance.account}\"请求暂停服务失败 ，失败原因：{ex.Message}。");
                throw ex;
            }
        }

        public bool HandleResume(Domain.Command.OldCommand cmd, ref object response)
        {
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                    throw new Exception("尚未初始化");

                // Both pause flags are cleared first, before any SDK result is known.
                PelveNo.Instance.WriteLog("HandleResume set ispharwaitpause false", PelveNoTypeEnum.None);
                StatusInfoDmn.Instance.isPharWaitPause = false;
                PelveNo.Instance.WriteLog("HandleResume set ispharpause false", PelveNoTypeEnum.None);
                StatusInfoDmn.Instance.isPharPause = false;
                Domain.WebService.Doctor doct = DoctorDmn.Instance.ConvertToDoctor();

                //调用SDK接口，恢复状态
                if (!StatusInfoDmn.Instance.IsInBusiness && !StatusInfoDmn.Instance.isWaitToEnd && !StatusInfoDmn.Instance.isAssign && !StatusInfoDmn.Instance.isPharLeave)
                {
                    // PharmacistFree is called only when fully idle: not in business, not waiting
                    // to end, not assigned and not on leave. Its return code is ignored.
                    BusinessModule.ConsultSDK.PharmacistFree();
                }
                // 下面接口内部将healthstatus = 0 或者 1
                int ret = BusinessModule.ConsultSDK.PharmacistPauseService(false);
                // health = 0 或 1
                appm.Heart(!StatusInfoDmn.Instance.isInBusiness && !StatusInfoDmn.Instance.isAssign && !StatusInfoDmn.Instance.isWaitToEnd ? (int)OldWorkStatus.READYTOASSIGN : (int)OldWorkStatus.BUSINESS);
                // The heartbeat above is sent before this check, so the server gets READYTOASSIGN
                // or BUSINESS even when PharmacistPauseService(false) failed.
                if (ret != (int)ResultEnum.SUCCESS)
                    throw new Exception("调用SDK接口PharmacistPauseService失败," + ret);
                // isJustResumed and the "HandleResume" message are reached only when the SDK call
                // succeeded.
                StatusInfoDmn.Instance.isJustResumed = true;
                Messenger.Default.Send<object>(null, "HandleResume");

                Common.Tools.RegulatorLog.GetLog().WriteLog($"账号\"{DoctorDmn.Instance.account}\"恢复工作状态 。");

                return true;
            }
            catch (Exception ex)
            {
                // A failed resume is logged with its message before rethrowing, and the pause
                // flags stay cleared.
                Common.Tools.RegulatorLog.GetLog().WriteLog($"账号\"{DoctorDmn.Instance.account}\"恢复工作状态失败 ，失败原因：{ex.Message}。");
                throw ex;
            }
        }

    }
}
