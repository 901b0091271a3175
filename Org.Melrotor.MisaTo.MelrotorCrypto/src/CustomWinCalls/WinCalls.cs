using System;
using System.Threading;
using System.Windows.Forms;

namespace Org.Melrotor.MisaTo.CustomWinCalls
{
    /// <summary>
    /// The message-loop calls of user32, done in managed code (there is no user32 under Mono):
    /// GetMessage lets Windows Forms handle what is pending and waits a moment.
    /// </summary>
    public static class WinCalls
    {
        public struct NativeMessage
        {
            public IntPtr handle;
            public uint msg;
            public IntPtr wParam;
            public IntPtr lParam;
        }

        public static bool GetMessage(out NativeMessage message, IntPtr hWnd, uint filterMin, uint filterMax)
        {
            message = new NativeMessage();
            Application.DoEvents();
            Thread.Sleep(10);
            return true;
        }

        /// <summary>Nothing to translate: DoEvents handled the message.</summary>
        public static bool TranslateMessage(ref NativeMessage message)
        {
            return false;
        }

        /// <summary>Nothing to dispatch: DoEvents handled the message.</summary>
        public static IntPtr DispatchMessage(ref NativeMessage message)
        {
            return IntPtr.Zero;
        }
    }
}
