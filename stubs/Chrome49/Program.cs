// Stand-in for Chrome49\chrome.exe, the browser bundled beside ServiceTerminal.exe. The training
// page (WorkStation.UI.Training.TrainingControl.ShowInfo) starts it as
//   Chrome49\chrome.exe "<page address>"
// A host program is not rebuilt here: it checks that it was given a page address, reports the
// page it would show, and ends.
using System;

namespace Chrome49
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Uri page;
            if (args.Length < 1 || !Uri.TryCreate(args[0], UriKind.Absolute, out page)
                || (page.Scheme != Uri.UriSchemeHttp && page.Scheme != Uri.UriSchemeHttps))
            {
                Console.Error.WriteLine("usage: chrome.exe \"<http(s) page address>\"");
                return 1;
            }
            Console.WriteLine("page: {0}", page.AbsoluteUri);
            return 0;
        }
    }
}
