/// <summary>
/// Clan state of a user: no clan (a new user), applied and waiting, or joined.
/// </summary>
public enum CLAN_SUBSCRIPTION_SATE
{
    NONE = 0,
    SUBSCRIPTION = 1,
    JOIN = 2
}
