namespace BelvaTra.WebViewCtrl
{
    /// <summary>
    /// Alpha map of the last frame, one byte a pixel.
    /// </summary>
    public class ImageAlphaData
    {
        /// <summary>
        /// Frame width.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Frame height.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Alpha of each pixel, row by row; null until the first frame.
        /// </summary>
        public byte[] PointAlphaData { get; set; }
    }
}
