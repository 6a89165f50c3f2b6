/*
 * Gives every command one wrapper: Execute calls the subclass's DoWork and turns any exception
 * into a false result, so exceptions never reach the caller.
 */
using System;
using Common.Tools;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.Command
{
    /// <summary>
    /// 命令基类: 子类只实现DoWork。DoWork抛出的异常在这里被捕获, 记录到命令日志并交给调用方的error参数,
    /// 此时命令结果为false, respone保持DoWork抛出前的值。
    /// </summary>
    public abstract class AbstractCommand : ICommand
    {
        public bool Execute(ICommandRequest request, ref ICommandRespone respone, ref Exception error)
        {
            try
            {
                return DoWork(request, ref respone);
            }
            catch (Exception ex)
            {
                // error is written only on failure; on success the caller's value is left as it
                // was passed in.
                error = ex;
                CommandLog.GetLog().WriteLog(string.Format("命令{0}执行出现异常", GetType().Name), ex);
                return false;
            }
        }

        protected abstract bool DoWork(ICommandRequest request, ref ICommandRespone respone);
    }
}
