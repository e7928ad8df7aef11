/// <summary>
/// Imported with using static by BattleDataMessage; no member of it is used.
/// </summary>
public static class DB_Mission
{
}
