/*
 * Data contract with video and audio flags, an integer playback orientation, and screen width and
 * height. Only these five [DataMember] properties are serialized.
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class AVControlParam
    {
        /// <summary>
        /// 媒体布控视频查看
        /// </summary>
        [DataMember]
        public Boolean video { get; set; }

        /// <summary>
        /// 媒体布控音频查看
        /// </summary>
        [DataMember]
        public Boolean audio { get; set; }


        /// <summary>
        /// 媒体播放方向
        /// </summary>
        [DataMember]
        public int videoOrientation { get; set; }


        /// <summary>
        /// Width and height are plain ints with no range check here, so zero or negative values
        /// pass through unchanged.
        /// </summary>
        [DataMember]
        public int screenWidth { get; set; }

        [DataMember]
        public int screenHeight { get; set; }
    }
}
