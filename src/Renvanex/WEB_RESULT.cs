namespace Renvanex
{
    /// <summary>
    /// Room result codes, numbered as the basecamp handler reads them: 5 a shortage, 6 a full slot.
    /// </summary>
    public enum WEB_RESULT
    {
        SUCCESS = 1,
        SERVER_RESPONSE_ERROR = 2,
        WRONG_REQUEST_DATA = 3,
        WRONG_PERSONAL_TOKEN = 4,
        SERVER_DATA_NOT_ENOUGH = 5,
        PRODUCE_SLOT_FULL = 6
    }
}
