using BelvaTra.Log;
using BelvaTra.WebViewCtrl.Enum;
using System;
using System.Diagnostics;
using System.Windows;

namespace BelvaTra.WebViewCtrl
{
    /// <summary>
    /// Mb web ui window.
    /// </summary>
    public class WebViewWindow : WebViewBase
    {
        #region Properties

        /// <summary>
        /// Create and destory control with form lifespane.
        /// </summary>
        public static readonly DependencyProperty ActiveControlLifespanProperty = DependencyProperty.Register(
            "ActiveControlLifespan",
            typeof(bool),
            typeof(WebViewWindow),
            new PropertyMetadata(false)
            );

        /// <summary>
        /// Active control lifespane with windowm mouse enter and mouse leave.
        /// </summary>
        public bool ActiveControlLifespan
        {
            get
            {
                return (bool)GetValue(ActiveControlLifespanProperty);
            }
            set
            {
                SetValue(ActiveControlLifespanProperty, value);
            }
        }

        #endregion

        #region Private Members
        /// <summary>
        /// Web ui window proxy.
        /// </summary>
        private WebViewWindowProxy _windowBrowserProxy = null;

        #endregion

        #region Interface
        /// <summary>
        /// Constructor.
        /// </summary>
        public WebViewWindow()
        {
            // The window proxy hosts the browser as a native child window instead of rendering
            // images.
            _browserProxy = new WebViewWindowProxy();
            _windowBrowserProxy = _browserProxy as WebViewWindowProxy;

            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// After browser created show browser window and display.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="windowHandleVal"></param>
        protected override void OnHandleAfterCreated(object sender, int windowHandleVal)
        {
            // windowHandleVal is the browser's native window handle, as delivered by the base
            // class after creation.
            try
            {
                // Master form window handle value.
                IntPtr parentWindowPtr = new IntPtr(windowHandleVal);

                // Browser window.
                this.Child = new WebViewHostWin(parentWindowPtr);

                // Show browser window.
                ShowBrowserWindow(true);

                // Call base class
                base.OnHandleAfterCreated(sender, windowHandleVal);
            }
            catch (Exception ex)
            {
                OnHandleError(WebViewErrorType.GuiFailure, "连接窗口失败", ex);
            }
        }

        /// <summary>
        /// On control load notify. 
        /// Create web window with control lifespane.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Logging.Impl.Info("Enter");
            Trace.WriteLine($"[Dev] WebViewWindow Loaded");

            // When the flag is false, the browser is created and destroyed with the control's
            // Loaded and Unloaded events. Otherwise the owner must call Create and Destroy itself.
            if (!ActiveControlLifespan)
            {
                Create();
            }
        }

        /// <summary>
        /// On control unload notify.
        /// Destroy web window with control lifespane.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Logging.Impl.Info("Enter");
            Trace.WriteLine($"[Dev] WebViewWindow OnUnloaded");

            if (!ActiveControlLifespan)
            {
                Destroy();
            }
        }

        #endregion

        /// <summary>
        /// Show or hide browser.
        /// </summary>
        /// <param name="bWindowVisible">True -- Show, False -- Hide</param>
        public void ShowBrowserWindow(bool bWindowVisible)
        {
            _windowBrowserProxy.ShowBrowserWindow(bWindowVisible);
        }
    }
}
