/*
 * Runs commands resolved by name through CommandIocFactory in four ways, and reports each outcome
 * to a callback that takes the response, a success flag and an error. SyncExecute and
 * SyncExecuteEx run the command on the calling thread: the first posts the callback to the UI
 * dispatcher, and the second calls it directly before returning. AsyncExecute does resolution and
 * execution on a thread-pool thread. AsyncSerialExecute hands the request to the shared
 * CommandWorker queue, so those commands run one at a time on its thread. Start and Stop control
 * that worker thread, and it must be started for queued commands to run.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.IocFactory;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Threading;

namespace RALTEVEX.Busi.Manager
{
    public class BusinessWrapper
    {
        /// <summary>
        /// Shared worker taken from CommandWorker.Instance in the static constructor, so every
        /// static method here uses the same queue and thread.
        /// </summary>
        private static CommandWorker commandWorker;
        /// <summary>
        /// Set once StartWorker returns without throwing, and Start checks it to avoid calling
        /// StartWorker twice. Stop does not clear it.
        /// </summary>
        private static bool isWorkerStart;

        static BusinessWrapper()
        {
            commandWorker = CommandWorker.Instance;
        }
        public static void Start()
        {
            // Exceptions from starting are swallowed here. StartWorker also catches and logs its
            // own failures.
            try
            {
                if (!isWorkerStart)
                {
                    commandWorker.StartWorker();
                    isWorkerStart = true;
                }
            }
            catch { }
        }

        public static void Stop()
        {
            try
            {
                if (isWorkerStart)
                {
                    commandWorker.StopWorker();
                }
            }
            catch { }
        }

        /// <summary>
        /// Resolves and executes the command on the calling thread, so the caller blocks for the
        /// whole Execute call. The callback goes through CheckBeginInvokeOnUI. On the UI thread it
        /// runs inline before the final log line. On any other thread it is queued to the
        /// dispatcher and may run after this method returns. A null callback is only logged.
        /// </summary>
        public static void SyncExecute(string strType, ICommandRequest request = null, Action<ICommandRespone, bool, Exception> callback = null)
        {
            try
            {
                // The "as" cast yields null for an unknown name or for an object that is not an
                // ICommand. In that case br stays false and the callback still receives null,
                // false and null.
                var command = CommandIocFactory.GetInstance(strType, true) as ICommand;
                ICommandRespone rsp = null;
                Exception error = null;
                Boolean br = false;
                if (command == null)
                {
                    PelveNo.Instance.WriteLog(string.Format("命令:{0} 反射创建命令对象失败，请检测命令配置文件！", strType));
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("命令:{0} 开始执行！", strType));
                    // Execute reports through its return value and the two ref outputs. rsp and
                    // error stay null unless the command sets them.
                    br = command.Execute(request, ref rsp, ref error);
                    if (!br)
                    {
                        PelveNo.Instance.WriteLog(string.Format("Business Execute failed, cmd:{0} rtv:{1} error:{2}", strType, br, error));
                    }
                }
                //异步切换到主线程
                DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                {
                    // rsp, br and error are captured by the lambda, so the callback sees the
                    // values left by Execute even when it runs later on the UI thread.
                    if (callback != null)
                    {
                        callback?.Invoke(rsp, br, error);
                        PelveNo.Instance.WriteLog(string.Format("命令:{0} 回调执行完成！", strType));
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("Business callback is null, cmd:{0} rtv:{1} error:{2}", strType, br, error));
                    }
                }));
                PelveNo.Instance.WriteLog(string.Format("命令:{0} SyncExecute执行结束！", strType));
            }
            catch (Exception ex)
            {
                // Catches failures from resolution and Execute, and also from the callback when it
                // ran inline. An exception before the callback was posted means the callback is
                // never invoked.
                PelveNo.Instance.WriteLog(string.Format("Business SyncExecute failed, cmd:{0} Exception:{1}", strType, ex));
            }
        }
        /// <summary>
        /// Same resolution and execution as SyncExecute, but the callback runs directly on the
        /// calling thread before this returns. Callers can rely on its effects as soon as the call
        /// ends. An exception thrown by the callback is caught below and only logged.
        /// </summary>
        public static void SyncExecuteEx(string strType, ICommandRequest request, Action<ICommandRespone, bool, Exception> callback)
        {
            try
            {
                var command = CommandIocFactory.GetInstance(strType, true) as ICommand;
                ICommandRespone rsp = null;
                Exception error = null;
                Boolean br = false;
                if (command == null)
                {
                    PelveNo.Instance.WriteLog(string.Format("命令:{0} 反射创建命令对象失败，请检测命令配置文件！", strType));
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("命令:{0} 开始执行！", strType));
                    br = command.Execute(request, ref rsp, ref error);
                    if (!br)
                    {
                        PelveNo.Instance.WriteLog(string.Format("Business Execute failed, cmd:{0} rtv:{1} error:{2}", strType, br, error));
                    }
                }
                if (callback != null)
                {
                    callback?.Invoke(rsp, br, error);
                    PelveNo.Instance.WriteLog(string.Format("命令:{0} 回调执行完成！", strType));
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("Business callback is null, cmd:{0} rtv:{1} error:{2}", strType, br, error));
                }
                PelveNo.Instance.WriteLog(string.Format("命令:{0} SyncExecute执行结束！", strType));
            }
            catch (Exception ex)
            {
                // If the exception comes before the callback runs, the caller gets no callback at
                // all, only this log entry.
                PelveNo.Instance.WriteLog(string.Format("Business SyncExecute failed, cmd:{0} Exception:{1}", strType, ex));
            }
        }
        /// <summary>
        /// Resolves and executes the command on a thread-pool thread, then posts the callback to
        /// the UI thread. The outer catch here only covers queuing the work item. An exception thrown
        /// inside the work item is caught there, logged and passed to the callback.
        /// </summary>
        public static void AsyncExecute(string strType, ICommandRequest request, Action<ICommandRespone, bool, Exception> callback)
        {
            try
            {
                // Bundles the arguments into the state object given to QueueUserWorkItem, and the
                // work item reads them back from obj.
                CmdAsyncEvent Async = new CmdAsyncEvent(strType, request, callback);
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    try
                    {
                        CmdAsyncEvent cmdEvent = obj as CmdAsyncEvent;
                        var command = CommandIocFactory.GetInstance(cmdEvent.strType, true) as ICommand;
                        ICommandRespone rsp = null;
                        Exception error = null;
                        Boolean br = false;
                        if (command == null)
                        {
                            PelveNo.Instance.WriteLog(string.Format("命令:{0} 反射创建命令对象失败，请检测命令配置文件！", cmdEvent.strType));
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog(string.Format("命令:{0} 开始执行！", cmdEvent.strType));
                            br = command.Execute(cmdEvent.request, ref rsp, ref error);
                            if (!br)
                            {
                                PelveNo.Instance.WriteLog(string.Format("Business Execute failed, cmd:{0} rtv:{1} error:{2}", cmdEvent.strType, br, error));
                            }
                        }
                        //异步切换到主线程
                        DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                        {
                            // Posted from a pool thread, so this is queued on the UI dispatcher
                            // rather than run inline.
                            if (cmdEvent.callback != null)
                            {
                                cmdEvent.callback?.Invoke(rsp, br, error);
                                PelveNo.Instance.WriteLog(string.Format("命令:{0} 回调执行完成！", cmdEvent.strType));
                            }
                            else
                            {
                                PelveNo.Instance.WriteLog(string.Format("Business callback is null, cmd:{0} rtv:{1} error:{2}", cmdEvent.strType, br, error));
                            }
                        }));
                        PelveNo.Instance.WriteLog(string.Format("命令:{0} AsyncExecute执行结束！", cmdEvent.strType));
                    }
                    catch (Exception ex)
                    {
                        // Uses the captured strType, which holds the same value as
                        // cmdEvent.strType.
                        PelveNo.Instance.WriteLog(string.Format("Business AsynExecute failed, cmd:{0} error:{1}", strType, ex));
                        try
                        {
                            // Reports the failure to the callback with a null response and false.
                            // Any exception from posting is ignored.
                            DispatcherHelper.CheckBeginInvokeOnUI(new Action(() => callback?.Invoke(null, false, ex)));
                        }
                        catch { }
                    }
                }, Async);
            }
            catch (Exception ex)
            {
                // Reached only if building the state object or queuing the work item fails. The
                // callback is not invoked then.
                PelveNo.Instance.WriteLog(string.Format("Business AsynExecute failed, cmd:{0} error:{1}", strType.ToString(), ex.ToString()));
            }
        }


        /// <summary>
        /// Queues the request on the shared CommandWorker, which later executes it on its own
        /// thread and posts the callback to the UI dispatcher. Only a failed enqueue is answered
        /// here, by posting the callback with null, false and null. An enqueue fails when the queue
        /// already holds 100 items, the name cannot be resolved, or there is no worker. Enqueuing
        /// does not check that the worker was started, so items wait until its loop runs.
        /// </summary>
        public static void AsyncSerialExecute(string strType, ICommandRequest request, Action<ICommandRespone, bool, Exception> callback = null)
        {
            try
            {
                ICommandRespone rsp = null;
                Exception error = null;
                Boolean br = false;
                if (commandWorker != null)
                {
                    br = commandWorker.AddCommand(strType, request, callback);
                }
                // On success nothing more happens here, because the worker now delivers the
                // callback.
                if (!br)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                    {
                        if (callback != null)
                        {
                            callback.Invoke(rsp, br, error);
                            PelveNo.Instance.WriteLog(string.Format("命令:{0} AsyncSerialExecute 回调执行完成！", strType));
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog(string.Format("Business callback is null, cmd:{0} rtv:{1}", strType, br));
                        }
                    }));
                    PelveNo.Instance.WriteLog(string.Format("命令:{0} AsyncSerialExecute执行结束！", strType));
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("Business AsyncSerialExecute failed, cmd:{0} Exception:{1}", strType, ex));
            }
        }


    }
}
