using Newtonsoft.Json;

namespace BelvaTra.WebViewCtrl.Util
{
    /// <summary>
    /// Json serializer settings strategy.
    /// </summary>
    internal class UiComponentJsonSettingsStrategy
    {
        /// <summary>
        /// This is a shared, settable static. Replacing it changes serialization for every caller
        /// of UiComponentJson.Settings.
        /// </summary>
        public static JsonSerializerSettings Default { get; set; } = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            StringEscapeHandling = StringEscapeHandling.EscapeHtml
        };
    }

    /// <summary>
    /// Deserialize and Serialize of UiComponent.
    /// </summary>
    internal class UiComponentJson
    {
        /// <summary>
        /// Json seting strategy.
        /// </summary>
        public static JsonSerializerSettings Settings
        {
            // This returns the current shared instance rather than a copy, so changes to it affect
            // all users.
            get { return UiComponentJsonSettingsStrategy.Default; }
        }
    }
}
