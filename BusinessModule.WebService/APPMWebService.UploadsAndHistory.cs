/*
 * Calls the APPM pharmacy service over HTTP to look up drug stock, upload drug recommendations,
 * attach picture, audio and video file ids, query history and business details, and send
 * evaluations, replies and advice. Each method logs the call, re-reads the AppmUrl key of
 * NetConfig.xml into the shared sBaseUrl field and appends an endpoint name. It then fills a
 * parameter object, usually stamped with the instance's tokenId, posts it through the shared web
 * helper with a 15000 timeout, and returns the response's resultCode as an int. Query methods also
 * hand the payload back through a ref argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using Common.Tools;
using RALTEVEX.Tools;
using RALTEVEX.Log;
using RALTEVEX.Domain.Business;

namespace BusinessModule.WebService
{
    public partial class APPMWebService
    {
        /// <summary>
        /// 获取第三方药店商品库存
        /// </summary>
        public int QueryDrugInfoForThird(long chainId, long storeId, int saleFlag, List<long> drugSellIds, ref List<DBDrugInfo> drugs)
        {
            // Any exception raised in this block reaches the caller as one new Exception whose
            // message starts with the stock-query failure prefix, followed by the original
            // message, and which keeps the original as InnerException.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm QueryDrugInfoForThird");
                // The base URL is read from the config file on each call rather than once. It is
                // stored in the shared sBaseUrl field, so every other method in the class also
                // sees the value written here.
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!queryDrugInfoForThird";
                DrugInfoForThirdParam param = new DrugInfoForThirdParam();
                param.storeId = storeId;
                param.saleFlag = saleFlag;
                param.chainId = chainId;
                // drugQueryType comes from the StoreDmn singleton, not from the arguments, so the
                // query mode follows the store settings at the moment of the call.
                param.drugQueryType = StoreDmn.Instance.DrugQueryType;
                param.tokenId = tokenId;
                // The caller's list of drug sell ids goes into the request as given. No empty or
                // null check is made here.
                param.drugs = drugSellIds;

                Result<List<DBDrugInfo>> Response = null;
                // Response is filled through the ref argument, and 15000 is the timeout value
                // handed to the helper.
                web.PostHttpData(url, param, ref Response, 15000);

                // The ref drugs argument is overwritten with the payload whatever the result code
                // is, so callers should check the returned code before using the list.
                drugs = Response.resultObject;
                // The service's resultCode is returned as an int without interpretation. A
                // non-numeric code makes Convert.ToInt32 throw, and the catch then wraps that
                // exception.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("获取第三方药店库存失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取是否是医生直接登录
        /// </summary>
        public int GetDoctorLoginType(String account, ref int type)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetDoctorLoginType");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!getDoctorLoginType";
                // This request carries only the account. Unlike most methods here, no tokenId is
                // attached.
                LoginParam param = new LoginParam();
                param.account = account;
                Result<Object> Response = null;
                // This call goes through PostHttpData2 instead of PostHttpData, and the value is
                // read from result rather than resultObject.
                web.PostHttpData2(url, param, ref Response, 15000);

                // When there is no result, type keeps whatever value the caller passed in, so
                // callers should seed it with a sensible default.
                if (Response != null && Response.result != null)
                {
                    // The loosely typed result is converted with Convert.ToInt32. For example, a
                    // deserialized 1 or "1" sets type to 1.
                    type = Convert.ToInt32(Response.result);
                }
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                // The exception is rethrown without an added message prefix, unlike the other
                // methods in this class, so callers see the raw error.
                throw ex;
            }
        }

        /// <summary>
        /// 上传推荐药品
        /// </summary>
        public int UploadRecommandInfo(UploadRecommandParam request)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadRecommandInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!uploadRecommandInfo.ft";
                // The URL is built and sBaseUrl updated before this check, so even a rejected call
                // changes the shared field. A null request returns -9 without posting.
                if (request == null)
                {
                    return -9;
                }
                // tokenId is written into the caller's own request object, and the caller can see
                // that change after the method returns.
                request.tokenId = tokenId;
                Result<Object> Response = null;
                web.PostHttpData(url, request, ref Response, 15000);
                // Any code other than "0" becomes an exception carrying the server's msg. The
                // catch below wraps it again, so this method either returns 0 (from "0") or
                // throws.
                if (Response.resultCode != "0")
                {
                    throw new Exception(Response.msg);
                }
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                // Example: a server msg of "x" reaches the caller as the submit-failure prefix
                // followed by "x". The inner exception is the one raised from the non-zero code.
                throw new Exception("提交推荐药品失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 分级用药-上传v_new
        /// </summary>
        public int UploadRecommandInfoNew(UploadRecommandParam request)
        {
            try
            {
                // The log text is the same as UploadRecommandInfo's, so log lines don't tell the
                // two apart. Only the endpoint name differs.
                CommandLog.GetLog().WriteLog("Call Appm UploadRecommandInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!uploadRecommandInfoNew.ft";
                if (request == null)
                {
                    return -9;
                }
                // As in UploadRecommandInfo, the token is stamped onto the caller's request
                // object.
                request.tokenId = tokenId;
                Result<Object> Response = null;
                web.PostHttpData(url, request, ref Response, 15000);
                // The same rule as UploadRecommandInfo applies: only "0" returns normally, and
                // anything else throws with the server msg.
                if (Response.resultCode != "0")
                {
                    throw new Exception(Response.msg);
                }
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                // This wrapper message doesn't include ex.Message, so the server's msg can only be
                // read from InnerException.
                throw new Exception("提交推荐药品失败", ex);
            }
        }

        /// <summary>
        /// Posts a recommendation to the pcAddRcmdDrugSafe3 endpoint. Unlike UploadRecommandInfo,
        /// it returns non-zero result codes to the caller instead of throwing.
        /// </summary>
        public int PcUploadRecommandInfoSafe(UploadRecommandParam request)
        {
            try
            {
                if (request != null)
                {
                    // Logs busiId, syptmFlag and the drug count through PelveNo before the null
                    // check below. Reading request.drugs.Count needs drugs to be non-null;
                    // otherwise the resulting exception is wrapped by the catch.
                    PelveNo.Instance.WriteLog(String.Format("phar!pcAddRcmdDrugSafe3  busiId={0}; 诊断syptmFlag ={1}; details.count:{2}", request.busiId, request.syptmFlag, request.drugs.Count), PelveNoTypeEnum.None);
                }
                
                CommandLog.GetLog().WriteLog("Call Appm PcUploadRecommandInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!pcAddRcmdDrugSafe3";
                // A null request gives -9, the same code the other upload methods use. The URL has
                // already been written to sBaseUrl by this point.
                if (request == null)
                {
                    return -9;
                }
                request.tokenId = tokenId;

                // A null remark is replaced by an empty string before posting, so the service
                // receives "" instead of null. The change stays on the caller's object.
                if (request.remark == null)
                {
                    request.remark = "";
                }
                Result<Object> Response = null;
                web.PostHttpData(url, request, ref Response, 15000);
                // Non-zero codes are returned to the caller as they are, not turned into
                // exceptions.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("提交推荐药品失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// Follows the same flow as PcUploadRecommandInfoSafe for the DTP request type, posting to
        /// pcAddRcmdDrugByDTP. It has no PelveNo log and no remark normalization.
        /// </summary>
        public int PcUploadRecommandInfo_DTP(UploadRecommandParam_DTP request)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm PcUploadRecommandInfo_DTP");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!pcAddRcmdDrugByDTP";
                if (request == null)
                {
                    // -9 signals a null request, and nothing is sent.
                    return -9;
                }
                request.tokenId = tokenId;
                Result<Object> Response = null;
                web.PostHttpData(url, request, ref Response, 15000);
                // Any result code, including a non-zero one, is returned without throwing.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("提交推荐药品失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        public int UploadPicturePath(Int64 busiId, List<String> pics)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadPicturePath");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!uploadPicturePah.ft";

                // The token, busiId and the caller's list of picture paths are sent together. The
                // list is not checked here, so a null or empty list is passed on as given.
                PictureParam param = new PictureParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.list = pics;

                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // The method returns the code without checking it, so a failed upload that the
                // service reports is seen only through a non-zero return value.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                // This wrapper message doesn't include ex.Message, so the underlying detail is
                // only in InnerException.
                throw new Exception("调用上传图片接口失败", ex);
            }
        }

        /// <summary>
        /// Web调用上传图片
        /// </summary>
        public int PcUploadPicturePath(Int64 busiId, List<String> pics)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm PcUploadPicturePath");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // Sends the same request shape as UploadPicturePath to the pc-prefixed endpoint.
                // This wrapper does include ex.Message.
                String url = sBaseUrl + "phar!pcUploadPicturePah.ft";
                PictureParam param = new PictureParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.list = pics;
                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传图片接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传音频fileid
        /// </summary>
        public int UploadAudioPath(Int64 busiId, String audioId)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadAudioPath");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!uploadAudioPah.ft";

                // AVParam is shared by the audio and video uploads. Here fileId holds the audio
                // id, and type is left at whatever AVParam sets by default.
                AVParam param = new AVParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.fileId = audioId;

                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);
                // The result code is returned unchecked, as in the other file-id uploads.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                // Failures carry the audio-upload prefix followed by the original message.
                throw new Exception("调用上传音频接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// web端上传音频
        /// </summary>
        /// <param name="type">1.下载 2：上传</param>
        public int PcUploadAudioPath(Int64 busiId, String audioId, Int32 type)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm PcUploadAudioPath");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!pcUploadAudioPah.ft";
                // Builds the same AVParam as UploadAudioPath, but also fills type and posts to the
                // pc-prefixed endpoint.
                AVParam param = new AVParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.fileId = audioId;
                // type is forwarded without validation, so values other than the two in the doc
                // comment reach the service as given.
                param.type = type;

                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传PC音频接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// web端上传音频
        /// </summary>
        /// <param name="type">1.下载 2：上传</param>
        public int PcUploadAudioPahSafe(Int64 busiId, String audioId, Int32 type)
        {
            try
            {
                // The log text is the same as PcUploadAudioPath's. Only the endpoint, which has no
                // .ft suffix, separates the two.
                CommandLog.GetLog().WriteLog("Call Appm PcUploadAudioPath");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!pcUploadAudioPahSafe";
                AVParam param = new AVParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.fileId = audioId;
                // The request matches PcUploadAudioPath field for field.
                param.type = type;

                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传PC音频接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传视频fileid
        /// </summary>
        public int UploadVideoPath(Int64 busiId, String videoId)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadVideoPath");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!uploadVedioPah.ft";

                // fileId carries the video id here, and type is left unset, mirroring
                // UploadAudioPath.
                AVParam param = new AVParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.fileId = videoId;
                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传音频接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传视频 fileid
        /// </summary>
        public int PcUploadVideoPath(Int64 busiId, String videoId, Int32 type)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm PcUploadVideoPath");

                // The base URL is refreshed into sBaseUrl before the pc video endpoint name is
                // appended.
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!pcUploadVideoPah.ft";

                AVParam param = new AVParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.fileId = videoId;
                // type is passed through unchecked, as in the audio variants.
                param.type = type;

                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传PC音频接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// PC上传视频
        /// </summary>
        public int PcUploadVideoPathSafe(Int64 busiId, String videoId, Int32 type)
        {
            try
            {
                // The log text is the same as PcUploadVideoPath's. This variant differs only by
                // posting to the Safe endpoint, which has no .ft suffix.
                CommandLog.GetLog().WriteLog("Call Appm PcUploadVideoPath");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!pcUploadVideoPahSafe";
                AVParam param = new AVParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.fileId = videoId;
                // The request is filled exactly as in PcUploadVideoPath.
                param.type = type;

                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传PC音频接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取历史业务
        /// </summary>
        public int GetHistoryBusiness(String startTime, String endTime, int type, int page, int rows, ref HistoryBusinessList list)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetHistoryBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!getHistoryBusiness.ft";

                // startTime and endTime are sent as strings without parsing, so their format must
                // match what the service expects. type is mapped to busiType, and page and rows
                // are forwarded for paging.
                HistoryBusiParam param = new HistoryBusiParam();
                param.tokenId = tokenId;
                param.startTime = startTime;
                param.endTime = endTime;
                param.busiType = type;
                param.page = page;
                param.rows = rows;

                Result<HistoryBusinessList> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // list is overwritten with the payload whatever the result code is, so callers
                // should check the return value first.
                list = Response.resultObject;
                // The code is returned unchecked. A non-numeric code throws inside the try and is
                // wrapped.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取历史业务接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        ///分级获取历史业务
        /// </summary>
        public int GetHistoryBusinessSafe(String startTime, String endTime, int type, int page, int rows, ref HistoryBusinessList list)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetHistoryBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // Sends the same request as GetHistoryBusiness to the Safe endpoint, which has no
                // .ft suffix. The log text is the same, so logs don't separate the two.
                String url = sBaseUrl + "phar!getHistoryBusinessSafe";
                HistoryBusiParam param = new HistoryBusiParam();
                param.tokenId = tokenId;
                param.startTime = startTime;
                param.endTime = endTime;
                param.busiType = type;
                param.page = page;
                param.rows = rows;

                Result<HistoryBusinessList> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // As in the non-Safe query, the ref list takes the payload regardless of the code.
                list = Response.resultObject;
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取历史业务接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取历史处方审核
        /// </summary>
        public int GetAuditPreses(String startTime, String endTime, int page, int rows, ref HistoryBusinessList list)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetAuditPreses");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!getAuditPresRecord.ft";

                // Unlike the history-business queries, busiType is not set here. The payload still
                // comes back as a HistoryBusinessList.
                HistoryBusiParam param = new HistoryBusiParam();
                param.tokenId = tokenId;
                param.startTime = startTime;
                param.endTime = endTime;
                param.page = page;
                param.rows = rows;

                Result<HistoryBusinessList> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // list is replaced with the payload whatever code the service returns.
                list = Response.resultObject;
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取历史处方审核接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// 分级获取历史处方审核
        /// </summary>
        public int GetAuditPresesSafe(String startTime, String endTime, int page, int rows, ref HistoryBusinessList list)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetAuditPreses");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // Sends the same request as GetAuditPreses to the Safe endpoint, with the same log
                // text.
                String url = sBaseUrl + "phar!getAuditPresRecordSafe";
                HistoryBusiParam param = new HistoryBusiParam();
                param.tokenId = tokenId;
                param.startTime = startTime;
                param.endTime = endTime;
                param.page = page;
                param.rows = rows;

                Result<HistoryBusinessList> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // The caller's list is overwritten even when the code is non-zero.
                list = Response.resultObject;
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取历史处方审核接口失败," + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取PC历史业务详情
        /// </summary>
        public int GetPcBusinessDetails(Int64 busiId, ref HistoryBusiness business)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPcBusinessDetails");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!queryPcBusiDetail";
                // Only busiId and the token are sent. BusiDrugsParam is reused here for a detail
                // query.
                BusiDrugsParam param = new BusiDrugsParam();
                param.busiId = busiId;
                param.tokenId = tokenId;


                Result<HistoryBusiness> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // business is replaced with the payload whatever the result code is.
                business = Response.resultObject;
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                // This wrapper uses the same message prefix as GetPcBusinessDetailsSafe and
                // GetHistoryBusinessDetail, so the message alone doesn't show which call failed.
                throw new Exception("调用获取咨询详情接口接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 分级获取PC历史业务详情
        /// </summary>
        public int GetPcBusinessDetailsSafe(Int64 busiId, String code, ref HistoryBusiness business)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPcBusinessDetails");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // The Safe variant posts to a different endpoint and adds the extra code field.
                String url = sBaseUrl + "phar!queryPcBusiDetailSafe";
                BusiDrugsParam param = new BusiDrugsParam();
                param.busiId = busiId;
                param.tokenId = tokenId;
                // code is forwarded as given, with no null or format check.
                param.code = code;
                Result<HistoryBusiness> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // The ref business is overwritten with the payload before the code is returned.
                business = Response.resultObject;
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取咨询详情接口接口失败，" + ex.Message, ex);
            }
        }


        /// <summary>
        /// 获取历史业务详情
        /// </summary>
        public int GetHistoryBusinessDetail(Int64 busiId, ref HistoryBusiness business)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetHistoryBusinessDetail");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // This calls the consult-record detail endpoint, not the PC detail endpoint, but
                // decodes the answer into the same HistoryBusiness type.
                String url = sBaseUrl + "phar!getConsultRecordDetail.ft";
                BusiDrugsParam param = new BusiDrugsParam();
                param.busiId = busiId;
                param.tokenId = tokenId;


                Result<HistoryBusiness> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // business is replaced with the payload without checking the result code.
                business = Response.resultObject;
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取咨询详情接口接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取业务推荐药品
        /// </summary>
        public int GetBusinessDrugs(Int64 busiId, ref List<BusinessDrug> historys)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetBusinessDrugs");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!getBusinessDrugs.ft";
                // Sends the token and busiId. The response is decoded as a list of BusinessDrug.
                BusiDrugsParam param = new BusiDrugsParam();
                param.tokenId = tokenId;
                param.busiId = busiId;


                Result<List<BusinessDrug>> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // historys is overwritten with the payload even when the code is non-zero.
                historys = Response.resultObject;
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取获取业务推荐药品接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// pc获取业务推荐药品
        /// </summary>
        public int GetPcBusinessDrugs(Int64 busiId, ref List<BusinessDrug> historys)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPcBusinessDrugs");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // Uses the same request as GetBusinessDrugs, posted to the PC drug-list endpoint.
                String url = sBaseUrl + "phar!getPCBusinessDrugs.ft";
                BusiDrugsParam param = new BusiDrugsParam();
                param.tokenId = tokenId;
                param.busiId = busiId;

                Result<List<BusinessDrug>> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // As with the other queries, the caller's list is replaced before the code is
                // checked by anyone.
                historys = Response.resultObject;
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取PC业务推荐药品接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取人工咨询医生信息
        /// </summary>
        public int GetKFDoctorInfo(ref VerifyParam loginInfo)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetKFDoctorInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!getKFDoctorInfo.ft";
                // NoneParam is used when the service needs only the token and no other input.
                NoneParam param = new NoneParam();
                param.tokenId = tokenId;

                Result<VerifyParam> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // The caller's loginInfo is replaced with the returned object, not merged into it.
                loginInfo = Response.resultObject;
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                // Failures carry the same prefix text as GetPcBusinessDrugs.
                throw new Exception("调用获取PC业务推荐药品接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传业务评价
        /// </summary>
        public int UploadBusiEvaluation(Int64 busiId, String busiType, String rvQuality, String serviceType)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadBusiEvaluation");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!updateBusinessLog.ft";

                // busiType, rvQuality and serviceType are all sent as strings without validation.
                EvalParam param = new EvalParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.busiType = busiType;
                param.rvQuality = rvQuality;
                param.serviceType = serviceType;

                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // The code is returned unchecked.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传业务评价接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传业务评价
        /// </summary>
        public int PcUploadBusiEvaluation(Int64 busiId, String busiType, String rvQuality)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm PcUploadBusiEvaluation");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!pcUpdateBusinessLog.ft";
                // Fills the same EvalParam as UploadBusiEvaluation but leaves serviceType unset,
                // and posts to the pc-prefixed endpoint.
                EvalParam param = new EvalParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.busiType = busiType;
                param.rvQuality = rvQuality;
                Result<Object> Response = null;

                web.PostHttpData(url, param, ref Response, 15000);

                // A non-zero code is returned, not thrown.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传业务评价接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传业务药师回复
        /// </summary>
        public int UploadBusiReply(Int64 busiId, String pharaReply)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadBusiReply");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!updateBusiReply.ft";
                BusiReplyParam param = new BusiReplyParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                // The pharaReply argument is sent in the pharmReply field.
                param.pharmReply = pharaReply;

                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // The result code is returned as is, so callers decide how to handle non-zero
                // values.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                // The wrapper reuses the evaluation-upload prefix text.
                throw new Exception("调用上传业务评价接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传业务药师建议
        /// </summary>
        public int UploadBusiAdvice(Int64 busiId, String pharmAdvice)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadBusiAdvice");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String url = sBaseUrl + "phar!updateBusiAdvice.ft";
                BusiAdviceParam param = new BusiAdviceParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                // The advice text is sent with busiId and the token, with no empty or null check.
                param.pharmAdvice = pharmAdvice;

                Result<Object> Response = null;
                web.PostHttpData(url, param, ref Response, 15000);

                // As with the other uploads, the code is returned without being checked.
                return Convert.ToInt32(Response.resultCode);
            }
            catch (Exception ex)
            {
                // Failures are wrapped with the advice-upload prefix plus the original message.
                throw new Exception("调用上传业务建议接口失败，" + ex.Message, ex);
            }
        }
    }
}
