/// <summary>
/// What a shelter room produces, which decides the popup it opens.
/// </summary>
public enum ROOM_PRODUCT_TYPE
{
    UNKNOWN,
    COIN,
    ENERGY,
    INVENTORY,
    BASECAMP,
    BUFF,
    BUILDING_CARD,
    UNIT_CARD,
    SCIENCE_AND_TECHNOLOGY_CARD,
    TROOP_SUPPORT_CARD
}
