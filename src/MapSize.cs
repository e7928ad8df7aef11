/// <summary>
/// Battle map width, numbered as the stage data numbers it: 1 is 100 units, 2 is 150, 3 is 200.
/// </summary>
public enum MapSize
{
    Short = 1,
    Medium = 2,
    Long = 3
}
