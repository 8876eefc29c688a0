/*
 * Classifies raw datagrams. A datagram is a notification when byte 33 is 0x1E, and a heartbeat
 * when its decoded notification type says so. A reply matches the last sent frame either by
 * request id for data replies or by pairing connection, authentication and finish requests with
 * reply codes 0x81, 0x84 and 0x82.
 */
using NorroTor.Enums;
using NorroTor.Messages;

namespace NorroTor;

public class ResponseTools
{
    private readonly AmbientTools _tools;

    public ResponseTools()
    {
        _tools = new AmbientTools();
    }

    public bool IsNotificationData(byte[] data)
    {
        return data.Length > 33 && data[33] == 0x1E;
    }

    public bool CheckRequestEqualResponse(byte[] response, AmbientBuilidFrame ambientBuilidFrame)
    {
        if (ambientBuilidFrame != null)
        {
            // A data reply matches only a BuilidRequest whose RequestID equals the id in the
            // reply.
            if (response[4] == 0x00 && response.Length >= 34)
            {
                if (response[33] != 0x1E)
                    if (ambientBuilidFrame is BuilidRequest request
                        && GetResponsID(response) == request.RequestID)
                        return true;
            } else if ((ambientBuilidFrame.MessageType == MessageFlag.RequestConnection && response[4] == 0x81) ||
                       (ambientBuilidFrame.MessageType == MessageFlag.RequestAuthentication && response[4] == 0x84) ||
                       (ambientBuilidFrame.MessageType == MessageFlag.FinishConnection && response[4] == 0x82))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsHeartbeat(byte[] data)
    {
        if (IsNotificationData(data))
        {
            var notificationData = new NotificationDataBase().GetDecodeNotificationType(data);
            if (notificationData == NotifiTypesMssg.Heartbeat)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the id from the two bytes at offsets 34 and 35, and returns -1 when the datagram is
    /// shorter than 36 bytes.
    /// </summary>
    public int GetResponsID(byte[] data)
    {
        if (data.Length >= 36)
        {
            var idBytes = new[] { data[34], data[35] };
            return _tools.ConverterBytesToUShort(idBytes);
        }

        return -1;
    }
}
