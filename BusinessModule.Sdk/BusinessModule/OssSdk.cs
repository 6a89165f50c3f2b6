/*
 * Uploads local files to Aliyun OSS through one shared instance that Init fills with an endpoint
 * and credentials. Each upload builds a fresh OssClient from GetClientByRemoteTime. That client
 * uses a server-supplied time as its epoch when the local clock is more than five minutes off.
 * UploadFile sends a file in one request. MultiPartUploadFile sends 256 KB parts, resumes an
 * unfinished upload for the same key and can be stopped between parts by StopMultiPartUploadFile.
 * The two upload methods report failure through their return values and the log, never through
 * exceptions.
 */
using System;
using System.Collections.Generic;
using Aliyun.OSS;
using Aliyun.OSS.Common;
using Common.Tools;

namespace BusinessModule
{
    /// <summary>
    /// oss上传文件的工具类
    /// </summary>
    public class OssSdk
    {
        private string endingPoint;                    //阿里云服务节点
        private string accessKeyId;                    //公钥
        private string accessKeySecret;                //密钥

        public static OssSdk GetInstance()
        {
            if (instance == null)
            {
                instance = new OssSdk();
            }
            return instance;
        }

        /// <summary>
        /// Must run before any upload, since every client is built from these three values.
        /// </summary>
        public void Init(string endingPoint, string accessKeyId, string accessKeySecret)
        {
            this.endingPoint = endingPoint;
            this.accessKeyId = accessKeyId;
            this.accessKeySecret = accessKeySecret;
        }

        /// <summary>
        /// A new client is built on every call. For example, if remoteTime is 10:00 and the local
        /// clock reads 10:07, the gap is seven minutes, so the client gets remoteTime as whole
        /// seconds since 1970 UTC as its custom epoch. With a gap of four minutes, the default
        /// client is used.
        /// </summary>
        private OssClient GetClientByRemoteTime(DateTime remoteTime)
        {
            lock (this.clientLock)
            {
                // 工控机器时间错误超过5分钟认为需要进行服务器时间校时
                if (Math.Abs(remoteTime.Subtract(DateTime.Now).TotalMinutes) > 5.0)
                {
                    ClientConfiguration cc = new ClientConfiguration();
                    DateTime startTime = new DateTime(1970, 1, 1);
                    double ticks = remoteTime.ToUniversalTime().Subtract(startTime).TotalSeconds;
                    cc.SetCustomEpochTicks((long)ticks);
                    return new OssClient(this.endingPoint, this.accessKeyId, this.accessKeySecret, cc);
                }
                else
                {
                    return new OssClient(this.endingPoint, this.accessKeyId, this.accessKeySecret);
                }
            }
        }

        /// <summary>
        /// Returns true when PutObject completes, and false after logging any exception.
        /// </summary>
        public bool UploadFile(string bucketName, string Key, string localFileName, DateTime remoteTime)
        {
            try
            {
                OssClient client = GetClientByRemoteTime(remoteTime);
                //上传文件
                client.PutObject(bucketName, Key, localFileName);
                return true;
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("调用oss接口上传文件失败", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns 0 when all parts are merged, 1 when StopMultiPartUploadFile halted it (the
        /// unfinished upload is left on the server for a later resume), and -1 on any error.
        /// </summary>
        public int MultiPartUploadFile(string bucketName, string key, string localFileName, DateTime remoteTime)
        {
            try
            {
                lock (this)
                {
                    this.uploadFlag = true;
                }

                OssClient client = GetClientByRemoteTime(remoteTime);

                //★完成文件分片上传操作
                // Key遍历块的分片上传信息。
                string uploadId = "";

                ListMultipartUploadsRequest ListRequest = new ListMultipartUploadsRequest(bucketName);
                MultipartUploadListing uploadListing = client.ListMultipartUploads(ListRequest);
                bool bExist = false;
                // Only the first unfinished upload whose key matches is reused; otherwise a new
                // one is initiated.
                foreach (MultipartUpload upload in uploadListing.MultipartUploads)
                {
                    if (upload.Key == key)
                    {
                        bExist = true;
                        uploadId = upload.UploadId;
                        break;
                    }
                }

                if (!bExist)
                {
                    InitiateMultipartUploadRequest initRequest = new InitiateMultipartUploadRequest(bucketName, key);
                    var initResult = client.InitiateMultipartUpload(initRequest);

                    uploadId = initResult?.UploadId;  // 返回uploadId。它是分片上传事件的唯一标识，您可以根据这个uploadId发起相关的操作，如：取消分片上传、查询分片上传等。  
                }

                System.IO.FileInfo fileInfo = new System.IO.FileInfo(localFileName);
                var fileSize = fileInfo.Length;
                // Rounds up to whole parts. For example, a 600000-byte file gives 600000 / 262144
                // = 2 with a remainder, so there are 3 parts.
                var partCount = fileSize / this.partSize;
                if (fileSize % this.partSize != 0)
                {
                    partCount++;
                }

                int i = 0;
                // uploadId已存在，遍历已上传的段
                if (bExist)
                {
                    ListPartsRequest listPartsRequest = new ListPartsRequest(bucketName, key, uploadId);
                    PartListing partListing = client.ListParts(listPartsRequest);
                    // Upload resumes at index NextPartNumberMarker, part number marker+1, and the
                    // ETags of the parts already on the server are collected for the final merge.
                    i = partListing.NextPartNumberMarker;
                    foreach (var part in partListing.Parts)
                    {
                        this.partETags.Add(part.PartETag);
                    }
                }

                System.IO.FileStream fs = System.IO.File.Open(localFileName, System.IO.FileMode.Open);
                try
                {
                // The flag is checked before each part, so a stop takes effect after the part in
                // progress finishes.
                for (long j = i; (j < partCount && this.uploadFlag); j++)
                {
                    var uploadPartOffset = this.partSize * j;
                    fs.Seek(uploadPartOffset, System.IO.SeekOrigin.Begin);
                    // Every part is partSize bytes except the last. For example, at j=2 of a
                    // 600000-byte file the offset is 524288 and the part is 75712 bytes.
                    var uploadPartSize = this.partSize < (fileSize - uploadPartOffset) ? this.partSize : (fileSize - uploadPartOffset);
                    UploadPartRequest uploadPartRequest = new UploadPartRequest(bucketName, key, uploadId)
                    {
                        InputStream = fs,
                        PartSize = uploadPartSize,
                        PartNumber = (int)j + 1,
                    };
                    var uploadPartResult = client.UploadPart(uploadPartRequest);
                    this.partETags.Add(uploadPartResult.PartETag);
                    i++;
                }
                }
                finally
                {
                fs.Close();
                fs.Dispose();
                }

                //判断文件的完整性
                if (i != partCount)
                {
                    // A stop leaves the upload in place for resuming; any other shortfall aborts
                    // the server-side upload and throws, which the catch below turns into -1.
                    if (!this.uploadFlag)
                    {
                        // 取消上传文件，业务代码取消
                        BusinessLog.GetLog().WriteLog("业务开始取消上传文件");
                        return 1;
                    }

                    //取消上传文件
                    AbortMultipartUploadRequest abortMultipartUploadRequest = new AbortMultipartUploadRequest(bucketName, key, uploadId);
                    client.AbortMultipartUpload(abortMultipartUploadRequest);
                    throw new Exception("分片上传文件出错");
                }

                //完成分片的合并
                CompleteMultipartUploadRequest completeMultipartUploadRequest = new CompleteMultipartUploadRequest(bucketName, key, uploadId);
                foreach (var partETag in this.partETags)
                {
                    completeMultipartUploadRequest.PartETags.Add(partETag);
                }

                client.CompleteMultipartUpload(completeMultipartUploadRequest);

                return 0;
            }
            catch (OssException ex)
            {
                BusinessLog.GetLog().WriteLog(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId)); 
                return -1;
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("Failed with error info", ex.Message);
                BusinessLog.GetLog().WriteLog("调用oss接口上传文件失败", ex);
                return -1;
            }
            finally
            {
                // Clears the shared ETag list and resets the flag on every exit path, so the next
                // call starts empty and IsMultiPartUploading reports false.
                this.partETags.Clear();

                lock (this)
                {
                    this.uploadFlag = false;
                }
            }
        }

        /// <summary>
        /// Only clears the flag; the running MultiPartUploadFile notices it before its next part
        /// and returns 1.
        /// </summary>
        public void StopMultiPartUploadFile()
        {
            if (this.uploadFlag)
            {
                lock (this)
                {
                    this.uploadFlag = false;
                }
            }
        }

        public bool IsMultiPartUploading()
        {
            return this.uploadFlag;
        }

        /// <summary>
        /// Serializes client construction in GetClientByRemoteTime.
        /// </summary>
        private object clientLock = new object();
        private static OssSdk instance;
        /// <summary>
        /// True only while MultiPartUploadFile runs; cleared by StopMultiPartUploadFile to request
        /// a stop and read by IsMultiPartUploading.
        /// </summary>
        private bool uploadFlag;
        /// <summary>
        /// 262144 bytes per part.
        /// </summary>
        private long partSize = 1024*256;
        /// <summary>
        /// Collects the ETags of every part of the current multipart upload, including resumed
        /// ones, for CompleteMultipartUpload.
        /// </summary>
        List<PartETag> partETags = new List<PartETag>();
    }
}
