/*
 * Re-establishes a pharmacist session after a dropped connection, as one partial piece of the
 * old-interface command executor. HandleReconnect first logs in again to the web service by
 * password, fingerprint or face comparison. It then resolves the dispatch server address and
 * registers with it through ConsultSDK, sending a JSON payload built from the current pause and
 * auto-review state. It restores the callbacks, status flags and pause or leave state, then
 * notifies other parts of the program. Any failure surfaces as an exception, so the caller sees
 * either true or a throw.
 */
using BusinessModule;
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.ExtDpd.SDK;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace RALTEVEX.Busi.Manager
{
    /// <summary>
    /// 执行调用旧接口的命令
    /// </summary>
    public partial class OldCmmandExecutor
    {
        /// <summary>
        /// 执行断线重连
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool HandleReconnect(OldCommand cmd, ref object response)
        {
            // Reconnecting is only meaningful for an already initialized and logged-in session, so
            // both flags are checked before any network call.
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                    throw new Exception("尚未初始化");
                if (!StatusInfoDmn.Instance.isLogin)
                    throw new Exception("尚未登陆");


                // Starts at -1 so that a face comparison returning false leaves a negative value
                // and fails the check below.
                int returnVal = -1;
                Doctor doct = null;
                // 调用服务登陆
                if (DoctorDmn.Instance.IsPasswordValid)
                {
                    // Password login is tried first, then fingerprint, and face comparison only
                    // when neither credential is valid.
                    returnVal = appm.Login(DoctorDmn.Instance.account, DoctorDmn.Instance.password,
                        NetHelper.GetIpAddress(), systemDmn.Instance.version,
                        systemDmn.Instance.netip, systemDmn.Instance.netaddr, systemDmn.Instance.netname, ref doct);
                }
                else if (DoctorDmn.Instance.IsFingerCodeValid)
                {
                    returnVal = appm.LoginByFinger(DoctorDmn.Instance.account, DoctorDmn.Instance.fingerCode,
                        NetHelper.GetIpAddress(), systemDmn.Instance.version,
                        systemDmn.Instance.netip, systemDmn.Instance.netaddr, systemDmn.Instance.netname, ref doct);
                }

                else
                {
                    string loginResult = "";

                    var ret = FTFaceImp.ReFaceComparison(ref loginResult);

                    // Once the face comparison succeeds, returnVal becomes 0 even when the JSON is
                    // empty or fails to parse. In those cases appm.TokenId is simply left
                    // unchanged.
                    if (ret)
                    {
                        if (!string.IsNullOrEmpty(loginResult))
                        {
                            try
                            {
                                Result<Doctor> result = null;
                                // Expects a Result wrapper whose resultObject carries the doctor
                                // and its loginId, which becomes the new appm.TokenId.
                                JsonHelper.ReadObjectFromStringUtf8(loginResult, ref result);
                                doct = result.resultObject;
                                appm.TokenId = doct.loginId; //刷新token
                                PelveNo.Instance.WriteLog($"HandleReconnect 人脸方式登录，set appm.TokenId = doct.loginId{doct.loginId}");
                                returnVal = 0;
                            }
                            catch
                            {
                                returnVal = 0;
                            }

                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("HandleReconnect ReFaceComparison json is null");
                            returnVal = 0;
                        }
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("HandleReconnect ReFaceComparison return false");
                    }
                }

                // Any negative code from the login calls, or the -1 left by a failed face
                // comparison, is turned into an error message and aborts the reconnect.
                if (returnVal < 0)
                    throw new Exception(GetWebServiceErr(returnVal));

                //刷新微信token
                WxTokenSevice.RefreshToken();

                //解析出调度服务IP、端口
                string serverip = "";
                int serverport = 0;
                string dispatchAddr = "";
                // A dispatch address given by the doctor record takes precedence over the
                // DispatchServer2 entry in NetConfig.xml.
                if (!string.IsNullOrEmpty(DoctorDmn.Instance?.dispatchAddr))
                {
                    dispatchAddr = DoctorDmn.Instance.dispatchAddr;
                }
                else
                {
                    dispatchAddr = ConfigHelper.GetXmlConfig("NetConfig.xml", "DispatchServer2");
                }
                string[] dispatchAddrs = dispatchAddr.Split(':');
                // The address must contain a colon, for example "host:9000" gives the parts "host"
                // and "9000".
                if (dispatchAddrs.Length < 2)
                {
                    throw new Exception("调度服务配置异常");
                }
                // A non-numeric port makes Convert.ToInt32 throw, which also aborts the reconnect.
                serverport = Convert.ToInt32(dispatchAddrs[1]);
                // A host name is resolved through DNS, while a literal IP is used as is after
                // trimming.
                if (!Validate.IsIPAdress(dispatchAddrs[0].Trim()))
                {
                    serverip = NetHelper.GetDnsIp(dispatchAddrs[0].Trim());
                }
                else
                {
                    serverip = dispatchAddrs[0].Trim();
                }

                // 调用服务注册
                dynamic jo = new JObject();

                //重新登录时，也要处理药师暂停状态
                if (StatusInfoDmn.Instance.isPharWaitPause || StatusInfoDmn.Instance.isPharPause)
                {
                    jo["isPause"] = 1; //暂停服务
                }
                else
                {
                    jo["isPause"] = 0;//取消暂停服务
                }
                //如果是自动审方，并且是药师，则传指定参数robot，告知是自动审方调度
                if (systemDmn.Instance.AutoDealWxCModePres && DoctorDmn.Instance.IsPharmacist)
                {
                    PelveNo.Instance.WriteLog($"HandleReconnect 如果是机器人自动审方，且是药师，登录调度服务传指定参数robot=1");
                    jo["robot"] = 1;//表示机器人自动审方
                }
                // Non-ASCII characters are escaped, so the payload is plain ASCII, for example
                // {"isPause":1,"robot":1}.
                string json = JsonConvert.SerializeObject(jo,
                Formatting.None,
                new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
                // Any nonzero return from the SDK registration is treated as a dispatch failure.
                if (ConsultSDK.PharmacistLogin(
                    serverip,
                   serverport,
                   DoctorDmn.Instance.fullName,
                   "",
                    DoctorDmn.Instance.account,
                   DoctorDmn.Instance.DispatherType,
                    DoctorDmn.Instance.SignableServerType,
                    json,
                    servercall, IntPtr.Zero,systemDmn.Instance.IsManSign) != 0)
                    throw new Exception("调度服务异常");
                PelveNo.Instance.WriteLog($"HandleReconnect 6");

                // The CMS callback is set only after registration succeeds, and only then are
                // isLogin and isConnect marked true.
                ConsultSDK.PharmacistSetCMSCallback(cmscall, IntPtr.Zero);
                global::RALTEVEX.Domain.StatusInfoDmn.Instance.isLogin = true;
                global::RALTEVEX.Domain.StatusInfoDmn.Instance.isConnect = true;
                // Re-applies the pause state to the new dispatch session, and sends a heartbeat
                // only when the SDK call returns 0.
                if (StatusInfoDmn.Instance.isPharWaitPause || StatusInfoDmn.Instance.isPharPause)
                {
                    if (ConsultSDK.PharmacistPauseService(true) == 0)
                        appm.Heart(2);//发送心跳包
                }
                else
                {
                    if (ConsultSDK.PharmacistPauseService(false) == 0)
                        appm.Heart(2);
                }

                // Leave status is re-sent independently of pause, and its heartbeat is sent
                // regardless of the SDK result.
                if (StatusInfoDmn.Instance.isPharLeave)
                {
                    ConsultSDK.PharmacistToLeave();
                    appm.Heart(2);//发送心跳包
                }


                PelveNo.Instance.WriteLog($"HandleReconnect 7");
                //每次都取一次浏览器窗口信息
                CommandPoster.Instance.PostCommand(CbCommandType.ReConnect, null);
                Messenger.Default.Send<object>(null, "Reconnect");
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"断线重连成功。", DoctorDmn.Instance.account));
                return true;
            }
            catch (Exception exp)
            {
                // Exceptions from every step above are rethrown, so no failure is reported through
                // the return value.
                throw exp;
            }
        }
    }
}
