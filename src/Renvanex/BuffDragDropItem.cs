/*
 * Extends the drag item so that a release onto an object named EmptyBuff resets the button to its
 * normal look and passes this object's name to BuffPopupManager.
 */
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// 버프 드래그앤드랍 아이템.
    /// </summary>
    public class BuffDragDropItem : UIDragDropItem
    {
        protected override void OnDragDropRelease(GameObject surface)
        {
            base.OnDragDropRelease(surface);
            if (surface != null && "EmptyBuff".Equals(surface.name))
            {
                this.gameObject.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
                BuffPopupManager.Instance.OnDragDropRelease(this.gameObject.name);
            }
        }
    }
}
