/*
 * Asks a remote counting service how many new trainings exist for a workstation account.
 * GetNewTrainingCount posts a TrainingCountParam to the configured base address plus a fixed path,
 * with a 15000 timeout value, and reads the count from the TSResult reply. A missing reply or a
 * non-zero code becomes an exception, and every failure is rethrown with a prefixed message and
 * the original kept as the inner exception.
 */
using Common.Tools;
using System;
using System.Runtime.Serialization;

namespace BusinessModule.WebService
{
    public class TrainingService
    {
        /// <summary>
        /// 培训服务
        /// </summary>
        private HttpWebService web = new HttpWebService();

        /// <summary>
        /// 培训计数服务地址
        /// </summary>
        private string baseUrl = ConfigHelper.GetXmlConfig("TrainingConfig.xml", "CountServer");

        public TrainingService()
        {
        }

        /// <summary>
        /// 获取新培训数
        /// </summary>
        /// <param name="account">工作站登录账号</param>
        /// <returns>新培训数</returns>
        public int GetNewTrainingCount(string account)
        {
            try
            {
                string url = baseUrl + "getTraningNews";

                var reqModel = new TrainingCountParam
                {
                    account = account
                };

                // Starts null so that a call which leaves it unset is reported below as having no
                // result.
                TSResult<object> result = null;

                web.PostHttpData(url, reqModel, ref result, 15000);

                if (result != null)
                {
                    // Zero means success; any other code throws the server's msg, which the outer
                    // catch wraps again.
                    if (result.code == 0)
                    {
                        return result.count;
                    }
                    else
                    {
                        throw new Exception(result.msg);
                    }
                }
                else
                {
                    throw new Exception("没有结果");
                }
            }
            catch (Exception e)
            {
                throw new Exception("获取新培训数失败," + e.Message, e);
            }
        }



        [DataContract]
        public class TrainingCountParam
        {
            [DataMember]
            public string account { get; set; }
        }

        [DataContract]
        public class TSResult<T>
        {
            [DataMember]
            public string msg { get; set; }

            [DataMember]
            public int code { get; set; }

            [DataMember]
            public int count { get; set; }

            [DataMember]
            public T data { get; set; }
        }
    }
}
