/*
 * At startup, stores the config file's appSettings in Utility.AppSettings, where Business and
 * FingerWebService read them.
 */
using System.Windows;
using System.Configuration;

namespace FingerCollect
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Utility.AppSettings = ConfigurationManager.AppSettings;
        }
    }
}
