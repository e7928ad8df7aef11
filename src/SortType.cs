/// <summary>
/// Asc is 0, so an unset SortType field reads as Asc.
/// </summary>
public enum SortType
{
    Asc,
    Desc
}
