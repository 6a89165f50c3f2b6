using System;
using System.Collections.Generic;

namespace BusinessModule.WebService
{
    public partial class APPMWebService
    {
        /// <summary>
        /// Request token for every call in this class. The methods read it through TokenId, which
        /// is declared outside this file, except GetStoreNotice, which reads this field directly.
        /// </summary>
        private string tokenId = "";

        /// <summary>
        /// One HttpWebService instance is shared by every method of this APPMWebService object.
        /// </summary>
        HttpWebService web = new HttpWebService();
        /// <summary>
        /// Overwritten from NetConfig.xml at the start of each call, so any value set from outside
        /// lasts only until the next request.
        /// </summary>
        public string sBaseUrl = "";

        //获取门店公告
        //用于门店审查依据展示、以及门店公告信息展示（弹窗或页面）
        //地址
        //http://ip:passport匹配port/appm/phar!getStoreNotice
        //参数
        //参数	参数名称	参数类型	备注
        //tokenId	鉴权口令	String
        //storeId	门店药房Id	long
        //响应
        //Result
        //编号	参数	参数类型	备注
        //1	resultCode	String	0=等于成功
        //2	resultMessage	错误信息	String	错误信息
        //3	resultObject	敏感配置结果	StoreNoticeRsp	返回的结果
        public int GetStoreNotice(long storeId, ref RALTEVEX.Domain.WebService.StoreNoticeRsp storeNotice)
        {
            try
            {
                // Logged before the URL is built, so the log shows the call even when reading the
                // config fails.
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm phar!getStoreNotice");
                // The base URL is read again on every call, so an edit to AppmUrl in NetConfig.xml
                // takes effect on the next request without a restart.
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // The base URL must end with a separator, because the action name is joined to it
                // with no slash added.
                string sUrl = sBaseUrl + "phar!getStoreNotice";
                // StoreConfigParam is reused here as the request body, carrying only tokenId and
                // storeId.
                RALTEVEX.Domain.WebService.StoreConfigParam test = new RALTEVEX.Domain.WebService.StoreConfigParam();
                test.tokenId = this.tokenId;
                test.storeId = storeId;
                RALTEVEX.Domain.WebService.Result<RALTEVEX.Domain.WebService.StoreNoticeRsp> jsonResult = null;
                // The last argument is taken as a timeout of 15000, which would be 15 seconds if
                // it is in milliseconds.
                web.PostHttpData2(sUrl, test, ref jsonResult, 15000);
                // If no response object was filled in, jsonResult is still null here and this line
                // throws NullReferenceException, which goes on to the caller.
                storeNotice = jsonResult.resultObject;
                // resultCode is a string, and "0" means success. Convert.ToInt32 gives 0 for a
                // null code and throws FormatException for text that is not a number.
                return Convert.ToInt32(jsonResult.resultCode);
            }
            catch (Exception ex)
            {
                // The exception is thrown on with no wrapping, so callers have to catch the raw
                // network or parse exceptions themselves.
                throw ex;
            }
        }

        //获取CA自签图片url
        //地址
        //http://host匹配port/appm/phar!getCaSelfSignPic
        //参数
        //参数	参数名称	参数类型	备注
        //token	鉴权口号	String
        //pharmacyId	药店ID	int
        //pharmacyName	药店名称	string
        //remark	备注信息	String
        //响应
        //Result
        //编号	参数	参数说明	参数类型	备注
        //1	resultCode	响应编码	String	0= 成功
        //其他 = 错误编码
        //2	message	错误信息	String	错误信息
        //3	resultObject	单个结果对象	CaSelfSignPic	OCR电子处方识别结果分析
        public int GetCaSelfSignPic(RALTEVEX.Domain.WebService.GetCaSelfSignPicParam param, ref RALTEVEX.Domain.WebService.CaSelfSignPic data)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm phar!GetCaSelfSignPic");
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string sUrl = sBaseUrl + "phar!getCaSelfSignPic";
                // This overwrites any token the caller put into param, so the passed object is
                // changed as a side effect.
                param.token = TokenId;
                RALTEVEX.Domain.WebService.Result<RALTEVEX.Domain.WebService.CaSelfSignPic> jsonResult = null;
                web.PostHttpData2(sUrl, param, ref jsonResult, 15000);
                data = jsonResult.resultObject;
                return Convert.ToInt32(jsonResult.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //地址
        //http://ip:port/appm/phar!getRegionDiagList
        //参数
        //参数	                参数名称	        参数类型	    备注
        //tokenId	                鉴权口令	        String	        用户身份鉴权
        //clientType	                药店类型	        Integer	    0-部门药店
        //regionId	                区域Id	        String	        必须为一个门店的区域id
        //1-加盟药店
        //regionType	                药店的分组类型	Integer	        0/1
        //修眼：传1，其他传0
        //diseaseSearch	    病症检索	String	最小长度为1
        //pageSize
        //pageNo
        //isSysProject	            是否要系统项目	        是否要系统内置项目，目前前台不起作用
        //isStageProject	        是否要健康阶段诊断	是否需要健康阶段诊断，目前前台不起作用
        //响应
        //Result
        //参数	参数类型	备注
        //resultCode	String	0 等于 成功，否则表示错误。错误可能为无匹配数据。
        //resultMessage	String	错误反馈消息
        //resultObject	Map<String,List<Diagnosis>>	返回诊断库。key代表CommonConstants.DiagPyCategory里边的值（26个字母，class1 //class1 - 诊断库分类 对应关系请勿改动。class2 - 不显示 未知起源）
        public int GetRegionDiagList(RALTEVEX.Domain.WebService.GetRegionDiagsParam param, ref Dictionary<string, List<RALTEVEX.Domain.WebService.Diagnosis>> data)
        {
            try
            {
                // The log line here names getCaSelfSignPic, although this method requests
                // getRegionDiagList.
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm phar!GetCaSelfSignPic");
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string sUrl = sBaseUrl + "phar!getRegionDiagList";
                param.tokenId = TokenId;
                RALTEVEX.Domain.WebService.Result<Dictionary<string, List<RALTEVEX.Domain.WebService.Diagnosis>>> jsonResult = null;
                // This overload takes an extra argument of 1 before the timeout, which the other
                // calls do not pass.
                web.PostHttpData2(sUrl, param, ref jsonResult, 1,15000);
                // The response object is a dictionary that maps each category key to its list of
                // diagnoses.
                data = jsonResult.resultObject;
                return Convert.ToInt32(jsonResult.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Sends a prescription's diagnoses and drugs for an insurance check and returns one
        /// checkInsuranceItem per result. Returns the server code, where 0 means success.
        /// </summary>
        public int CheckInsuranceDiagAndDrug(RALTEVEX.Domain.WebService.checkInsurancePresReq param, ref List<RALTEVEX.Domain.WebService.checkInsuranceItem> data)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm phar!checkInsuranceDiagAndDrug");
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string sUrl = sBaseUrl + "phar!checkInsuranceDiagAndDrug";
                param.tokenId = TokenId;
                RALTEVEX.Domain.WebService.Result<List<RALTEVEX.Domain.WebService.checkInsuranceItem>> jsonResult = null;
                web.PostHttpData2(sUrl, param, ref jsonResult, 15000);
                data = jsonResult.resultObject;
                return Convert.ToInt32(jsonResult.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends a search request and returns only the number of matching insured drugs, for
        /// example to size the pages of SearchInsuranceDrugList.
        /// </summary>
        public int SearchInsuranceDrugCount(RALTEVEX.Domain.WebService.SearchInsurDrugCountReq param, ref int dataCount)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm phar!searchInsuranceDrugCount");
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string sUrl = sBaseUrl + "phar!searchInsuranceDrugCount";
                param.tokenId = TokenId;
                RALTEVEX.Domain.WebService.Result<int?> jsonResult = null;
                web.PostHttpData2(sUrl, param, ref jsonResult, 15000);
                // A null result object leaves dataCount as the caller passed it in, so callers
                // should set it before the call.
                if (jsonResult.resultObject != null)
                {
                    dataCount = jsonResult.resultObject.Value;
                }

                return Convert.ToInt32(jsonResult.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns one page of insured drugs that match the request. data may be null when the
        /// server sends no result object.
        /// </summary>
        public int SearchInsuranceDrugList(RALTEVEX.Domain.WebService.SearchInsurDrugsReq param, ref List<RALTEVEX.Domain.WebService.DBDrugInfo> data)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm phar!searchInsuranceDrugList");
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string sUrl = sBaseUrl + "phar!searchInsuranceDrugList";
                param.tokenId = TokenId;
                RALTEVEX.Domain.WebService.Result<List<RALTEVEX.Domain.WebService.DBDrugInfo>> jsonResult = null;
                web.PostHttpData2(sUrl, param, ref jsonResult, 15000);
                data = jsonResult.resultObject;
                return Convert.ToInt32(jsonResult.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //门店业务设置
        //地址
        //http://host匹配port/appm/phar!getStoreSupportCfg
        //参数
        //参数	参数名称	参数类型	备注
        //token	鉴权口号	String
        //pharmacyId	药店ID	int
        //pharmacyName	药店名称	String
        //remark	备注信息	String
        //响应
        //Result
        //编号	参数	参数说明	参数类型	备注
        //1	resultCode	响应编码	String	0= 成功
        //其他 = 错误编码
        //2	message	错误信息	String	错误信息
        //3	resultObject	单个结果对象	StoreSupportCfg	处方工作站门店业务配置
        public int GetStoreSupportCfg(RALTEVEX.Domain.WebService.StoreConfigParam param, ref RALTEVEX.Domain.WebService.StoreSupportCfg data)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm phar!getStoreSupportCfg");
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string sUrl = sBaseUrl + "phar!getStoreSupportCfg";
                // The comment above names the parameter token, but the field set here is tokenId.
                param.tokenId = TokenId;
                RALTEVEX.Domain.WebService.Result<RALTEVEX.Domain.WebService.StoreSupportCfg> jsonResult = null;
                web.PostHttpData2(sUrl, param, ref jsonResult, 15000);
                data = jsonResult.resultObject;
                return Convert.ToInt32(jsonResult.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
