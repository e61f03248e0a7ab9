// Stand-in for Nimo.IPC.WebView.Args of the maker's Nimo.IPC library, which is not to be had:
// the messages that the web view and the browser process exchange, with the members it uses.
namespace Nimo.IPC.WebView.Args
{
    /// <summary>
    /// A frame painted by the browser: premultiplied BGRA, 4 bytes a pixel.
    /// </summary>
    public class PaintBitUpdatedArgs
    {
        public int PaintIndex { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int DirtyX { get; set; }
        public int DirtyY { get; set; }
        public int DirtyW { get; set; }
        public int DirtyH { get; set; }
        public byte[] Buffer { get; set; }
    }

    /// <summary>
    /// Character input.
    /// </summary>
    public class FireKeyPressEventToMbArgs
    {
        public string Code { get; set; }
        public uint Flags { get; set; }
        public bool SystemKey { get; set; }
    }

    /// <summary>
    /// Key down or up.
    /// </summary>
    public class FireKeyEventToMbArgs
    {
        public uint VirtualKey { get; set; }
        public uint Flags { get; set; }
        public bool SystemKey { get; set; }
    }

    /// <summary>
    /// Mouse move or button.
    /// </summary>
    public class FireMouseEventToMbArgs
    {
        public uint Message { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public uint Flags { get; set; }
    }

    /// <summary>
    /// Mouse wheel.
    /// </summary>
    public class FireMouseWheelEventToMbArgs
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Delta { get; set; }
        public uint Flags { get; set; }
    }
}
