/*
 * Runs queued commands one at a time on a single dedicated thread, shared through the Instance
 * singleton. One FIFO queue, capped at 100 items and guarded by queueLock, holds two kinds of
 * work. Named commands are resolved through CommandIocFactory and have their callbacks posted to
 * the UI dispatcher. OldCommand items are run by OldCmmandExecutor and have their results sent
 * through ResultPoster. Nothing queued executes until StartWorker is called, and StopWorker ends
 * the loop and waits for the thread. The doctor-side methods check that StatusInfoDmn is
 * initialised, fill an OldCommand and enqueue it, and some chain several end-of-session commands
 * in order.
 */
using RALTEVEX.Busi.Poster;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.IocFactory;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace RALTEVEX.Busi.Manager
{
    public class CommandWorker
    {
        /// <summary>
        /// Executes the OldCommand items that DoWork dequeues.
        /// </summary>
        protected OldCmmandExecutor oldCmmandExecutor = OldCmmandExecutor.Instance;
        protected Thread thThread = null;
        /// <summary>
        /// Loop condition for DoWork. It starts true, and only StopWorker clears it.
        /// </summary>
        private Boolean isInWork = true;
        /// <summary>
        /// DoWork waits on this between passes with a timeout. Only StopWorker sets it, to wake the
        /// loop at once so Join does not wait out the timeout.
        /// </summary>
        private AutoResetEvent autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Holds CommandAndParas and OldCommand objects in arrival order. Every access goes through
        /// queueLock.
        /// </summary>
        private Queue<Object> commandQueue = new Queue<object>();
        private Object queueLock = new object();
        /// <summary>
        /// Caps the queue at 100 items, because AddCommand accepts only while Count is below it. It
        /// is also the WaitOne timeout in milliseconds in DoWork.
        /// </summary>
        private const int MaxQueueCount = 100;
        static private CommandWorker instance;
        /// <summary>
        /// Created lazily. If two threads race, CompareExchange keeps the first stored instance and
        /// both callers return that stored one.
        /// </summary>
        public static CommandWorker Instance
        {
            get
            {
                if (instance == null)
                {
                    Interlocked.CompareExchange(ref instance, new CommandWorker(), null);
                }
                return instance;
            }
        }

        public void StartWorker()
        {
            try
            {
                // The thread is created only while thThread is null, and StopWorker does not reset
                // it.
                if (thThread == null)
                {
                    thThread = new Thread(DoWork);
                    thThread.Name = "CommandWorker Thread";
                    thThread.Start();
                    PelveNo.Instance.WriteLog("CommandWorker 线程启动");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("启动 CommandWorker 线程失败 {0}", ex.Message));
            }
        }
        public void StopWorker()
        {
            try
            {
                if (thThread != null)
                {
                    // The flag is cleared before signalling, so the woken loop exits after its
                    // current item. Join then blocks the caller until that item finishes. Items
                    // still waiting stay in the queue unexecuted.
                    isInWork = false;
                    autoEvent.Set();
                    if (thThread.IsAlive)
                    {
                        thThread.Join();
                    }
                    PelveNo.Instance.WriteLog("CommandWorker 线程停止");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("停止 CommandWorker线程失败 {0}", ex.Message));
            }
        }

        /// <summary>
        /// Each pass takes at most one item from the queue and runs it outside the lock, so
        /// AddCommand is not blocked during execution. It then waits up to 100 ms, or less if the
        /// event is set. AddCommand does not set the event, so a backlog drains at about one item
        /// per 100 ms plus execution time.
        /// </summary>
        protected void DoWork()
        {
            while (isInWork)
            {
                Object obj = null;
                Boolean bPeek = false;
                CommandAndParas cmdAndParas = null;
                OldCommand oldCommand = null;
                try
                {
                    lock (queueLock)
                    {
                        if (commandQueue.Count > 0)
                        {
                            obj = commandQueue.Dequeue();
                            bPeek = true;
                        }
                        if (bPeek)
                        {
                            if (obj is CommandAndParas)
                            {
                                cmdAndParas = obj as CommandAndParas;
                            }
                            else if (obj is OldCommand)
                            {
                                oldCommand = obj as OldCommand;
                            }
                        }
                    }
                    // cmdAndParas and oldCommand are declared per pass, so the catch below can
                    // tell which item was running.
                    if (cmdAndParas != null)
                    {
                        ICommandRespone rsp = null;
                        Exception error = null;
                        Boolean br = false;

                        PelveNo.Instance.WriteLog(string.Format("命令:{0} 通过CommandWorker 准备开始执行！", cmdAndParas.cmdtype));
                        // The command instance was resolved when it was queued, not at this point.
                        br = cmdAndParas.command.Execute(cmdAndParas.request, ref rsp, ref error);
                        if (!br)
                        {
                            PelveNo.Instance.WriteLog(string.Format("Business Execute failed, cmd:{0} rtv:{1} error:{2}", cmdAndParas.cmdtype, br, error));
                        }
                        //异步切换到主线程
                        DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                        {
                            // Queued to the UI dispatcher from the worker thread. rsp, br and
                            // error are per-pass locals captured by the lambda, so the callback
                            // receives this item's results after the loop has moved on.
                            if (cmdAndParas.callback != null)
                            {
                                cmdAndParas.callback?.Invoke(rsp, br, error);
                                PelveNo.Instance.WriteLog(string.Format("命令:{0} 回调执行完成！", cmdAndParas.cmdtype));
                            }
                            else
                            {
                                PelveNo.Instance.WriteLog(string.Format("Business callback is null, cmd:{0} rtv:{1}", cmdAndParas.cmdtype, br));
                            }
                        }));
                        PelveNo.Instance.WriteLog(string.Format("命令:{0} 执行结束！", cmdAndParas.cmdtype));
                    }
                    else if (oldCommand != null)
                    {
                        // reqtime (set in AddCommand), peektime and finishtime give the logged
                        // timings. For example, an item queued at 0 ms, dequeued at 250 ms and
                        // finished at 400 ms logs a 250 ms wait and 150 ms of execution.
                        oldCommand.peektime = DateTime.Now;
                        Object rtv = null;
                        Exception error = null;
                        bool result = oldCmmandExecutor.ExecuteCommand(oldCommand, ref rtv, ref error);
                        oldCommand.finishtime = DateTime.Now;
                        // OldCommand results go to ResultPoster along with the command's sender
                        // and userdata, instead of to a callback.
                        ResultPoster.Instance.PostResult(oldCommand.type, result, error, rtv, oldCommand.sender, oldCommand.userdata);
                        Common.Tools.CommandLog.GetLog().WriteLog(string.Format("工作命令{0}执行完成", oldCommand.type), string.Format("请求时间 {0} ，等待耗时 {1} ms，执行耗时 {2} ms", oldCommand.reqtime, (oldCommand.peektime - oldCommand.reqtime).TotalMilliseconds, (oldCommand.finishtime - oldCommand.peektime).TotalMilliseconds));
                    }
                }
                catch (Exception ex)
                {
                    // An exception in one item is logged and the loop continues. For a named
                    // command whose Execute throws, no callback is posted.
                    if (cmdAndParas != null)
                    {
                        PelveNo.Instance.WriteLog(string.Format("命令:{0} 执行出现异常 {1}！", cmdAndParas.cmdtype, ex.ToString()));
                    }
                    else if (oldCommand != null)
                    {
                        Common.Tools.CommandLog.GetLog().WriteLog(string.Format("工作命令{0}执行出现异常{1}！", oldCommand.type, ex.ToString()));
                    }
                }
                autoEvent.WaitOne(MaxQueueCount);
            }

        }

        /// <summary>
        /// Queue entry for a named command: the resolved instance plus the request, callback and
        /// name needed to run it and report back.
        /// </summary>
        private class CommandAndParas
        {
            public ICommand command;
            public Action<ICommandRespone, Boolean, Exception> callback;
            public ICommandRequest request;
            public string cmdtype;
        }

        /// <summary>
        /// Resolves the command while holding queueLock, so a name that cannot be resolved is
        /// rejected up front and never enqueued. Returns false when the queue already has 100 items
        /// or resolution fails. A true result means only that the item was queued.
        /// </summary>
        public Boolean AddCommand(string strType, ICommandRequest request, Action<ICommandRespone, Boolean, Exception> callback)
        {
            lock (queueLock)
            {
                if (commandQueue.Count < MaxQueueCount)
                {
                    var command = CommandIocFactory.GetInstance(strType, true) as ICommand;
                    if (command == null)
                    {
                        PelveNo.Instance.WriteLog(string.Format("命令:{0} 反射创建命令对象失败，请检测命令配置文件！", strType));
                        return false;
                    }
                    CommandAndParas cmdPara = new CommandAndParas();
                    cmdPara.command = command;
                    cmdPara.request = request;
                    cmdPara.callback = callback;
                    cmdPara.cmdtype = strType;
                    commandQueue.Enqueue(cmdPara);
                    PelveNo.Instance.WriteLog(string.Format("命令:{0} 加入commandQueue 队列！", strType));
                    return true;
                }
                PelveNo.Instance.WriteLog(string.Format("命令队列加入commandQueue 当前元素数目大于{0},添加命令失败！", MaxQueueCount));
            }
            return false;
        }

        /// <summary>
        /// Unless bRepeat is true, a new command is rejected while an OldCommand of the same type
        /// is still waiting in the queue. One already dequeued by DoWork does not count. For
        /// example, two SendHeart calls made before the worker picks up the first leave only one
        /// Heart command queued.
        /// </summary>
        public Boolean AddCommand(OldCommand cmd, Boolean bRepeat = false)
        {
            lock (queueLock)
            {
                if (commandQueue.Count < MaxQueueCount)
                {
                    if (!bRepeat)
                    {
                        foreach (var item in commandQueue)
                        {
                            if ((item is OldCommand) && (item as OldCommand).type == cmd.type)
                            {
                                PelveNo.Instance.WriteLog(string.Format("旧命令: {0} 加入命令队列失败，不允许的重复操作！", cmd.type));
                                return false;
                            }
                        }
                    }
                    commandQueue.Enqueue(cmd);
                    // reqtime is set inside the lock, and DoWork dequeues under the same lock, so
                    // it cannot take the item before it is stamped.
                    cmd.reqtime = DateTime.Now;
                    PelveNo.Instance.WriteLog(string.Format("旧命令: {0} 加入commandQueue 队列！", cmd.type));
                    return true;
                }
                PelveNo.Instance.WriteLog(string.Format("旧命令: {0} 加入命令队列失败，commandQueue 当前元素数目大于 {1}！", cmd.type, MaxQueueCount));

            }
            return false;
        }

        /// <summary>
        /// This and the similar wrappers below return 1 when the instance or StatusInfoDmn is not
        /// initialised, and 0 otherwise. The AddCommand result is discarded, so 0 does not mean the
        /// command was queued.
        /// </summary>
        public int UploadRecordFile()
        {
            if ((instance == null) || (!StatusInfoDmn.Instance.isInit))
            {
                return 1;
            }

            RALTEVEX.Domain.Command.OldCommand cmd = new RALTEVEX.Domain.Command.OldCommand();
            cmd.type = RALTEVEX.Domain.Command.OpCommandType.UploadRecord;
            AddCommand(cmd); // Busniness Manager's Commandwork do the operation
            return 0;
        }

        #region 医生端命令集合
        // 119.	PRO_RALTEVEX_FINALLY_END  医生软件最后一次关闭处理
        public int FinallyEnd()
        {
            // The command is queued before the window type is looked up. doctorType is null when
            // DoctorDmn.Instance is null.
            var ret = FinallyEndImp();
            var doctorType = DoctorDmn.Instance?.doctorType;
            var type = IocFactory.ConsultWndFactory.Instance.GetWndType(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString(), doctorType);
            // Only a nonzero window type sends the FinallyEnd message, with a null payload, to
            // listeners registered under that token.
            if (type != 0)
            {
                Messenger.Default.Send<object>(null, "FinallyEnd");
            }
            return ret;

        }


        // 119.	PRO_RALTEVEX_FINALLY_END  医生软件最后一次关闭处理
        public int FinallyEndImp()
        {
            if ((instance == null) || (!StatusInfoDmn.Instance.isInit))
            {
                return 1;
            }

            RALTEVEX.Domain.Command.OldCommand cmd = new RALTEVEX.Domain.Command.OldCommand();
            cmd.type = RALTEVEX.Domain.Command.OpCommandType.FinallyEnd;
            // The last-input time is reset after queuing, whether or not the queue accepted the
            // command.
            AddCommand(cmd); // Busniness Manager's Commandwork do the operation

            // 设置离开时间为当前时间
            Common.Tools.WindowsApi.SetLastInputTime();

            return 0;
        }

        // 120.	PRO_RALTEVEX_SEND_HEART 手动请求发送心跳
        public int SendHeart(int status = -1)
        {
            if ((instance == null) || (!StatusInfoDmn.Instance.isInit))
            {
                return 1;
            }

            RALTEVEX.Domain.Command.OldCommand cmd = new RALTEVEX.Domain.Command.OldCommand();
            cmd.type = RALTEVEX.Domain.Command.OpCommandType.Heart;
            // status travels as the command data, and the default -1 is passed through unchanged.
            cmd.data = status;
            AddCommand(cmd); // Busniness Manager's Commandwork do the operation
            return 0;
        }

        // 112.	PRO_RALTEVEX_CONNECT_CLOSE 发生了异常导致连接关闭
        public void DisConnect()
        {
            if ((instance == null) || (!StatusInfoDmn.Instance.isInit))
            {
                return;
            }

            // Both branches end a talk with StopTalk, or otherwise a business with EndBusiness,
            // using EnumConnClosed. Only when IsVideoConsultViewDeal is false is the BravoLor
            // business checked first. That case sends SpecialBusiEnd with data 3 and queues
            // nothing.
            if (!BusinessDmn.Instance.IsVideoConsultViewDeal)
            {
                if (BusinessDmn.Instance.IsBravoLorBusiness())
                {
                    var para = new ResultEventArgs();
                    para.data = 3;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<ResultEventArgs>(para, "SpecialBusiEnd");
                }
                else if (StatusInfoDmn.Instance.IsTalk())
                {
                    StopTalk((int)RALTEVEX.Domain.SessionEndType.EnumConnClosed);
                }
                else if (StatusInfoDmn.Instance.isInBusiness)
                {
                    EndBusiness((int)RALTEVEX.Domain.SessionEndType.EnumConnClosed);
                }
            }
            else
            {
                if (StatusInfoDmn.Instance.IsTalk())
                {
                    StopTalk((int)RALTEVEX.Domain.SessionEndType.EnumConnClosed);
                }
                else if (StatusInfoDmn.Instance.isInBusiness)
                {
                    EndBusiness((int)RALTEVEX.Domain.SessionEndType.EnumConnClosed);
                }
            }
        }

        public void ReConnect()
        {
            if ((instance == null) || (!StatusInfoDmn.Instance.isInit))
            {
                return;
            }

            // Uses the default duplicate check, so this is dropped while another Reconnect is
            // still waiting in the queue.
            RALTEVEX.Domain.Command.OldCommand cmd = new RALTEVEX.Domain.Command.OldCommand();
            cmd.type = RALTEVEX.Domain.Command.OpCommandType.Reconnect;
            AddCommand(cmd);
        }

        // 109.	 PRO_RALTEVEX_STOP_CONSULT  停止会话
        public void StopTalk(int endtype)
        {
            if ((instance == null) || (!StatusInfoDmn.Instance.isInit))
            {
                return;
            }

            RALTEVEX.Domain.Command.OldCommand cmd = new RALTEVEX.Domain.Command.OldCommand();
            cmd.data = endtype;
            cmd.type = RALTEVEX.Domain.Command.OpCommandType.EndTalk;
            // busicount is copied at queue time, so the command carries the count that was current
            // when it was requested.
            cmd.busicount = BusinessDmn.Instance.busicount;
            AddCommand(cmd);

            // Outside video-consult view-deal mode, only EndTalk is queued.
            if (!BusinessDmn.Instance.IsVideoConsultViewDeal)
            {
                return;
            }

            // For any end type other than EnumDeleted, three commands end up queued in FIFO order:
            // EndTalk, UploadRecommandResult, then EndBusiness. endStatus is reset to 0 before the
            // last two are queued.
            if (endtype != (int)RALTEVEX.Domain.SessionEndType.EnumDeleted)
            {
                RALTEVEX.Log.PelveNo.Instance.WriteLog("Set BusinessInfoDmn.Instance.endStatus = 0");
                BusinessDmn.Instance.endStatus = 0;
                UploadRecommandResult();
                EndBusiness(endtype);
            }
        }

        public int UploadRecommandResult()
        {
            if ((instance == null) || (!StatusInfoDmn.Instance.isInit))
            {
                return 1;
            }

            RALTEVEX.Domain.Command.OldCommand cmd = new RALTEVEX.Domain.Command.OldCommand();
            cmd.type = RALTEVEX.Domain.Command.OpCommandType.UploadRecommandResult;
            AddCommand(cmd); // Busniness Manager's Commandwork do the operation
            return 0;
        }

        // 108.	PRO_RALTEVEX_END_CONSULT   结束会话
        public void EndBusiness(int endtype)
        {
            if ((instance == null) || (!StatusInfoDmn.Instance.isInit))
            {
                return;
            }

            RALTEVEX.Domain.Command.OldCommand cmd = new RALTEVEX.Domain.Command.OldCommand();
            cmd.data = endtype;
            cmd.type = RALTEVEX.Domain.Command.OpCommandType.EndBusiness;
            cmd.busicount = BusinessDmn.Instance.busicount;
            // bRepeat true skips the duplicate check, so EndBusiness is queued even while another
            // EndBusiness is pending, as long as the queue has room.
            AddCommand(cmd, true);

            // 设置离开时间为当前时间
            Common.Tools.WindowsApi.SetLastInputTime();
        }

        // 122.	PRO_RALTEVEX_LEAVE        离开业务
        public int Leave(int type)
        {
            if ((instance == null) || (!StatusInfoDmn.Instance.isInit))
            {
                return 1;
            }

            RALTEVEX.Domain.Command.OldCommand cmd = new RALTEVEX.Domain.Command.OldCommand();
            cmd.type = RALTEVEX.Domain.Command.OpCommandType.Leave;
            // type is passed as the command data.
            cmd.data = type;
            AddCommand(cmd); // Busniness Manager's Commandwork do the operation
            return 0;
        }
        #endregion

    }
}
