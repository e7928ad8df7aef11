/// <summary>
/// Chat connection state. DISCONNECTED is 0, so a new client is not taken as connected.
/// </summary>
public enum NetworkStat
{
    DISCONNECTED = 0,
    TRY_CONNECT = 1,
    CONNECTED = 2
}
