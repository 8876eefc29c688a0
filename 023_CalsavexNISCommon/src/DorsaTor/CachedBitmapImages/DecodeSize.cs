namespace DorsaTor.CachedBitmapImages
{
    /// <summary>
    /// The pixel size an image file is decoded at. 0 on one side takes that side from the other
    /// through the image's aspect ratio; 0x0 decodes at the original size. It is the key of the
    /// decoded sizes kept per file, so two equal sizes share one decoded image.
    /// </summary>
    public struct DecodeSize
    {
        public DecodeSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// An element's size on the panel times the client's render factor.
        /// </summary>
        public DecodeSize(double width, double height, int renderFactor)
            : this((int)(width * renderFactor), (int)(height * renderFactor))
        {
        }

        public int Width { get; }

        public int Height { get; }
    }
}
