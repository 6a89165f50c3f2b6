/*
 * Client for a remote pharmacy service, reached through one shared instance from GetInstance. Each
 * call reads the AppmUrl setting from NetConfig.xml, adds an endpoint name and posts a parameter
 * object through web.PostHttpData into a Result<T>. It then copies resultObject into the caller's
 * ref argument and returns resultCode as an int. Login and LoginByFinger store the returned
 * Doctor's loginId in tokenId, and most other requests send that token. Calls that need the token
 * must therefore follow a login or an assignment to TokenId. Errors are rethrown as a new
 * Exception with a prefixed message and the original as inner exception; Heart instead discards
 * them.
 */
using System;
using System.Collections.Generic;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;

namespace BusinessModule.WebService
{
    public partial class APPMWebService
    {
        /// <summary>
        /// Created on the first GetInstance call and reused after that, so tokenId and sBaseUrl are
        /// shared by every caller that goes through GetInstance.
        /// </summary>
        private static APPMWebService instance = null;

        /// <summary>
        /// Setting this replaces the token sent by every later request on this instance, the same
        /// way a successful login does.
        /// </summary>
        public string TokenId
        {
            get { return tokenId; }
            set { tokenId = value; }
        }

        /// <summary>
        /// Lazy creation: the first call builds the object and every later call returns that same
        /// object.
        /// </summary>
        public static APPMWebService GetInstance()
        {
            if (instance == null)
            {
                instance = new APPMWebService();
            }
            return instance;
        }

        /// <summary>
        /// Fetches schedules between startTime and endTime. The caller's list is replaced only when
        /// the service returns code 0; on any other code the caller's list is left as it was and
        /// the code is returned.
        /// </summary>
        public int SchedulingList(string startTime, string endTime, ref List<Scheduling> scheduling)
        {
            //正式地址
            sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
            // The endpoint name is appended directly, with no separator added, so the configured
            // AppmUrl must already end the way the service expects.
            string url = sBaseUrl + "phar!querySchedulingList";
            try
            {
                var p = new SchedulingListParam
                {
                    tokenId = this.tokenId,
                    startTime = startTime,
                    endTime = endTime
                };
                // Starts as null and is filled by PostHttpData through the ref argument.
                Result<List<Scheduling>> ret = null;

                web.PostHttpData(url, p, ref ret,15000);
                // Convert.ToInt32 on a string turns null into 0 and throws FormatException on
                // non-numeric text; that exception is wrapped by the catch below.
                if (Convert.ToInt32(ret.resultCode) == 0)
                {
                    scheduling = ret.resultObject;
                    foreach (var s in scheduling)
                    {
                        // For an entry with isexchange equal to 1, the change* fields overwrite
                        // the regular date, start and end. For example, a shift whose
                        // changeschedulingdate differs from schedulingdate is reported on the
                        // changed date. Entries with any other isexchange value keep their
                        // original values.
                        if (s.isexchange == 1)//调休
                        {
                            s.schedulingdate = s.changeschedulingdate;
                            s.starttime = s.changeschedustarttime;
                            s.endtime = s.changescheduendtime;
                        }
                    }
                }
                // The raw code is returned whether or not it was 0, so the caller must check it
                // before trusting the list.
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                // Keeps the original exception as InnerException so its stack trace is still
                // available.
                throw new Exception("查询出错!" + e.Message, e);
            }
        }


        /// <summary>
        /// Same request and result flow as SchedulingList, but for overtime records, and with no
        /// field rewriting afterwards.
        /// </summary>
        public int QueryOverTimeList(string startTime, string endTime, ref List<OverTime> queryOverTimes)
        {
            //正式地址
            sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
            string url = sBaseUrl + "phar!queryOverTimeList";
            try
            {
                // Reuses SchedulingListParam because this request carries the same three fields:
                // token, start time and end time.
                var p = new SchedulingListParam
                {
                    tokenId = this.tokenId,
                    startTime = startTime,
                    endTime = endTime
                };
                Result<List<OverTime>> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                if (Convert.ToInt32(ret.resultCode) == 0)
                {
                    // As in SchedulingList, queryOverTimes is assigned only on code 0.
                    queryOverTimes = ret.resultObject;
                }
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("查询出错!" + e.Message, e);
            }
        }


        //验证用户重复登录
        public int VerifyDoctor(string account, string password)
        {
            // Checks an account and password against the service and returns its code; the Doctor
            // in the response is not kept, and tokenId is not changed.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm VerifyDoctor");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!verifyDoctor.ft";

                // No tokenId is sent, so this call works before any login.
                var p = new VerifyParam { account = account, password = password };
                Result<Doctor> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);

                int rs = 0;
                // Uses TryParse instead of Convert.ToInt32, so a non-numeric resultCode returns -7
                // instead of throwing. A null resultCode also fails TryParse and returns -7.
                if (int.TryParse(ret.resultCode, out rs))
                {
                    return rs;
                }
                else
                {
                    return -7;
                }
            }
            catch (Exception e)
            {
                throw new Exception("验证失败," + e.Message, e);
            }
        }


        //登录
        public int Login(string account, string password, string ipaddress, string version, string networkip, string networkaddr, string networkname, ref Doctor doct)
        {
            try
            {
                // Password login; on success it also sets tokenId, which every token-bearing call
                // afterwards depends on.
                CommandLog.GetLog().WriteLog("Call Appm Login");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!pharLogin.ft";
                // No tokenId is included because the token is what this call obtains.
                var p = new LoginParam
                {
                    account = account,
                    password = password,
                    ip = ipaddress,
                    version = version,
                    networkIp = networkip,
                    networkName = networkname,
                    networkAddr = networkaddr
                };

                Result<Doctor> ret = null;
                web.PostHttpData(url, p, ref ret, 15000);
                // doct is replaced only when the code is 0.
                if (Convert.ToInt32(ret.resultCode) == 0)
                {
                    doct = ret.resultObject;
                }
                // This check reads doct after the conditional assignment. When the code is not 0,
                // a non-null Doctor that the caller passed in still supplies tokenId through its
                // loginId.
                if (doct != null)
                {
                    tokenId = doct.loginId;
                }
                
                // Returns the same code that was checked above; a nonzero value means doct may
                // still hold whatever the caller passed in.
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("登录失败," + e.Message, e);
            }
        }
        /// <summary>
        /// 新增加班
        /// </summary>
        public int addOvertime(List<OverTime> overTimeList)
        {
            try
            {

                // Adds a batch of overtime records in one request. Unlike most methods here, a
                // failure code is turned into an exception instead of being returned.
                CommandLog.GetLog().WriteLog("Call Appm addOvertime");
                //正式地址
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!addOvertime.ft";
                // The whole OverTime list is sent as given; only the token is added.
                var p = new AddOvertimeParam
                {
                    tokenId = this.tokenId,
                    overtimelist = overTimeList
                };

                Result<object> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                // Compares the code as a string, so only the exact text "0" counts as success. Any
                // other value, including null, raises an exception carrying the service's msg.
                if (ret.resultCode != "0")
                {
                    throw new Exception(ret.msg);
                }
                
                // Reached only when the code equals "0", so the returned value here is always 0.
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                // Rewraps with the inner message unchanged and no prefix, so callers see ret.msg
                // directly for a service-reported failure.
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// 更新加班
        /// </summary>
        public int updateOvertime(int overtimeId,string overtimeDate,int overtime)
        {
            try
            {

                // Updates one overtime entry by its id; the service code is returned, not thrown,
                // so callers must check it.
                CommandLog.GetLog().WriteLog("Call Appm updateOvertime");
                //正式地址
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!updateOvertime.ft";
                // The date is passed as a string exactly as given; nothing here checks its format.
                var p = new updateOvertimeParam
                {
                    tokenId = this.tokenId,
                    overtimeId = overtimeId,
                    overtimeDate = overtimeDate,
                     overtime= overtime
                };

                Result<object> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                // The response body in ret.resultObject is ignored; only the code matters.
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("修改失败，" + e.Message, e);
            }
        }
        /// <summary>
        /// 删除加班
        /// </summary>
        public int deleteOvertime(List<OverTime> overtimelist)
        {
            try
            {

                // Deletes overtime entries by sending only their id values, not the full records.
                CommandLog.GetLog().WriteLog("Call Appm deleteOvertime");
                //正式地址
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!deleteOvertime.ft";

                var p = new deleteOvertimeParam
                {
                    tokenId = this.tokenId
                };
                // Builds the id list in the same order as the input. An empty input list sends an
                // empty id list, and a null input throws inside the loop and is wrapped by the
                // catch.
                var ids = new List<int>();
                foreach (var o in overtimelist)
                {
                    ids.Add(o.id);
                }

                // Assigned after the initializer because the ids are built from overtimelist
                // first.
                p.overtimelist = ids;
                Result<object> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("删除失败，" + e.Message, e);
            }
        }

        #region 指纹登录
        /// <summary>
        /// 指纹登录
        /// </summary>
        /// <param name="account">账号</param>
        /// <param name="fingerNo">指纹1</param>
        /// <param name="ipaddress">IP地址</param>
        /// <param name="version">版本</param>
        /// <param name="networkip">网络IP</param>
        public int LoginByFinger(string account, string fingerNo, string ipaddress, string version, string networkip, string networkaddr, string networkname, ref Doctor doct)
        {
            try
            {
                // Fingerprint version of Login: same LoginParam type and same result handling,
                // with fingerNo sent in place of password.
                CommandLog.GetLog().WriteLog("Call Appm LoginByFinger");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!fingerprintLogin.ft";
                var p = new LoginParam
                {
                    account = account,
                    fingerNo = fingerNo,
                    ip = ipaddress,
                    version = version,
                    networkIp = networkip,
                    networkName = networkname,
                    networkAddr = networkaddr
                };

                Result<Doctor> ret = null;
                web.PostHttpData(url, p, ref ret, 15000);
                if (Convert.ToInt32(ret.resultCode) == 0)
                {
                    doct = ret.resultObject;
                }
                // As in Login, tokenId comes from doct whenever doct is non-null, even if the code
                // was not 0 and doct is the caller's own object.
                if (doct != null)
                {
                    tokenId = doct.loginId;
                }

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("指纹登录失败，" + e.Message, e);
            }
        }
        #endregion


        //登出
        public void Logout(string account)
        {
            try
            {
                // Sends the current token and account to end the session.
                CommandLog.GetLog().WriteLog("Call Appm Logout");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!pharLogout.ft";

                // tokenId is read here but not cleared afterwards, so it stays set until the next
                // login or TokenId assignment.
                var p = new LoginParam {tokenId=tokenId, account = account };
                Result<object> ret = null;

                // The response is not examined; only an exception from the post reaches the
                // caller, wrapped with a prefix.
                web.PostHttpData(url, p, ref ret, 15000);
            }
            catch (Exception e)
            {
                throw new Exception("登出失败，" + e.Message, e);
            }
        }

        //websocket的心跳
        public void Heart(int type)
        {
            try
            {
                // Logs the type value and posts it with the token; every exception is discarded by
                // the empty catch, so a failed heartbeat is never reported to the caller.
                CommandLog.GetLog().WriteLog(string.Format("Call Appm Heart {0}", type));
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!heart.ft";

                var p = new HeartParam{tokenId=tokenId,type=type};
                Result<object> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
            }
            catch
            {
            }
        }

        //启动业务
        public int StartBusiness(string appUserId, long ticketId, long apptId, string pharname, ref long businessId, int type, long dataId, int sign, int busiType = 0, long? couponId = 0, string couponCode = null, int? consultType=0)
        {
            try
            {
                // Starts a business session and writes the id the service returns into businessId.
                CommandLog.GetLog().WriteLog("Call Appm StartBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!startBusiness.ft";
                // couponId is sent as -1 only when the caller passes null; omitting it sends the
                // default of 0. A null consultType becomes 0. dataId is sent in the dateId
                // property.
                var p = new BusinessParam
                {
                    tokenId = this.tokenId,
                    appUserId = appUserId,
                    pharname = pharname,
                    type = type,
                    dateId = dataId,
                    sign = sign,
                    ticketId = ticketId,
                    apptId = apptId,
                    busiType = busiType,
                    couponId = !couponId.HasValue ? -1 : couponId.Value,
                    couponCode = couponCode,
                    consultType = consultType.HasValue ? consultType.Value : 0
                };

                Result<long?> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                // businessId is overwritten only when the service returns a value; otherwise the
                // caller's previous value is kept while the code is still returned.
                if (ret.resultObject.HasValue)
                {
                    businessId = ret.resultObject.Value;
                }
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("启动业务失败，" + e.Message, e);
            }
        }


        //启动业务(无ID)
        public int PcStartBusiness(string storeId, string pharname, long hospitalId, int type, long ticketId, ref long businessId)
        {
            try
            {
                // Starts a session without a user id, keyed by store, hospital, type and ticket.
                CommandLog.GetLog().WriteLog("Call Appm PcStartBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!pcStartBusiness.ft";
                var p = new PcBusinessParam
                {
                    tokenId = this.tokenId, 
                    storeId = storeId,
                    pharname = pharname,
                    hospitalId = hospitalId,
                    type = type,
                    ticketId = ticketId
                };

                Result<long> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                // Assigned unconditionally, unlike StartBusiness, because the result type here is
                // a non-nullable long.
                businessId = ret.resultObject;

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("启动业务失败，" + e.Message, e);
            }
        }
        /// <summary>
        /// Variant of PcStartBusiness that also sends a source flag and business tags and returns a
        /// full PCStartBusiResult instead of a single id.
        /// </summary>
        public int PcStartBusinessSafe(string storeId, string pharname, long hospitalId, int type, long ticketId, ref PCStartBusiResult result)
        {
            try
            {
                // Logs the same text as PcStartBusiness, so the log alone does not show which of
                // the two was called.
                CommandLog.GetLog().WriteLog("Call Appm PcStartBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // This endpoint name has no ".ft" suffix, unlike the one in PcStartBusiness.
                var url = sBaseUrl + "phar!pcStartBusinessSafe";
                var p = new PcBusinessParam
                {
                    tokenId = this.tokenId,
                    storeId = storeId,
                    pharname = pharname,
                    hospitalId = hospitalId,
                    type = type,
                    ticketId = ticketId,
                    source = BusinessDmn.Instance.IsThirdAuditPres? 1:0,
                };
                // Only the first matching check supplies a tag, in this order: BMApp, then XF,
                // then QGYB. For example, if both IsBModeAppBusiness and IsMInsuranceBusiness are
                // true, only "BMApp" is added.
                string tag = "";
                if (BusinessDmn.Instance.IsBModeAppBusiness())
                {
                    tag = "BMApp";
                }
                else if (BusinessDmn.Instance.IsZenvobexBusiness())
                {
                    tag = "XF";
                }
                else if (BusinessDmn.Instance.IsMInsuranceBusiness)
                {
                    tag = "QGYB";
                }

                if (!string.IsNullOrEmpty(tag))
                {
                    p.tags.Add(tag);
                }
                // Checked separately from the chain above, so "JSJB" can be added next to one of
                // the other tags, giving at most two tags.
                if (BusinessDmn.Instance.IsMentalConsult())
                {
                    p.tags.Add("JSJB");
                }
                Result<PCStartBusiResult> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                // Uses the null-conditional operator when reading the result, so a null ret makes
                // result null at this point.
                result = ret?.resultObject;

                // The return statement reads ret.resultCode without a null check; any exception it
                // raises is wrapped by the catch.
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("启动业务失败，" + e.Message, e);
            }
        }
        public int EndBusiness(long businessId, string longitude, string latitude, string custAddr,string symptonKey,string sympton, int? consultType, string sfz, int iHospitalDiagnose)
        {
            try
            {
                // Ends a business session and sends location, address, symptom and identity
                // details with it.
                CommandLog.GetLog().WriteLog("Call Appm EndBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!endBusiness.ft";
                // symptonKey is sent as syptmFlag, and a null consultType is sent as 0.
                var p = new EndBusinessParam
                {
                    tokenId = this.tokenId,
                    busiId = businessId,
                    latitude = latitude,
                    longitude = longitude,
                    custAddr = custAddr,
                    syptmFlag = symptonKey,
                    sympton = sympton,
                    consultType = consultType.HasValue ? consultType.Value : 0
                };
                // sfz and confirmed are set after the initializer; iHospitalDiagnose is sent as
                // the confirmed field.
                p.sfz = sfz;
                p.confirmed = iHospitalDiagnose;
                Result<object> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用结束业务接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Ends a session started by one of the Pc start methods, sending only the token, the
        /// business id and the type.
        /// </summary>
        public int PcEndBusiness(long businessId, int type)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm PcEndBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!pcEndBusiness.ft";
                var p = new PcEndBusinessParam
                {
                    tokenId = this.tokenId,
                    busiId = businessId,
                    type = type
                };

                Result<object> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用结束业务接口失败，" + e.Message, e);
            }
        }
        /// <summary>
        /// Extended version of PcEndBusiness that also sends sfz, sfzUrl and the confirmed flag,
        /// and posts to an endpoint name without ".ft". Its log line reads "PcEndBusiness" as well.
        /// </summary>
        public int PcEndBusinessSafe(long businessId, int type, string sfz, string sfzUrl, int iHospitalDiagnose)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm PcEndBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!pcEndBusinessSafe";
                var p = new PcEndBusinessParam
                {
                    tokenId = this.tokenId,
                    busiId = businessId,
                    type = type,
                    sfz = sfz,
                    sfzUrl = sfzUrl,
                    confirmed=iHospitalDiagnose
                };

                Result<object> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用结束业务接口失败，" + e.Message, e);
            }
        }


        #region 患者信息相关接口
        /// <summary>
        /// 添加患者信息
        /// </summary>
        public int AddPhoneUserInfo(PhoneUser phoneUser, ref long userId)
        {
            try
            {
                // Creates a patient record and returns its new id through userId.
                CommandLog.GetLog().WriteLog("Call Appm AddPhoneUserInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "vill!addPhoneUser.ft";

                // The caller's PhoneUser object is changed here and posted as the request body
                // itself, so it keeps this tokenId after the call.
                phoneUser.tokenId = this.tokenId;

                Result<long> ret = null;
                web.PostHttpData(url, phoneUser, ref ret, 15000);
                // userId is assigned whatever the code is, so callers should check the returned
                // code before using it.
                userId = ret.resultObject;
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取用户信息接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// 修改患者信息
        /// </summary>
        public int EditPhoneUserInfo(PhoneUser phoneUser)
        {
            try
            {
                // Saves changes to a patient record; as in AddPhoneUserInfo, the caller's object
                // gets tokenId and is sent as the request body.
                CommandLog.GetLog().WriteLog("Call Appm EditPhoneUserInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "vill!chagePhoneUser.ft";

                phoneUser.tokenId = this.tokenId;

                Result<long> ret = null;
                web.PostHttpData(url, phoneUser, ref ret, 15000);
                // The returned long in resultObject is ignored; only the code reaches the caller.
                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取用户信息接口失败，" + e.Message, e);
            }
        }
        //获取客户自定义用户信息
        public int GetPhoneUserInfo(string appUserId, ref PhoneUser phoneUser)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPhoneUserInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!getPhoneUserInfo.ft";

                // Looks up a user by appUserId; GetPhoneUserInfoById uses the same parameter type
                // but fills userId and calls a different endpoint.
                var p = new PhoneUserParam { tokenId = tokenId, appUserId = appUserId };
                Result<PhoneUser> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                // phoneUser is replaced whatever the code is, so on failure it may become null.
                phoneUser = ret.resultObject;

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取用户信息接口失败，" + e.Message, e);
            }
        }

        //获取客户自定义用户信息
        public int GetPhoneUserInfoById(long userId, ref PhoneUser phoneUser)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPhoneUserInfoById");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!getUserInfoByUserId.ft";

                // Only tokenId and the numeric userId are set, so the service selects the record
                // by id alone.
                var p = new PhoneUserParam { tokenId = tokenId, userId = userId };
                Result<PhoneUser> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                phoneUser = ret.resultObject;

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取用户信息接口失败，" + e.Message, e);
            }
        }



        //获取客户自定义用户列表
        public int GetPhoneUsersByPhone(int page,int rows,string phone, ref PhoneUserList phoneUsers)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPhoneUsersByPhone");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "vill!searchPhoneUsers.ft";

                // Paged search by phone number; page and rows are passed through without any
                // checks.
                var p = new PhoneUserParam { tokenId = tokenId ,page= page,rows=rows,phoneNum=phone};
                Result<PhoneUserList> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                phoneUsers = ret.resultObject;

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取用户信息接口失败，" + e.Message, e);
            }
        }
        //获取签名客户自定义用户列表
        public int GetSignUserInfo(int page, int rows, int type, string contractCode, ref PhoneUserList phoneUsers)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetSignUserInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!getSignUserInfoNew.ft";

                // Paged list that also filters by type and contractCode, using a different
                // endpoint from the phone search.
                var p = new PhoneUserParam { tokenId = tokenId, page = page, rows = rows,type=type ,contractCode=contractCode};
                Result<PhoneUserList> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                phoneUsers = ret.resultObject;

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取用户信息接口失败，" + e.Message, e);
            }
        }
        //获取我的粉丝
        public int GetMyFans(int page, int rows, ref MyFansList myFans)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetMyFans");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // Paged request for the doctor's followers; the response is read as a MyFansList.
                var url = sBaseUrl + "phar!getDocUnreadMsg.ft";

                var p = new MyFansParam { tokenId = tokenId, page = page, rows = rows };
                Result<MyFansList> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                myFans = ret.resultObject;

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取用户信息接口失败，" + e.Message, e);
            }
        }
        #endregion


        /// <summary>
        /// 获取药店信息
        /// </summary>
        public int GetPcStoreInfo(string storeId, int type, ref PcStore pcStore)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPcStoreInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!pcGetStoreInfo.ft";

                // Fetches store details by storeId and type; pcStore is replaced with the response
                // whatever the code is.
                var p = new PcStoreParam { tokenId = tokenId, storeId = storeId,type = type };
                Result<PcStore> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                pcStore = ret.resultObject;

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取用户信息接口失败，" + e.Message, e);
            }
        }

        //获取呼叫者周边药店信息
        public int GetNearByStore(string userId,string longitude,string latitude, ref Store store)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetNearByStore");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!getNeerByStore.ft";

                // Sends the caller's user id and coordinates as strings; the service chooses which
                // nearby store to return.
                var p = new NearByStoreParam { tokenId = tokenId, userId = userId,longitude=longitude,latitude=latitude };
                Result<Store> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                store = ret.resultObject;

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取周边药店接口失败，" + e.Message, e);
            }
        }

        //获取用户关联药店信息
        public int GetPhoneUserStore(string userId, ref Store store)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPhoneUserStore");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                var url = sBaseUrl + "phar!queryStoreByPhone.ft";

                // Only userId is set, so longitude and latitude are left unset in this request.
                var p = new NearByStoreParam { tokenId = tokenId, userId = userId };
                Result<Store> ret = null;

                web.PostHttpData(url, p, ref ret, 15000);
                store = ret.resultObject;
                // Copies storeId into storeid so code reading either property sees the same value.
                // This reads the returned store directly, so a null resultObject throws and is
                // wrapped by the catch.
                store.storeid = store.storeId;

                return Convert.ToInt32(ret.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取用户关联药店药店接口失败，" + e.Message, e);
            }
        }
    }
}
