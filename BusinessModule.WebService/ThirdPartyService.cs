/*
 * Asks a remote service over HTTP POST for drug stock, and asks whether a chain needs that stock
 * check. Each request URL is the base URL from ThirdPartyConfig.xml, then an endpoint name, then
 * the current token from WxTokenSevice. Both methods build a ThirdDrugParam and post it. On result
 * code C00010006 they refresh the token and resend once. IsNeedCheckThird keeps per-chain answers
 * in a dictionary under a lock, so once a chain gets C00010000 or C00010029, later calls for it
 * are answered without the network.
 */
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using Common.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace BusinessModule.WebService
{
    public class ThirdPartyService
    {
        /// <summary>
        /// Read once per instance. No separator is inserted before the endpoint name, so the name
        /// is appended to whatever this value ends with.
        /// </summary>
        public string sBaseUrl = ConfigHelper.GetXmlConfig("ThirdPartyConfig.xml", "ThirdPartyUrl");

        private static ThirdPartyService instance;
        /// <summary>
        /// Creates the shared instance on first call, and later calls return that same object, so
        /// its stock-check cache is shared by every caller that goes through here.
        /// </summary>
        public static ThirdPartyService GetInstance()
        {
            if (instance == null) {
                instance = new ThirdPartyService();
            }

            return instance;
        }

        private HttpWebService web = new HttpWebService();
        /// <summary>
        /// Returns the service's result code. rspdrugs is replaced only on C00010000, so on any
        /// other code the caller's list stays as passed. Any failure, including in the token
        /// service or the post, is rethrown wrapped with a message.
        /// </summary>
        public String GetDrugStock(long storeId,List<string> storeIds, List<WxDrug> reqdrugs, long chainId, string appKey, ref List<WxDrug> rspdrugs) 
        {
            try
            {
                string requestUrl = String.Format("{0}queryDrugByErp.ft?token={1}", sBaseUrl, WxTokenSevice.GetInstance().Token);

                ThirdDrugParam param = new ThirdDrugParam();
                param.appKey = appKey;
                param.storeIds = storeIds;
                param.drugIds = reqdrugs;
                param.chainId = chainId;
                param.storeId = storeId;
                                
                Result<List<WxDrug>> result = null;
                // result is filled through the ref parameter, and its resultCode is read right
                // after.
                web.PostHttpData2<ThirdDrugParam, Result<List<WxDrug>>>(requestUrl, param, ref result, 15000);
                // On C00010006 the token is refreshed and the same parameters are posted again to
                // a URL rebuilt with the new token. A second C00010006 goes back to the caller
                // unchanged.
                if(result.resultCode == "C00010006")
                {
                    WxTokenSevice.RefreshToken();
                    requestUrl = String.Format("{0}queryDrugByErp.ft?token={1}", sBaseUrl, WxTokenSevice.GetInstance().Token);
                    web.PostHttpData2<ThirdDrugParam, Result<List<WxDrug>>>(requestUrl, param, ref result, 15000);
                }

                if(result.resultCode == "C00010000")
                {
                    rspdrugs = result.result;
                }

                return result.resultCode;
            }
            catch (Exception ex)
            {
                throw new Exception("获取第三方库存失败",ex);
            }
        }

        /// <summary>
        /// Holds true for C00010000 and false for C00010029. Other codes and failures are not
        /// stored, so those chains are queried again on the next call.
        /// </summary>
        private Dictionary<long, bool> chainNeedStockCachs = new Dictionary<long, bool>();
        private object thirdPartyLock = new object();
        public bool IsNeedCheckThird(long chainId)
        {
            try
            {
                // The whole lookup, HTTP call included, runs under the lock. Concurrent callers
                // wait, so a parallel request for the same chain cannot make the Add calls below
                // meet an existing key.
                lock (thirdPartyLock)
                {
                    if (chainNeedStockCachs.Keys.Contains(chainId))
                        return chainNeedStockCachs[chainId];

                    string requestUrl = String.Format("{0}queryStoreNeedErp.ft?token={1}", sBaseUrl, WxTokenSevice.GetInstance().Token);

                    ThirdDrugParam param = new ThirdDrugParam();
                    // Only chainId is set here, and the other fields keep their defaults.
                    param.chainId = chainId;

                    Result<List<WxDrug>> result = null;
                    web.PostHttpData2<ThirdDrugParam, Result<List<WxDrug>>>(requestUrl, param, ref result, 15000);
                    if (result.resultCode == "C00010006")
                    {
                        WxTokenSevice.RefreshToken();
                        requestUrl = String.Format("{0}queryStoreNeedErp.ft?token={1}", sBaseUrl, WxTokenSevice.GetInstance().Token);
                        web.PostHttpData2<ThirdDrugParam, Result<List<WxDrug>>>(requestUrl, param, ref result, 15000);
                    }

                    if (result.resultCode == "C00010000")
                    {
                        chainNeedStockCachs.Add(chainId, true);
                        return true;
                    }
                    else if (result.resultCode == "C00010029")
                    { 
                        chainNeedStockCachs.Add(chainId, false);
                        return false;
                    }
                    // Any other code gives false without caching.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and reported as no check needed, and nothing is cached for
                // the chain.
                Common.Tools.BusinessLog.GetLog().WriteLog("获取药店是否需要查询第三方库存状态失败",ex);
                return false;
            }
        }

    }
}
