/*
 * Shows a ViewTest entry's name on the assigned label when a list item is bound.
 */
using UnityEngine;

public class SampleItemPanel : MonoBehaviour
{
    public UILabel label;

    public void Setting(InfiniteScrollViewSample.ViewTest content)
    {
        label.text = content.name;
    }
}
