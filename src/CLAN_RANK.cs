/// <summary>
/// Rank in the clan. A new user's rank (0) is a plain member, not the master.
/// </summary>
public enum CLAN_RANK
{
    MEMBER = 0,
    MASTER = 1
}
