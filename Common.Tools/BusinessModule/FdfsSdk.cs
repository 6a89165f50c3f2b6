/*
 * Declares entry points of the native fdfs_win_client.dll for a FastDFS client: one initialises
 * it, one tears it down, and two upload a file. Each call uses the cdecl convention, and string
 * arguments are marshalled as ANSI text by default.
 */
using System;
using System.Runtime.InteropServices;

namespace BusinessModule
{
    public class FdfsSdk
    {
        /// <summary>
        /// 初始化FastDFS 
        /// </summary>
        /// <returns></returns>
        [DllImport("fdfs_win_client.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int fdfs_client_init();

        [DllImport("fdfs_win_client.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int fdfs_client_unint();

        /// <summary>
        /// file_id is passed as a raw address, so allocating and freeing that memory is up to the
        /// caller. The bool is marshalled as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("fdfs_win_client.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int fdfs_upload_file(string tracker_ip,
                                            int tracker_port,
                                            string local_filename,
                                            IntPtr file_id,
                                            bool type);

        [DllImport("fdfs_win_client.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int fdfs_upload_file_1(string server_ip,
                                            int server_port,
                                            string local_filename);
    }
}
