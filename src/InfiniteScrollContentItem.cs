/*
 * Pooled list item for InfiniteScrollView. While the scroll view has momentum along its scroll
 * axis, the item checks each frame whether its background sprite is inside the panel, and asks the
 * scroll view to recycle it once it turns invisible.
 */
using UnityEngine;

public class InfiniteScrollContentItem : MonoBehaviour
{
    [HideInInspector]
    public InfiniteScrollView infiniteScrollView;

    public UISprite backgroundSprite;

    [HideInInspector]
    public int itemNumber;

    [HideInInspector]
    public Transform itemTransform;

    bool isVisible;



	// Use this for initialization
	void Start ()
    {
        // Cached because InfiniteScrollView reads itemTransform to move and reorder pooled items.
        itemTransform = transform;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(infiniteScrollView != null)
        {
            if (infiniteScrollView.scrollView.movement == UIScrollView.Movement.Vertical
                && Mathf.Abs(infiniteScrollView.scrollView.currentMomentum.y) > 0.0f)
            {
                IsVisible();
            }
            else if (infiniteScrollView.scrollView.movement == UIScrollView.Movement.Horizontal
                && Mathf.Abs(infiniteScrollView.scrollView.currentMomentum.x) > 0.0f)
            {
                IsVisible();
            }
        }
	}

    void IsVisible()
    {
        var visible = infiniteScrollView.uiPanel.IsVisible(backgroundSprite);

        // Only a change of state counts, and only a visible-to-invisible change starts the
        // coroutine, so an item that stays off screen is not reported again every frame.
        if (visible != isVisible)
        {
            isVisible = visible;

            if (isVisible == false)
                StartCoroutine(infiniteScrollView.ItemIsInvisible(this));
        }
    }
}
