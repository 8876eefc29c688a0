/*
 * Base response contract, carrying the parsed ValbeBexResponseData as a settable property.
 */
namespace ZENRIREN.Core.Communication
{
    public interface IValbeBexResponseFrameData
    {
        ValbeBexResponseData FrameData { get; set; }
    }
}
