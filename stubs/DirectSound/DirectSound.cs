// Stand-in for Managed DirectX DirectSound capture (Microsoft.DirectX and
// Microsoft.DirectX.DirectSound), which exists only on Windows with the DirectX runtime.
// It offers one capture device with no microphone behind it: a capture buffer that fills with
// silence at the rate its wave format gives, as a looping (circular) buffer, and signals the
// notification positions set on it as the capture position passes them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.DirectX
{
    public class DirectXException : Exception
    {
        public DirectXException(string message) : base(message)
        {
        }
    }
}

namespace Microsoft.DirectX.DirectSound
{
    public enum WaveFormatTag : short
    {
        Pcm = 1,
    }

    [Flags]
    public enum LockFlag
    {
        None = 0,
    }

    public struct WaveFormat
    {
        public WaveFormatTag FormatTag { get; set; }

        public short Channels { get; set; }

        public int SamplesPerSecond { get; set; }

        public int AverageBytesPerSecond { get; set; }

        public short BlockAlign { get; set; }

        public short BitsPerSample { get; set; }
    }

    public struct BufferPositionNotify
    {
        public int Offset;

        public IntPtr EventNotifyHandle;
    }

    public struct DeviceInformation
    {
        public Guid DriverGuid;

        public string Description;
    }

    public class CaptureDevicesCollection
    {
        private readonly List<DeviceInformation> devices = new List<DeviceInformation>();

        public CaptureDevicesCollection()
        {
            DeviceInformation silent = new DeviceInformation();
            silent.DriverGuid = Guid.Empty;
            silent.Description = "Silent capture device (stand-in)";
            devices.Add(silent);
        }

        public int Count
        {
            get { return devices.Count; }
        }

        public DeviceInformation this[int index]
        {
            get { return devices[index]; }
        }
    }

    public class Capture
    {
        public Capture(Guid driverGuid)
        {
            if (driverGuid != Guid.Empty)
            {
                throw new DirectXException("No capture device " + driverGuid);
            }
        }
    }

    public class CaptureBufferDescription
    {
        public int BufferBytes { get; set; }

        public WaveFormat Format { get; set; }
    }

    public class CaptureBuffer : IDisposable
    {
        private readonly Stopwatch clock = new Stopwatch();

        private readonly int bufferBytes;

        private readonly WaveFormat format;

        private bool looping;

        public CaptureBuffer(CaptureBufferDescription desc, Capture device)
        {
            if (desc == null || device == null || desc.BufferBytes <= 0 || desc.Format.BlockAlign <= 0)
            {
                throw new DirectXException("Invalid capture buffer description");
            }
            bufferBytes = desc.BufferBytes;
            format = desc.Format;
        }

        internal int BufferBytes
        {
            get { return bufferBytes; }
        }

        /// <summary>Bytes captured since Start, whole blocks only.</summary>
        internal long CapturedBytes
        {
            get
            {
                long bytes = (long)(clock.Elapsed.TotalSeconds * format.AverageBytesPerSecond);
                bytes -= bytes % format.BlockAlign;
                return looping ? bytes : Math.Min(bytes, bufferBytes);
            }
        }

        public void Start(bool looping)
        {
            this.looping = looping;
            clock.Restart();
        }

        public void Stop()
        {
            clock.Stop();
        }

        public void GetCurrentPosition(out int capturePosition, out int readPosition)
        {
            capturePosition = (int)(CapturedBytes % bufferBytes);
            // The read position equals the capture position here, while in DirectSound the capture
            // position runs ahead and only the data behind the read position is safe to copy.
            readPosition = capturePosition;
        }

        /// <summary>Reads captured data from the circular buffer; with no microphone it is silence.</summary>
        public Array Read(int bufferStartingLocation, Type returnedDataType, LockFlag flag, params int[] ranks)
        {
            if (bufferStartingLocation < 0 || bufferStartingLocation >= bufferBytes || ranks.Length != 1 || ranks[0] < 0 || ranks[0] > bufferBytes)
            {
                throw new DirectXException("Invalid read range");
            }
            return Array.CreateInstance(returnedDataType, ranks[0]);
        }

        public void Dispose()
        {
            clock.Stop();
        }
    }

    public class Notify : IDisposable
    {
        private readonly CaptureBuffer buffer;

        private Thread watcher;

        private volatile bool disposed;

        public Notify(CaptureBuffer buffer)
        {
            this.buffer = buffer;
        }

        /// <summary>Signals each position's event every time the capture position passes it.</summary>
        public void SetNotificationPositions(BufferPositionNotify[] positions, int numberOfElements)
        {
            // Nothing checks that the buffer is stopped, which DirectSound requires for this call;
            // a second call starts another watcher thread, and the first one keeps signalling its
            // own events until Dispose.
            List<KeyValuePair<int, EventWaitHandle>> events = new List<KeyValuePair<int, EventWaitHandle>>();
            for (int i = 0; i < numberOfElements; i++)
            {
                // The caller's event is reached through a wait handle that does not own it.
                EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset);
                handle.SafeWaitHandle.Dispose();
                handle.SafeWaitHandle = new SafeWaitHandle(positions[i].EventNotifyHandle, false);
                events.Add(new KeyValuePair<int, EventWaitHandle>(positions[i].Offset, handle));
            }
            watcher = new Thread(() => Watch(events));
            watcher.IsBackground = true;
            watcher.Start();
        }

        private void Watch(List<KeyValuePair<int, EventWaitHandle>> events)
        {
            long last = buffer.CapturedBytes;
            while (!disposed)
            {
                // Because positions are polled every 10 ms, an event can be set up to one poll
                // late, and a position passed more than once between two polls is signalled only
                // once.
                Thread.Sleep(10);
                long now = buffer.CapturedBytes;
                foreach (KeyValuePair<int, EventWaitHandle> item in events)
                {
                    // Passed when an absolute stream position p with p % size == offset lies in (last, now].
                    long lap = (last - item.Key) / buffer.BufferBytes;
                    long next = lap * buffer.BufferBytes + item.Key;
                    if (next <= last)
                    {
                        next += buffer.BufferBytes;
                    }
                    if (next <= now && !disposed)
                    {
                        item.Value.Set();
                    }
                }
                last = now;
            }
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
