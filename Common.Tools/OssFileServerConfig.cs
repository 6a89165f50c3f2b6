namespace Common.Tools
{
    /// <summary>
    /// Filled from the EndingPoint, ID, Key, Bucket, VideoDirectory, PresDirectory,
    /// AudioDirectory, PicPresDirectory and PicBucket tags.
    /// </summary>
    public class OssFileServerConfig
    {
        public string endingPoint;
        public string accessKeyId;
        public string accessKeySecret;
        public string bucketName;
        public string videoDirectory;
        public string audioDirectory;
        public string presDirectory;
        public string picPresDirectory;
        public string picBucketName;
    }
}
