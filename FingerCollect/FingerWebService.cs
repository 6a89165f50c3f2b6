/*
 * Client for the server's pharmacist endpoints. Each method builds a URL from sBaseUrl and a fixed
 * path, posts a parameter object through HttpWebService with a 15000 ms timeout, and returns
 * resultCode as an int. Login saves the doctor's loginId in tokenId, and Logout, GetPharFingers
 * and SavePharFingers send that token, so Login must succeed on the same instance first. Every
 * exception is rethrown wrapped in a new Exception with a message, keeping the original as the
 * inner exception. GetInstance shares one lazily created instance, but objects made with new, as
 * Business does, keep their own token.
 */
using System;
using System.Collections.Generic;
using System.Web;



namespace FingerCollect
{
    public class FingerWebService
    {
        // 自身实例
        private static FingerWebService instance;
        public static FingerWebService GetInstance()
        {
            // The instance is created on the first call, and every later call returns that same
            // object.
            if (instance == null) instance = new FingerWebService();
            return instance;
        }

        // 内部参数
        private string tokenId = "";
        HttpWebService web = new HttpWebService();

        // 基础参数
        public string sBaseUrl = Utility.AppSettings["WebServerUrl"].Trim();

        // 登录系统
        public int Login(string account, string password,string ipaddress,ref Doctor doct)
        {
            try
            {
                // Paths are appended to sBaseUrl with no separator, so WebServerUrl must include
                // any trailing slash. sBaseUrl is read when the instance is constructed, so
                // Utility.AppSettings must already be set by then.
                string url = sBaseUrl + "phar!pharLogin.ft";
                LoginParam loginInfo = new LoginParam();
                loginInfo.account = account;
                loginInfo.password = password;
                loginInfo.ip = ipaddress;
                Result<Doctor> result = null;
                web.PostHttpData<LoginParam, Result<Doctor>>(url, loginInfo, ref result, 15000);
                // doct is filled only on code 0. A null reply makes result.resultCode throw, and
                // that exception is wrapped below.
                if (Convert.ToInt32(result.resultCode) == 0) doct = result.resultObject;
                // The token is replaced only when a Doctor object is present, so a failed login
                // leaves any earlier token in place.
                if (doct != null) tokenId = doct.loginId;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("登录失败", e);
            }
        }

        // 管理员认证
        public int AdminAuthorize(string account, string password)
        {
            try
            {
                // This endpoint only checks the credentials. Its result does not affect tokenId or
                // any other state.
                string url = sBaseUrl + "phar!adminAuthorize.ft";
                LoginParam loginInfo = new LoginParam();
                loginInfo.account = account;
                loginInfo.password = password;
                Result<object> result = null;
                web.PostHttpData<LoginParam, Result<object>>(url, loginInfo, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("登录失败", e);
            }
        }

        // 登出
        public void Logout(string account)
        {
            try
            {
                string url = sBaseUrl + "phar!pharLogout.ft";
                LoginParam body = new LoginParam();
                body.tokenId = tokenId;
                body.account = account;
                Result<object> result = null;
                // The reply is ignored, and tokenId is not cleared after logging out.
                web.PostHttpData<LoginParam, Result<object>>(url, body, ref result, 15000);
            }
            catch (Exception e)
            {
                throw new Exception("登出失败", e);
            }
        }

        // 下载医生指纹
        public int GetPharFingers(string account, ref List<FingerVO> fingers)
        {
            try
            {
                string url = sBaseUrl + "phar!getPharFingerprintInfo.ft";
                GetFingerParam finger = new GetFingerParam();
                finger.tokenId = tokenId;
                finger.account = account;
                Result<List<FingerVO>> result = null;
                web.PostHttpData<GetFingerParam, Result<List<FingerVO>>>(url, finger, ref result, 15000);
                // fingers is overwritten whatever the code is, so it may be null even when the
                // code is 0.
                fingers = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("获取医生指纹失败", e);
            }
        }
        // 保存医生指纹
        public int SavePharFingers(FingerVO finger)
        {
            try
            {
                string url = sBaseUrl + "phar!savePharFingerprint.ft";
                // The caller's FingerVO object itself is changed to carry the current token before
                // it is posted.
                finger.tokenId = tokenId;
                Result<object> result = null;
                web.PostHttpData<FingerVO, Result<object>>(url, finger, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("保存医生指纹失败", e);
            }
        }

     }
}
