/*
 * Connects the app to the doctor-fingerprint server and picks which fingerprint SDK to use. The
 * constructor creates a FingerWebService and chooses the SDK from the FingerDevice setting. Login
 * stores the account the server returns, and Logout and GetUserFingerInfo later send that account
 * back, so a successful Login has to come first. Failures from the service are turned into return
 * values: -999 from Login and UploadUserFinger, null from GetUserFingerInfo. Most of the remaining
 * members are get/set state for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FingerCollect
{
    public class Business
    {
        private FingerWebService m_fws = null;

        private Finger.FingerSdk mFingerSdk;

        private int nTalkAngle = 0;

        public Business()
        {
            try
            {
                // If building the service throws, the outer catch shows a message box and m_fws
                // stays null. One way this happens is a missing WebServerUrl setting, because Trim
                // is then called on null.
                m_fws = new FingerWebService();

                try
                {
                    // "0" selects ZZFingerSdk and "1" selects WEFingerSdk. Any other value falls
                    // back to ZZFingerSdk, and so does a missing key, because Trim on null throws
                    // and the inner catch handles it.
                    string nFingerFinger = Utility.AppSettings["FingerDevice"].Trim();
                    if (nFingerFinger == "0")
                    {
                        mFingerSdk = new Finger.ZZFingerSdk();
                    }
                    else if (nFingerFinger == "1")
                    {
                        mFingerSdk = new Finger.WEFingerSdk();
                    }
                    else
                    {
                        mFingerSdk = new Finger.ZZFingerSdk();
                    }
                }
                catch (Exception)
                {
                    // The fallback keeps mFingerSdk non-null whenever the service was created.
                    mFingerSdk = new Finger.ZZFingerSdk();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Web服务器连接失败[检查网络或配置文件]");
            }
        }

        ~Business()
        {
        }

        //用户登录
        private bool m_bisbusi = false;
        private bool m_blogin = false;
        private string m_tokenid = string.Empty;
        private string m_account = string.Empty;
        private string m_userid = string.Empty;
        public int Login(string account, string password)
        {
            try
            {
                Doctor _doct = null;
                // The service fills _doct only when it returns code 0, and only then is the user
                // marked as logged in.
                int nResult = m_fws.Login(account, password, "0.0.0.0", ref _doct);
                if (nResult == 0)
                {
                    m_blogin = true;
                    // The stored account comes from the server's Doctor object, not from the
                    // account argument.
                    m_account = _doct.account;
                }
                return nResult;
            }
            catch (Exception)
            {
                // -999 stands for any exception, such as a network error or an unreadable reply.
                return -999;
            }
        }
        //退出
        public void Logout(bool bClearAccount = true)
        {
            try
            {
                // The flag is cleared before the server call, so the user counts as logged out
                // even if that call throws.
                m_blogin = false;
                m_fws.Logout(m_account);
                // Passing false keeps m_account so the same account stays available afterwards.
                if (bClearAccount) m_account = string.Empty;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 是否已经登录
        /// </summary>
        public bool IsLogin()
        {
            // This flag reflects only the last Login or Logout on this object and is never checked
            // against the server.
            return m_blogin;
        }

        /// <summary>
        /// Get/Set FWS
        /// </summary>
        public FingerWebService FWS
        {
            get { return m_fws; }
            set { m_fws = value; }
        }

        /// <summary>
        /// get/set  account
        /// </summary>
        public string Account
        {
            get { return m_account; }
            set { m_account = value; }
        }

        /// <summary>
        /// Get/Set 通话编号
        /// </summary>
        private bool m_btalk = false;
        private bool m_bpres = false;
        private bool m_bcomp = false;
        private long m_businessid = -1;
        private long m_talkid = -1;
        private string m_filename = string.Empty;
        private long m_presid = -1;
        private int m_nPresCount = 0;
        private int m_nPresIndex = 0;
        // 指纹特征值
        private byte[] bFinger;

        public long Talkid
        {
            get { return m_talkid; }
            set { m_talkid = value; }
        }

        /// <summary>
        /// Get/Set 处方数量
        /// </summary>
        public int PresCount
        {
            get { return m_nPresCount; }
            set { m_nPresCount = value; }
        }

        /// <summary>
        /// Get/Set 处方索引
        /// </summary>
        public int PresIndex
        {
            get { return m_nPresIndex; }
            set { m_nPresIndex = value; }
        }

        private int nClientType = 0;
        /// <summary>
        /// Get/Set 终端类型
        /// </summary>
        public int ClientType
        {
            get { return nClientType; }
            set { nClientType = value; }
        }

        /// <summary>
        /// Get/Set UserId
        /// </summary>
        public string Userid
        {
            get { return m_userid; }
            set { m_userid = value; }
        }

        /// <summary>
        /// Get/Set 指纹算法接口
        /// </summary>
        public Finger.FingerSdk FingerSdk
        {
            get { return mFingerSdk; }
            set { mFingerSdk = value; }

        }

        public void SetTalkAngle(int nAngle)
        {
            nTalkAngle = nAngle;
        }


        // 上传用户指纹
        public int UploadUserFinger(FingerVO fiVo)
        {
            try
            {
                // The service adds its stored token to fiVo before sending it, so Login must
                // already have succeeded on m_fws.
                return m_fws.SavePharFingers(fiVo);
            }
            catch (Exception)
            {
                return -999;
            }
        }

        //获取用户指纹
        public FingerVO[] GetUserFingerInfo()
        {
            List<FingerVO> _Result = new List<FingerVO>();
            try
            {
                // The call replaces _Result through ref, so the empty list created above is only a
                // starting value. A nonzero code or a null list both give null.
                if (m_fws.GetPharFingers(m_account, ref _Result) != 0 || _Result == null)
                    return null;
                else
                    return _Result.ToArray();
            }
            catch (Exception)
            {
                // Unlike the other methods, this one shows a message box on an exception before
                // returning null.
                MessageBox.Show("获取服务器指纹失败");
                return null;
            }
        }
    }
}
