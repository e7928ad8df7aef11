/*
 * Resizes and reorders one chapter cell of a scrolling grid by its distance from the panel's clip
 * offset, and tells StageManager which chapter has come near that point. Each fixed step shrinks
 * the widget by half the distance and lowers its depth by one per cell step away. Update calls
 * ChapterSetting once when the width comes within 10 of full size and re-arms when it drops below
 * that. SettingEnable or SettingDisable must supply the index and movement.
 */
using System;
using UnityEngine;

namespace Renvanex
{
    public class ChapterPanel : MonoBehaviour
    {
        public UISprite chapterSprite;
        public UIButton chapterButton;
        public UIDragScrollView dragScrollView;
        public int depth = 10;
        private Transform mTrans;
        private UIPanel mPanel;

        private UIWidget mWidget;
        private Vector2 cellSize;
        private float downScale;
        private UIGrid gride;
        private UIScrollView.Movement movement;
        private bool isSetting;
        private int index;
        private float distance;

        void Start()
        {
            mTrans = transform;
            // Expects the hierarchy cell, then UIGrid, then UIPanel; distance is measured from
            // that panel's clip offset.
            mPanel = mTrans.parent.parent.GetComponent<UIPanel>();
            gride = mTrans.parent.GetComponent<UIGrid>();
            mWidget = GetComponent<UIWidget>();
            cellSize = mWidget.localSize;

            downScale = 0.5f;
        }
        
        public void SettingEnable(int index, string spriteName, UIScrollView scrollView)
        {
            this.index = index;
            chapterButton.normalSprite = spriteName;
            chapterSprite.GrayScale(false);
            dragScrollView.scrollView = scrollView;
            this.movement = scrollView.movement;
        }

        public void SettingDisable(int index, string spriteName, UIScrollView scrollView)
        {
            this.index = index;
            chapterButton.normalSprite = spriteName;
            chapterButton.enabled = false;
            chapterSprite.GrayScale(true);
            dragScrollView.scrollView = scrollView;
            this.movement = scrollView.movement;
        }

        void FixedUpdate()
        {
            distance = Vector2.Distance(mPanel.clipOffset, mTrans.localPosition);

            // Example: a 200×100 cell at distance 40 gets width 200 − 20 = 180 and height 100 − 20
            // = 80. Dividing by cellSize and multiplying back cancel out.
            mWidget.width = Convert.ToInt32(((cellSize.x - distance * downScale) / cellSize.x) * cellSize.x);
            mWidget.height = Convert.ToInt32(((cellSize.y - distance * downScale) / cellSize.y) * cellSize.y);

            if (movement == UIScrollView.Movement.Horizontal)
            {
                // With cellWidth 200, a distance of 250 gives 1.25, which rounds to 1, so the
                // depth is 9 from the default 10 and nearer cells draw on top.
                mWidget.depth = depth - Convert.ToInt32(distance / gride.cellWidth);
            }
            else if (movement == UIScrollView.Movement.Vertical)
            {
                mWidget.depth = depth - Convert.ToInt32(distance / gride.cellHeight);
            }
        }

        void Update()
        {
            // For a 200-wide cell, the width exceeds 190 only when the distance is under 20.
            // isSetting then keeps ChapterSetting from being called on every frame while the cell
            // stays there.
            if (!isSetting && (cellSize.x - 10f) < mWidget.width)
            {
                isSetting = true;
                StageManager.Instance.ChapterSetting(index);
            }
            else if (isSetting && (cellSize.x - 10f) > mWidget.width)
            {
                isSetting = false;
            }
        }
    }
}
