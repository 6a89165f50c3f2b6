/*
 * Holds the signed-in doctor or pharmacist profile as a shared singleton. Copy fills it from a
 * Doctor object and ConvertToDoctor builds one back, and both also move the version value to or
 * from systemDmn. Derived properties classify the user from titleId through GetPharType, from
 * jobType and doctorType, or from the department name. Permission checks go through a
 * DoctorPermissionDmn, which answers false for every permission until its list has been loaded and
 * IsGetPermissions is set.
 */
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALTEVEX.Domain
{
    public class DoctorDmn
    {
        #region 单例
        private static object SyncRoot = new object();
        private static DoctorDmn instance = null;
        /// <summary>
        /// Lazily created under SyncRoot, like the other singletons; setting null makes the next
        /// read create an empty profile with default field values.
        /// </summary>
        public static DoctorDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new DoctorDmn(), null);
                    }
                }
                return instance;
            }
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }
        #endregion

        public string account { get; set; }
        
        public string fullName { get; set; }

        public string avatar { get; set; }

        /// <summary>
        /// Returned by SignableServerType unless signable is 0.
        /// </summary>
        public int serverType = 3;
        
        public int signable = 1;

        /// <summary>
        /// Starts empty, so IsPasswordValid stays false until a password is assigned.
        /// </summary>
        public string password = "";

        public string oriPassword = "";

        public string fingerCode = "";

        public string title { get; set; }

        public string titleId { get; set; }

        public string dpmtName { get; set; }

        public string loginId { get; set; }

        public string cnName { get; set; }

        public int hospitalId { get; set; }

        public int doctorType { get; set; }

        public int isVillage { get; set; }

        public int isAnalyzesReport { get; set; }

        public long storeId { get; set; }

        public string storeName { get; set; }

        public int scheduleNum { get; set; }

        public int isSchedu { get; set; }

        public int signApplyStatus { get; set; }

        /// <summary>
        /// SDK token, 目前用于AI医生
        /// </summary>
        public string dytoken = "";

        /// <summary>
        /// 跳转服务说明的url
        /// </summary>
        public string serviceNoticeUrl = "";

        public string dispatchAddr { get; set; }

        public List<FingerVO> fingers = null;

        public int jobType { get; set; }

        public int loginType { get; set; }

        public int preWay;
        /// <summary>
        /// 医网信授权，判断医生是否授权医网信 即:签名信息不为空 
        /// </summary>
        public bool IsYiWangXinAuthorization { get; set; }

        /// <summary>
        /// Returns true without any QR step when the permission is absent; otherwise the result
        /// depends on the authorization flag.
        /// </summary>
        public bool IsNoNeedYWXAuthorizationOrSuccess()
        {
            if (!permissionDmn.HasYiWangXinAuthorizationPermission())
            {
                PelveNo.Instance.WriteLog("DoctorDmn IsNoNeedYWXAuthorizationOrSuccess 没有医网信授权权限");
                return true;
            }
            else
            {
                return IsYWXAuthorizationSuccess();
            }
        }

        public bool IsYWXAuthorizationSuccess()
        {
            // Sends the request to show the QR code, then returns IsYiWangXinAuthorization as it
            // stands once the send returns.
            Messenger.Default.Send<object>(null, "ShowYiWangXinQrcode");
            return IsYiWangXinAuthorization;
        }

        public bool IsPasswordValid
        {
            get
            {
                if (password != null && password.Length > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsFingerCodeValid
        {
            get
            {
                if (fingerCode != null && fingerCode.Length > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public int SignableServerType
        {
            get
            {
                // With signable 0 the display-suppressing bus mode is returned whatever serverType
                // holds; with the default signable of 1 and serverType of 3 the result is 3.
                if (signable == 0)
                {
                    return (int)RALTEVEX.Domain.Common.BusType.BUS_MODE_DO_NOT_DISPLAY;
                }
                else
                {
                    return serverType;
                }
            }
        }

        /// <summary>
        /// Created together with the profile, so a replaced instance starts with an empty list and
        /// IsGetPermissions false.
        /// </summary>
        public DoctorPermissionDmn permissionDmn = new DoctorPermissionDmn();

        public bool IsCooperateDoctor()
        {
            // True only for jobType 1 or 2 combined with doctorType 1; for example jobType 2 with
            // doctorType 0 gives false.
            if ((jobType == 2 || jobType == 1) && doctorType == 1)
            {
                return true;
            }
            return false;
        }

        public string loginTypeString
        {
            get
            {
                string str = "";
                // Values outside 0 to 3 leave the string empty.
                switch (loginType)
                {
                    case 0:
                        str = "账号密码验证";
                        break;
                    case 1:
                        str = "指纹验证";
                        break;
                    case 2:
                        str = "人脸验证";
                        break;
                    case 3:
                        str = "人脸加指纹验证";
                        break;
                }
                return str;
            }

        }

        /// <summary>
        /// 修改药师业务类型的获取入口，先暂时这样， 需要新增一个药师类型接口
        /// </summary>
        /// <returns></returns>
        private int GetPharType()
        {
            try
            {
                int iType = -1;
                // Null titleId converts to 0 and gives -1; a non-numeric value throws and the
                // catch returns -1.
                int iTitle = Convert.ToInt32(titleId);
                // Traced: "1" gives 0, "2" gives 1, "0" gives -1. Above 2, "9" gives 0 and any
                // other value, such as "5", gives 2.
                if (iTitle <= 2)
                {
                    iType = iTitle - 1; //执业药师单独 普通药师0 主管药师1
                }
                else if (iTitle > 2)
                {
                    if (iTitle == 9)
                    {
                        iType = 0;
                    }
                    else
                    {
                        iType = 2;
                    }
                }
                return iType;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public int DispatherType
        {
            get
            {
                // Shifts the type up by two: "1" gives 2, "5" gives 4, and an unparsable titleId
                // gives 1.
                return GetPharType() + 2;
            }
        }

        public bool IsDoctor
        {
            get
            {
                // True only when titleId is above 2 and not 9.
                if (GetPharType() >= 2)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsPharmacist
        {
            get
            {
                // Exact complement of IsDoctor, so an unparsable titleId, which yields -1, counts
                // as a pharmacist.
                if (GetPharType() < 2)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsOpenHisPres
        {
            get
            {
                // Comparing the two ToString results amounts to comparing the boolean with true,
                // so this requires doctorType 0 and titleId exactly "2" or "9".
                if (doctorType == 0 //只有全职有权限开方
                 && (titleId == "2" || titleId == "9").ToString() == true.ToString()) //只有主管药师和执业药师有开方功能
                {
                    return true;
                }
                return false;
            }
        }

        //判断医生科室是否属于中医科或者中西医结合科
        public bool IsChineseMedicine
        {
            get
            {
                // A plain substring match on the department name, so any name containing either
                // text qualifies.
                if (dpmtName.Contains("中医") || dpmtName.Contains("中西医"))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsAccountValid
        {
            get
            {
                if (!string.IsNullOrEmpty(account))
                {
                    return true;
                }
                return false;
            }
        }

        
		/// <summary>
		/// Copies field by field; permissionDmn and IsYiWangXinAuthorization are not touched and
		/// keep their current values.
		/// </summary>
		public void Copy(Doctor doctor)
		{
			account = doctor.account;
			avatar = doctor.avatar;
			cnName = doctor.cnName;
			dispatchAddr = doctor.dispatchAddr;
			doctorType = doctor.doctorType;
			dpmtName = doctor.dpmtName;
			dytoken = doctor.dytoken;
			fingerCode = doctor.fingerCode;
			// Assigns the list reference, so this profile and the source Doctor share one list.
			fingers = doctor.fingers;
			fullName = doctor.fullName;
			hospitalId = doctor.hospitalId;
			isAnalyzesReport = doctor.isAnalyzesReport;
			isSchedu = doctor.isSchedu;
			isVillage = doctor.isVillage;
			jobType = doctor.jobType;
			loginId = doctor.loginId;
			loginType = doctor.loginType;
			oriPassword = doctor.oriPassword;
			password = doctor.password;
			scheduleNum = doctor.scheduleNum;
			serverType = doctor.serverType;
			serviceNoticeUrl = doctor.serviceNoticeUrl;
			signable = doctor.signable;
			signApplyStatus = doctor.signApplyStatus;
			storeId = doctor.storeId;
			storeName = doctor.storeName;
			title = doctor.title;
			titleId = doctor.titleId;
            dpmtId = doctor.dpmtId; 
			preWay = doctor.preWay;
			// The version is kept on systemDmn rather than on the profile, and ConvertToDoctor
			// reads it back from there.
			systemDmn.Instance.version = doctor.version;
		}

		/// <summary>
		/// Mirrors Copy in reverse, taking version from systemDmn, so a Copy followed by
		/// ConvertToDoctor gives back the same field values.
		/// </summary>
		public Doctor ConvertToDoctor()
		{
			var doctor = new Doctor()
			{
				account = account,
				avatar = avatar,
				cnName = cnName,
				dispatchAddr = dispatchAddr,
				doctorType = doctorType,
				dpmtName = dpmtName,
				dytoken = dytoken,
				fingerCode = fingerCode,
				fingers = fingers,
				fullName = fullName,
				hospitalId = hospitalId,
				isAnalyzesReport = isAnalyzesReport,
				isSchedu = isSchedu,
				isVillage = isVillage,
				jobType = jobType,
				loginId = loginId,
				loginType = loginType,
				oriPassword = oriPassword,
				password = password,
				scheduleNum = scheduleNum,
				serverType = serverType,
				serviceNoticeUrl = serviceNoticeUrl,
				signable = signable,
				signApplyStatus = signApplyStatus,
				storeId = storeId,
				storeName = storeName,
				title = title,
				titleId = titleId,
                dpmtId = dpmtId,
				version = systemDmn.Instance.version,
				preWay = preWay,
			};
			return doctor;
		}

        public bool IsMental()
        {
            // A dpmtId that does not parse, including the default empty string, skips the lookup
            // and yields true.
            if (long.TryParse(dpmtId, out long Id))
            {
                // A null mentalInfo or null id list counts as not found. With dpmtId "12", a list
                // holding 12 gives true and a list holding only 5 gives false.
                if (systemDmn.Instance.mentalInfo?.dpmtId?.Contains(Id) != true)
                {
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Kept as a string and parsed in IsMental.
		/// </summary>
		public string dpmtId = "";//非预约业务才开启精神卫生
    }

    /// <summary>
    /// 医生权限实体类
    /// </summary>
    public class DoctorPermissionDmn
    {


        private List<int> doctorPermissionList = new List<int>();
        /// <summary>
        /// 医生权限列表
        /// </summary>
        public List<int> DoctorPermissionList
        {
            get { return doctorPermissionList; }
            // Accepts null; IsHasPermission treats a null list like an empty one.
            set { doctorPermissionList = value; }
        }

        /// <summary>
        /// Must be set true after the list is filled, or every permission check returns false.
        /// </summary>
        public bool IsGetPermissions { get; set; }

        /// <summary>
        /// 是否有阿里大的处方接收权限
        /// </summary>
        /// <returns></returns>
        public bool HasSelnoToPermission()
        {
            return IsHasPermission((int)DoctorPermissionEnum.SELNOTO);
        }

        /// <summary>
        /// 是否有美团处方接收权限
        /// </summary>
        /// <returns></returns>
        public bool HasCyvariaPermission()
        {
            return IsHasPermission((int)DoctorPermissionEnum.CYVARIA);
        }

        /// <summary>
        /// 是否有网页端配置处方审核权限
        /// </summary>
        /// <returns></returns>
        public bool HasWebPresAudit()
        {
            return IsHasPermission((int)DoctorPermissionEnum.WEB_PRES_AUDIT);
        }

        /// <summary>
        /// 是否有平安网页端配置处方审核权限
        /// </summary>
        /// <returns></returns>
        public bool HasPinganWebPresAudit()
        {
            return IsHasPermission((int)DoctorPermissionEnum.PINGA_WEB_PRES_AUDIT);
        }

        /// <summary>
        /// 是否有美团网页端配置处方审核权限
        /// </summary>
        /// <returns></returns>
        public bool HasCyvariaWebPresAudit()
        {
            return IsHasPermission((int)DoctorPermissionEnum.CYVARIA_WEB_PRES_AUDIT);
        }

        /// <summary>
        /// 是否有拼多多权限
        /// </summary>
        /// <returns></returns>
        public bool HasPinDuoDuoPermission()
        {
            return IsHasPermission((int)DoctorPermissionEnum.PIN_DUO_DUO);
        }

        /// <summary>
        /// 是否有三方饿了么权限
        /// </summary>
        /// <returns></returns>
        public bool HasELeMeThirdDataModePermission()
        {
            return IsHasPermission((int)DoctorPermissionEnum.ELE_ME_THIRD_DATA);
        }

        /// <summary>
        /// 是否有处方接收和审核权限
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        private bool IsHasPermission(int permission)
        {
            // The loaded flag is checked first, so a filled list is ignored until it is set.
            if (!IsGetPermissions)
            {
                return false;
            }

            if (doctorPermissionList == null || doctorPermissionList.Count == 0)
            {
                return false;
            }

            // Membership test on the enum's integer value; a duplicate entry has no further
            // effect.
            if (doctorPermissionList.Contains(permission))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否有医网信授权权限
        /// </summary>
        /// <returns></returns>
        public bool HasYiWangXinAuthorizationPermission()
        {
            return IsHasPermission((int)DoctorPermissionEnum.YWX_AUTHORIZATION);
        }

        /// <summary>
        /// 是否有临床路径相关的权限
        /// </summary>
        /// <returns></returns>
        public bool HasClinicalPathwayPermission()
        {
            return IsHasPermission((int)DoctorPermissionEnum.CLINICAL_PATH_WAY);
        }
    }
}
