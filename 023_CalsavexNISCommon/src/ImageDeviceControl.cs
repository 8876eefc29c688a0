/*
 * User control that holds an element's image and exposes its height and width. Its default size
 * depends on whether a legend is shown and on the client's configured element size.
 */
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Контрол элемента с изображением и значением.
    /// </summary>
    public partial class ImageDeviceControl : UserControl
    {
        public int ImageDefaultSize
        {
            get
            {
                // Without a legend the default is a fixed 48 units; with one it follows
                // VisualElementSize.
                if (!showLegend)
                {
                    return 48;
                }
                return (int)Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize;
            }
        }

        private bool showLegend = false;
        private double valueScale = 30.0 / Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize;
        /// <summary>
        /// Computed once per process as size / (size + 20); a size of 80, for example, gives 80 /
        /// 100 = 0.8.
        /// </summary>
        internal static readonly double imageToStackScale = 1.0 * Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize / (1.0 * Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize + 20);
        public ImageDeviceControl(bool showLegend = false)
        {
            InitializeComponent();

            this.showLegend = showLegend;
        }

        public void SetEnable(bool enable)
        {
        }

        public void SetVisibleValue(bool val)
        {
        }
        public double ImageHeight
        {
            get
            {
                // Before the image exists, its height is reported as VisualElementSize.
                if (ImageDevice == null)
                {
                    return Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize;
                }
                return ImageDevice.Height;
            }
            set
            {
                ImageDevice.Height = value;
            }
        }

        public double ImageWidth
        {
            get
            {
                return ImageDevice.Width;
            }

            set
            {
                ImageDevice.Width = value;
            }
        }
    }
}
