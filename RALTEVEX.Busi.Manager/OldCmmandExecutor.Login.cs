/*
 * Runs a login command from start to finish. It authenticates by face JSON, password or
 * fingerprint, then loads server configuration, drug configuration and server time into systemDmn.
 * It saves the doctor record to doctor.json and copies it into DoctorDmn. It then resolves the
 * dispatch server address, loads permissions through GetDoctorPermission, and logs into the
 * dispatch service through ConsultSDK with a JSON parameter built partly from those permissions.
 * Only after that does it mark StatusInfoDmn as logged in and signal the background checkers; any
 * failure is logged to both logs and rethrown.
 */
using BusinessModule;
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace RALTEVEX.Busi.Manager
{
    public partial class OldCmmandExecutor
    {
        /// <summary>
        /// Returns true only when every step succeeds; every failure leaves through the catch block
        /// as an exception. Shared state assigned before the failing step (ServerConfig, DoctorDmn
        /// contents, doctor.json) is left in place.
        /// </summary>
        public bool HandleLogin(OldCommand cmd, ref object response)
        {
            try
            {
                // Login requires prior initialisation; otherwise it fails before reading the
                // request.
                if (!StatusInfoDmn.Instance.isInit) { throw new Exception("尚未初始化"); }

                // Starts at -1, so a request with no face JSON, password or fingerprint skips all
                // three branches and fails the res < 0 check, with GetWebServiceErr(-1) as the
                // message.
                int res = -1;
                PharmacistLoginRequest request = cmd.data as PharmacistLoginRequest;
                if (request == null)
                {
                    throw new Exception("登录参数异常");
                }
                PelveNo.Instance.WriteLog("HandleLogin 获取请求参数");

                Doctor doctorModel = null;
                if (!string.IsNullOrEmpty(request.json))
                {
                    // 人脸验证方式
                    Result<Doctor> doctorResult = null;
                    // Face path: the request already carries a serialised Result<Doctor>, so no
                    // login call is made here. The login id becomes appm's token for later calls,
                    // and res is forced to 0.
                    JsonHelper.ReadObjectFromStringUtf8(request.json, ref doctorResult);
                    doctorModel = doctorResult.resultObject;
                    if (doctorModel == null)
                    {
                        PelveNo.Instance.WriteLog($"HandleLogin 人脸方式登录，但返回的json解析失败");
                        throw new Exception("登录异常，请检查账号信息");
                    }
                    appm.TokenId = doctorModel.loginId;
                    PelveNo.Instance.WriteLog($"HandleLogin 人脸方式登录，Set appm.TokenId={doctorModel.loginId}");
                    res = 0;
                    //指纹或者人脸
                    if (string.IsNullOrEmpty(request.fingerCode))
                    {
                        // A fingerprint code sent along with the face JSON marks the login as
                        // mixed face and finger.
                        doctorModel.loginType = (int)DoctorLoginTypeEnum.FaceLogin;
                    }
                    else
                    {
                        doctorModel.loginType = (int)DoctorLoginTypeEnum.MixFaceFingerLogin;
                    }
                }
                else if (request.password != null && request.password.Length > 0)
                {//密码登录
                    // The password is checked before the fingerprint, so a request carrying both
                    // logs in by password. The login type is set only when a doctor object came
                    // back.
                    res = appm.Login(request.account, request.password, NetHelper.GetIpAddress(), request.version, request.netIp, request.netAddr, request.netName, ref doctorModel);
                    if (doctorModel != null) { doctorModel.loginType = (int)DoctorLoginTypeEnum.AccountLogin; }
                }
                else if (request.fingerCode != null && request.fingerCode.Length > 0)
                {//指纹登录
                    // Reached only when the face JSON and the password are both empty.
                    res = appm.LoginByFinger(request.account, request.fingerCode, NetHelper.GetIpAddress(), request.version, request.netIp, request.netAddr, request.netName, ref doctorModel);
                    if (doctorModel != null) { doctorModel.loginType = (int)DoctorLoginTypeEnum.FingerLogin; }
                }

                if (res < 0)
                {
                    throw new Exception(GetWebServiceErr(res));
                }


                // A non-negative result code with no doctor object still counts as a failed login.
                if (doctorModel == null)
                {
                    throw new Exception("登录异常，请检查账号信息");
                }

                //获取服务器配置信息
                //登录成功后，研发要求的：获取服务器配置信息(当前服务器时间，缓存的同步时间)，以支持医师端密码修改
                ServerConfigVo configs = null;
                int confRst = -1;
                // Retries only when the call throws, sleeping 100, 200 and then 300 ms. A call
                // that returns normally ends the loop whatever its result code.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        confRst = appm.GetServerConfigs(out configs);
                        break;
                    }
                    catch
                    {
                        PelveNo.Instance.WriteLog($"HandleLogin WebGetStoreExtraInfos 失败 i={i}");
                        System.Threading.Thread.Sleep((i + 1) * 100);
                    }
                }

                // Catches both a nonzero result code and three exceptions in a row, since confRst
                // then stays -1.
                if (confRst != 0)
                {
                    throw new Exception("获取服务器配置信息失败");
                }
                systemDmn.Instance.ServerConfig = configs;

                //医师端药品库配置信息
                try
                {
                    DrugConfig drugConfig = null;
                    // Drug configuration is optional: an exception here is only logged, and
                    // DrugConfig keeps its old value because the assignment is skipped.
                    APPMWebService.GetInstance().GetRemoteDrugConfigs(ref drugConfig);
                    systemDmn.Instance.DrugConfig = drugConfig;
                }
                catch (Exception ex)
                {
                    BusinessLog.GetLog().WriteLog(ex.ToString());
                }

                try
                {
                    //服务器当前时间为空 或者 运行时间记录器为空，全部赋值
                    if (string.IsNullOrEmpty(systemDmn.Instance.serverTime) || systemDmn.Instance.runTimeStopwatch == null)
                    {
                        string serTime = "";
                        // Fetched only when no server time is held yet or the stopwatch is
                        // missing, so later logins keep the first value. The stopwatch starts with
                        // it to measure elapsed time since that fetch, so the two are set together
                        // and only when a non-empty time came back.
                        appm.GetServerTime(ref serTime);
                        if (!string.IsNullOrEmpty(serTime))
                        {
                            systemDmn.Instance.serverTime = serTime;
                            systemDmn.Instance.runTimeStopwatch = new Stopwatch();
                            systemDmn.Instance.runTimeStopwatch.Start();
                        }
                    }
                }
                catch
                {
                }

                //保存Doctor
                try
                {
                    // The file sits in the application base directory and is deleted before
                    // saving. Errors are swallowed so a file problem never blocks login.
                    string docFile = AppDomain.CurrentDomain.BaseDirectory + "doctor.json";
                    if (File.Exists(docFile))
                        File.Delete(docFile);
                    JsonHelper.SaveObjectToFile(docFile, doctorModel);
                }
                catch { }
                // Copy fills DoctorDmn from the server's doctor record. The lines below then
                // replace account and credentials with the request's values; the account is logged
                // before and after so the two can be compared.
                DoctorDmn.Instance.Copy(doctorModel);

                PelveNo.Instance.WriteLog("HandleLogin DatabaseAccount:" + DoctorDmn.Instance.account);

                DoctorDmn.Instance.account = request.account;
                PelveNo.Instance.WriteLog("HandleLogin RequestAccount:" + request.account);

                DoctorDmn.Instance.password = request.password;
                DoctorDmn.Instance.oriPassword = request.oriPassword;
                DoctorDmn.Instance.fingerCode = request.fingerCode;
                systemDmn.Instance.version = request.version;
                PelveNo.Instance.WriteLog(string.Format("BusinessInfoDmn.Instance.doctorInfo.titleId ：{0}", DoctorDmn.Instance.titleId));

                //组调度IP
                string dispatchIP = "";
                int dispatchPort = 0;
                string server = "";
                if (!string.IsNullOrEmpty(DoctorDmn.Instance.dispatchAddr))
                {//获取医师配置的调度服务
                    // An address configured for the doctor takes precedence over DispatchServer2
                    // in NetConfig.xml.
                    server = DoctorDmn.Instance.dispatchAddr;
                }
                else
                {
                    server = ConfigHelper.GetXmlConfig("NetConfig.xml", "DispatchServer2");
                }

                // A value such as name:9000 splits into name and 9000, and only these first two
                // parts are read. A value without a colon throws here, and a non-numeric port
                // makes Convert.ToInt32 throw; both end in the outer catch.
                var servers = server.Split(':');
                if (servers.Length < 2)
                {
                    throw new Exception("调度服务配置异常");
                }
                dispatchPort = Convert.ToInt32(servers[1]);
                // A host that is not an IP address is resolved through DNS; an IP is used
                // directly.
                if (!Validate.IsIPAdress(servers[0].Trim()))
                {//域名解析
                    dispatchIP = NetHelper.GetDnsIp(servers[0].Trim());
                }
                else
                {//直接使用
                    dispatchIP = servers[0].Trim();
                }

                //医师药师标识
                int DispatherType = DoctorDmn.Instance.DispatherType;

                // Permissions are loaded before the authorization check and before pdata reads
                // permissionDmn below.
                GetDoctorPermission(doctorModel);
                if (!DoctorDmn.Instance.IsNoNeedYWXAuthorizationOrSuccess())
                {
                    throw new Exception("医网信授权失败");
                }

                //调度服务器用到这个
                JObject pdata = new JObject();
                // isPause is always 1, matching isPharPause being set to true after the dispatch
                // login. The other keys are added only when their conditions hold; for example, a
                // pharmacist in auto mode sends {"isPause":1,"robot":1}.
                pdata["isPause"] = 1;

                if (DoctorDmn.Instance.permissionDmn.HasELeMeThirdDataModePermission())
                {
                    pdata["isELeMe"] = 1;
                }

                if (systemDmn.Instance.AutoDealWxCModePres
                    && DoctorDmn.Instance.IsPharmacist)
                {//"机器人自动审方药师工作台，登录调度服务传指定参数"
                    PelveNo.Instance.WriteLog("HandleLogin 如果是机器人自动审方，且是药师，登录调度服务传指定参数robot=1");
                    pdata["robot"] = 1;
                }

                if (DoctorDmn.Instance.IsDoctor)
                {
                    pdata["preWay"] = DoctorDmn.Instance.preWay;
                }

                string logParam = JsonConvert.SerializeObject(pdata, new JsonSerializerSettings() { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
                //医师登录调度服务器
                //传递允许人工签名2，传递允许电子签名1
                PelveNo.Instance.WriteLog($"ConsultSDK.PharmacistLogin Type：{DispatherType}");
                // servercall is registered as the callback here. Any nonzero return fails the
                // login before the heartbeat, CMS callback or status flags are set.
                if (ConsultSDK.PharmacistLogin(dispatchIP, dispatchPort,
                    DoctorDmn.Instance.fullName, "", DoctorDmn.Instance.account, DispatherType,
                    DoctorDmn.Instance.SignableServerType, logParam, servercall, IntPtr.Zero) != 0)
                {
                    throw new Exception("调度服务异常");
                }

                //初始化
                appm.Heart(2);

                // The CMS callback is registered and the status flags are set only after the
                // dispatch login and heartbeat have gone through.
                ConsultSDK.PharmacistSetCMSCallback(cmscall, IntPtr.Zero);
                StatusInfoDmn.Instance.isLogin = true;
                PelveNo.Instance.WriteLog("HandleLogin set ispharpause true");
                StatusInfoDmn.Instance.isPharPause = true;
                StatusInfoDmn.Instance.isConnect = true;

                //启动医院HIS接口类型检查定时任务
                Messenger.Default.Send<object>(null, "StartHisPresChecker");
                //启动定方异常处方  捞取要处理的处方
                Messenger.Default.Send<object>(null, "StartDYReportChecker");

                //加载合作医师风险提示地址
                if (DoctorDmn.Instance?.IsCooperateDoctor() == true)
                {
                    // Only cooperating doctors load this URL; it is written straight into the
                    // DoctorDmn field through ref.
                    appm.GetServiceNoticeUrl(ref DoctorDmn.Instance.serviceNoticeUrl);
                }

                //获取快方服务厅登录链接
                try
                {
                    VerifyParam vp = null;
                    // The quick-login info is optional: it is stored only when the call returns 0
                    // with a non-null value, and exceptions are ignored.
                    if (appm.GetKFDoctorInfo(ref vp) == 0 && vp != null)
                    {
                        systemDmn.Instance.KFLoginInfo = vp;
                    }
                }
                catch
                {
                }

                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"登录成功，登录验证方式为{1}。", DoctorDmn.Instance.account, DoctorDmn.Instance.loginTypeString));

                return true;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("HandleLogin异常: " + ex.Message);
                // DoctorDmn.Instance is accessed with ?. so this failure log line is still written
                // if the instance is null.
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"登录失败，{1}", DoctorDmn.Instance?.account, ex.Message));
                // Rethrows after logging, so the caller receives the failure instead of a false
                // return.
                throw ex;
            }
        }

        /// <summary>
        /// Loads the doctor's permission codes into DoctorDmn.permissionDmn. For codes 100 and 101
        /// it also fetches a platform URL and stores it in ThirdPartyAddressDmn under a fixed key.
        /// Failures are only logged and never thrown.
        /// </summary>
        private void GetDoctorPermission(Doctor doct)
        {
            //GetDoctorPermiss没有意义了，默认无权限，需要从中台获取
            List<int> permissionList = new List<int>();
            string strpermission = "";
            foreach (var item in permissionList)
            {
                strpermission += item;
            }

            CommandLog.GetLog().WriteLog($"permissionListString={strpermission}");

            // On a zero result IsGetPermissions becomes true even if the list is empty. On any
            // other result nothing in permissionDmn changes.
            int res = appm.GetDoctorPermissionList(doct.account, ref permissionList);
            if (res == 0)
            {//请求成功
                DoctorDmn.Instance.permissionDmn.IsGetPermissions = true;
                if (permissionList != null && permissionList.Count > 0)
                {
                    // The list is stored only when it is non-null and non-empty.
                    DoctorDmn.Instance.permissionDmn.DoctorPermissionList = permissionList;
                    foreach (var item in permissionList)
                    {
                        // Each occurrence of code 100 or 101 triggers its own URL request; other
                        // codes need no extra call here.
                        if (item == 100)
                        {//阿里平台调用地址
                            string url = null;
                            res = appm.GetAliPlatformUrl(ref url);
                            if (res == 0)
                            {
                                string key = "AliPlatform";
                                // Removing an existing entry first lets a repeated code or a
                                // second login replace the URL, so Add never meets a key already
                                // present.
                                if (ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.ContainsKey(key))
                                {
                                    ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.Remove(key);
                                }
                                ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.Add(key, url);
                                CommandLog.GetLog().WriteLog($"ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.Add(key, url); key={key}, url={url}");
                            }
                            else
                            {
                                // A failed URL request is only logged; the permission list is
                                // still stored.
                                PelveNo.Instance.WriteLog("获取阿里平台地址失败 res==" + res);
                            }
                        }
                        else if (item == 101)
                        {//美团平台调用地址
                            string url = null;
                            res = appm.GetCyvariaPlatformUrl(ref url);
                            if (res == 0)
                            {
                                string key = "CyvariaPlatform";
                                // Same remove-then-add replacement as for code 100, under this
                                // code's own key.
                                if (ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.ContainsKey(key))
                                {
                                    ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.Remove(key);
                                }
                                ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.Add(key, url);
                                CommandLog.GetLog().WriteLog($"ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.Add(key, url); key={key}, url={url}");
                            }
                            else
                            {
                                PelveNo.Instance.WriteLog("获取美团平台地址失败 res==" + res);
                            }
                        }
                    }
                }
                else
                {
                    // Reached when the request returned 0 but no permission codes came back.
                    PelveNo.Instance.WriteLog("OnGetDoctorPermissionList 获取医生平台权限失败 permissionList == null || permissionList.Count = 0");
                }
            }

        }
    }
}
