namespace Renvanex
{
    /// <summary>
    /// Server result codes under the names each screen uses. 1 is success, 2 a server error and 3
    /// a request error, as the literal codes elsewhere; 5 is a shortage or a taken name; a clan
    /// join under the leave penalty is 10 (ClanCreateManager). Codes that share a switch differ.
    /// </summary>
    public enum RESULT_CODE
    {
        OK = 1,
        Succeed = 1,
        RESULT_SUCCESS = 1,

        ERROR_SERVER_RESPONSE = 2,
        ServerError = 2,
        RESULT_FAIL_DB = 2,

        ERROR_SERVER_REQUEST = 3,
        ClientError = 3,
        INVALID_PARAMETER = 3,

        ERROR_FAIL = 4,
        WrongRequest = 4,

        ERROR_EXIST1 = 5,
        NotEnoughGoods = 5,
        DUPLICATE_USER_NAME = 5,

        ERROR_EXIST2 = 6,
        AlreadyAccountLinked = 6,

        ERROR_EXIST3 = 7,
        ServerMaintenance = 7,

        ERROR_LENGTH1 = 8,
        ERROR_LENGTH2 = 9,
        ERROR_SECESSION = 10,
        ERROR_MAX1 = 11,
        ERROR_MAX2 = 12
    }
}
