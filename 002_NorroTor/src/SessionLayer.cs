/*
 * Wraps the session id bytes that a connection reply assigns.
 */
namespace NorroTor;

public class SessionLayer
{
    public byte[] SessionID = new byte[16];

    public SessionLayer()
    {
    }

    public SessionLayer(byte[] bytes)
    {
        SessionID = bytes;
    }
}
