// Stand-in for Aliyun.OSS.Common (see OssClient.cs): the client settings and the service error.
using System;

namespace Aliyun.OSS.Common
{
    public class ClientConfiguration
    {
        /// <summary>
        /// Seconds since 1970 UTC that signing uses as "now" when the local clock is wrong. The
        /// folder store signs nothing, so it is only kept.
        /// </summary>
        private long customEpochTicks;

        public void SetCustomEpochTicks(long epochTicks)
        {
            customEpochTicks = epochTicks;
        }
    }

    public class OssException : Exception
    {
        public OssException(string errorCode, string message, string hostId) : base(message)
        {
            ErrorCode = errorCode;
            HostId = hostId;
            RequestId = Guid.NewGuid().ToString("N");
        }

        public string ErrorCode { get; private set; }
        public string RequestId { get; private set; }
        public string HostId { get; private set; }
    }
}
