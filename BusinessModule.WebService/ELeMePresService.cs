/*
 * Posts requests to the configured Eleme service: one call fetches a merchant's business
 * information for an account token, and another submits a prescription. Each call builds its URL
 * from sBaseUrl, posts through a shared HttpWebService with a 15-second timeout, and rethrows any
 * failure wrapped with a Chinese prefix message.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Tools;
using System;
using System.Collections.Generic;

namespace BusinessModule.WebService
{
    public class ELeMePresService
    {
        private static ELeMePresService instance;

        /// <summary>
        /// Read once per instance; request paths are appended directly, so the configured value
        /// must already end with a separator.
        /// </summary>
        public string sBaseUrl = systemDmn.Instance.ServerConfig.eleme_service_url;

        private HttpWebService web = new HttpWebService();

        private Dictionary<long, bool> chainNeedStockCachs = new Dictionary<long, bool>();

        private object myLock = new object();

        public static ELeMePresService GetInstance()
        {
            if (instance == null)
            {
                // Concurrent first callers may each construct an instance, but CompareExchange
                // stores only the first one, so every caller gets the same object.
                System.Threading.Interlocked.CompareExchange(ref instance, new ELeMePresService(), null);
            }
            return instance;
        }
        /// <summary>
        /// 获取饿了么业务信息
        /// </summary>
        /// <param name="account">饿了么token</param>
        /// <param name="getBusiInfoRsp">商家业务信息</param>
        /// <returns></returns>
        public int getBusinessInfo(string account, ref ELeMeGetBusiInfoRsp getBusiInfoRsp)
        {
            try
            {

                string url = sBaseUrl + "station/getBusinessInfo";
                ELeMeGetBusiInfoReq eLeMeGetBusi = new ELeMeGetBusiInfoReq();
                eLeMeGetBusi.account = account;


                MyResult<ELeMeGetBusiInfoRsp> result = null;
                web.PostHttpData(url, eLeMeGetBusi, ref result, 15000);

                getBusiInfoRsp = result.body;
                // A non-zero result code with a message becomes an exception; with no message the
                // code is returned, and getBusiInfoRsp still holds the body.
                if (result?.result != 0)
                {
                    if (!string.IsNullOrEmpty(result?.message))
                    {
                        throw new Exception(result.message);
                    }
                }
                return result.result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("获取饿了么业务信息失败，{0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// 保存饿了么处方单
        /// </summary>
        /// <param name="eLeMeSave"></param>
        /// <returns></returns>
        public int SavePrescription(ELeMeSavePresReq eLeMeSave, ref string message)
        {
            try
            {
                string url = sBaseUrl + "station/drugPrescriptionSend";
                ELeMeSavePresReq eLeMeSavePrescription = new ELeMeSavePresReq();
                eLeMeSavePrescription = eLeMeSave;
                MyResult<object> result = null;
                web.PostHttpData(url, eLeMeSavePrescription, ref result, 15000);
                // Unlike getBusinessInfo, a non-zero result is not thrown here; the caller gets
                // the code plus the server's message.
                message = result.message;
                return result.result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("保存饿了么业务信息失败，{0}", ex.Message), ex);
            }
        }
    }
}
