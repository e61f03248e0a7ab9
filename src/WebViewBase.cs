using BelvaTra.Log;
using BelvaTra.WebViewCtrl.Enum;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace BelvaTra.WebViewCtrl
{
    /// <summary>
    /// Base of the Mb web views: creates, resizes and destroys the browser through its proxy.
    /// </summary>
    public class WebViewBase : Border
    {
        #region Properties

        /// <summary>
        /// Page to open.
        /// </summary>
        public static readonly DependencyProperty UrlProperty = DependencyProperty.Register(
            "Url",
            typeof(string),
            typeof(WebViewBase),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Page to open on Create.
        /// </summary>
        public string Url
        {
            get
            {
                return (string)GetValue(UrlProperty);
            }
            set
            {
                SetValue(UrlProperty, value);
            }
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Web ui proxy, set by the derived control.
        /// </summary>
        protected WebViewProxy _browserProxy = null;

        #endregion

        #region Interface

        /// <summary>
        /// Raised with the error type, a message and the exception, if any.
        /// </summary>
        public event Action<WebViewErrorType, string, Exception> OnError;

        /// <summary>
        /// Create browser.
        /// </summary>
        /// <returns>True -- Success, False -- Failed.</returns>
        public virtual bool Create()
        {
            Logging.Impl.Info("Enter");
            Trace.WriteLine($"[Dev] WebViewBase Create {Url}");
            _browserProxy.OnAfterCreated += OnProxyAfterCreated;
            this.SizeChanged += OnSizeChanged;
            var bRst = _browserProxy.Create(Url, (int)ActualWidth, (int)ActualHeight);
            if (!bRst)
            {
                OnHandleError(WebViewErrorType.CreateFailure, "Create browser failed : " + WebViewProxy.HostPath, null);
            }

            Logging.Impl.Info("Leave");
            return bRst;
        }

        /// <summary>
        /// Destroy browser.
        /// </summary>
        /// <returns>True -- Success, False -- Failed.</returns>
        public virtual bool Destroy()
        {
            Logging.Impl.Info("Enter");
            Trace.WriteLine($"[Dev] WebViewBase Destroy");
            _browserProxy.Destroy();
            _browserProxy.OnAfterCreated -= OnProxyAfterCreated;
            this.SizeChanged -= OnSizeChanged;
            try
            {
                (this.Child as IDisposable)?.Dispose();
            }
            catch (Exception ex)
            {
                Logging.Impl.Exception("Destroy exception : " + ex.Message);
                Trace.WriteLine($"[Dev] WebViewBase Destroy：{ex.Message}");
            }

            this.Child = null;
            Logging.Impl.Info("Leave");
            return true;
        }

        #endregion

        /// <summary>
        /// Runs on the UI thread after the browser is created.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="windowHandleVal">Browser window handle.</param>
        protected virtual void OnHandleAfterCreated(object sender, int windowHandleVal)
        {
            Logging.Impl.Info($"Enter windowHandle:{windowHandleVal}");
            Trace.WriteLine($"[Dev] WebViewBase AfterCreated {windowHandleVal}");
        }

        /// <summary>
        /// Log an error and raise OnError.
        /// </summary>
        /// <param name="errorType">Error type.</param>
        /// <param name="message">Error message.</param>
        /// <param name="ex">Exception, or null.</param>
        protected void OnHandleError(WebViewErrorType errorType, string message, Exception ex)
        {
            Logging.Impl.Exception($"{errorType} {message} : {ex}");
            Trace.WriteLine($"[Dev] WebViewBase {errorType} {message} : {ex?.Message}");
            OnError?.Invoke(errorType, message, ex);
        }

        /// <summary>
        /// Hand the browser's creation over to the UI thread.
        /// </summary>
        private void OnProxyAfterCreated(object sender, int windowHandleVal)
        {
            this.Dispatcher?.InvokeAsync(() => OnHandleAfterCreated(sender, windowHandleVal));
        }

        /// <summary>
        /// Every resize asks the browser for a full frame of the new size.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _browserProxy.Resize((int)e.NewSize.Width, (int)e.NewSize.Height);
        }
    }
}
