/*
 * Declares a native media callback signature (raw buffer, size, media and codec type codes, user
 * pointer) and a plain struct of recorder encoding settings.
 */
using System;

namespace BusinessModule
{
    public delegate void FCMediaCallback(IntPtr buffer, int size, int mediaType, int codecType, IntPtr param);

    public struct FCRecorderConfig
    {
        public int FrameRate;
        public int VideoBitrate;
        public int SampleRate;
        public int Channels;
        public int AudioBitrate;
    }
}
