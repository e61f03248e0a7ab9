namespace BelvaTra.WebViewCtrl
{
    /// <summary>
    /// Proxy of a browser that makes its own native window.
    /// </summary>
    public class WebViewWindowProxy : WebViewProxy
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public WebViewWindowProxy() : base(false)
        {
        }

        /// <summary>
        /// Show or hide the browser window.
        /// </summary>
        /// <param name="bWindowVisible">True -- Show, False -- Hide</param>
        public void ShowBrowserWindow(bool bWindowVisible)
        {
            Send("ShowBrowserWindow", new { Visible = bWindowVisible });
        }
    }
}
