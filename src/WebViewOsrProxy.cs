using BelvaTra.WebViewCtrl.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nimo.IPC.WebView.Args;
using System;

namespace BelvaTra.WebViewCtrl
{
    /// <summary>
    /// Proxy of a browser that renders off screen and takes its input from the control.
    /// </summary>
    public class WebViewOsrProxy : WebViewProxy
    {
        /// <summary>
        /// Raised on the channel's thread when the page's cursor changes.
        /// </summary>
        public event EventHandler<int> OnCursorChanged;

        /// <summary>
        /// Raised on the channel's thread for each painted frame.
        /// </summary>
        public event EventHandler<PaintBitUpdatedArgs> OnPaintBitUpdated;

        /// <summary>
        /// Constructor.
        /// </summary>
        public WebViewOsrProxy() : base(true)
        {
        }

        /// <summary>
        /// Send a mouse move or button.
        /// </summary>
        public void FireMouseEvent(FireMouseEventToMbArgs args)
        {
            Send("FireMouseEvent", args);
        }

        /// <summary>
        /// Send a mouse wheel turn.
        /// </summary>
        public void FireMouseWheelEvent(FireMouseWheelEventToMbArgs args)
        {
            Send("FireMouseWheelEvent", args);
        }

        /// <summary>
        /// Send a key down.
        /// </summary>
        public void FireKeyDownEvent(FireKeyEventToMbArgs args)
        {
            Send("FireKeyDownEvent", args);
        }

        /// <summary>
        /// Send a key up.
        /// </summary>
        public void FireKeyUpEvent(FireKeyEventToMbArgs args)
        {
            Send("FireKeyUpEvent", args);
        }

        /// <summary>
        /// Send character input.
        /// </summary>
        public void FireKeyPressEvent(FireKeyPressEventToMbArgs args)
        {
            Send("FireKeyPressEvent", args);
        }

        /// <summary>
        /// Handle cursor and paint messages.
        /// </summary>
        protected override void OnHandleMessage(string name, JToken args)
        {
            switch (name)
            {
                case "CursorChanged":
                    OnCursorChanged?.Invoke(this, (int)args["Cursor"]);
                    break;
                case "PaintBitUpdated":
                    OnPaintBitUpdated?.Invoke(this, args.ToObject<PaintBitUpdatedArgs>(JsonSerializer.Create(UiComponentJson.Settings)));
                    break;
                default:
                    base.OnHandleMessage(name, args);
                    break;
            }
        }
    }
}
