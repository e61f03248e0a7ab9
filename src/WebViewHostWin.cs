using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace BelvaTra.WebViewCtrl
{
    /// <summary>
    /// Hosts the browser's native window as a child window of the control.
    /// </summary>
    public class WebViewHostWin : HwndHost
    {
        #region Private Members

        private const int GWL_STYLE = -16;

        private const int WS_CHILD = 0x40000000;

        /// <summary>
        /// Browser window handle.
        /// </summary>
        private readonly IntPtr _browserWindowHandle;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="browserWindowHandle">Browser window handle.</param>
        public WebViewHostWin(IntPtr browserWindowHandle)
        {
            _browserWindowHandle = browserWindowHandle;
        }

        /// <summary>
        /// Make the browser window a child of the given parent.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            SetWindowLong(_browserWindowHandle, GWL_STYLE, GetWindowLong(_browserWindowHandle, GWL_STYLE) | WS_CHILD);
            SetParent(_browserWindowHandle, hwndParent.Handle);
            return new HandleRef(this, _browserWindowHandle);
        }

        /// <summary>
        /// Let the browser window go; the browser destroys it itself.
        /// </summary>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            SetParent(hwnd.Handle, IntPtr.Zero);
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
