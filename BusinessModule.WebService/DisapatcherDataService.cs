/*
 * Client that posts a doctor account to the doctorDelay endpoint of a service whose base address
 * comes from DispatcherDataConfig.xml, and returns the reply's jobType. GetInstance loads the
 * address once, and GetDoctorDistinguish reports failure through a sentinel value instead of an
 * exception.
 */
using System;

namespace BusinessModule.WebService
{
    public class DisapatcherDataService
    {
        static HttpWebService web = new HttpWebService();
        public static string sBaseUrl = "";
        private static DisapatcherDataService instance = null;

        public static DisapatcherDataService GetInstance()
        {
            if (instance == null)
            {
                // Unlike ComplianceService, the URL is read before the instance is assigned, so if
                // the read throws, instance stays null and the next call tries again.
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("DispatcherDataConfig.xml", "Url");
                instance = new DisapatcherDataService();
            }
            return instance;
        }

        /// <summary>
        /// 判断医生是否为 司机医师
        /// </summary>
        /// <param name="account"></param>
        public void GetDoctorDistinguish(string account, ref int jobType)
        {


            try
            {
                string sUrl = sBaseUrl + "doctorDelay";
                var param = new GetDoctorDistinguishParam();
                param.account = account;
                RALTEVEX.Domain.WebService.Result<DoctorDistinguishVo> jsonResult = null;
                web.PostHttpData2(sUrl, param, ref jsonResult, 15000);
                // Every failure ends in the catch below: a code other than "0", a null reply or
                // null result (as a NullReferenceException), or any exception from PostHttpData2.
                if (jsonResult.resultCode != "0")
                {
                    throw new Exception("执行失败");
                }
                jobType = jsonResult.result.jobType;


            }
            catch (Exception)
            {
                // -999 marks failure, and because the method never throws, callers can tell a
                // failed call from a real jobType only by this value.
                jobType = -999;
            }
        }
    }
}
