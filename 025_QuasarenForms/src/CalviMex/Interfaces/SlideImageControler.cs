/*
 * Declares a read-write SlideImage property that implementers must expose.
 */
using Quasaren.Forms.CalviMex.Controls;

namespace Quasaren.Forms.CalviMex.Interfaces
{
    public interface SlideImageControler
    {
        SlideImage ActiveSlideImage { get; set; }
    }
}
