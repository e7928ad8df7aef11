using UnityEngine;

/// <summary>
/// Rank display of a battle card (DragCardItem.cardRating); the scripts use no member of it.
/// </summary>
public class CardRating : MonoBehaviour
{
}
