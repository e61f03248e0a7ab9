// Stand-in for the Mb browser host (the wke API), a renderer and a Windows program that is not
// rebuilt. It reads one JSON message a line, {"Name":..., "Args":...}, on its standard input and
// answers on its standard output: Create with AfterCreated and a window handle of its own (its
// process id; it has no native window) and, off screen, a full opaque white frame; Resize with a
// full frame of the new size; a mouse move with the arrow cursor. Every other message goes to its
// standard error. It ends on Destroy or at the end of its input.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nimo.IPC.WebView.Args;
using System;
using System.Diagnostics;

namespace MbHost
{
    internal static class Program
    {
        private const uint WKE_MSG_MOUSEMOVE = 0x200;

        private static bool _bIsOffScreen;

        private static int _paintIndex;

        private static void Main()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var message = JObject.Parse(line);
                var args = message["Args"];
                switch ((string)message["Name"])
                {
                    case "Create":
                        _bIsOffScreen = (bool)args["OffScreen"];
                        Write("AfterCreated", new { WindowHandle = Process.GetCurrentProcess().Id });
                        Paint((int)args["Width"], (int)args["Height"]);
                        break;
                    case "Resize":
                        Paint((int)args["Width"], (int)args["Height"]);
                        break;
                    case "FireMouseEvent" when (uint)args["Message"] == WKE_MSG_MOUSEMOVE:
                        // 0 is the wke arrow.
                        Write("CursorChanged", new { Cursor = 0 });
                        break;
                    case "Destroy":
                        return;
                    default:
                        Console.Error.WriteLine(line);
                        break;
                }
            }
        }

        /// <summary>
        /// Off screen, paint the plain page as one full frame.
        /// </summary>
        private static void Paint(int width, int height)
        {
            if (!_bIsOffScreen)
            {
                return;
            }

            var buffer = new byte[width * height * 4];
            for (int i = 0; i < buffer.Length; ++i)
            {
                buffer[i] = 0xFF;
            }

            Write("PaintBitUpdated", new PaintBitUpdatedArgs
            {
                PaintIndex = _paintIndex++,
                Width = width,
                Height = height,
                DirtyW = width,
                DirtyH = height,
                Buffer = buffer
            });
        }

        private static void Write(string name, object args)
        {
            Console.Out.WriteLine(JsonConvert.SerializeObject(new { Name = name, Args = args }));
        }
    }
}
