/*
 * Uploads files to Alibaba Cloud OSS using settings read from OssConfig.xml in the application's
 * base directory. GetInstance creates one shared object and loads the configuration on the first
 * call. Each upload then builds a new client through GetClientByRemoteTime, which switches to a
 * custom clock setting when the given remote time is far from the local clock. The two UploadFile
 * overloads send one object to the picture bucket and return a bool. MultiPartUploadFile splits a
 * file into 256 KiB parts, resumes an unfinished upload of the same key, and can be stopped from
 * another thread through a shared flag.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Aliyun.OSS;
using Aliyun.OSS.Common;
using System.Windows;
using Common.Tools;

namespace FingerCollect
{
    /// <summary>
    /// 阿里的OSS上传下载文件
    /// </summary>
    public class OssSdk
    {
        /// <summary>
        /// Stays null when the XML could not be read; GetClientByRemoteTime then returns null and
        /// the uploads report failure.
        /// </summary>
        OssFileServerConfig ossConfig;
        private static OssSdk instance;
        /// <summary>
        /// The configuration is loaded only when the instance is created; later calls return the
        /// same object even if that load failed.
        /// </summary>
        public static OssSdk GetInstance()
        {
            if (instance == null)
            {
                instance = new OssSdk();
                instance.GetOssServerConfig();
            }
            return instance;
        }

        /// <summary>
        /// 获取Oss配置信息
        /// </summary>
        /// <returns></returns>
        public void GetOssServerConfig()
        {
            // A missing element leaves its field unchanged, so only values present in the file are
            // set; any exception, such as a missing file, discards the whole configuration.
            try
            {
                if (ossConfig == null)
                {
                    ossConfig = new OssFileServerConfig();
                }
                XmlDocument atdata = new XmlDocument();
                atdata.Load(AppDomain.CurrentDomain.BaseDirectory + "OssConfig.xml");

                //获取结点
                XmlNodeList nodeLIst;

                //获取单个结点属性值
                nodeLIst = atdata.DocumentElement.GetElementsByTagName("EndingPoint");
                // Each tag takes the text of its first match anywhere under the root element;
                // later duplicates are ignored.
                if (nodeLIst != null && nodeLIst.Count > 0)
                {
                    ossConfig.endingPoint = nodeLIst[0].InnerText;
                }

                //获取单个结点属性值
                nodeLIst = atdata.DocumentElement.GetElementsByTagName("ID");
                if (nodeLIst != null && nodeLIst.Count > 0)
                {
                    ossConfig.accessKeyId = nodeLIst[0].InnerText;
                }

                nodeLIst = atdata.DocumentElement.GetElementsByTagName("Key");
                if (nodeLIst != null && nodeLIst.Count > 0)
                {
                    ossConfig.accessKeySecret = nodeLIst[0].InnerText;
                }

                nodeLIst = atdata.DocumentElement.GetElementsByTagName("Bucket");
                if (nodeLIst != null && nodeLIst.Count > 0)
                {
                    ossConfig.bucketName = nodeLIst[0].InnerText;
                }

                nodeLIst = atdata.DocumentElement.GetElementsByTagName("VideoDirectory");
                if (nodeLIst != null && nodeLIst.Count > 0)
                {
                    ossConfig.videoDirectory = nodeLIst[0].InnerText;
                }


                nodeLIst = atdata.DocumentElement.GetElementsByTagName("PresDirectory");
                if (nodeLIst != null && nodeLIst.Count > 0)
                {
                    ossConfig.presDirectory = nodeLIst[0].InnerText;
                }

                nodeLIst = atdata.DocumentElement.GetElementsByTagName("AudioDirectory");
                if (nodeLIst != null && nodeLIst.Count > 0)
                {
                    ossConfig.audioDirectory = nodeLIst[0].InnerText;
                }

                nodeLIst = atdata.DocumentElement.GetElementsByTagName("PicPresDirectory");
                if (nodeLIst != null && nodeLIst.Count > 0)
                {
                    ossConfig.picPresDirectory = nodeLIst[0].InnerText;
                }

                nodeLIst = atdata.DocumentElement.GetElementsByTagName("PicBucket");
                if (nodeLIst != null && nodeLIst.Count > 0)
                {
                    ossConfig.picBucketName = nodeLIst[0].InnerText;
                }
            }
            catch (Exception)
            {
                ossConfig = null;
            }
        }

        object clientLock = new object();
        /// <summary>
        /// Builds a new client on every call, one caller at a time under clientLock; returns null
        /// when no configuration is loaded.
        /// </summary>
        private OssClient GetClientByRemoteTime(DateTime remoteTime)
        {
            lock (clientLock)
            {
                if (ossConfig != null)
                {
                    // A remote time 6 minutes ahead of the local clock exceeds the 5-minute limit
                    // and gets the custom configuration; one 3 minutes behind gets the default
                    // client.
                    if (Math.Abs(remoteTime.Subtract(DateTime.Now).TotalMinutes) > 5)
                    {
                        ClientConfiguration conf = new ClientConfiguration();
                        DateTime startTime = new DateTime(1970, 1, 1);
                        // The remote time becomes seconds since the Unix epoch in UTC, truncated
                        // by the cast below, and is given to the client configuration as its
                        // custom epoch value.
                        double seconds = remoteTime.ToUniversalTime().Subtract(startTime).TotalSeconds;
                        conf.SetCustomEpochTicks((long)seconds);
                        return new OssClient(ossConfig.endingPoint, ossConfig.accessKeyId, ossConfig.accessKeySecret, conf);
                    }
                    else
                    {
                        return new OssClient(ossConfig.endingPoint, ossConfig.accessKeyId, ossConfig.accessKeySecret);
                    }

                }
                return null;
            }
        }


        /// <summary>
        /// Puts a local file into the picture bucket under Key; any exception, including the one a
        /// null client causes, becomes false.
        /// </summary>
        public bool UploadFile(string Key, string localFileName, DateTime remoteTime)
        {
            try
            {
                var ossClient = GetClientByRemoteTime(remoteTime);
                ossClient.PutObject(ossConfig.picBucketName, Key, localFileName);
                return true;

            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Stream overload of the method above; the stream is neither closed nor disposed here, so
        /// the caller keeps ownership of it.
        /// </summary>
        public bool UploadFile(string Key, System.IO.Stream stream, DateTime remoteTime)
        {
            try
            {

                var ossClient = GetClientByRemoteTime(remoteTime);
                ossClient.PutObject(ossConfig.picBucketName, Key, stream);
                return true;

            }
            catch (Exception)
            {

                return false;
            }
        }
        public string CombineOssUrl(string key)
        {
            int index = ossConfig.endingPoint.IndexOf(':');
            return ossConfig.endingPoint.Substring(0, index + 3) + ossConfig.picBucketName + "." + ossConfig.endingPoint.Substring(index + 3, ossConfig.endingPoint.Length - index - 3) + "/" + key;
        }
        /// <summary>
        /// 262144 bytes; every part except the last has exactly this length.
        /// </summary>
        private long partSize = 1024 * 256;
        /// <summary>
        /// ETags of the upload in progress; the field belongs to the instance and is emptied in the
        /// finally block, so it holds the tags of one upload at a time.
        /// </summary>
        private List<PartETag> partETags = new List<PartETag>();
        /// <summary>
        /// True while a multipart upload runs; clearing it ends the part loop before the next part
        /// starts.
        /// </summary>
        private bool uploadFlag;
        /// <summary>
        /// Returns 0 when the upload completes, 1 when it was stopped before every part was sent,
        /// and -1 on any error. The bucket is a parameter here, not taken from the configuration.
        /// </summary>
        public int MultiPartUploadFile(string bucketName, string key, string localFileName, DateTime remoteTime)
        {
            System.IO.FileStream fs = null;
            try
            {
                lock (this)
                {
                    uploadFlag = true;
                }
                var client = GetClientByRemoteTime(remoteTime);

                string uploadId = ""; //上传请求ID

                //查询请求ID
                ListMultipartUploadsRequest request = new ListMultipartUploadsRequest(bucketName);
                // An unfinished upload already registered for the same key is resumed with its
                // upload ID instead of starting a new one.
                MultipartUploadListing result = client.ListMultipartUploads(request);
                bool hasSpin = false;
                foreach (var upload in result.MultipartUploads)
                {
                    if (upload.Key == key)
                    {
                        hasSpin = true;
                        uploadId = upload.UploadId;
                        break;
                    }
                }

                if (!hasSpin)
                {
                    //初始化分片上传请求
                    var initRequest = new InitiateMultipartUploadRequest(bucketName, key);
                    var initResult = client.InitiateMultipartUpload(initRequest);
                    uploadId = initResult?.UploadId;
                }
                //获取文件大小
                System.IO.FileInfo finfo = new System.IO.FileInfo(localFileName);

                long contentLength = finfo.Length;    //需要上传文件的总长度
                // Rounds up: a 600000-byte file gives 600000 / 262144 = 2 with remainder 75712, so
                // partCount becomes 3.
                long partCount = contentLength / partSize; //需要分割的分片个数
                if (contentLength % partSize != 0)
                {
                    partCount++;
                }

                int beginIndex = 0;  //该参数的含义是上次分配到第几块

                //如果上次没有传完整
                if (hasSpin)
                {
                    ListPartsRequest listPartsRequest = new ListPartsRequest(bucketName, key, uploadId);
                    var listPartResult = client.ListParts(listPartsRequest);
                    // Parts already on the server are kept so the completion request below
                    // includes them as well as the new ones.
                    beginIndex = listPartResult.NextPartNumberMarker;//下次分配是第几块，也就是说前beginIndex块已经上传了
                    foreach (var part in listPartResult.Parts)
                    {
                        partETags.Add(part.PartETag); //保存已经上传的块
                    }
                }

                fs = System.IO.File.Open(localFileName, System.IO.FileMode.Open);

                // Part index i is sent as part number i + 1; the flag is checked before each part,
                // so a stop takes effect between parts and not during one.
                for (long i = beginIndex; i < partCount && uploadFlag; i++)
                {
                    long skipBytes = partSize * i; //设置上线文件从那个位置开始传
                    fs.Seek(skipBytes, System.IO.SeekOrigin.Begin);
                    // Only the last part is shorter: in the 600000-byte example, index 2 starts at
                    // 524288 and sends 75712 bytes.
                    long size = (partSize < contentLength - skipBytes) ? partSize : (contentLength - skipBytes);  //设置文件流读取字节大小
                    //创建UploadPartRequest，上传分片
                    UploadPartRequest uploadPartRequest = new UploadPartRequest(bucketName, key, uploadId)
                    {
                        InputStream = fs,
                        PartSize = size,
                        PartNumber = (int)i + 1    //分片号，最大值是10000，not 0
                    };
                    UploadPartResult uploadPartResult = client.UploadPart(uploadPartRequest);
                    partETags.Add(uploadPartResult.PartETag);
                    beginIndex++;
                }
                fs.Close();
                fs.Dispose();
                // beginIndex counts the parts that are done, so a value below partCount means the
                // loop ended early.
                if ((beginIndex) != partCount)
                {
                    //被停止则直接返回
                    if (uploadFlag == false)
                    {
                        // A stopped upload is not aborted, so a later call with the same key finds
                        // it and resumes it.
                        return 1;
                    }
                    //失败就中断任务
                    /// 调用Abort取消文件的分片上传
                    AbortMultipartUploadRequest abortMPURequest = new AbortMultipartUploadRequest(bucketName, key, uploadId);
                    // Any other shortfall aborts the upload on the server, and the thrown
                    // exception is turned into -1 below.
                    client.AbortMultipartUpload(abortMPURequest);
                    throw new Exception("分片上传文件出错");
                }
                // The completion request carries every collected ETag: first the resumed parts,
                // then the new ones in part order.
                var compeleteRequest = new CompleteMultipartUploadRequest(bucketName, key, uploadId);
                foreach (PartETag partETag in partETags)
                {
                    compeleteRequest.PartETags.Add(partETag);
                }
                client.CompleteMultipartUpload(compeleteRequest);
                return 0;

            }
            catch (OssException)
            {
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                // Runs on every exit: empties the ETag list, closes the file and clears the
                // running flag, so IsMultiPartUploading reports false afterwards.
                partETags.Clear();
                fs?.Dispose();
                lock (this)
                {
                    uploadFlag = false;
                }
            }
        }

        /// <summary>
        /// Only asks for a stop; the running upload returns 1 once its current part has finished.
        /// </summary>
        public void StopMultiPartUploadFile()
        {
            if (uploadFlag)
            {
                lock (this)
                {
                    uploadFlag = false;
                }
            }
        }

        /// <summary>
        /// Reads the shared flag without taking the lock.
        /// </summary>
        public bool IsMultiPartUploading()
        {
            return uploadFlag;
        }
    }
}
