namespace Renvanex
{
    /// <summary>
    /// Shop result codes: 1 success, 2 server error, 3 request error, 4 not enough gems.
    /// </summary>
    public enum RESULT_TYPE
    {
        SUCCESS = 1,
        RESPONSE_ERROR = 2,
        REQUEST_ERROR = 3,
        INSUFFICIENT_GEM = 4
    }
}
