/*
 * Scales one card in the illustration strip by its distance from the scroll panel's clip offset,
 * so the card nearest the centre is largest and is drawn on top. Awake caches the widget, the
 * button and the UIPanel two levels up, and fixes the size range. FixedUpdate resizes the card
 * each physics step, and Update tracks whether the card is near full size.
 */
using UnityEngine;

namespace Renvanex
{
    public class IllustCardPanel : MonoBehaviour
    {
        Transform mTrans;
        UIPanel mPanel;
        [HideInInspector]
        public UIWidget mWidget;

        Vector2 cellSize; //커질 사이즈 
        Vector2 defaultCellSize; //작아질 사이즈
        float downScale; //원래 스케일까지 내려가는 강도

        [HideInInspector]
        public UIButton button;

        UIScrollView.Movement movement; //이동 방식

        bool isSetting = false;  //사이즈 조정중일 경우

        [HideInInspector]
        public int cardIndex = 0;
        [HideInInspector]
        public string spriteName;

        void Awake()
        {
            mTrans = transform;
            mPanel = mTrans.parent.parent.GetComponent<UIPanel>();
            mWidget = GetComponent<UIWidget>();
            button = GetComponent<UIButton>();
            // Size range: with a 100-wide widget, the card shrinks to no less than 90 and grows to
            // at most 120.
            defaultCellSize = mWidget.localSize * 0.9f;
            cellSize = mWidget.localSize * 1.2f;
           
            downScale = 0.2f;
        }

        public void Setting(string spriteName, UIScrollView scrollView)
        {
            this.spriteName = spriteName;
            button.normalSprite = spriteName;
            movement = scrollView.movement;
        }

        float distance = 0;
        void FixedUpdate()
        {
            distance = Vector2.Distance(mPanel.clipOffset, mTrans.localPosition);
            // The formula reduces to cellSize minus distance times 0.2; e.g. 120 wide at distance
            // 50 gives 110, and at distance 200 gives 80, which the clamp below raises to 90 by
            // 90.
            mWidget.width = System.Convert.ToInt32((cellSize.x - distance * downScale) / cellSize.x * cellSize.x);
            mWidget.height = System.Convert.ToInt32((cellSize.y - distance * downScale) / cellSize.y * cellSize.y);

            if (mWidget.width < defaultCellSize.x)
            {
                mWidget.width = System.Convert.ToInt32(defaultCellSize.x);
                mWidget.height = System.Convert.ToInt32(defaultCellSize.y);
            }

            // Within 3 units of the centre, the card gets depth 21 so it draws over its neighbours
            // at depth 20.
            if (distance < 3)
            {
                mWidget.depth = 21;
            }
            else
            {
                mWidget.depth = 20;
            }
          
        }

        void Update()
        {
            if (isSetting == false)
            {
                if (cellSize.x - 10 < mWidget.width) //가운데 조각에 정착하면 
                {
                    isSetting = true;
                }
            }
            else //정착 끝
            {
                if (cellSize.x - 10 > mWidget.width)
                {
                    isSetting = false;
                }
            }
        }
    }
}
