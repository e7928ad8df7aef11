/// <summary>
/// Kind of chat frame, sent as a number. NONE is 0, the value a new ChattingSocketData holds.
/// </summary>
public enum CHATTING_PROTOCOL
{
    NONE = 0,
    LOGIN = 1,
    LOGOUT = 2,
    CLAN_MESSAGE = 3,
    LIFE_MESSAGE = 4
}
