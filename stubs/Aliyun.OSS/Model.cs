// Stand-in for the Aliyun.OSS request and result types the callers use (see OssClient.cs).
using System.Collections.Generic;
using System.IO;

namespace Aliyun.OSS
{
    public class InitiateMultipartUploadRequest
    {
        public InitiateMultipartUploadRequest(string bucketName, string key)
        {
            BucketName = bucketName;
            Key = key;
        }

        public string BucketName { get; private set; }
        public string Key { get; private set; }
    }

    public class InitiateMultipartUploadResult
    {
        public string UploadId { get; internal set; }
    }

    public class ListMultipartUploadsRequest
    {
        public ListMultipartUploadsRequest(string bucketName)
        {
            BucketName = bucketName;
        }

        public string BucketName { get; private set; }
    }

    public class MultipartUpload
    {
        public string Key { get; internal set; }
        public string UploadId { get; internal set; }
    }

    public class MultipartUploadListing
    {
        public IEnumerable<MultipartUpload> MultipartUploads { get; internal set; }
    }

    /// <summary>
    /// Names one multipart upload; the base of the requests that act on it.
    /// </summary>
    public abstract class UploadRequest
    {
        protected UploadRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }

        public string BucketName { get; private set; }
        public string Key { get; private set; }
        public string UploadId { get; private set; }
    }

    public class UploadPartRequest : UploadRequest
    {
        public UploadPartRequest(string bucketName, string key, string uploadId) : base(bucketName, key, uploadId) { }

        public Stream InputStream { get; set; }
        public long? PartSize { get; set; }
        public int? PartNumber { get; set; }
    }

    public class ListPartsRequest : UploadRequest
    {
        public ListPartsRequest(string bucketName, string key, string uploadId) : base(bucketName, key, uploadId) { }
    }

    public class AbortMultipartUploadRequest : UploadRequest
    {
        public AbortMultipartUploadRequest(string bucketName, string key, string uploadId) : base(bucketName, key, uploadId) { }
    }

    public class CompleteMultipartUploadRequest : UploadRequest
    {
        public CompleteMultipartUploadRequest(string bucketName, string key, string uploadId) : base(bucketName, key, uploadId)
        {
            PartETags = new List<PartETag>();
        }

        public IList<PartETag> PartETags { get; private set; }
    }

    public class PartETag
    {
        public PartETag(int partNumber, string eTag)
        {
            PartNumber = partNumber;
            ETag = eTag;
        }

        public int PartNumber { get; private set; }
        public string ETag { get; private set; }
    }

    public class UploadPartResult
    {
        public PartETag PartETag { get; internal set; }
    }

    public class Part
    {
        public int PartNumber { get; internal set; }
        public string ETag { get; internal set; }
        public PartETag PartETag { get { return new PartETag(PartNumber, ETag); } }
    }

    public class PartListing
    {
        public IEnumerable<Part> Parts { get; internal set; }
        public int NextPartNumberMarker { get; internal set; }
    }
}
