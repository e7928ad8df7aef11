/// <summary>
/// Tab a mission is listed under.
/// </summary>
public enum MISSION_TYPE
{
    DAILY_MISSION,
    MISSION,
    ACHIEVEMENTS
}
