/*
 * Holds process-wide session status flags and the times of call and business events in one lazily
 * created shared object. The flags cover initialisation, login, business, call, prescription
 * review, pause and connection states. They are public fields with no checks, so any code can
 * change them in any order.
 */
using System;

namespace RALTEVEX.Domain
{
    public class StatusInfoDmn
    {
        private static StatusInfoDmn instance = null;
        private static object SyncRoot = new System.Object();
        public bool isPreInit = false;   //是否预初始化
        public bool isInit = false; //是否初始化
        public bool isLogin = false;    //是否已经登录
        public bool isAssign = false;    //是否已经被分配业务
        public bool isInBusiness = false;    //是否处于业务当中
        public bool isInHisBusiness = false;    //是否是HIS进入
        public bool isWaitToEnd = false;    //是否等待处理结束
        public bool isInTalk = false; //是否已经说话(通话开始)
        public bool isInAuth = false; //审方状态
        public bool isPharLeave=false;     //药师是否处于离开状态
        public bool isPharWaitPause = false;  //药师是否等待暂停状态
        public bool isPharPause = false;  //药师是否处于暂停接单状态
        public bool isConnect = false;  //是否已经连接
        public bool isUdpReady = false; //UDP
        public bool isRefreshingUdp = false;    //UDP重连开关
        public bool isJustResumed = false;  //是否是进入前台初次被动更新，专用于广播区分坐席和计数干涉
        public bool isWaitToClose = false;  //是否即将被关闭，如业务，WSServer断开
        public bool isShowMoney = false;//是否显示药品价格，专用于确定处方信息是否查询药品价格
        public int lastLoginType = 0;   //最后登陆类型

        /// <summary>
        /// DateTime.MinValue marks a call start or end that has not been recorded yet.
        /// </summary>
        public DateTime talkStartTime = DateTime.MinValue;
        public DateTime talkEndTime = DateTime.MinValue;
        public static StatusInfoDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new StatusInfoDmn();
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
        /// <summary>
        /// Setting false through this property stamps lastOnlineBusiOverTime with local
        /// DateTime.Now every time, even if the flag was already false. Setting true changes only
        /// the flag. Writing the isInBusiness field directly skips the timestamp.
        /// </summary>
        public bool IsInBusiness {
            get
            {
                return this.isInBusiness;
            }
            set
            {
                this.isInBusiness = value;
                if (!value)
                {
                    this.lastOnlineBusiOverTime = DateTime.Now;
                }
            }
        }

        public bool IsTalk()
        {
            return isInTalk;
        }

        public DateTime lastOnlineBusiOverTime = DateTime.MinValue; //最后被叫结束接单时间
    }
}
