// Stand-in for the Alibaba Cloud OSS SDK (Aliyun.OSS), which no package registry here serves.
// It holds the members FingerCollect.OssSdk (007) and BusinessModule.OssSdk (014) call: PutObject
// and the multipart upload calls. The server is a folder: object <key> of bucket <bucket> at
// endpoint http://<host> is the file <app directory>/OssStore/<host>/<bucket>/<key>. A multipart
// upload keeps its parts in OssStore/<host>/.uploads/<bucket>/<uploadId>/ until it is completed
// (parts joined into the object, in the order given) or aborted. Access keys are not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Aliyun.OSS.Common;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string root;
        private readonly string host;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
            : this(endpoint, accessKeyId, accessKeySecret, new ClientConfiguration())
        {
        }

        /// <summary>
        /// Both access keys and the configuration are ignored here, while the SDK client signs
        /// every request with the keys and takes its timeouts, retries and proxy settings from the
        /// configuration.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, ClientConfiguration configuration)
        {
            if (string.IsNullOrEmpty(endpoint))
            {
                throw new ArgumentException("endpoint");
            }
            Uri uri;
            host = Uri.TryCreate(endpoint, UriKind.Absolute, out uri) ? uri.Host : endpoint;
            root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OssStore", host);
        }

        public void PutObject(string bucketName, string key, string fileToUpload)
        {
            using (FileStream fs = File.OpenRead(fileToUpload))
            {
                PutObject(bucketName, key, fs);
            }
        }

        /// <summary>
        /// Returns nothing here, while the SDK's PutObject overloads return a PutObjectResult that
        /// carries the stored object's ETag.
        /// </summary>
        public void PutObject(string bucketName, string key, Stream content)
        {
            string path = Path.Combine(root, bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = File.Create(path))
            {
                content.CopyTo(fs);
            }
        }

        public InitiateMultipartUploadResult InitiateMultipartUpload(InitiateMultipartUploadRequest request)
        {
            string uploadId = Guid.NewGuid().ToString("N");
            string dir = Path.Combine(root, ".uploads", request.BucketName, uploadId);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "key"), request.Key);
            return new InitiateMultipartUploadResult { UploadId = uploadId };
        }

        public MultipartUploadListing ListMultipartUploads(ListMultipartUploadsRequest request)
        {
            List<MultipartUpload> uploads = new List<MultipartUpload>();
            string dir = Path.Combine(root, ".uploads", request.BucketName);
            if (Directory.Exists(dir))
            {
                foreach (string uploadDir in Directory.GetDirectories(dir))
                {
                    uploads.Add(new MultipartUpload { Key = File.ReadAllText(Path.Combine(uploadDir, "key")), UploadId = Path.GetFileName(uploadDir) });
                }
            }
            return new MultipartUploadListing { MultipartUploads = uploads };
        }

        public UploadPartResult UploadPart(UploadPartRequest request)
        {
            string dir = UploadDir(request.BucketName, request.Key, request.UploadId);
            byte[] data = new byte[request.PartSize.Value];
            int read = 0;
            while (read < data.Length)
            {
                int n = request.InputStream.Read(data, read, data.Length - read);
                if (n <= 0)
                {
                    throw new OssException("IncompleteBody", "The part is shorter than PartSize.", host);
                }
                read += n;
            }
            File.WriteAllBytes(Path.Combine(dir, request.PartNumber.Value.ToString()), data);
            return new UploadPartResult { PartETag = new PartETag(request.PartNumber.Value, ETagOf(data)) };
        }

        public PartListing ListParts(ListPartsRequest request)
        {
            string dir = UploadDir(request.BucketName, request.Key, request.UploadId);
            List<Part> parts = new List<Part>();
            int number;
            foreach (string file in Directory.GetFiles(dir))
            {
                if (int.TryParse(Path.GetFileName(file), out number))
                {
                    parts.Add(new Part { PartNumber = number, ETag = ETagOf(File.ReadAllBytes(file)) });
                }
            }
            parts = parts.OrderBy(p => p.PartNumber).ToList();
            return new PartListing { Parts = parts, NextPartNumberMarker = parts.Count > 0 ? parts[parts.Count - 1].PartNumber : 0 };
        }

        public void AbortMultipartUpload(AbortMultipartUploadRequest request)
        {
            Directory.Delete(UploadDir(request.BucketName, request.Key, request.UploadId), true);
        }

        /// <summary>
        /// Returns nothing, while the SDK gives back a CompleteMultipartUploadResult; the joined
        /// object is assembled whole in memory before it is written.
        /// </summary>
        public void CompleteMultipartUpload(CompleteMultipartUploadRequest request)
        {
            string dir = UploadDir(request.BucketName, request.Key, request.UploadId);
            using (MemoryStream content = new MemoryStream())
            {
                int last = 0;
                foreach (PartETag partETag in request.PartETags)
                {
                    if (partETag.PartNumber <= last)
                    {
                        throw new OssException("InvalidPartOrder", "Parts must be listed in ascending order.", host);
                    }
                    last = partETag.PartNumber;
                    string file = Path.Combine(dir, partETag.PartNumber.ToString());
                    byte[] data = File.Exists(file) ? File.ReadAllBytes(file) : null;
                    if (data == null || ETagOf(data) != partETag.ETag)
                    {
                        throw new OssException("InvalidPart", "Part " + partETag.PartNumber + " was not uploaded or its ETag differs.", host);
                    }
                    content.Write(data, 0, data.Length);
                }
                content.Position = 0;
                PutObject(request.BucketName, request.Key, content);
            }
            Directory.Delete(dir, true);
        }

        private string UploadDir(string bucketName, string key, string uploadId)
        {
            string dir = Path.Combine(root, ".uploads", bucketName, uploadId ?? "");
            if (string.IsNullOrEmpty(uploadId) || !Directory.Exists(dir) || File.ReadAllText(Path.Combine(dir, "key")) != key)
            {
                throw new OssException("NoSuchUpload", "The specified upload does not exist.", host);
            }
            return dir;
        }

        private static string ETagOf(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
            }
        }
    }
}
