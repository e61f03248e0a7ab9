/*
 * Returns the screen's horizontal DPI divided by 96 (e.g. 144 DPI gives 1.5) and caches it in a
 * static field; any failure returns 1.0 without caching.
 */
using System;
using System.Drawing;
using System.Windows;

namespace BelvaTra.WebViewCtrl.Util
{
    public class DpiScale
    {
        private static double _dpiVal;

        public static double GetDpiScale()
        {
            try
            {
                // A value near zero means the scale has not been measured yet.
                if (Math.Abs(_dpiVal) > 0.001f)
                {
                    return _dpiVal;
                }

                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    _dpiVal = graphics.DpiX / 96f;
                }
                return _dpiVal;
            }
            catch { }
            return 1.0;
        }
    }
}
