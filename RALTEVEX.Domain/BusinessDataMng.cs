/*
 * Exposes one shared BusinessDataMng instance that other code queries for the current session and
 * pharmacist status, reading the flags held by StatusInfoDmn and BusinessDmn rather than keeping
 * any of its own. Two helpers hand actions to the UI dispatcher, and the write variant always ends
 * by broadcasting an MvvmLight message. Two predicates combine those flags to decide when a
 * history-case state may be set after a business ends. FinallyPause is the one place here that
 * changes status flags.
 */
using RALTEVEX.Log;
using System;
using System.Threading;

namespace RALTEVEX.Domain
{
    public class BusinessDataMng
    {
        #region 单例
        /// <summary>
        /// Guards both the lazy creation in the getter and the replacement in the setter.
        /// </summary>
        private static object SyncRoot = new object();
        private static BusinessDataMng instance = null;
        /// <summary>
        /// Created on first read; the setter can swap the instance or clear it, and after a null is
        /// set the next read builds a fresh one.
        /// </summary>
        public static BusinessDataMng Instance
        {
            get
            {
                // The null check and the creation both run under SyncRoot, so concurrent first
                // reads share one instance; CompareExchange stores it only while the field is
                // still null.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        Interlocked.CompareExchange(ref instance, new BusinessDataMng(), null);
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

        #region 同步更新锁

        /// <summary>
        /// 加载数据包括初始化在内的 读锁
        /// </summary>
        public ReaderWriterLockSlim SyncLockObj = new ReaderWriterLockSlim();

        /// <summary>
        /// 执行读锁
        /// </summary>
        /// <param name="action"></param>
        public void ExcuteReadLockAction(Action action)
        {
            // CheckBeginInvokeOnUI runs the action at once when already on the UI thread,
            // otherwise queues it to the dispatcher and returns before it runs; an exception
            // thrown by the action is caught here and never reaches the caller.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    if (action != null)
                    {
                        action.Invoke();
                    }
                }
                catch (Exception ex)
                {

                }
            });
        }

        /// <summary>
        /// 执行写锁
        /// </summary>
        /// <param name="action"></param>
        public void ExcuteWriteLockAction(Action action)
        {
            // Dispatches the same way as ExcuteReadLockAction, and adds a notification after the
            // action.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    if (action != null)
                    {
                        action.Invoke();
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    // Being in finally, the message goes out even when the action is null or
                    // throws, so subscribers to this token hear about every call.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "InformationInteractionControlAddNewItem");
                }
            });
        }

        #endregion

        #region 状态信息
        /// <summary>
        /// These status queries only read StatusInfoDmn flags; IsOnlyPicture reads BusinessDmn
        /// instead.
        /// </summary>
        public bool IsInit()
        {
            return StatusInfoDmn.Instance.isInit;
        }

        public bool IsLogin()
        {
            return StatusInfoDmn.Instance.isLogin;
        }

        public bool IsConnect()
        {
            return StatusInfoDmn.Instance.isConnect;
        }

        //已分配业务 未页面确认
        public bool IsAssign()
        {
            return StatusInfoDmn.Instance.isAssign;
        }

        //是否正在业务中
        public bool IsInBusiness()
        {
            return StatusInfoDmn.Instance.IsInBusiness;
        }

        public bool IsInHisBusiness()
        {
            return StatusInfoDmn.Instance.isInHisBusiness;
        }

        //正在等待结束
        public bool IsWaitToEnd()
        {
            return StatusInfoDmn.Instance.isWaitToEnd == true;
        }

        public bool IsOnlyPicture()
        {
            return BusinessDmn.Instance.onlyPicture;
        }

        //药师是否正在请假
        public bool IsLeave()
        {
            return StatusInfoDmn.Instance.isPharLeave;
        }

        //药师是否正在等待暂停休息
        public bool IsWaitPause()
        {
            return StatusInfoDmn.Instance.isPharWaitPause;
        }

        //药师是否正在暂停休息
        public bool IsPause()
        {
            return StatusInfoDmn.Instance.isPharPause;
        }

        public bool IsJustResumed()
        {
            return StatusInfoDmn.Instance.isJustResumed;
        }


        /// <summary>
        /// 暂停休息处理
        /// </summary>
        public void FinallyPause()
        {
            //退出休息处理
            PelveNo.Instance.WriteLog("FinallyPause set ispharwaitpause false");
            // Clears the wait-pause flag before setting the pause flag, so the pharmacist moves
            // from waiting-to-pause to paused; each change is logged just before it is made.
            StatusInfoDmn.Instance.isPharWaitPause = false;
            PelveNo.Instance.WriteLog("FinallyPause set ispharpause true");
            StatusInfoDmn.Instance.isPharPause = true;
        }

        #endregion


        /// <summary>
        /// 业务结束后检查是否可以设置历史病例状态
        /// </summary>
        /// <returns></returns>
        public bool IsCanSetHisPresState()
        {
            // All nine conditions must hold at once. The elapsed-time test is strict: if the last
            // online business ended exactly 60 s ago the result is false, and at 61 s it is true.
            if (BusinessDmn.Instance.waitNum == 0 &&         //没有等待业务
                !StatusInfoDmn.Instance.IsInBusiness &&      //没有业务中
                StatusInfoDmn.Instance.isLogin &&            //已登录
                !StatusInfoDmn.Instance.isInHisBusiness &&   //业务为结束
                !StatusInfoDmn.Instance.isWaitToEnd &&       //非结束等待确认
                !StatusInfoDmn.Instance.isPharLeave &&       //药师非请假
                !StatusInfoDmn.Instance.isPharPause &&       //药师非休息
                !StatusInfoDmn.Instance.isPharWaitPause &&   //药师非休息中
                DateTime.Now.Subtract(StatusInfoDmn.Instance.lastOnlineBusiOverTime).TotalSeconds > 60)    //业务结束60秒后确认可以设置状态
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// 业务结束后检查是否可以设置省医历史病例状态
        /// </summary>
        /// <returns></returns>
        public bool IsCanSetHisFreeState()
        {
            // Looks only at the three pharmacist leave and pause flags; login, waiting count,
            // business state and elapsed time are not considered, unlike IsCanSetHisPresState.
            if (!IsLeave() //药师非请假
               && !IsPause() //药师非休息
               && !IsWaitPause() //药师非休息中
              )
            {
                return true;
            }
            return false;

        }
    }
}
