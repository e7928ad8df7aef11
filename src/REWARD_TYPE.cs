/// <summary>
/// Kind of reward or cost. The names are the server's resource strings and sprite names.
/// </summary>
public enum REWARD_TYPE
{
    COIN,
    GEM,
    ENERGY,
    CUBE
}
