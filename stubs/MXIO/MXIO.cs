// Plain stand-in for the Moxa MXIO .NET library (ioLogik E1000 Ethernet I/O modules), which no
// registry serves. Connecting opens a TCP connection to the module's address and port and
// checks it; the I/O protocol itself lives inside the vendor library, so the I/O and module
// queries answer that the function is not supported and write nothing into their buffers.
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// The result codes of the MXIO functions (0 is success).
/// </summary>
public static class Init
{
    public const int MXIO_ERR_OK = 0;
    public const int MXIO_ERR_ILLEGAL_FUNCTION = 1001;
    public const int MXIO_ERR_ILLEGAL_DATA_ADDRESS = 1002;
    public const int MXIO_ERR_ILLEGAL_DATA_VALUE = 1003;
    public const int MXIO_ERR_SLAVE_DEVICE_FAILURE = 1004;
    public const int MXIO_ERR_SLAVE_DEVICE_BUSY = 1006;
    public const int MXIO_ERR_TIMEOUT = 2001;
    public const int MXIO_ERR_INITIAL_SOCKETS_FAIL = 2002;
    public const int MXIO_ERR_CREATING_SOCKET_ERROR = 2003;
    public const int MXIO_ERR_BAD_RESPONSE = 2004;
    public const int MXIO_ERR_SOCKET_DISCONNECT = 2005;
    public const int MXIO_ERR_MODBUS_PROTOCOL = 2006;
    public const int MXIO_ERR_SLOT_OUT_OF_RANGE = 4011;
    public const int MXIO_ERR_CHANNEL_OUT_OF_RANGE = 4012;
    public const int MXIO_ERR_FUNCTION_NOT_SUPPORT = 4013;
    public const int MXIO_ERR_OUTPUT_VALUE_OUT_OF_RANGE = 4014;
    public const int MXIO_ERR_INPUT_VALUE_OUT_OF_RANGE = 4015;
    /// <summary>The handle names no open connection.</summary>
    public const int MXIO_ERR_CONNECTION_HANDLE = 4002;
}

public static class MXIO_CS
{
    private static readonly ConcurrentDictionary<int, TcpClient> s_connections = new ConcurrentDictionary<int, TcpClient>();
    private static int s_lastHandle;

    /// <summary>
    /// Opens a TCP connection to the module within timeout milliseconds and writes its handle
    /// into handle[0]. The password is not checked here.
    /// </summary>
    public static int MXEIO_E1K_Connect(byte[] ip, ushort port, uint timeout, int[] handle, byte[] password)
    {
        var client = new TcpClient();
        try
        {
            if (!client.ConnectAsync(System.Text.Encoding.UTF8.GetString(ip), port).Wait((int)timeout))
            {
                client.Close();
                return Init.MXIO_ERR_TIMEOUT;
            }
        }
        catch (Exception)
        {
            client.Close();
            return Init.MXIO_ERR_CREATING_SOCKET_ERROR;
        }
        int id = Interlocked.Increment(ref s_lastHandle);
        s_connections[id] = client;
        handle[0] = id;
        return Init.MXIO_ERR_OK;
    }

    /// <summary>
    /// state[0] is 0 while the connection is open and 1 once it dropped.
    /// </summary>
    public static int MXEIO_CheckConnection(int handle, uint timeout, byte[] state)
    {
        TcpClient client;
        if (!s_connections.TryGetValue(handle, out client))
            return Init.MXIO_ERR_CONNECTION_HANDLE;
        bool open = client.Connected && !(client.Client.Poll(0, SelectMode.SelectRead) && client.Client.Available == 0);
        state[0] = (byte)(open ? 0 : 1);
        return Init.MXIO_ERR_OK;
    }

    /// <summary>
    /// Closes the connection that the handle names.
    /// </summary>
    public static int MXEIO_Disconnect(int handle)
    {
        TcpClient client;
        if (!s_connections.TryRemove(handle, out client))
            return Init.MXIO_ERR_CONNECTION_HANDLE;
        client.Close();
        return Init.MXIO_ERR_OK;
    }

    public static int MXIO_GetModuleType(int handle, byte slot, ushort[] moduleType)
    {
        return NotSupported(handle);
    }

    public static int E1K_DO_GetModes(int handle, byte startChannel, byte channels, ushort[] modes)
    {
        return NotSupported(handle);
    }

    public static int E1K_DIO_GetIOModes(int handle, byte startChannel, byte channels, uint[] modes)
    {
        return NotSupported(handle);
    }

    public static int E1K_DO_Reads(int handle, byte startChannel, byte channels, uint[] values)
    {
        return NotSupported(handle);
    }

    public static int E1K_DO_Writes(int handle, byte startChannel, byte channels, uint value)
    {
        return NotSupported(handle);
    }

    public static int E1K_DI_Reads(int handle, byte startChannel, byte channels, uint[] values)
    {
        return NotSupported(handle);
    }

    public static int E1K_Pulse_GetStartStatuses(int handle, byte startChannel, byte channels, uint[] statuses)
    {
        return NotSupported(handle);
    }

    public static int E1K_Pulse_SetStartStatuses(int handle, byte startChannel, byte channels, uint statuses)
    {
        return NotSupported(handle);
    }

    private static int NotSupported(int handle)
    {
        return s_connections.ContainsKey(handle) ? Init.MXIO_ERR_FUNCTION_NOT_SUPPORT : Init.MXIO_ERR_CONNECTION_HANDLE;
    }
}
