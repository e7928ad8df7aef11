/// <summary>
/// Kind of card, in the order every switch on it lists.
/// </summary>
public enum CARD_TYPE
{
    UNIT,
    BUILDING,
    SCIENCE_AND_TECHNOLOGY
}
