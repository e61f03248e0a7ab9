/*
 * Shows two web view controls side by side in one WPF window, sends the error events of both to
 * one trace handler, and ties the first control's Create and Destroy to the window's Loaded and
 * Closed events.
 */
using BelvaTra.WebViewCtrl;
using BelvaTra.WebViewCtrl.Enum;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace WebViewExample
{
    /// <summary>
    /// One window with a WebViewOsr and a WebViewWindow side by side.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// WPF needs its UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            var webViewOsr = new WebViewOsr { Url = "https://example.com/" };
            var webViewWindow = new WebViewWindow { Url = "https://example.org/" };
            webViewOsr.OnError += OnError;
            webViewWindow.OnError += OnError;

            var window = new Window
            {
                Title = "BelvaTra.WebViewCtrl example",
                Width = 1000,
                Height = 600,
                Content = new UniformGrid { Columns = 2, Children = { webViewOsr, webViewWindow } }
            };

            // The WebViewWindow creates itself on Loaded; the WebViewOsr is created here.
            window.Loaded += (sender, e) => webViewOsr.Create();
            window.Closed += (sender, e) => webViewOsr.Destroy();

            // Run blocks until the window closes, so Closed and the Destroy it triggers happen
            // before Main returns.
            new Application().Run(window);
        }

        private static void OnError(WebViewErrorType errorType, string message, Exception ex)
        {
            // ex can be null, as on a failed Create, hence the null-conditional access.
            Trace.WriteLine($"[Dev] WebViewExample {errorType} {message} : {ex?.Message}");
        }
    }
}
