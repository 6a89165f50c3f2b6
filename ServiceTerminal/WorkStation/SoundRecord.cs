namespace WorkStation
{
    using System;
    using System.Windows.Forms;
    using System.Threading;
    using System.IO;
    using Microsoft.DirectX;
    using Microsoft.DirectX.DirectSound;


    /// <summary>
    /// 录音程序类
    /// 
    /// 功能：
    /// 
    /// 录音监听
    /// 创建指定格式的wav文件
    /// 将输入保存到wav文件中
    /// </summary>
    class SoundRecord
    {
        /// <summary>
        /// 音频复杂对象
        /// </summary>
        Capture mCapDev = null;   // Capture Device

        CaptureBuffer mRecBuffer = null;    // Capture Buffer

        AutoResetEvent mNotificationEvent = null;    // Notification event, for when the buffer hits certain points

        Notify mNotify = null;    // Notify, for notification events

        Thread mNotifyThread = null;    // Notify Thread

        FileStream mWaveFile = null;    // Where the captured audio is saved

        BinaryWriter mWriter = null;

        WaveFormat mWavFormat;    //  Format of the wav file
 
        /// <summary>
        /// The capture buffer is a ring of this many equal segments, and each segment end raises a
        /// notification.
        /// </summary>
        public const int cNotifyNum = 16;    // Number of segments to divide buffer into

        int mNextCaptureOffset = 0;    //  Next capture offset within the buffer

        int mSampleCount = 0;    // Number of samples captured

        int mNotifySize = 0;    // Size of each segment that will notify us

        int mBufferSize = 0;    // Total size of the sound capture buffer

        private string mFileName = string.Empty;

        public EventHandler<CommonEvent> VolumEvent;

        public SoundRecord()
        {
            InitCaptureDevice();
            mWavFormat = CreateWaveFormat();
        }

        public void SetFileName(string filename)
        {
            mFileName = filename;
        }

        public void RecStart()
        {
            CreateSoundFile();     //  创建录音文件，为wav格式
            CreateCaptureBuffer(); // 创建录音缓冲区
            InitNotifications();   // 创录音过程中的通知，主要是为了关闭
            mRecBuffer.Start(true); //开始录音（循环缓冲区方式捕获声音数据）
        }

        /// <summary>
        /// 停止录音
        /// </summary>
        public void RecStop()
        {
            // Stop the capture
            if (null != mNotificationEvent)
            {
                //关闭线程
                mNotificationEvent.Set();
            }

            // Stopping first, then draining, writes out any full segments still pending. A tail
            // shorter than one segment is dropped.
            mRecBuffer.Stop();

            //把最后剩余的录入声音存入文件
            RecordCapturedData();

            //修改文件长度描述字段值
            mWriter.Seek(4, SeekOrigin.Begin);
            // The RIFF size is the data bytes plus 36 header bytes that follow this field (44-byte
            // header minus 8).
            mWriter.Write((int)(mSampleCount + 36));

            //修改数据长度描述字段值
            mWriter.Seek(40, SeekOrigin.Begin);
            mWriter.Write(mSampleCount);

            //关闭文件
            mWriter.Close();
            mWaveFile.Close();
            mWriter = null;
            mWaveFile = null;
        }

        private bool InitCaptureDevice()
        {
            // Get the sound capture (wave in) devices installed on the machine
            CaptureDevicesCollection captures = new CaptureDevicesCollection();
            Guid deviceGuid = System.Guid.Empty;

            // If any, return the first capture device
            if (captures.Count > 0)
            {
                // Always uses the first capture device found.
                deviceGuid = captures[0].DriverGuid;
            }
            else
            {
                MessageBox.Show("系统中没有音频捕捉设备");
                return false;
            }

            // Create the capture device
            try
            {
                mCapDev = new Capture(deviceGuid);
            }
            catch (DirectXException ex)
            {
                MessageBox.Show(ex.ToString());
                return false;
            }

            return true;
        }

        private WaveFormat CreateWaveFormat()
        {
            WaveFormat format = new WaveFormat();

            format.FormatTag = WaveFormatTag.Pcm;
            format.SamplesPerSecond = 16000;   // 16-kHz
            format.BitsPerSample = 16;        // 16-Bit
            format.Channels = 1;              // Mono
            // For 16-bit mono at 16 kHz, BlockAlign is 2 and AverageBytesPerSecond is 32000.
            format.BlockAlign = (short)(format.Channels * (format.BitsPerSample / 8));
            format.AverageBytesPerSecond = format.BlockAlign * format.SamplesPerSecond;

            return format;
        }

        private void CreateCaptureBuffer()
        {
            CaptureBufferDescription bufferdescription = new CaptureBufferDescription();

            if (null != mNotify)
            {
                mNotify.Dispose();
                mNotify = null;
            }
            if (null != mRecBuffer)
            {
                mRecBuffer.Dispose();
                mRecBuffer = null;
            }

            // 设置对象通知的大小
            mNotifySize = (1024 > mWavFormat.AverageBytesPerSecond / 8) ? 1024 : (mWavFormat.AverageBytesPerSecond / 8);
            mNotifySize -= mNotifySize % mWavFormat.BlockAlign;

            // Set the buffer sizes 
            mBufferSize = mNotifySize * cNotifyNum;

            // Create the capture buffer
            bufferdescription.BufferBytes = mBufferSize;
            bufferdescription.Format = mWavFormat;        // Set the format during creatation
            mRecBuffer = new CaptureBuffer(bufferdescription, mCapDev);

            mNextCaptureOffset = 0;
            mSampleCount = 0;
        }

        private bool InitNotifications()
        {
            // Create a thread to monitor for the WaitHandle events
            if (null == mRecBuffer)
            {
                MessageBox.Show("未创建录音缓冲区");
                return false;
            }

            // The wait thread is started only once and loops forever, so later recordings reuse
            // it and the event it waits on. It is not a background thread.
            if (null == mNotificationEvent)
            {
                mNotificationEvent = new AutoResetEvent(false);
            }
            if (null == mNotifyThread)
            {
                mNotifyThread = new Thread(new ThreadStart(WaitThread));
                mNotifyThread.Start();
            }

            // Setup the notification positions
            BufferPositionNotify[] PositionNotify = new BufferPositionNotify[cNotifyNum + 1];
            for (int i = 0; i < cNotifyNum; i++)
            {
                // Each notification fires at the last byte of its segment. For example, with a
                // 4000-byte segment the first fires at offset 3999.
                PositionNotify[i].Offset = mNotifySize * i + mNotifySize - 1;
                PositionNotify[i].EventNotifyHandle = mNotificationEvent.Handle;
            }

            mNotify = new Notify(mRecBuffer);
            mNotify.SetNotificationPositions(PositionNotify, cNotifyNum);
            return true;
        }

        private void RecordCapturedData()
        {
            int nRecLen, nReadPos;
            byte[] CaptureData = null;

            // Lock the capture buffer down            
            mRecBuffer.GetCurrentPosition(out nRecLen, out nReadPos);

            // Calculate the number of bytes to lock...
            int nCaptureSize = (nReadPos - mNextCaptureOffset) < 0 ? (nReadPos - mNextCaptureOffset)+ mBufferSize : (nReadPos - mNextCaptureOffset);
            nCaptureSize -= nCaptureSize % mNotifySize;

            // Nothing to record
            if (0 == nCaptureSize)
            {
                return;
            }

            CaptureData = (byte[])mRecBuffer.Read(mNextCaptureOffset, typeof(byte), LockFlag.None, nCaptureSize);
            mWriter.Write(CaptureData, 0, CaptureData.Length);
            mSampleCount += CaptureData.Length;

            //更新已经录制下来的声音中的最后位置
            mNextCaptureOffset += CaptureData.Length;
            // Wraps the offset so that the next read continues around the ring.
            mNextCaptureOffset %= mBufferSize; // Circular buffer

            VolumNotifyer(CaptureData, nCaptureSize);
        }

        private void WaitThread()
        {
            while (true)
            {
                // 等待Event触发..
                mNotificationEvent.WaitOne(Timeout.Infinite, true);
                RecordCapturedData();
            }
        }

        private void CreateSoundFile()
        {
            mWaveFile = new FileStream(mFileName, FileMode.Create);
            mWriter = new BinaryWriter(mWaveFile);

            // WAVE Chunk
            char[] RiffCkID = { 'R', 'I', 'F', 'F' };

            char[] WaveCkID = { 'W', 'A', 'V', 'E' };

            // fmt Chunk
            char[] FmtCkID = { 'f', 'm', 't', ' ' };
            Int16 FormatTag = 1;
            Int32 dwSamplesPerSec = (Int32)mWavFormat.SamplesPerSecond;
            Int32 dwAvgBytesPerSec = (Int32)mWavFormat.AverageBytesPerSecond;
            Int16 nBlockAlign = (Int16)mWavFormat.BlockAlign;
            Int16 dwBitsPerSample = (Int16)mWavFormat.BitsPerSample;
            Int16 wChannels = (Int16)mWavFormat.Channels;
            Int16 nChannelBits = 0;   //声道数和每样本数据占用位数共有以后四种组成方式
            if (8 == mWavFormat.BitsPerSample && 1 == mWavFormat.Channels)
            {
                nChannelBits = 1;
            }
            else if ((8 == mWavFormat.BitsPerSample && 2 == mWavFormat.Channels)
                || (16 == mWavFormat.BitsPerSample && 1 == mWavFormat.Channels))
            {
                nChannelBits = 2;
            }
            else if (16 == mWavFormat.BitsPerSample && 2 == mWavFormat.Channels)
            {
                nChannelBits = 4;
            }

            // Data Chunk
            char[] DataCkID = { 'd', 'a', 't', 'a' };


            mWriter.Write(RiffCkID);
            // Placeholder size, patched by RecStop once the data length is known.
            mWriter.Write(0);
            mWriter.Write(WaveCkID);

            mWriter.Write(FmtCkID);
            mWriter.Write(16);  //写入格式大小16个字节
            mWriter.Write((short)FormatTag);
            mWriter.Write((short)wChannels);
            mWriter.Write(dwSamplesPerSec);
            mWriter.Write(dwAvgBytesPerSec);
            // Written in the block-align position. For 16-bit mono it is 2, the same as
            // BlockAlign.
            mWriter.Write((short)nChannelBits);
            mWriter.Write((short)dwBitsPerSample);

            mWriter.Write(DataCkID);
            // Data length placeholder, also patched by RecStop.
            mWriter.Write(0);
        }

        private void VolumNotifyer(byte[] data, int size)
        {
            int volum = 0;
            // Reads little-endian 16-bit samples, so size must be even.
            for (int i = 0; i < size; i += 2)
            {
                try
                {
                    short temp2 = BitConverter.ToInt16(data, i);
                    volum += Math.Abs(temp2);
                }
                catch
                {
                }
            }

            // Mean absolute amplitude across the samples. size is always a non-zero whole number
            // of segments when called.
            volum = volum / (size / 2);
            int nValue = 0;
            if (0 != volum)
            {
                // dB relative to 65535. The result is at most 0 and drops toward about -90 for
                // quiet input. Silence is reported as -96.
                nValue = (int)(20.0 * Math.Log10(volum / 65535.0));
            }
            else
            {
                nValue = -96;
            }

            CommonEvent myEvent = new CommonEvent();
            myEvent.data = nValue;
            if (VolumEvent != null) {
                VolumEvent(this, myEvent);
            }
            // Runs on the notify thread, so this sleep delays the next segment read but does not
            // block the UI.
            System.Threading.Thread.Sleep(100);
        }
    }
}
