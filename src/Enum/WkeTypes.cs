namespace BelvaTra.WebViewCtrl
{
    /// <summary>
    /// Mb cursor shape, with the wke API's values.
    /// </summary>
    public enum wkeCursorType
    {
        WkeCursorTypePointer = 0,
        WkeCursorTypeCross = 1,
        WkeCursorTypeHand = 2,
        WkeCursorTypeIBeam = 3,
        WkeCursorTypeWait = 4,
        WkeCursorTypeHelp = 5,
        WkeCursorTypeNorthEastPanning = 23,
        WkeCursorTypeNorthWestPanning = 24,
        WkeCursorTypeSouthPanning = 25,
        WkeCursorTypeSouthEastPanning = 26,
        WkeCursorTypeWestPanning = 28,
        WkeCursorTypeNoDrop = 35,
    }

    /// <summary>
    /// Mb mouse button flags.
    /// </summary>
    public enum wkeMouseFlags
    {
        WKE_MOUSE_NONE = 0,
        WKE_LBUTTON = 0x01,
        WKE_RBUTTON = 0x02,
        WKE_MBUTTON = 0x10,
    }

    /// <summary>
    /// Mb key flags.
    /// </summary>
    public enum wkeKeyFlags
    {
        WKE_NONE = 0,
        WKE_REPEAT = 0x4000,
    }

    /// <summary>
    /// Mb mouse message.
    /// </summary>
    public enum wkeMouseMessage
    {
        WKE_MSG_MOUSEMOVE = 0x200,
        WKE_MSG_LBUTTONDOWN = 0x201,
        WKE_MSG_LBUTTONUP = 0x202,
        WKE_MSG_RBUTTONDOWN = 0x204,
        WKE_MSG_RBUTTONUP = 0x205,
    }
}
