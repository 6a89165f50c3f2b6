// Part of the PresentationFramework stand-in for the tests under Mono (see MessageBox.cs).
// RALTEVEX.Busi.Manager.OldCmmandExecutor holds a field of this type, so Mono must resolve it to
// load the class at all; nothing in the tested paths creates or calls a window.
namespace System.Windows
{
    public class Window
    {
    }
}
