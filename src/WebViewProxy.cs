using BelvaTra.Log;
using BelvaTra.WebViewCtrl.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nimo.IPC;
using System;
using System.Diagnostics;
using System.IO;

namespace BelvaTra.WebViewCtrl
{
    /// <summary>
    /// Mb browser proxy: starts the browser host and exchanges JSON messages with it, one a line,
    /// {"Name":..., "Args":...}, made and read with UiComponentJson.Settings.
    /// </summary>
    public abstract class WebViewProxy
    {
        #region Private Members

        /// <summary>
        /// Browser renders off screen.
        /// </summary>
        private readonly bool _bIsOffScreen;

        /// <summary>
        /// Channel to the browser host; null until created.
        /// </summary>
        private ProcessChannel _channel;

        #endregion

        #region Interface

        /// <summary>
        /// Browser host program, by default MbHost.exe in the application's folder.
        /// </summary>
        public static string HostPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MbHost.exe");

        /// <summary>
        /// Raised on the channel's thread with the browser's window handle once it is created.
        /// </summary>
        public event EventHandler<int> OnAfterCreated;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bIsOffScreen">Browser renders off screen.</param>
        protected WebViewProxy(bool bIsOffScreen)
        {
            _bIsOffScreen = bIsOffScreen;
        }

        /// <summary>
        /// Start the browser host and create the browser.
        /// </summary>
        /// <param name="url">Page to open.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <returns>True -- Success, False -- Failed.</returns>
        public bool Create(string url, int width, int height)
        {
            Logging.Impl.Info("Enter");
            try
            {
                var channel = new ProcessChannel(HostPath);
                channel.OnMessageReceived += OnHandleMessageReceived;
                channel.Start();
                _channel = channel;
                Send("Create", new { Url = url, Width = width, Height = height, OffScreen = _bIsOffScreen });
            }
            catch (Exception ex)
            {
                Logging.Impl.Exception($"Create exception : {ex.Message}");
                Trace.WriteLine($"[Dev] WebViewProxy Create : {ex.Message}");
                return false;
            }

            Logging.Impl.Info("Leave");
            return true;
        }

        /// <summary>
        /// Resize the browser.
        /// </summary>
        public void Resize(int width, int height)
        {
            Send("Resize", new { Width = width, Height = height });
        }

        /// <summary>
        /// Destroy the browser and close the channel.
        /// </summary>
        public void Destroy()
        {
            Logging.Impl.Info("Enter");
            Send("Destroy", null);
            try
            {
                _channel?.Close();
            }
            catch (Exception ex)
            {
                Logging.Impl.Exception($"Destroy exception : {ex.Message}");
            }

            _channel = null;
            Logging.Impl.Info("Leave");
        }

        #endregion

        /// <summary>
        /// Send one message to the browser; nothing is sent before Create.
        /// </summary>
        /// <param name="name">Message name.</param>
        /// <param name="args">Message args.</param>
        protected void Send(string name, object args)
        {
            try
            {
                _channel?.Send(JsonConvert.SerializeObject(new { Name = name, Args = args }, UiComponentJson.Settings));
            }
            catch (Exception ex)
            {
                Logging.Impl.Exception($"Send {name} exception : {ex.Message}");
                Trace.WriteLine($"[Dev] WebViewProxy Send {name} : {ex.Message}");
            }
        }

        /// <summary>
        /// Handle one message from the browser, on the channel's thread.
        /// </summary>
        /// <param name="name">Message name.</param>
        /// <param name="args">Message args.</param>
        protected virtual void OnHandleMessage(string name, JToken args)
        {
            if (name == "AfterCreated")
            {
                OnAfterCreated?.Invoke(this, (int)args["WindowHandle"]);
            }
        }

        private void OnHandleMessageReceived(object sender, string line)
        {
            try
            {
                var message = JsonConvert.DeserializeObject<JObject>(line, UiComponentJson.Settings);
                OnHandleMessage((string)message["Name"], message["Args"]);
            }
            catch (Exception ex)
            {
                Logging.Impl.Exception($"Message exception : {ex.Message}");
                Trace.WriteLine($"[Dev] WebViewProxy message : {ex.Message}");
            }
        }
    }
}
