/*
 * Wraps the native ftcodec recorder so one shared instance can capture audio, video, microphone
 * and speaker output into an mp4 and a separate audio file. SetRecordConfig must run first,
 * because StartRecord passes the stored config to the native recorder. StartRecord then creates
 * the recorder, registers a managed callback and opens the audio file and each capture source. The
 * native side pushes encoded buffers to RecorderCallback, which appends them to that file until
 * StopRecord destroys the recorder and closes the file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Common.Tools;

namespace BusinessModule
{
    /// <summary>
    /// ftcodec.dll的接口封装
    /// </summary>
    public class FtCodecSdk
    {
        /// <summary>
        /// Native recorder handle; IntPtr.Zero means no recording is active, which StopRecord uses
        /// to return early.
        /// </summary>
        private IntPtr recorder = System.IntPtr.Zero;
        /// <summary>
        /// Lazily created shared instance returned by GetInstance; the public constructor still
        /// allows separate instances.
        /// </summary>
        private static FtCodecSdk instance;
        /// <summary>
        /// Filled by SetRecordConfig and passed by reference, with its marshalled size, to
        /// FCRecorderSetConfig on every StartRecord.
        /// </summary>
        private FCRecorderConfig config;
        /// <summary>
        /// Target of RecorderCallback; replaced on each StartRecord and closed and nulled by
        /// StopRecord.
        /// </summary>
        private System.IO.FileStream fileMp3;
        /// <summary>
        /// Holds the delegate passed to native code for as long as this object lives, so it stays
        /// reachable while the recorder may still call it; it is created once and reused.
        /// </summary>
        private FCMediaCallback audioCallback;

        public FtCodecSdk() { }

        public static FtCodecSdk GetInstance()
        {
           if (instance==null)
           {
               instance=new FtCodecSdk();
           }
           return instance;
        }

        [DllImport("ftcodec.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr FCRecorderCreate();

        [DllImport("ftcodec.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int FCRecorderSetConfig(IntPtr recorder, ref FCRecorderConfig config, int size);

        [DllImport("ftcodec.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int FCRecorderSetMediaCallback(IntPtr recorder, FCMediaCallback callback, IntPtr param);

        [DllImport("ftcodec.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int FCRecorderOpenAudio(IntPtr recorder);

        [DllImport("ftcodec.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int FCRecorderOpenVideo(IntPtr recorder,string format, string fileName);

        [DllImport("ftcodec.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int FCRecorderOpenMic(IntPtr recorder);

        [DllImport("ftcodec.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int FCRecorderOpenSpeaker(IntPtr recorder);

        [DllImport("ftcodec.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void FCRecorderDestroy(IntPtr recorder);


        /// <summary>
        /// Replaces the whole config with a new value on each call; a new value only reaches the
        /// native side on the next StartRecord.
        /// </summary>
        public void SetRecordConfig(int frameRate,int videoBitrate,int sampleRate,int channels,int audioBitrate)
        {
            config=new FCRecorderConfig();
            config.FrameRate = frameRate;
            config.VideoBitrate = videoBitrate;
            config.SampleRate = sampleRate;
            config.Channels = channels;
            config.AudioBitrate = audioBitrate;
        }

        /// <summary>
        /// Creates a new native recorder on every call and throws on a nonzero status from
        /// configuration or callback setup. A nonzero status from opening audio, video, mic or
        /// speaker releases the recorder and is returned, so the caller logs it and the talk goes
        /// on. The audio file is opened before capture starts, so the callback has a target when
        /// data arrives. Pair with StopRecord.
        /// </summary>
        public int StartRecord(string audioFile,string videoFile)
        {
            // -1 is only a placeholder; every path either overwrites it with a native status or
            // throws.
            int ret = -1;
            this.recorder = FCRecorderCreate();
            ret = FCRecorderSetConfig(this.recorder, ref this.config, Marshal.SizeOf(this.config));
            if (ret != 0)
            {
                throw new System.Exception("FCRecorderSetConfig " + ret);
            }
            if (this.audioCallback == null)
            {
                this.audioCallback = new FCMediaCallback(this.RecorderCallback);
            }
            ret = FCRecorderSetMediaCallback(this.recorder, this.audioCallback, System.IntPtr.Zero);
            if (ret != 0)
            {
                throw new System.Exception("FCRecorderSetMediaCallback " + ret);
            }
            // A file left open by an earlier session is closed before FileMode.Create truncates or
            // creates the new one.
            if (this.fileMp3 != null)
            {
                this.fileMp3.Close();
            }
            this.fileMp3 = new System.IO.FileStream(audioFile, System.IO.FileMode.Create);
            //开启音频采集
            ret = FCRecorderOpenAudio(this.recorder);
            if (ret != 0)
            {
                // StopRecord destroys the recorder and closes the audio file, so a failed open
                // leaves no recorder or file handle behind.
                StopRecord();
                return ret;
            }
            //开启视频采集
            ret = FCRecorderOpenVideo(this.recorder,"mp4", videoFile);
            if (ret != 0)
            {
                StopRecord();
                return ret;
            }
            //开启麦克风采集
            ret = FCRecorderOpenMic(this.recorder);
            if (ret != 0)
            {
                StopRecord();
                return ret;
            }
            //开启扬声器采集
            ret = FCRecorderOpenSpeaker(this.recorder);
            if (ret != 0)
            {
                StopRecord();
                return ret;
            }
            return 0;

        }

        /// <summary>
        /// Safe to call repeatedly: after the first call the handle is zero and it returns 0
        /// without touching native code.
        /// </summary>
        public int StopRecord()
        {
            if (this.recorder == System.IntPtr.Zero)
            {
                return 0;
            }
            //销毁录制实例
            FCRecorderDestroy(this.recorder);
            // Zeroing the handle lets a later StartRecord or StopRecord see that no recorder is
            // active.
            this.recorder = System.IntPtr.Zero;
            if (this.fileMp3 != null)
            {
                // The file is flushed and closed only after the recorder is destroyed, so every
                // buffer written before destruction reaches the disk.
                this.fileMp3.Flush();
                this.fileMp3.Close();
                this.fileMp3 = null;
            }
            return 0;
        }

        //音视频回调
        private void RecorderCallback(IntPtr bufferPtr, int size, int mediaType, int codecType, IntPtr param)
        {
            // Exceptions are logged rather than thrown, so they never unwind into the native
            // caller.
            try
            {
                // Every buffer is appended to the same file, whatever its mediaType or codecType;
                // empty or negative sizes are skipped.
                if (size > 0)
                {
                    // The native buffer is copied into a new managed array on every call before
                    // writing, for example 4096 bytes for size 4096.
                    byte[] buff = new byte[size];
                    Marshal.Copy(bufferPtr, buff, 0, size);
                    this.fileMp3?.Write(buff, 0, size);
                }
            }
            catch (Exception e)
            {
                BusinessLog.GetLog().WriteLog("RecorderCallback Error：" + e.ToString());
            }
        }
        
    }
    
}
