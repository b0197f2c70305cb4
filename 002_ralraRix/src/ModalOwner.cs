/*
 * The owner of the connector's modal dialogs: Counterpoint's main window, so a dialog stays above
 * the register and focus returns to it when the dialog closes. Null when the window is not there.
 */
using System;
using System.Windows.Forms;

namespace ralraRix
{
    public static class ModalOwner
    {
        public static IWin32Window Get()
        {
            IntPtr counterpoint = KeyStrokeHelper.FindCounterPoint();
            return counterpoint == IntPtr.Zero ? null : new WindowHandle(counterpoint);
        }

        private class WindowHandle : IWin32Window
        {
            public WindowHandle(IntPtr handle) { Handle = handle; }

            public IntPtr Handle { get; }
        }
    }
}
