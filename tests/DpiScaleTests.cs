using BelvaTra.WebViewCtrl.Util;
using System;
using System.IO;
using Xunit;

namespace BelvaTra.WebViewCtrl.Tests
{
    public class DpiScaleTests
    {
        [Fact]
        public void GetDpiScaleMeasuresTheScreen()
        {
            // Under Mono the screen's DPI is the X resource Xft.dpi, here 144 from XENVIRONMENT,
            // so a scale of 1.0 would be the fallback for a failed measure.
            var resources = Path.GetTempFileName();
            File.WriteAllText(resources, "Xft.dpi: 144\n");
            Environment.SetEnvironmentVariable("XENVIRONMENT", resources);
            try
            {
                Assert.Equal(1.5, DpiScale.GetDpiScale(), 3);
            }
            finally
            {
                File.Delete(resources);
            }
        }
    }
}
