/*
 * Keeps the frames passed at construction in a private property.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class PossibleResponse
    {
        FrameBaseDsc[] response { get; set; }

        public PossibleResponse(params FrameBaseDsc[] frames)
        {
            response = frames;
        }
    }
}
