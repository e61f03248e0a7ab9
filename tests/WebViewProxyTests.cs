/*
 * Drives the proxies against the stub browser host through real child processes. Their events
 * arrive on the channel's thread, so each test queues them in a BlockingCollection and waits with
 * Take. Each test calls Destroy in finally, which closes the host's input so the process ends.
 */
using Nimo.IPC.WebView.Args;
using System;
using System.Collections.Concurrent;
using Xunit;

namespace BelvaTra.WebViewCtrl.Tests
{
    /// <summary>
    /// The proxies talking to stubs/MbHost, found by the default host path. One class, so that the
    /// test that changes the static host path runs alone.
    /// </summary>
    public class WebViewProxyTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Waits up to 30 seconds and fails with a message instead of hanging when the host never
        /// answers.
        /// </summary>
        private static T Take<T>(BlockingCollection<T> received)
        {
            Assert.True(received.TryTake(out var item, Timeout), "no message from the browser host");
            return item;
        }

        private static void AssertFullWhiteFrame(PaintBitUpdatedArgs frame, int width, int height)
        {
            // Checking all six numbers as one array reports every mismatch at once. A full dirty
            // rectangle starts at 0,0 and spans the frame.
            Assert.Equal(new[] { width, height, 0, 0, width, height }, new[] { frame.Width, frame.Height, frame.DirtyX, frame.DirtyY, frame.DirtyW, frame.DirtyH });
            // Four bytes a pixel: 40 by 30 gives 4800 bytes.
            Assert.Equal(width * height * 4, frame.Buffer.Length);
            // The stub host fills the whole buffer with 0xFF, which is opaque white.
            Assert.All(frame.Buffer, b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void OsrCreateBringsAfterCreatedAndAFrameOfTheSizeAndResizeAFrameOfTheNewSize()
        {
            var proxy = new WebViewOsrProxy();
            var handles = new BlockingCollection<int>();
            var frames = new BlockingCollection<PaintBitUpdatedArgs>();
            proxy.OnAfterCreated += (sender, handle) => handles.Add(handle);
            proxy.OnPaintBitUpdated += (sender, frame) => frames.Add(frame);
            try
            {
                Assert.True(proxy.Create("about:blank", 40, 30));
                // The stub host answers Create with AfterCreated before it paints, so the handle
                // is queued first.
                Assert.NotEqual(0, Take(handles));
                var frame = Take(frames);
                AssertFullWhiteFrame(frame, 40, 30);

                proxy.Resize(20, 10);
                var resized = Take(frames);
                AssertFullWhiteFrame(resized, 20, 10);
                // The host counts frames up from 0, so the resize frame comes straight after the
                // first.
                Assert.Equal(frame.PaintIndex + 1, resized.PaintIndex);
            }
            finally
            {
                proxy.Destroy();
            }
        }

        [Fact]
        public void ForwardedMouseMoveBringsTheCursorBack()
        {
            var proxy = new WebViewOsrProxy();
            var cursors = new BlockingCollection<int>();
            proxy.OnCursorChanged += (sender, cursor) => cursors.Add(cursor);
            try
            {
                Assert.True(proxy.Create("about:blank", 4, 4));
                // The stub host answers only a mouse move, with cursor 0, which equals
                // WkeCursorTypePointer.
                proxy.FireMouseEvent(new FireMouseEventToMbArgs { Message = (uint)wkeMouseMessage.WKE_MSG_MOUSEMOVE, X = 1, Y = 2 });
                Assert.Equal((int)wkeCursorType.WkeCursorTypePointer, Take(cursors));
            }
            finally
            {
                proxy.Destroy();
            }
        }

        [Fact]
        public void WindowCreateBringsAWindowHandle()
        {
            var proxy = new WebViewWindowProxy();
            var handles = new BlockingCollection<int>();
            proxy.OnAfterCreated += (sender, handle) => handles.Add(handle);
            try
            {
                Assert.True(proxy.Create("about:blank", 40, 30));
                Assert.NotEqual(0, Take(handles));
            }
            finally
            {
                proxy.Destroy();
            }
        }

        [Fact]
        public void CreateWithAMissingHostReturnsFalse()
        {
            var hostPath = WebViewProxy.HostPath;
            // A path that does not exist makes the channel's Start throw, and Create catches this
            // and returns false.
            WebViewProxy.HostPath = hostPath + ".missing";
            try
            {
                Assert.False(new WebViewOsrProxy().Create("about:blank", 40, 30));
            }
            finally
            {
                // HostPath is static and shared, so it is restored even when the assert fails,
                // keeping the other tests working.
                WebViewProxy.HostPath = hostPath;
            }
        }
    }
}
