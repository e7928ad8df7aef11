/*
 * Plays a one-shot shockwave Spine animation once the base buff has been paid for. Every Spine
 * event fired during it knocks back each enemy that is a Unit, and its completion hides the
 * animation again. The handlers are attached in Awake and removed in OnDestroy.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class AirBlastBuff : SpecialBuff
{
    public SkeletonAnimation blastAnim;

    protected override void Awake()
    {
        base.Awake();
        // The object is switched on only long enough to attach the state handlers, then hidden
        // until the buff is used.
        blastAnim.gameObject.SetActive(true);
        blastAnim.state.Event += OnSpineEvent;
        blastAnim.state.Complete += State_Complete;
        blastAnim.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        blastAnim.state.Event -= OnSpineEvent;
        blastAnim.state.Complete -= State_Complete;
    }

    public override void UseBuffAction()
    {
        base.UseBuffAction();
        if (!canUse)
        {
            return;
        }
        // Viewport (0, 0.5) is the left edge of the camera view at mid height, not its centre; the
        // world point is written to localPosition.
        Vector3 screenViewCenter = Singleton<ScreenHandler>.Instance.Camera.ViewportToWorldPoint(new Vector3(0, 0.5f, -100));
        screenViewCenter.z = 0;
        blastAnim.transform.localPosition = screenViewCenter;
        blastAnim.gameObject.SetActive(true);
        // Track 0 without looping, so Complete fires once and hides the object.
        blastAnim.state.SetAnimation(0, "shockwave", false);
    }

    #region 이벤트 애니메이션 효과 발동.
    void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        // Any event name triggers the knockback. The count is read once, so the loop covers the
        // enemies present when the event fires.
        List<Entity> targets = GeneratorManager.Instance.enemys;
        int length = targets.Count;
        for (int i = 0; i < length; ++i)
        {
            if (targets[i] is Unit)
            {
                (targets[i] as Unit).KnockBack(100);
            }
        }
    }
    private void State_Complete(TrackEntry trackEntry)
    {
        blastAnim.gameObject.SetActive(false);
    }
    #endregion
}
