/// <summary>
/// Result codes that WebManager handles for every request. SYSTEM_ERROR is made by the client
/// itself for a failed transfer and is 2, the "server error" code that every caller retries or
/// reports. The three global codes lie outside the per-request codes 1 to 10 that callers read.
/// </summary>
public enum ErrorCode
{
    SYSTEM_ERROR = 2,
    ANOTHER_LOGIN_ERROR = 100,
    SERVER_UPDATE = 101,
    USER_UPDATE = 102
}
