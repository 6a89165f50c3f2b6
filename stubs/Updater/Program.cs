// Stand-in for Updater.exe, the updater program that ships beside ServiceTerminal.exe. The Init
// command (RALTEVEX.Busi.Manager.OldCmmandExecutor.StartUpdater) starts it as
//   Updater.exe <program> <minutes> <mode> ["<last account>"]
// and replaces it when the platform offers a newer one. No newer program exists here: it checks
// that the program it looks after is named and lies beside it, reports that, and ends.
using System;
using System.IO;

namespace Updater
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Updater.exe <program> <minutes> <mode> [\"<account>\"]");
                return 1;
            }
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, args[0]);
            Console.WriteLine("{0}: {1}", args[0], File.Exists(program) ? "up to date" : "not installed");
            return 0;
        }
    }
}
