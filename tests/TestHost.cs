using System;
using System.Diagnostics;
using System.Reflection;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The program reads its files as BaseDirectory + name, and on Windows BaseDirectory ends with
    /// a separator. The test domain's does not, so the separator is added before any test runs.
    /// </summary>
    internal static class TestHost
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            if (dir.EndsWith("/") || dir.EndsWith("\\"))
            {
                return;
            }
            PropertyInfo setupProperty = typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance);
            AppDomainSetup setup = (AppDomainSetup)setupProperty.GetValue(AppDomain.CurrentDomain, null);
            setup.ApplicationBase = dir + "/";
        }

        /// <summary>
        /// Init starts Updater.exe (its stand-in ends at once) and reads the name of every running
        /// process; under Mono a name is read from /proc when asked, so a process that ends meanwhile
        /// throws. An Init waits for the Updaters of earlier Inits to end first.
        /// </summary>
        internal static void WaitForUpdaters()
        {
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    if (Process.GetProcessesByName("Updater").Length == 0)
                    {
                        return;
                    }
                }
                catch (InvalidOperationException)
                {
                }
                System.Threading.Thread.Sleep(100);
            }
        }
    }
}
