/*
 * Kinds of audio input source, numbered one to three.
 */
namespace NorroTor.Enums
{
    public enum AudioInputType
    {
        Physical = 1,
        File = 2,
        Virtual = 3,
    }
}
