namespace BelvaTra.WebViewCtrl.Enum
{
    /// <summary>
    /// Web view error type.
    /// </summary>
    public enum WebViewErrorType
    {
        /// <summary>
        /// The browser window could not be hosted.
        /// </summary>
        GuiFailure,

        /// <summary>
        /// The browser could not be created.
        /// </summary>
        CreateFailure,
    }
}
