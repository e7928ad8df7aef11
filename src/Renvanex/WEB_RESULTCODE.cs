namespace Renvanex
{
    /// <summary>
    /// Buff lab result codes; 5 is a gem shortage, as in the other room handlers.
    /// </summary>
    public enum WEB_RESULTCODE
    {
        SUCCESS = 1,
        SERVER_RESPONSE_ERROR = 2,
        REQ_PARAMETER_ERROR = 3,
        REQ_METHOD_ERROR = 4,
        SHORTAGE_BALANCE_ERROR = 5
    }
}
