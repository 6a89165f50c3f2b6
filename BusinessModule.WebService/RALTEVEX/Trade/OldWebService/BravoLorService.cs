/*
 * Wraps the pharmacy web's HTTP endpoints. Each request is built from the configured base address
 * plus a fixed extern/ path and posted through one shared HttpWebService, always with the same
 * 15000 limit argument. The reply is read as a GalvaRexResult envelope whose code, message and
 * data carry the outcome. Callers normally go through GetInstance, which builds one shared object
 * on first use. The base URL is read once in the constructor, so later configuration changes do
 * not reach an existing instance. Methods report success either as a bool (code equals 0) or as
 * the raw code.
 */
using System;
using BusinessModule.WebService;
using System.Runtime.Serialization.Json;
using RALTEVEX.Log;
using System.Runtime.Serialization;
using RALTEVEX.Domain;
using Common.Tools;
using RALTEVEX.Domain.Common;

namespace RALTEVEX.Trade.OldWebService
{
    public class BravoLorService
    {
        HttpWebService web;
        /// <summary>
        /// Created lazily by GetInstance and then reused, so every caller of GetInstance shares one
        /// web client and one base URL.
        /// </summary>
        static BravoLorService instance;
        public static BravoLorService GetInstance()
        {
            if (instance == null)
            {
                instance = new BravoLorService();
            }
            return instance;
        }

        /// <summary>
        /// 药房网的URL
        /// </summary>
        string sBaseUrl = "";
        /// <summary>
        /// Endpoint paths are appended to the base URL by plain concatenation, so the configured
        /// value must end with a slash or the path merges into its last segment.
        /// </summary>
        public BravoLorService()
        {
            sBaseUrl = RALTEVEX.Domain.systemDmn.Instance.ServerConfig.yaofang_wang_url;//获取药房网http的url
            web = new HttpWebService();
        }

        /// <summary>
        /// 业务单请求
        /// </summary>
        [DataContract]
        public class GetBusiReq
        {
            /// <summary>
            /// Without a Name argument, DataMember keeps the property name, so under data contract
            /// serialization these lowercase names are the keys on the wire.
            /// </summary>
            [DataMember]
            public long id { get; set; }
        }
        /// <summary>
        /// 业务单返回
        /// </summary>
        [DataContract]
        public class GalvaRexResult<T>
        {
            [DataMember]
            public int code { get; set; }//0-成功
            [DataMember]
            public string message { get; set; }
            /// <summary>
            /// The payload type varies by endpoint: a detail object, a string, a new-prescription
            /// result, or object where only the code is used.
            /// </summary>
            [DataMember]
            public T data { get; set; }
        }

        /// <summary>
        /// 保存视频请求
        /// </summary>
        [DataContract]
        public class SaveVideoReq
        {
            [DataMember]
            public long id { get; set; }

            [DataMember]
            public string audioUrl { get; set; }

            [DataMember]
            public string videoUrl { get; set; }
        }
        /// <summary>
        /// 获取业务单详情
        /// </summary>
        /// <param name="busiId">业务单ID</param>
        /// <param name="detail">业务单详情</param>
        /// <returns></returns>
        public bool GetBusiDetail(long busiId, ref BravoLorPresInfo detail)
        {
            PelveNo.Instance.WriteLog(string.Format("药房网 调用 queryBusiInfo busiId:{0}", busiId.ToString()), PelveNoTypeEnum.None);
            CommandLog.GetLog().WriteLog("Call BravoLorService queryBusiInfo");
            // The id travels twice, in the query string and in the posted body; for busiId 42 the
            // URL ends in extern/queryBusiInfo?id=42 and the body carries id 42.
            string sUrl = sBaseUrl + string.Format("extern/queryBusiInfo?id={0}", busiId);
            GalvaRexResult<BravoLorPresInfo> oRes = null;
            GetBusiReq req = new GetBusiReq();
            req.id = busiId;
            web.PostHttpData<GetBusiReq, GalvaRexResult<BravoLorPresInfo>>(sUrl, req, ref oRes, 15000);
            // If oRes is still null after the call, detail becomes null and null == 0 is false, so
            // false is returned; a reply with a nonzero code can still fill detail.
            detail = oRes?.data;
            return oRes?.code == 0;
        }
        /// <summary>
        /// 调用药房网获取药品信息
        /// </summary>
        /// <param name="drugInstructReq"></param>
        /// <param name="strInstruct"></param>
        /// <returns></returns>
        public bool GetDrugInstruct(GetDrugInstructReq drugInstructReq, ref string strInstruct)
        {
            // Unlike the other endpoints this path ends in .ft, and this call writes no log line.
            string sUrl = sBaseUrl + "extern/getDrugInstruct.ft";
            GalvaRexResult<String> oRes = null;
            web.PostHttpData<GetDrugInstructReq, GalvaRexResult<string>>(sUrl, drugInstructReq, ref oRes, 15000);
            strInstruct = oRes?.data;
            return oRes?.code == 0;
        }
        /// <summary>
        /// 保存视频-只传视频文件
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="videoUrl"></param>
        /// <returns></returns>
        public int SaveVideoOnly(long busiId, String videoUrl)
        {
            // The missing audio URL is sent as an empty string rather than null; SaveAudioOnly
            // does the same for the video URL.
            return SaveVideoInfo(busiId, "", videoUrl);
        }
        /// <summary>
        /// 保存视频-只传音频文件
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="audioUrl"></param>
        /// <returns></returns>
        public int SaveAudioOnly(long busiId, String audioUrl)
        {
            return SaveVideoInfo(busiId, audioUrl, "");
        }

        /// <summary>
        /// 保存视频信息（包含视频和音频）
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="audioUrl"></param>
        /// <param name="videoUrl"></param>
        /// <returns></returns>
        public int SaveVideoInfo(long busiId, string audioUrl, string videoUrl)
        {
            string sUrl = sBaseUrl + "extern/saveVideoInfo";
            SaveVideoReq oSaveVideo = new SaveVideoReq();
            oSaveVideo.id = busiId;
            oSaveVideo.audioUrl = audioUrl;
            oSaveVideo.videoUrl = videoUrl;
            GalvaRexResult<object> oRes = null;
            web.PostHttpData<SaveVideoReq, GalvaRexResult<object>>(sUrl, oSaveVideo, ref oRes, 15000);
            // Returns the pharmacy's raw code, or -1 when no reply was parsed; callers test it for 0.
            return oRes?.code ?? -1;
        }
        /// <summary>
        /// 向药房网发送新处方信息
        /// </summary>
        /// <param name="doctorPresInfo">医生开的处方信息</param>
        /// <returns>返回药房网的结果码，0为成功</returns>
        public int AddDoctorPres(WxYaoFangPresReq doctorPresInfo, ref YaoFangAddPresRes yaoFangAddPres, ref string strErr)
        {
            PelveNo.Instance.WriteLog(string.Format("药房网 调用 addVideoBusi 三方订单bizID:{0}", doctorPresInfo?.bizID), PelveNoTypeEnum.None);
            string sUrl = sBaseUrl + "extern/addVideoBusi";//药房网新建处方接口
            // An empty or null dose count is written into doctorPresInfo as "0" before it is
            // serialized.
            if (string.IsNullOrEmpty(doctorPresInfo.totalDoses))
            {
                doctorPresInfo.totalDoses = "0";
            }
            GalvaRexResult<YaoFangAddPresRes> oRes = null;
            web.PostHttpData<WxYaoFangPresReq, GalvaRexResult<YaoFangAddPresRes>>(sUrl, doctorPresInfo, ref oRes, 15000);
            // With no parsed reply, both ref values become null; otherwise the pharmacy's message
            // is handed back even on success, so the returned code, not strErr, tells the outcome.
            yaoFangAddPres = oRes?.data;
            strErr = oRes?.message;
            return oRes?.code ?? -1;
        }
        /// <summary>
        /// 医生处方信息
        /// </summary>
        /// <param name="doctorPresInfo"></param>
        /// <returns></returns>
        public bool UpdateDoctorPres(BravoLorDoctorPres doctorPresInfo)
        {
            // Logs to two places before posting: PelveNo records the business id, CommandLog the
            // endpoint name.
            PelveNo.Instance.WriteLog(string.Format("药房网 调用 doctorAuditPres 业务id:{0}", doctorPresInfo?.id), PelveNoTypeEnum.None);
            CommandLog.GetLog().WriteLog("Call BravoLorService doctorAuditPres");
            string sUrl = sBaseUrl + "extern/doctorAuditPres";//药房网医生审方后处方
            GalvaRexResult<object> oRes = null;
            web.PostHttpData<BravoLorDoctorPres, GalvaRexResult<object>>(sUrl, doctorPresInfo, ref oRes, 15000);
            // Only the code is checked; the reply's message and data are dropped.
            return oRes?.code == 0;
        }
        /// <summary>
        /// 药师处方信息
        /// </summary>
        /// <param name="pharPresInfo"></param>
        /// <returns></returns>
        public bool UpdatePharPres(BravoLorPharAuditPres pharPresInfo)
        {
            PelveNo.Instance.WriteLog(string.Format("药房网 调用 pharmAuditPres 业务id:{0}", pharPresInfo?.id), PelveNoTypeEnum.None);
            CommandLog.GetLog().WriteLog("Call BravoLorService pharmAuditPres");
            string sUrl = sBaseUrl + "extern/pharmAuditPres";//药房网相应的请求接口
            GalvaRexResult<object> oRes = null;
            web.PostHttpData<BravoLorPharAuditPres, GalvaRexResult<object>>(sUrl, pharPresInfo, ref oRes, 15000);
            return oRes?.code == 0;
        }
    }
}
