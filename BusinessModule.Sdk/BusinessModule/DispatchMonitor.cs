/*
 * Binds two Cdecl exports of dispatcher_monitor.dll: one sets the dispatch server address, the
 * other takes a user id and returns a bool.
 */
using Common.Tools;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace BusinessModule
{
    public class DispatchMonitor
    {

        [DllImport("dispatcher_monitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetDispatchServerInfo(string ip, int port);

        [DllImport("dispatcher_monitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetMaskUsr(string usr_id);
    }
}
