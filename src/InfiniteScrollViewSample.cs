/*
 * Builds 99 numbered entries before the pool is created. Whenever the base class binds or recycles
 * an item, it shows that entry's name through SampleItemPanel.
 */
using UnityEngine;

public class InfiniteScrollViewSample : InfiniteScrollView
{
    public class ViewTest
    {
        public int index;
        public string name;
    }

    System.Collections.Generic.List<ViewTest> testList = new System.Collections.Generic.List<ViewTest>();

    public override void ScrollListSetting()
    {
        for (int i = 0; i < 99; i++)
        {
            ViewTest viewTest = new ViewTest();
            viewTest.index = i;
            viewTest.name = i.ToString();

            testList.Add(viewTest);
        }
        dataCnt = testList.Count;
    }

    public override void ItemPanelSetting(Transform contentItem, int index)
    {
        var sampleItemPanel = contentItem.GetComponent<SampleItemPanel>();

        // index comes from the base class and must be below testList.Count.
        sampleItemPanel.Setting(testList[index]);
    }
}
