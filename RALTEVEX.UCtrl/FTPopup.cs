/*
 * Makes WPF give real window activation to a text box that is about to take keyboard focus inside
 * any FTPopup. It does this by looking up the native window that hosts the text box and passing
 * that window's handle to user32's SetActiveWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace RALTEVEX.UCtrl
{
    public class FTPopup : Popup
    {
        static FTPopup()
        {
            // The final true argument makes the handler run even for focus events already marked
            // as handled.
            EventManager.RegisterClassHandler(typeof(FTPopup), UIElement.PreviewGotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnPreviewGotKeyboardFocus), true);
        }
        private static void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBoxBase textBoxBase = e.NewFocus as TextBoxBase;
            if (textBoxBase != null)
            {
                // Only text boxes hosted in an HwndSource have a native window handle, so other
                // presentation sources are ignored.
                HwndSource hwndSource = PresentationSource.FromVisual(textBoxBase) as HwndSource;
                if (hwndSource != null)
                {
                    SetActiveWindow(hwndSource.Handle);
                }
            }
        }
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr SetActiveWindow(IntPtr hWnd);
    }
}
