/*
 * Small HTTP helper that sends GET or POST requests with HttpWebRequest and maps JSON to typed
 * objects with DataContractJsonSerializer. Request bodies are serialized from the parameter type,
 * and response text is read in full and then deserialized into the result type. GetHttpData
 * reports failure through its return value. Both POST variants instead wrap any error in a new
 * exception.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Threading;

using System.Runtime.Serialization.Json;

namespace FingerCollect
{
    public class HttpWebService
    {
        /// <summary>
        /// Fetches the URL with a timeout given in milliseconds (15000 by default). It returns true
        /// after result has been replaced with the parsed response body.
        /// </summary>
        public bool GetHttpData<T>(string httpUrl, ref T result, int timeOut = 15000)
        {
            try
            {
                var request = (HttpWebRequest)HttpWebRequest.Create(httpUrl);
                request.Timeout = timeOut;
                request.Method = "GET";

                string resultString;
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    resultString = reader.ReadToEnd();
                }
                DataContractJsonSerializer resultSerializer = new DataContractJsonSerializer(typeof(T));
                // The response text is re-encoded as UTF-16 bytes so the serializer can parse it
                // from a stream.
                MemoryStream resultMS = new MemoryStream(Encoding.Unicode.GetBytes(resultString));
                result = (T)resultSerializer.ReadObject(resultMS);

                return true;
            }
            catch (Exception)
            {

                // Any network, HTTP status or parse error gives false, and result keeps the value
                // the caller passed in.
                return false;
            }
        }

        /// <summary>
        /// POST with a JSON body; a null param sends a request with no body. The parsed response is
        /// returned through result.
        /// </summary>
        public void PostHttpData<T1, T2>(string httpUrl, T1 param, ref T2 result, int timeOut = 15000)
        {
            try
            {
                //调用Json（字符串）数据
                var request = (HttpWebRequest)HttpWebRequest.Create(httpUrl);
                request.Timeout = timeOut;
                request.Method = "POST";
                request.ContentType = "application/json;charset=UTF-8";
                if (param != null)
                {

                    DataContractJsonSerializer paramSerializer = new DataContractJsonSerializer(typeof(T1));
                    // The parameter is serialized into memory first so that ContentLength can be
                    // set before the request stream is opened.
                    MemoryStream paramMs = new MemoryStream(); paramSerializer.WriteObject(paramMs, param);
                    request.ContentLength = paramMs.Length;
                    Stream requestStream = request.GetRequestStream();
                    // GetBuffer can be longer than the written data, so only paramMs.Length bytes
                    // are sent.
                    requestStream.Write(paramMs.GetBuffer(), 0, (int)paramMs.Length); requestStream.Close();
                    paramMs.Close();
                }
                //接收Json（字符串）数据

                var response = (HttpWebResponse)request.GetResponse(); StreamReader sr = new StreamReader(response.GetResponseStream());
                String resultString = sr.ReadToEnd();
                sr.Close();
                DataContractJsonSerializer resultSerializer = new DataContractJsonSerializer(typeof(T2)); 
                MemoryStream resultMS = new MemoryStream(Encoding.Unicode.GetBytes(resultString)); result = (T2)resultSerializer.ReadObject(resultMS); 
                resultMS.Close(); 
            }
            catch (Exception e)
            {
           
                // Every failure, whether from the network, the server or parsing, comes back as a
                // single exception type, with the original kept as InnerException.
                throw new Exception("调用Json公共方法失败", e);
               

            }
        }

        /// <summary>
        /// Same as PostHttpData except that the request is sent with a text/html content type; the
        /// body is still serialized JSON.
        /// </summary>
        public void PostHttpData2<T1, T2>(string httpUrl, T1 param, ref T2 result, int timeOut = 15000)
        {
            try
            {
                //调用Json（字符串）数据
                var request = (HttpWebRequest)HttpWebRequest.Create(httpUrl);
                request.Timeout = timeOut;
                request.Method = "POST";
                request.ContentType = "text/html;charset=UTF-8";
                if (param != null)
                {

                    DataContractJsonSerializer paramSerializer = new DataContractJsonSerializer(typeof(T1));
                    MemoryStream paramMs = new MemoryStream(); paramSerializer.WriteObject(paramMs, param);
                    request.ContentLength = paramMs.Length;
                    Stream requestStream = request.GetRequestStream();
                    requestStream.Write(paramMs.GetBuffer(), 0, (int)paramMs.Length); requestStream.Close();
                    paramMs.Close();
                }
                //接收Json（字符串）数据

                var response = (HttpWebResponse)request.GetResponse(); StreamReader sr = new StreamReader(response.GetResponseStream());
                String resultString = sr.ReadToEnd();
                sr.Close();
                DataContractJsonSerializer resultSerializer = new DataContractJsonSerializer(typeof(T2)); 
                MemoryStream resultMS = new MemoryStream(Encoding.Unicode.GetBytes(resultString)); result = (T2)resultSerializer.ReadObject(resultMS); 
                resultMS.Close(); 
            }
            catch (Exception e)
            {
           
                throw new Exception("调用Json公共方法失败", e);
               

            }
        }
    }

    
}
