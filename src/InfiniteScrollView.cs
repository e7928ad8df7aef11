/*
 * Shows a long list with a fixed pool of NGUI grid items. Start gets dataCnt from the overridable
 * ScrollListSetting, measures cell and view size along the scroll axis, then builds and binds the
 * pool. Items report through ItemIsInvisible when they leave the panel. ItemInfoChange then moves
 * the lowest- or highest-numbered pooled item one pool length to the other end and rebinds it
 * through ItemPanelSetting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfiniteScrollView : MonoBehaviour
{
    /// <summary>
    /// Extra rows kept beyond the visible area at each end. It also sets how near either end of the
    /// data an item may be and still trigger recycling.
    /// </summary>
    int spareContentCnt = 5;

    private enum ITEM_PANEL_POSITION
    {
        START,
        END,
    }

    public Transform gridTransform;
    public GameObject contentObject;

    public UIScrollView scrollView;
    public UIPanel uiPanel;

    [HideInInspector]
    public UIGrid uiGrid;
    [HideInInspector]
    public int dataCnt = 50;

    float contentSize;
    float viewSize;

    int contentPoolCnt;     // content Pool 갯수
    int contentPoolSize;    // content Pool에 한 줄당 표시되는 갯수
    int contentIndex;       // content 표시되는 현재 인덱스

    Queue<InfiniteScrollContentItem> changeList = new Queue<InfiniteScrollContentItem>();
    List<InfiniteScrollContentItem> contentPoolList = new List<InfiniteScrollContentItem>();

    bool isChange;

    /// <summary>
    /// Override to fill the data and set dataCnt. Start calls it first, so the pool can be capped
    /// by dataCnt.
    /// </summary>
    public virtual void ScrollListSetting()
    {
        dataCnt = 50;
    }

    /// <summary>
    /// Override to bind data entry index onto a pooled item. It is called when the item is created
    /// and again each time the item is recycled.
    /// </summary>
    public virtual void ItemPanelSetting(Transform contentItem, int index)
    {
    }

    void Start()
    {
        ScrollListSetting();

        uiGrid = gridTransform.GetComponent<UIGrid>();

        var viewPanelSize = uiPanel.GetViewSize();

        if (scrollView.movement == UIScrollView.Movement.Vertical)
        {
            contentSize = uiGrid.cellHeight;
            viewSize = viewPanelSize.y;
        }
        else if (scrollView.movement == UIScrollView.Movement.Horizontal)
        {
            contentSize = uiGrid.cellWidth;
            viewSize = viewPanelSize.x;
        }
        CreatePoolingItemPanel();
    }

    void CreatePoolingItemPanel()
    {
        // Example: a view of 400, cells of 100 and 5 spares give 4 + 10 = 14 rows. contentPoolSize
        // keeps that row count, while contentPoolCnt becomes the item count.
        contentPoolCnt = (int)(viewSize / contentSize) + (spareContentCnt * 2);
        contentPoolSize = contentPoolCnt;

        if (uiGrid.maxPerLine > 0)
        {
            contentPoolCnt *= uiGrid.maxPerLine;
        }

        if (dataCnt < contentPoolCnt)
        {
            contentPoolCnt = dataCnt;
        }
        // The pool starts on data indices 0 to contentPoolCnt - 1, so contentIndex holds the
        // highest index shown.
        contentIndex = contentPoolCnt - 1;

        for (int i = 0; i < contentPoolCnt; i++)
        {
            Transform contentTransform = (Instantiate(contentObject) as GameObject).transform;
            contentTransform.SetParent(gridTransform.transform);
            contentTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            var scrollContentItem = contentTransform.GetComponent<InfiniteScrollContentItem>();
            contentPoolList.Add(scrollContentItem);

            scrollContentItem.infiniteScrollView = this;
            scrollContentItem.itemNumber = i;

            ItemPanelSetting(contentTransform, i);

            contentTransform.name = i.ToString();
        }
        // Invoke finds the method by its name string, so renaming RepositionList silently stops
        // the grid layout. ResetPosition runs immediately, before that layout happens.
        Invoke("RepositionList", 0.1f);
        scrollView.ResetPosition();
    }

    void RepositionList()
    {
        uiGrid.Reposition();
    }

    public IEnumerator ItemIsInvisible(InfiniteScrollContentItem item)
    {
        if (!changeList.Contains(item))
        {
            changeList.Enqueue(item);
        }

        // If a call arrives while the queue is being drained, its item stays queued. Otherwise
        // queued items are dequeued into ItemInfoChange.
        if (isChange)
        {
            yield return null;
        }
        else
        {
            isChange = true;

            for (int i = 0; i < changeList.Count; i++)
            {
                ItemInfoChange(changeList.Dequeue());
            }

            isChange = false;
        }
    }

    public void ItemInfoChange(InfiniteScrollContentItem item)
    {
        // 화면을 넘어가면 위치 및 정보 변경
        if ((spareContentCnt <= item.itemNumber && item.itemNumber <= dataCnt - spareContentCnt))
        {
            if (ITEM_PANEL_POSITION.START == CheckPosition(item.itemTransform.position))
            {
                // An item past the start makes the lowest-numbered pooled item show the next data
                // index. If that index runs past the data, the step is undone.
                contentIndex++;
                if (dataCnt <= contentIndex)
                {
                    contentIndex = dataCnt - 1;
                    return;
                }

                if (scrollView.movement == UIScrollView.Movement.Vertical)
                {
                    // Shifting by a whole pool length puts the item past the current last row. For
                    // example, 14 rows of 100 move it 1400 down.
                    contentPoolList[0].itemTransform.localPosition -= new Vector3(0.0f, contentPoolSize * contentSize, 0.0f);
                }
                else
                {
                    contentPoolList[0].itemTransform.localPosition += new Vector3(contentPoolSize * contentSize, 0.0f, 0.0f);
                }

                contentPoolList[0].itemTransform.SetAsLastSibling();

                contentPoolList[0].name = contentIndex.ToString();
                contentPoolList[0].itemNumber = contentIndex;

                ItemPanelSetting(contentPoolList[0].itemTransform, contentIndex);
            }
            else if (ITEM_PANEL_POSITION.END == CheckPosition(item.itemTransform.position))
            {
                contentIndex--;
                // An item past the end makes the highest-numbered item show contentIndex -
                // contentPoolCnt + 1. For example, contentIndex 20 with 14 items drops to 19, and
                // the moved item shows 6. A result below index 0 is undone.
                if (contentIndex + 1 < contentPoolCnt)
                {
                    contentIndex = contentPoolCnt - 1;
                    return;
                }

                if (scrollView.movement == UIScrollView.Movement.Vertical)
                {
                    contentPoolList[contentPoolCnt - 1].itemTransform.localPosition += new Vector3(0.0f, contentPoolSize * contentSize, 0.0f);
                }
                else
                {
                    contentPoolList[contentPoolCnt - 1].itemTransform.localPosition -= new Vector3(contentPoolSize * contentSize, 0.0f, 0.0f);
                }

                contentPoolList[contentPoolCnt - 1].itemTransform.SetAsFirstSibling();

                contentPoolList[contentPoolCnt - 1].name = (contentIndex - contentPoolCnt + 1).ToString();
                contentPoolList[contentPoolCnt - 1].itemNumber = contentIndex - contentPoolCnt + 1;

                ItemPanelSetting(contentPoolList[contentPoolCnt - 1].itemTransform, contentIndex - contentPoolCnt + 1);
            }
            // Sorting keeps the first and last list entries as the lowest- and highest-numbered
            // items for the next move.
            contentPoolList.Sort((a, b) => a.itemNumber.CompareTo(b.itemNumber));
        }
    }

    /// <summary>
    /// Compares the world position with zero. Above zero when vertical, or left of zero when
    /// horizontal, counts as past the start.
    /// </summary>
    ITEM_PANEL_POSITION CheckPosition(Vector3 pos)
    {
        if (scrollView.movement == UIScrollView.Movement.Vertical)
        {
            if (pos.y > 0.0f)
            {
                return ITEM_PANEL_POSITION.START;
            }
            return ITEM_PANEL_POSITION.END;
        }
        else
        {
            if (pos.x < 0.0f)
            {
                return ITEM_PANEL_POSITION.START;
            }
            return ITEM_PANEL_POSITION.END;
        }
    }
}
