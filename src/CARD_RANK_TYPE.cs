/// <summary>
/// Card rank from lowest to highest; decks and card lists sort on it. The names are sprite and
/// text keys.
/// </summary>
public enum CARD_RANK_TYPE
{
    NORMAL,
    RARE,
    EPIC,
    LEGENDARY
}
