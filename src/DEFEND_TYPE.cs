/// <summary>
/// Defence kind of a character or building; its name is a stat icon. No member is named by the
/// code, and the data carries the number.
/// </summary>
public enum DEFEND_TYPE
{
}
