/// <summary>
/// The battle hand's card grid: an NGUI grid laid out again with Reposition.
/// </summary>
public class UIGridCustom : UIGrid
{
}
