/*
 * Makes a card widget draggable through NGUI's UIDragDropItem and reports presses and drops to
 * DeckManager and, when it is active, RoomCardPopupManager. A press passes the card to their
 * OnPressCard, and a release calls NormalCard on both. When a drag begins, the clone is renamed
 * "Clone" and the original is hidden; destroying that clone calls NormalCard as a release would. A
 * drop on an object named "EmptyCard" or "CardPanel" asks the open screen to take the card.
 */
using UnityEngine;

namespace Renvanex {
    /// <summary>
    /// Simple example script of how a UI can be made into a draggable item.
    /// </summary>

    public class CardDragDropItem : UIDragDropItem {

        CardPanel cardPanel;

        protected override void Awake()
        {
            base.Awake();
            cardPanel = GetComponent<CardPanel>();
        }

        /// <summary>
        /// Does nothing at all, not even the base press handling, while any item is being dragged.
        /// A card without gameCardDataInfo is pressed without notifying either screen.
        /// </summary>
        protected override void OnPress(bool isPressed) {
            if (draggedItems.Count == 0)
            {
                if (isPressed)
                {
                    if (gameObject.GetComponent<CardPanel>().gameCardDataInfo != null)
                    {
                        if (DeckManager.Instance != null)
                        {
                            DeckManager.Instance.OnPressCard(gameObject.GetComponent<CardPanel>().gameCardDataInfo.cardData.id);
                        }

                        if (RoomCardPopupManager.Instance != null && RoomCardPopupManager.Instance.gameObject.activeSelf)
                        {
                            RoomCardPopupManager.Instance.OnPressCard(gameObject.GetComponent<CardPanel>());
                        }
                    }
                    
                }
                else
                {
                    if (DeckManager.Instance != null)
                    {
                        DeckManager.Instance.NormalCard();
                    }

                    if (RoomCardPopupManager.Instance != null && RoomCardPopupManager.Instance.gameObject.activeSelf)
                    {
                        RoomCardPopupManager.Instance.NormalCard();
                    }
                }
                base.OnPress(isPressed);
            }
            
        }

        private void OnDestroy()
        {
            // Only the drag clone named in OnClone resets the screens, so ending a drag restores
            // them just as a release does.
            if ("Clone".Equals(gameObject.name))
            {
                if (DeckManager.Instance != null)
                {
                    DeckManager.Instance.NormalCard();
                }

                if (RoomCardPopupManager.Instance != null && RoomCardPopupManager.Instance.gameObject.activeSelf)
                {
                    RoomCardPopupManager.Instance.NormalCard();
                }
            }
        }

        protected override void OnDragDropRelease(GameObject surface) {
            base.OnDragDropRelease(surface);

            // Drops onto nothing or onto the card itself are ignored. For an "EmptyCard" surface,
            // DeckManager takes precedence over the popup.
            if (surface != null && gameObject != surface)
            {
                if ("EmptyCard".Equals(surface.name))
                {
                    if (DeckManager.Instance != null)
                    {
                        DeckManager.Instance.CardListToEmpty(surface.transform);
                    }
                    else if (RoomCardPopupManager.Instance != null && RoomCardPopupManager.Instance.gameObject.activeSelf)
                    {
                        RoomCardPopupManager.Instance.SetCard();
                    }
                }
                else if ("CardPanel".Equals(surface.name))
                {
                    if (DeckManager.Instance != null)
                    {
                        // A "CardPanel" surface is a card inside a slot, so its parent is passed,
                        // and only DeckManager handles this case.
                        DeckManager.Instance.CardListToEmpty(surface.transform.parent);
                    }
                }
            }
        }

        protected override void OnClone(GameObject original)
        {
            // OnDestroy checks this name.
            gameObject.name = "Clone";
            original.gameObject.SetActive(false);
        }
    }
}
