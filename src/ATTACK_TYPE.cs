/// <summary>
/// Attack kind of a character, building or science card; its name is a stat icon. No member is
/// named by the code, and the data carries the number.
/// </summary>
public enum ATTACK_TYPE
{
}
