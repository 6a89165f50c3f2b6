// Stand-in for WPF's PresentationFramework, which Mono lacks, copied beside the tests only.
// Mono compiles a whole method at once, so a method that shows a MessageBox on an error path
// (FingerCollect.Business, ...) cannot run at all without the assembly. The stand-in has the
// members those methods call; a message goes to the console, as there is no screen.
namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
