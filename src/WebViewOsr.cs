/*
 * Hosts a web page rendered off screen. The browser proxy raises paint events carrying
 * premultiplied BGRA pixel buffers, which become a WPF bitmap shown in a child Image, while
 * keyboard, text and mouse input on this control is turned into the proxy's Fire* calls. Each
 * painted frame also yields a per-pixel alpha map, stored in _imageAlphaData on the UI thread; hit
 * testing and mouse-move forwarding read it so that fully transparent pixels let input fall
 * through to whatever lies behind. Create wires the Image and all handlers only after the base
 * class succeeds, and Destroy unwires them after the base teardown.
 */
using BelvaTra.Log;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelvaTra.WebViewCtrl
{
    /// <summary>
    /// Mb web ui OSR
    /// </summary>
    public class WebViewOsr : WebViewBase
    {
        #region 
        /// <summary>
        /// Osr web ui proxy.
        /// </summary>
        private WebViewOsrProxy _osrBrowserProxy = null;

        /// <summary>
        /// Off screen render.
        /// </summary>
        private Image _offScreenRenderContainer = null;

        /// <summary>
        /// Alpha data.
        /// </summary>
        private byte[] _osrAlphaData;

        /// <summary>
        /// Persistent frame reused across dirty-rectangle updates by OnHandlePaintBitUpdated_Dirty;
        /// it is recreated whenever the frame size changes and is only touched inside the
        /// dispatcher callback, on the UI thread.
        /// </summary>
        private WriteableBitmap _frameBitmap;

        // Save test files
        private bool _bIsDebugOutputFile = false;
        /// <summary>
        /// Static counters shared by every instance, so debug dump file names stay distinct across
        /// controls; each dump increments its counter once.
        /// </summary>
        private static int _dirtyRectDumpIndex = 0;
        private static int _fullFrameDumpIndex = 0;

        /// <summary>
        /// Width, height and per-pixel alpha of the frame currently shown; the paint handlers
        /// replace its contents on the UI thread, and IsPointTransparent reads it during hit
        /// testing and mouse moves.
        /// </summary>
        private ImageAlphaData _imageAlphaData = new ImageAlphaData();

        /// <summary>
        /// Constructor.
        /// </summary>
        public WebViewOsr()
        {
            // _browserProxy is the inherited proxy slot; the typed copy below gives access to the
            // OSR-only events and Fire* methods without casting each time.
            _browserProxy = new WebViewOsrProxy();
            _osrBrowserProxy = _browserProxy as WebViewOsrProxy;

            // Loaded and Unloaded only log here; the browser is created and destroyed through
            // Create and Destroy.
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Create browser.
        /// </summary>
        /// <returns>True -- Success, False -- Failed.</returns>
        public override bool Create()
        {
            Logging.Impl.Info("Enter");
            Trace.WriteLine($"[Dev] WebViewOsr Create");
            var bRst = false;
            try
            {
                // The OSR container and proxy subscriptions are set up only after the base class
                // has created the browser; if it fails or throws, nothing here is wired and false
                // is returned.
                if (base.Create())
                {
                    // Initialize off-screen render container and event submit.
                    InitOsrControl();
                    // Only the full-frame handler is subscribed to paint updates, so each paint
                    // replaces the whole bitmap.
                    _osrBrowserProxy.OnCursorChanged += OnHandleCursorChanged;
                    _osrBrowserProxy.OnPaintBitUpdated += OnHandlePaintBitUpdated;
                    bRst = true;
                }
            }
            catch (Exception ex)
            {
                Logging.Impl.Exception("Create exception : " + ex.Message);
                Trace.WriteLine($"[Dev] WebViewOsr Create：{ex.Message}");
            }

            Logging.Impl.Info("Leave");
            return bRst;
        }

        /// <summary>
        /// Destroy browser.
        /// </summary>
        /// <returns>True -- Success, False -- Failed.</returns>
        public override bool Destroy()
        {
            // Teardown runs in reverse order to Create: the base browser goes first, then input
            // handlers and proxy events are removed. Removing handlers that were never added, as
            // after a failed Create, does nothing.
            Logging.Impl.Info("Enter");
            Trace.WriteLine($"[Dev] WebViewOsr Destroy");
            // Destroy web browser ctrl.
            base.Destroy();
            // Destroy osr ctrl.
            UninitOsrControl();
            _osrBrowserProxy.OnCursorChanged -= OnHandleCursorChanged;
            _osrBrowserProxy.OnPaintBitUpdated -= OnHandlePaintBitUpdated;

            Logging.Impl.Info("Leave");
            return true;
        }

        #endregion

        #region Event of Mb Web ui proxy

        /// <summary>
        /// On handle cursor changed callback.
        /// Set current ui cursor shape.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="cursor">Ui cursor shape.</param>
        private void OnHandleCursorChanged(object sender, int cursor)
        {
            // Mouse.OverrideCursor applies to the whole application, not just this control, so
            // OnMouseLeave_offScreenRenderContainer resets it to null when the pointer leaves.
            Mouse.OverrideCursor = TranslateCursor(cursor);
        }

        /// <summary>
        /// Translate mb cursor to ctrl cursor.
        /// </summary>
        /// <param name="wkeCursor">Mb cursor shape.</param>
        /// <returns>Ctrl cursor shape.</returns>
        private Cursor TranslateCursor(int wkeCursor)
        {
            Cursor ctrlCursor = null;
            // Panning shapes map to the matching WPF resize arrows. NorthWest and SouthEast share
            // SizeNWSE because they lie on the same diagonal, and any unlisted value falls back to
            // the arrow.
            switch (wkeCursor)
            {
                case (int)wkeCursorType.WkeCursorTypePointer:
                    ctrlCursor = Cursors.Arrow;
                    break;
                case (int)wkeCursorType.WkeCursorTypeCross:
                    ctrlCursor = Cursors.Cross;
                    break;
                case (int)wkeCursorType.WkeCursorTypeHand:
                    ctrlCursor = Cursors.Hand;
                    break;
                case (int)wkeCursorType.WkeCursorTypeIBeam:
                    ctrlCursor = Cursors.IBeam;
                    break;
                case (int)wkeCursorType.WkeCursorTypeWait:
                    ctrlCursor = Cursors.Wait;
                    break;
                case (int)wkeCursorType.WkeCursorTypeHelp:
                    ctrlCursor = Cursors.Help;
                    break;
                case (int)wkeCursorType.WkeCursorTypeSouthPanning:
                    ctrlCursor = Cursors.SizeNS;
                    break;
                case (int)wkeCursorType.WkeCursorTypeWestPanning:
                    ctrlCursor = Cursors.SizeWE;
                    break;
                case (int)wkeCursorType.WkeCursorTypeNorthEastPanning:
                    ctrlCursor = Cursors.SizeNESW;
                    break;
                case (int)wkeCursorType.WkeCursorTypeNorthWestPanning:
                    ctrlCursor = Cursors.SizeNWSE;
                    break;
                case (int)wkeCursorType.WkeCursorTypeSouthEastPanning:
                    ctrlCursor = Cursors.SizeNWSE;
                    break;
                case (int)wkeCursorType.WkeCursorTypeNoDrop:
                    ctrlCursor = Cursors.No;
                    break;
                default:
                    ctrlCursor = Cursors.Arrow;
                    break;
            }

            return ctrlCursor;
        }
        /// <summary>
        /// On handle paint bit updated callback.
        /// Update cache bitmap and browser alpha data.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="paintBitUpdatedEventArgs">Paint bit updated parameter.</param>
        private void OnHandlePaintBitUpdated_Dirty(object sender, Nimo.IPC.WebView.Args.PaintBitUpdatedArgs paintBitUpdatedEventArgs)
        {
            // Incremental variant: it keeps one alpha array and one WriteableBitmap alive across
            // frames and patches only the dirty rectangle (DirtyX, DirtyY, DirtyW, DirtyH) that
            // each event carries.
            Logging.Impl.Info($"Enter PaintIndex:{paintBitUpdatedEventArgs.PaintIndex}");
            try
            {
                // Bytes per pixel of the premultiplied BGRA buffer; the alpha byte sits at offset
                // 3 of every pixel.
                int BPP = 4;
                // Initialize alpha data
                if (_osrAlphaData == null || (paintBitUpdatedEventArgs.Width * paintBitUpdatedEventArgs.Height) != _osrAlphaData.Length)
                {
                    // The array is reallocated only when the pixel count changes. For example, a
                    // resize from 800x600 to 1024x768 grows it from 480000 to 786432 entries, and
                    // the new array starts all zero, meaning transparent, until it is filled.
                    int nPointCount = paintBitUpdatedEventArgs.Width * paintBitUpdatedEventArgs.Height;
                    _osrAlphaData = new byte[nPointCount];
                }

                // Debug dump of the raw dirty-rectangle pixels as a PNG, made only when the flag
                // is on and the dump directory already exists.
                if (_bIsDebugOutputFile)
                {
                    if (Directory.Exists("D:\\t3"))
                    {
                        int nDumpStride = paintBitUpdatedEventArgs.DirtyW * BPP + (paintBitUpdatedEventArgs.DirtyH * BPP) % BPP;
                        var dumpBuffer = Marshal.AllocHGlobal(paintBitUpdatedEventArgs.Buffer.Length);
                        Marshal.Copy(paintBitUpdatedEventArgs.Buffer, 0, dumpBuffer, paintBitUpdatedEventArgs.Buffer.Length);
                        using (var bitmap = new System.Drawing.Bitmap(paintBitUpdatedEventArgs.DirtyW, paintBitUpdatedEventArgs.DirtyH, nDumpStride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, dumpBuffer))
                        {
                            bitmap.Save($"D:\\t3\\{paintBitUpdatedEventArgs.PaintIndex}_{_dirtyRectDumpIndex++}.png", System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }
                }

                // Full update
                if (paintBitUpdatedEventArgs.DirtyW == paintBitUpdatedEventArgs.Width && paintBitUpdatedEventArgs.DirtyH == paintBitUpdatedEventArgs.Height)
                {
                    // When the dirty rectangle covers the whole frame, the buffer holds
                    // Width*Height pixels in row order, so pixel i's alpha is byte i*4+3; pixel 5
                    // reads Buffer[23].
                    int nPointCount = paintBitUpdatedEventArgs.Width * paintBitUpdatedEventArgs.Height;
                    for (int i = 0; i < nPointCount; ++i)
                    {
                        _osrAlphaData[i] = paintBitUpdatedEventArgs.Buffer[i * BPP + 3];
                    }
                }
                else  // Dirty update
                {
                    // For a partial update the buffer holds only the dirty rectangle, packed with
                    // DirtyW pixels per row, while the alpha array uses the full frame Width per
                    // row. nStartPosition is the frame index of the rectangle's top-left pixel:
                    // Width 800, DirtyX 10 and DirtyY 20 give 20*800+10 = 16010.
                    int nStartPosition = paintBitUpdatedEventArgs.DirtyY * paintBitUpdatedEventArgs.Width + paintBitUpdatedEventArgs.DirtyX;
                    // Starts at the alpha byte of the first buffer pixel and advances 4 bytes per
                    // pixel, walking the packed rectangle in sequence while nAlphaIndex jumps a
                    // full frame row for each i.
                    int nBufferIndex = 3;

                    for (int i = 0; i < paintBitUpdatedEventArgs.DirtyH; ++i)
                    {
                        for (int j = 0; j < paintBitUpdatedEventArgs.DirtyW; ++j)
                        {
                            // Row 1, column 2 of that rectangle lands at 16010+800+2 = 16812.
                            int nAlphaIndex = nStartPosition + (paintBitUpdatedEventArgs.Width * i + j);

                            _osrAlphaData[nAlphaIndex] = paintBitUpdatedEventArgs.Buffer[nBufferIndex];

                            nBufferIndex += BPP;
                        }
                    }
                }


                // The bitmap work runs on the UI thread because the WriteableBitmap and the Image
                // belong to it; InvokeAsync returns at once, so the proxy's thread is not held
                // while the frame is applied.
                this.Dispatcher?.InvokeAsync(
                    () =>
                    {
                        try
                        {
                            // Record width, height and paint data
                            _imageAlphaData.Width = paintBitUpdatedEventArgs.Width;
                            _imageAlphaData.Height = paintBitUpdatedEventArgs.Height;
                            // The same array object is shared, not copied, so writes made to
                            // _osrAlphaData by the next event are seen by hit testing directly.
                            _imageAlphaData.PointAlphaData = _osrAlphaData;

                            // The bitmap's Width and Height are in device-independent units, which
                            // equal pixels at the 96 DPI it is created with, so they compare
                            // directly with the event's pixel size.
                            if (_frameBitmap == null || _frameBitmap.Width != paintBitUpdatedEventArgs.Width || _frameBitmap.Height != paintBitUpdatedEventArgs.Height)
                            {
                                // Initialize osr bitmap data
                                _frameBitmap = new WriteableBitmap(paintBitUpdatedEventArgs.Width, paintBitUpdatedEventArgs.Height, 96, 96, PixelFormats.Pbgra32, null);

                                Int32Rect rect = new Int32Rect(0, 0, paintBitUpdatedEventArgs.Width, paintBitUpdatedEventArgs.Height);
                                // On creation the whole buffer is written as a full frame with
                                // stride Width*32/8, for example 3200 bytes for a width of 800.
                                int nStride = paintBitUpdatedEventArgs.Width * _frameBitmap.Format.BitsPerPixel / 8;
                                _frameBitmap.WritePixels(rect, paintBitUpdatedEventArgs.Buffer, nStride, 0);
                                _offScreenRenderContainer.Source = _frameBitmap;
                            }
                            else
                            {
                                Int32Rect rect = new Int32Rect(paintBitUpdatedEventArgs.DirtyX, paintBitUpdatedEventArgs.DirtyY,
                                                                paintBitUpdatedEventArgs.DirtyW, paintBitUpdatedEventArgs.DirtyH);
                                // The stride is the dirty rectangle's own row length, DirtyW*4
                                // bytes, because the buffer holds only that rectangle's rows.
                                int nStride = paintBitUpdatedEventArgs.DirtyW * _frameBitmap.Format.BitsPerPixel / 8;

                                // Lock, AddDirtyRect and Unlock bracket the write so that WPF
                                // re-presents the changed region of the back buffer.
                                _frameBitmap.Lock();
                                _frameBitmap.WritePixels(rect, paintBitUpdatedEventArgs.Buffer, nStride, 0);
                                _frameBitmap.AddDirtyRect(rect);
                                _frameBitmap.Unlock();

                                // _frameBitmap is associated with _offScreenRenderContainer side, can not write here.
                                if (_offScreenRenderContainer.Source != _frameBitmap)
                                {
                                    _offScreenRenderContainer.Source = _frameBitmap;
                                }
                            }

                            if (_bIsDebugOutputFile)
                            {
                                if (Directory.Exists("D:\\t4"))
                                {
                                    int nDumpStride = paintBitUpdatedEventArgs.Width * BPP + (paintBitUpdatedEventArgs.Height * BPP) % BPP;
                                    var dumpBuffer = _frameBitmap.BackBuffer;
                                    Marshal.Copy(paintBitUpdatedEventArgs.Buffer, 0, dumpBuffer, paintBitUpdatedEventArgs.Buffer.Length);
                                    using (var bitmap = new System.Drawing.Bitmap(paintBitUpdatedEventArgs.Width, paintBitUpdatedEventArgs.Height, nDumpStride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, dumpBuffer))
                                    {
                                        bitmap.Save($"D:\\t4\\{paintBitUpdatedEventArgs.PaintIndex}_{_fullFrameDumpIndex++}.png", System.Drawing.Imaging.ImageFormat.Png);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine($"[Dev] PaintUpdate exception : " + ex.Message);
                            Logging.Impl.Exception("PaintUpdate exception: " + ex.Message);
                        }

                    }
                );
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] PaintUpdate exception : " + ex.Message);
                Logging.Impl.Exception("PaintUpdate exception: " + ex.Message);
            }
            Logging.Impl.Info($"Leave PaintIndex:{paintBitUpdatedEventArgs.PaintIndex}");
        }

        /// <summary>
        /// Full-frame path: each event builds a new bitmap and a new alpha array from the whole
        /// buffer off the UI thread, then swaps both in together on the UI thread, so the displayed
        /// image and the alpha map used for hit testing describe the same frame.
        /// </summary>
        private void OnHandlePaintBitUpdated(object sender, Nimo.IPC.WebView.Args.PaintBitUpdatedArgs paintBitUpdatedEventArgs)
        {
            Logging.Impl.Info("Enter");
            try
            {
                int BPP = 4;
                byte[] frameAlphaData;
                // At 96 DPI one bitmap pixel equals one device-independent unit, which matches the
                // Image's unscaled top-left layout, so control coordinates map straight to page
                // pixels.
                var frameBitmap = new WriteableBitmap(paintBitUpdatedEventArgs.Width, paintBitUpdatedEventArgs.Height, 96, 96, PixelFormats.Pbgra32, null);
                // (Width*4)%4 is always 0, so the stride is Width*4, for example 3200 bytes for a
                // width of 800. WritePixels throws if the buffer is shorter than Height rows of
                // that stride, and the catch below logs that.
                int nStride = paintBitUpdatedEventArgs.Width * BPP + (paintBitUpdatedEventArgs.Width * BPP) % 4;
                Int32Rect rect = new Int32Rect(0, 0, paintBitUpdatedEventArgs.Width, paintBitUpdatedEventArgs.Height);
                frameBitmap.WritePixels(rect, paintBitUpdatedEventArgs.Buffer, nStride, 0);
                // Freezing makes the bitmap read-only and usable from another thread, which allows
                // a bitmap created here to be assigned as Source on the UI thread.
                frameBitmap.Freeze();

                // A fresh array is built per frame, so the array already held by _imageAlphaData
                // is never modified while the UI thread may be reading it.
                int nPointCount = paintBitUpdatedEventArgs.Width * paintBitUpdatedEventArgs.Height;
                frameAlphaData = new byte[nPointCount];
                for (int i = 0; i < nPointCount; ++i)
                {
                    // Byte 3 of each BGRA pixel is its alpha; pixel i=5 reads Buffer[23].
                    frameAlphaData[i] = paintBitUpdatedEventArgs.Buffer[i * BPP + 3];
                }

                // Invoke is synchronous: the calling thread waits until the UI thread has
                // installed the frame and its alpha map.
                this.Dispatcher?.Invoke(() =>
                {
                    // Record width, height and paint data
                    _imageAlphaData.Width = paintBitUpdatedEventArgs.Width;
                    _imageAlphaData.Height = paintBitUpdatedEventArgs.Height;
                    _imageAlphaData.PointAlphaData = frameAlphaData;

                    // Associate the frameBitmap bitmap with the image control.
                    _offScreenRenderContainer.Source = frameBitmap;
                    // Debug PNG dump of the full frame, made only when the flag is on and the dump
                    // directory exists.
                    if (_bIsDebugOutputFile)
                    {
                        if (Directory.Exists("D:\\t4"))
                        {
                            int nDumpStride = paintBitUpdatedEventArgs.Width * BPP + (paintBitUpdatedEventArgs.Height * BPP) % BPP;
                            var dumpBuffer = Marshal.AllocHGlobal(paintBitUpdatedEventArgs.Buffer.Length);
                            Marshal.Copy(paintBitUpdatedEventArgs.Buffer, 0, dumpBuffer, paintBitUpdatedEventArgs.Buffer.Length);
                            using (var bitmap = new System.Drawing.Bitmap(paintBitUpdatedEventArgs.Width, paintBitUpdatedEventArgs.Height, nDumpStride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, dumpBuffer))
                            {
                                bitmap.Save($"D:\\t4\\{_fullFrameDumpIndex++}.png", System.Drawing.Imaging.ImageFormat.Png);
                            }
                        }
                    }
                });

            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] PaintUpdate exception : " + ex.Message);
                Logging.Impl.Exception("PaintUpdate exception: " + ex.Message);
            }
            Logging.Impl.Info("Leave");
        }

        /// <summary>
        /// Initialize off screen render control.
        /// </summary>
        private void InitOsrControl()
        {
            // Replaces whatever Child the control had with the Image that shows the rendered
            // frames.
            _offScreenRenderContainer = new Image();
            // An empty binding path binds Source to the DataContext itself; the paint handlers
            // later assign Source directly, which sets a local value in its place.
            _offScreenRenderContainer.SetBinding(Image.SourceProperty, "");
            this.Child = _offScreenRenderContainer;

            // Focusable lets OnMouseLButtonDown_offScreenRenderContainer give the Image keyboard
            // focus, so this control's Preview key and text events fire.
            _offScreenRenderContainer.Focusable = true;
            // Stretch.None, with left/top alignment and a zero margin, keeps bitmap pixel (0,0) at
            // the control's top-left with no scaling. The mouse handlers and IsPointTransparent
            // rely on this when they use control coordinates as page pixels.
            _offScreenRenderContainer.Stretch = Stretch.None;
            _offScreenRenderContainer.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            _offScreenRenderContainer.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
            _offScreenRenderContainer.Margin = new Thickness(0, 0, 0, 0);

            // Handlers are attached to this control rather than the Image; key and text input use
            // the Preview (tunnelling) events so they are seen before any child handles them.
            this.PreviewKeyDown += OnKeyDown_offScreenRenderContainer;
            this.PreviewKeyUp += OnKeyUp_offScreenRenderContainer;
            this.MouseWheel += OnMouseWheel_offScreenRenderContainer;
            this.MouseMove += OnMouseMove_offScreenRenderContainer;
            this.MouseLeave += OnMouseLeave_offScreenRenderContainer;
            this.MouseLeftButtonDown += OnMouseLButtonDown_offScreenRenderContainer;
            this.MouseLeftButtonUp += OnMouseLButtonUp_offScreenRenderContainer;
            this.MouseRightButtonDown += OnMouseRButtonDown_offScreenRenderContainer;
            this.MouseRightButtonUp += OnMouseRButtonUp_offScreenRenderContainer;
            this.PreviewTextInput += OnTextInput;
        }

        /// <summary>
        /// Unitialize off screen render control.
        /// </summary>
        private void UninitOsrControl()
        {
            // Removes exactly the set of handlers added in InitOsrControl; the Image itself stays
            // as Child.
            this.PreviewKeyDown -= OnKeyDown_offScreenRenderContainer;
            this.PreviewKeyUp -= OnKeyUp_offScreenRenderContainer;
            this.MouseWheel -= OnMouseWheel_offScreenRenderContainer;
            this.MouseMove -= OnMouseMove_offScreenRenderContainer;
            this.MouseLeave -= OnMouseLeave_offScreenRenderContainer;
            this.MouseLeftButtonDown -= OnMouseLButtonDown_offScreenRenderContainer;
            this.MouseLeftButtonUp -= OnMouseLButtonUp_offScreenRenderContainer;
            this.MouseRightButtonDown -= OnMouseRButtonDown_offScreenRenderContainer;
            this.MouseRightButtonUp -= OnMouseRButtonUp_offScreenRenderContainer;
            this.PreviewTextInput -= OnTextInput;
        }

        /// <summary>
        /// Reports whether the alpha map marks the point as fully transparent. Anything it cannot
        /// evaluate counts as transparent, so input passes through: negative coordinates, an empty
        /// map, no size yet, an out-of-range index, or an exception such as a null map.
        /// </summary>
        private bool IsPointTransparent(Point point)
        {
            try
            {
                if (point.X < 0 || point.Y < 0 || _imageAlphaData.PointAlphaData.Length == 0 || _imageAlphaData.Width <= 0 || _imageAlphaData.Height <= 0)
                {
                    return true;
                }

                // Points beyond the right or bottom edge are clamped to the last column or row, so
                // the edge pixel decides; for example, X 900 with Width 800 becomes 799.
                point.X = point.X >= _imageAlphaData.Width ? _imageAlphaData.Width - 1 : point.X;
                point.Y = point.Y >= _imageAlphaData.Height ? _imageAlphaData.Height - 1 : point.Y;

                // Coordinates are truncated to whole pixels: (10.7, 3.2) with Width 800 gives
                // 3*800+10 = 2410.
                int nPosition = (int)point.Y * _imageAlphaData.Width + (int)point.X;
                if (nPosition >= _imageAlphaData.PointAlphaData.Length)
                {
                    return true;
                }

                // Only alpha 0 counts as transparent; any non-zero alpha, however faint, is
                // hit-testable.
                if (_imageAlphaData.PointAlphaData[nPosition] == 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logging.Impl.Exception($"Calculate transparent exception : {ex}");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check whether does the overwrite point transparent
        /// </summary>
        /// <param name="hitTestParameters">Hit test results</param>
        /// <returns>Parameters in gui</returns>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // Returning null makes WPF treat this control as not hit at that point, so clicks over
            // fully transparent page pixels reach the elements behind it.
            var point = hitTestParameters.HitPoint;
            try
            {
                if (Child != null)
                {
                    if (IsPointTransparent(point))
                    {
                        // The Image is made non-hit-testable for transparent points and re-enabled
                        // for opaque ones, which keeps the child consistent with this control's
                        // own answer.
                        Child.IsHitTestVisible = false;
                        return null;
                    }

                    Child.IsHitTestVisible = true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] HitTestCore exception : " + ex.Message);
                Logging.Impl.Exception("Exception: " + ex.Message);
            }

            // Opaque points, a missing Child, or an exception all report a hit on this control.
            return new PointHitTestResult(this, point);
        }

        /// <summary>
        /// Get key event flags.
        /// </summary>
        /// <param name="e">Key event args.</param>
        /// <returns>Mb flags.</returns>
        private uint GetKeyEventFlags(KeyEventArgs e)
        {
            // The flags are either none or repeat alone; no modifier keys are encoded here.
            uint flags = (uint)wkeKeyFlags.WKE_NONE;

            if (e.IsRepeat)
            {
                flags = (uint)wkeKeyFlags.WKE_REPEAT;
            }

            return flags;
        }

        /// <summary>
        /// Get mouse event flags.
        /// </summary>
        /// <param name="e">Mouse event args.</param>
        /// <returns>Mb flags.</returns>
        private uint GetMouseEventFlags(MouseEventArgs e)
        {
            // Each pressed button adds its own bit, so left and right held together give
            // WKE_LBUTTON|WKE_RBUTTON.
            uint flags = (uint)wkeMouseFlags.WKE_MOUSE_NONE;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                flags |= (uint)wkeMouseFlags.WKE_LBUTTON;
            }

            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                flags |= (uint)wkeMouseFlags.WKE_MBUTTON;
            }

            if (e.RightButton == MouseButtonState.Pressed)
            {
                flags |= (uint)wkeMouseFlags.WKE_RBUTTON;
            }

            return flags;
        }

        /// <summary>
        /// On mouse lave event.
        /// Set ctrl's cusor to arrow.
        /// </summary>
        ///<param name="sender">Event sender.</param> 
        ///<param name="e">Mouse event args.</param>
        private void OnMouseLeave_offScreenRenderContainer(object sender, MouseEventArgs e)
        {
            // Clearing the application-wide override restores normal cursor handling once the
            // pointer is outside the page.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Forwards composed text as a key-press event that carries the text itself; empty text
        /// sends nothing.
        /// </summary>
        private void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                if (e.Text.Length > 0)
                {
                    _osrBrowserProxy.FireKeyPressEvent(new Nimo.IPC.WebView.Args.FireKeyPressEventToMbArgs
                    {
                        Code = e.Text,
                        Flags = (uint)wkeKeyFlags.WKE_NONE,
                        SystemKey = false,
                    });
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] OnTextInput exception : " + ex.Message);
                Logging.Impl.Exception("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// On key down event.
        /// </summary>
        ///<param name="sender">Event sender.</param> 
        ///<param name="e">Key event args.</param>
        private void OnKeyDown_offScreenRenderContainer(object sender, KeyEventArgs e)
        {
            try
            {
                // The WPF Key is converted to a Win32 virtual-key code for the browser, and
                // SystemKey is always false here.
                _osrBrowserProxy.FireKeyDownEvent(new Nimo.IPC.WebView.Args.FireKeyEventToMbArgs
                {
                    VirtualKey = (uint)KeyInterop.VirtualKeyFromKey(e.Key),
                    Flags = GetKeyEventFlags(e),
                    SystemKey = false
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] OnKeyDown_offScreenRenderContainer exception : " + ex.Message);
                Logging.Impl.Exception("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// On key up event.
        /// </summary>
        ///<param name="sender">Event sender.</param> 
        ///<param name="e">Key event args.</param>
        private void OnKeyUp_offScreenRenderContainer(object sender, KeyEventArgs e)
        {
            try
            {
                _osrBrowserProxy.FireKeyUpEvent(new Nimo.IPC.WebView.Args.FireKeyEventToMbArgs
                {
                    VirtualKey = (uint)KeyInterop.VirtualKeyFromKey(e.Key),
                    Flags = GetKeyEventFlags(e),
                    SystemKey = false
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] OnKeyUp_offScreenRenderContainer exception : " + ex.Message);
                Logging.Impl.Exception("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// On mouse move event.
        /// </summary>
        ///<param name="sender">Event sender.</param> 
        ///<param name="e">Mouse event args.</param>
        private void OnMouseMove_offScreenRenderContainer(object sender, MouseEventArgs e)
        {
            try
            {
                // The transparency check uses coordinates relative to the sender, while the
                // forwarded position is relative to this control; the two agree when the handler
                // is attached to this control, as InitOsrControl does.
                var point = e.GetPosition((UIElement)sender);
                if (Child != null)
                {
                    // Moves over fully transparent pixels are not forwarded at all, so the page
                    // sees no mouse-move there.
                    if (IsPointTransparent(point))
                    {
                        Child.IsHitTestVisible = false;
                        return;
                    }
                    Child.IsHitTestVisible = true;
                }

                _osrBrowserProxy.FireMouseEvent(new Nimo.IPC.WebView.Args.FireMouseEventToMbArgs
                {
                    Message = (uint)wkeMouseMessage.WKE_MSG_MOUSEMOVE,
                    X = (int)e.GetPosition(this).X,
                    Y = (int)e.GetPosition(this).Y,
                    Flags = GetMouseEventFlags(e)
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] OnMouseMove_offScreenRenderContainer exception : {ex.Message}");
                Logging.Impl.Exception("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// On mouse left button down event.
        /// </summary>
        ///<param name="sender">Event sender.</param> 
        ///<param name="e">Mouse event args.</param>
        private void OnMouseLButtonDown_offScreenRenderContainer(object sender, MouseEventArgs e)
        {
            try
            {
                // Clicking gives the Image focus so that later key and text input reaches this
                // control's Preview handlers. Unlike mouse moves, button events are forwarded
                // without a transparency check.
                _offScreenRenderContainer.Focus();

                _osrBrowserProxy.FireMouseEvent(new Nimo.IPC.WebView.Args.FireMouseEventToMbArgs
                {
                    Message = (uint)wkeMouseMessage.WKE_MSG_LBUTTONDOWN,
                    X = (int)e.GetPosition(this).X,
                    Y = (int)e.GetPosition(this).Y,
                    Flags = GetMouseEventFlags(e)
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] OnMouseLButtonDown_offScreenRenderContainer exception : " + ex.Message);
                Logging.Impl.Exception("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// On mouse left button up event.
        /// </summary>
        ///<param name="sender">Event sender.</param> 
        ///<param name="e">Mouse event args.</param>
        private void OnMouseLButtonUp_offScreenRenderContainer(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _osrBrowserProxy.FireMouseEvent(new Nimo.IPC.WebView.Args.FireMouseEventToMbArgs
                {
                    Message = (uint)wkeMouseMessage.WKE_MSG_LBUTTONUP,
                    X = (int)e.GetPosition(this).X,
                    Y = (int)e.GetPosition(this).Y,
                    Flags = GetMouseEventFlags(e)
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] OnMouseLButtonUp_offScreenRenderContainer exception : " + ex.Message);
                Logging.Impl.Exception("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// On mouse right button down event.
        /// </summary>
        ///<param name="sender">Event sender.</param> 
        ///<param name="e">Mouse event args.</param>
        private void OnMouseRButtonDown_offScreenRenderContainer(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _osrBrowserProxy.FireMouseEvent(new Nimo.IPC.WebView.Args.FireMouseEventToMbArgs
                {
                    Message = (uint)wkeMouseMessage.WKE_MSG_RBUTTONDOWN,
                    X = (int)e.GetPosition(this).X,
                    Y = (int)e.GetPosition(this).Y,
                    Flags = GetMouseEventFlags(e)
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] OnMouseRButtonDown_offScreenRenderContainer exception : " + ex.Message);
                Logging.Impl.Exception("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// On mouse rigth button up event.
        /// </summary>
        ///<param name="sender">Event sender.</param> 
        ///<param name="e">Mouse event args.</param>
        private void OnMouseRButtonUp_offScreenRenderContainer(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _osrBrowserProxy.FireMouseEvent(new Nimo.IPC.WebView.Args.FireMouseEventToMbArgs
                {
                    Message = (uint)wkeMouseMessage.WKE_MSG_RBUTTONUP,
                    X = (int)e.GetPosition(this).X,
                    Y = (int)e.GetPosition(this).Y,
                    Flags = GetMouseEventFlags(e)
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] OnMouseRButtonUp_offScreenRenderContainer exception : " + ex.Message);
                Logging.Impl.Exception("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// On mouse wheel event.
        /// </summary>
        ///<param name="sender">Event sender.</param> 
        ///<param name="e">Mouse event args.</param>
        private void OnMouseWheel_offScreenRenderContainer(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Delta is passed on unchanged from WPF, which reports 120 units per wheel notch.
                _osrBrowserProxy.FireMouseWheelEvent(new Nimo.IPC.WebView.Args.FireMouseWheelEventToMbArgs
                {
                    X = (int)e.GetPosition(this).X,
                    Y = (int)e.GetPosition(this).Y,
                    Delta = e.Delta,
                    Flags = GetMouseEventFlags(e)
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Dev] OnMouseWheel_offScreenRenderContainer exception : " + ex.Message);
                Logging.Impl.Exception("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Only logs; unlike WebViewWindow's handler, it does not call Create or Destroy.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Logging.Impl.Info("Enter");
            Trace.WriteLine($"[Dev] WebViewOsr Loaded");
        }

        /// <summary>
        /// Only logs as well; teardown is left to Destroy.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Logging.Impl.Info("Enter");
            Trace.WriteLine($"[Dev] WebViewOsr OnUnloaded");
        }

        #endregion
    }
}
