/*
 * Sends HTTP GET and POST calls through HttpWebRequest and turns their JSON replies into typed
 * objects, logging request and response text according to settings in DataServiceLogConfig.xml.
 * The GET methods catch every exception and return false, while all POST overloads pass their
 * arguments to PostHttpDataImp, which lets exceptions reach the caller. PostHttpDataImp serializes
 * the parameter twice: once through JsonHelper for the log text and once through
 * DataContractJsonSerializer for the body actually sent. With no extra headers it adds a _SIGN_
 * header computed from the body bytes; when headers are given, they are sent instead of that
 * signature.
 */
namespace BusinessModule.WebService
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Net;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using Common.Tools;
    using System.Collections.Generic;

    public class HttpWebService
    {
         /// <summary>
         /// Field initializers run before the constructor body, so these flags are read once per
         /// instance; only the exact text "1" turns logging on, and " 1" or "true" leave it off.
         /// </summary>
         private readonly bool recordReq = ConfigHelper.GetXmlConfig("DataServiceLogConfig.xml", "RecordRequest") == "1";

         private readonly bool recordRsp = ConfigHelper.GetXmlConfig("DataServiceLogConfig.xml", "RecordResponse") == "1";

         /// <summary>
         /// These lists stay null when the matching setting is blank or the constructor fails, and
         /// the lookup methods treat null as "no match".
         /// </summary>
         private List<string> alwaysRecordReqList;
         private List<string> alwaysRecordRspList;
         public bool TempRecordReq { get; set; }
         public bool TempRecordRsp { get; set; }

        public HttpWebService()
        {
            // Any exception is swallowed; for example, if GetXmlConfig returns null, Trim throws
            // and the affected list stays null. Entries come from a plain comma split with no
            // trimming, so "order, pay" yields " pay" with a leading space.
            try
            {
                string reqString = ConfigHelper.GetXmlConfig("DataServiceLogConfig.xml", "AlwaysRecordRequest");
                string rspString = ConfigHelper.GetXmlConfig("DataServiceLogConfig.xml", "AlwaysRecordResponse");

                if (!string.IsNullOrEmpty(reqString.Trim()))
                {
                    alwaysRecordReqList = new List<string>(reqString.Trim().Split(','));
                }
                if (!string.IsNullOrEmpty(rspString.Trim()))
                {
                    alwaysRecordRspList = new List<string>(rspString.Trim().Split(','));
                }
            }
            catch { }                                        
        }

        /// <summary>
        /// Matches by substring: with entries ["order","pay"], a URL ending in "/api/payment"
        /// matches through "pay". An empty entry, as from "a,,b", is contained in every string, so
        /// every URL then matches.
        /// </summary>
        private bool InAlwaysRecordReqList(string func)
        {
            if (string.IsNullOrWhiteSpace(func) || alwaysRecordReqList == null) { return false; }
            foreach (var item in alwaysRecordReqList)
            {
                if (func.Contains(item)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Only PostHttpDataImp consults this list; the GET methods log responses solely through
        /// recordRsp.
        /// </summary>
        private bool InAlwaysRecordRspList(string func)
        {
            if (string.IsNullOrWhiteSpace(func) || alwaysRecordRspList == null) { return false; }
            foreach (var item in alwaysRecordRspList)
            {
                if (func.Contains(item)) { return true; }
            }
            return false;
        }
        /// <summary>
        /// Timeout covers waiting for the response and ReadWriteTimeout covers reading the stream,
        /// both in milliseconds (15000 is 15 s). On any failure, including a non-success status,
        /// which GetResponse raises as WebException, result keeps its incoming value and false is
        /// returned.
        /// </summary>
        public bool GetHttpData<T>(string httpUrl, ref T result, int timeOut = 15000)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpUrl);
                request.Timeout = timeOut;
                request.ReadWriteTimeout = timeOut;
                request.Method = "GET";
                string responseParam;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    responseParam = reader.ReadToEnd();
                }
                if (this.recordRsp)
                {
                    DataServiceLog.GetLog().WriteLog(string.Format("GetHttpData Url:{0}, ResponseParam:{1}", httpUrl, responseParam));
                }

                var serialize = new DataContractJsonSerializer(typeof(T));
                // The reply text is re-encoded as UTF-16; the JSON reader detects the encoding
                // from the bytes, so the characters decoded by the StreamReader survive the round
                // trip.
                var ms = new MemoryStream(Encoding.Unicode.GetBytes(responseParam));

                result = (T)serialize.ReadObject(ms);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same flow as GetHttpData, with the caller's sign value sent in a "sign" request header.
        /// </summary>
        public bool GetHttpData2<T>(string httpUrl, string sign, ref T result, int timeOut = 15000)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpUrl);
                request.Timeout = timeOut;
                request.ReadWriteTimeout = timeOut;
                request.Method = "GET";
                request.Headers.Add("sign", sign);

                request.ContentType = "application/json;charset=UTF-8";

                string responseParam;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    responseParam = reader.ReadToEnd();
                }
                if (this.recordRsp)
                {
                    DataServiceLog.GetLog().WriteLog(string.Format("GetHttpData2 Url:{0}, ResponseParam:{1}", httpUrl, responseParam));
                }

                var serialize = new DataContractJsonSerializer(typeof(T));
                var ms = new MemoryStream(Encoding.Unicode.GetBytes(responseParam));
                result = (T)serialize.ReadObject(ms);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the raw reply text without deserializing it. Because result is assigned before
        /// logging, a failure while logging returns false with result already filled.
        /// </summary>
        public bool GetHttpData3(string httpUrl, string sign, ref string result, int timeOut = 15000)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpUrl);
                request.Timeout = timeOut;
                request.ReadWriteTimeout = timeOut;
                request.Method = "GET";
                request.Headers.Add("sign", sign);

                request.ContentType = "application/json;charset=UTF-8";

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (var strwr = new StreamReader(response.GetResponseStream()))
                {
                    result = strwr.ReadToEnd();
                }
                if (this.recordRsp)
                {
                    // The log tag reads "GetHttpData2", so entries from this method and
                    // GetHttpData2 look the same in the log.
                    DataServiceLog.GetLog().WriteLog(string.Format("GetHttpData2 Url:{0}, ResponseParam:{1}", httpUrl, result));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A null or empty contentType falls back to JSON, and a null headerDic selects body
        /// signing. jsonDealType 1 deserializes through JsonHelper.NewtonsoftDeserialize, and any
        /// other value uses DataContractJsonSerializer.
        /// </summary>
        private void PostHttpDataImp<T1, T2>(string httpUrl,
                                             T1 param,
                                             ref T2 result,
                                             Dictionary<string, string> headerDic,
                                             string contentType,
                                             uint jsonDealType,
                                             int timeOut)
        {
            try
            {           
                string requestParam = "";
                // requestParam is used only for the log; the bytes sent are produced separately
                // below, so the logged text can differ in form from the body on the wire.
                JsonHelper.SaveObjectToString(param, ref requestParam);

                // TempRecordReq works as a one-shot switch: it is cleared whenever this branch
                // logs, even when recordReq or the always-record list triggered the log.
                if (this.recordReq || (this.TempRecordReq) || this.InAlwaysRecordReqList(httpUrl))
                {
                    this.TempRecordReq = false;
                    DataServiceLog.GetLog().WriteLog(string.Format("PostHttpDataImp Url:{0}, RequestParam:{1}", httpUrl, requestParam));
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpUrl);
                request.Timeout = timeOut;
                request.ReadWriteTimeout = timeOut;
                request.Method = "POST";

                if (string.IsNullOrEmpty(contentType))
                {
                    request.ContentType = "application/json;charset=UTF-8";
                }
                else
                {
                    request.ContentType = contentType;
                }

                // Asking for gzip is paired with the ContentEncoding check after the response,
                // which decompresses the body when the server complies.
                request.Headers.Add("Accept-Encoding", "gzip");


                // With a null param, no body, ContentLength, custom headers or _SIGN_ header are
                // sent; the request goes out as a bodyless POST.
                if (param != null)
                {
                    var serialize = new DataContractJsonSerializer(typeof(T1));

                    var ms = new MemoryStream();
                    serialize.WriteObject(ms, param);

                    // Custom headers and the _SIGN_ signature exclude each other: a non-empty
                    // dictionary suppresses signing, and entries with an empty key are skipped.
                    if(headerDic != null && headerDic.Count > 0)
                    {
                        foreach (var item in headerDic)
                        {
                            if (!string.IsNullOrEmpty(item.Key))
                            {
                                request.Headers.Add(item.Key, item.Value);
                            }
                        }
                    }
                    else
                    {
                        // GetBuffer can return an array longer than the data, so exactly ms.Length
                        // bytes are copied; a 40-byte body in a 256-byte buffer yields a 40-byte
                        // array to hash.
                        var bytepost = new Byte[ms.Length];
                        for (int i = 0; i < ms.Length; i++)
                        {
                            bytepost[i] = ms.GetBuffer()[i];
                        }
                        var md5Param = EncryptHelper.Compute(bytepost);
                        request.Headers.Add("_SIGN_", md5Param);
                    }

                    // HttpWebRequest needs ContentLength set before GetRequestStream is opened,
                    // and the same ms.Length bounds the write so buffer slack is not sent.
                    request.ContentLength = ms.Length;
                    var requestStream = request.GetRequestStream();
                    requestStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
                    requestStream.Close();
                    ms.Close();
                }

                string responseParam = "";

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                ////处理gzip response
                if (response.ContentEncoding.ToLower().Contains("gzip"))
                {
                    StreamReader reader = new StreamReader(new GZipStream(response.GetResponseStream(), CompressionMode.Decompress));
                    responseParam = reader.ReadToEnd();
                    reader.Close();
                }
                else
                {
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    responseParam = reader.ReadToEnd();
                    reader.Close();
                }


                if (this.recordRsp || this.InAlwaysRecordRspList(httpUrl))
                {
                    DataServiceLog.GetLog().WriteLog(string.Format("PostHttpDataImp Url:{0}, ResponseParam:{1}", httpUrl, responseParam));
                }

                if (jsonDealType == 1)
                {
                    result = JsonHelper.NewtonsoftDeserialize<T2>(responseParam);
                }
                else
                {
                    var serialize = new DataContractJsonSerializer(typeof(T2));
                    var ms = new MemoryStream(Encoding.Unicode.GetBytes(responseParam));
                    result = (T2)serialize.ReadObject(ms);
                    ms.Close();
                }                
            }
            catch (Exception e)
            {
                // Rethrows, so unlike the GET methods, POST callers must handle network, HTTP
                // status and deserialization errors themselves.
                throw e;              
            }

        }

        /// <summary>
        /// Sends JSON with the _SIGN_ header and deserializes the reply with
        /// DataContractJsonSerializer.
        /// </summary>
        public void PostHttpData<T1, T2>(string httpUrl, T1 param, ref T2 result, int timeOut = 15000)
        {
            PostHttpDataImp(httpUrl, param, ref result, null, null, 0, timeOut);
        }

        /// <summary>
        /// Declares the body as text/html while still sending JSON; the reply is read with
        /// DataContractJsonSerializer.
        /// </summary>
        public void PostHttpData2<T1, T2>(string httpUrl, T1 param, ref T2 result, int timeOut = 15000)
        {
            PostHttpDataImp(httpUrl, param, ref result, null, "text/html;charset=UTF-8", 0, timeOut); 
        }

        /// <summary>
        /// Same as the overload above, but the caller picks the deserializer: 1 for Newtonsoft,
        /// anything else for DataContractJsonSerializer.
        /// </summary>
        public void PostHttpData2<T1, T2>(string httpUrl, T1 param, ref T2 result, uint jsonDealType, int timeOut = 15000)
        {
            PostHttpDataImp(httpUrl, param, ref result, null, "text/html;charset=UTF-8", jsonDealType, timeOut);
        }

        /// <summary>
        /// Passing a non-empty headerDic sends those headers in place of the _SIGN_ signature; a
        /// null or empty one falls back to signing.
        /// </summary>
        public void PostHttpData<T1, T2>(string httpUrl, T1 param, Dictionary<string, string> headerDic, ref T2 result, int timeOut = 15000)
        {           
            PostHttpDataImp(httpUrl, param, ref result, headerDic, null, 0, timeOut);
        }
    }
}
