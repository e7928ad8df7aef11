/*
 * Returns a pooled Spine effect to the pool when any track's animation completes. It can also keep
 * its z equal to y plus zOffset to order it by depth.
 */
using UnityEngine;

using EventType = Spine.EventType;
using AnimationState = Spine.AnimationState;
using TrackEntry = Spine.TrackEntry;
using Event = Spine.Event;
using Spine.Unity;

public class SpineAutoDisable : MonoBehaviour
{
    public SkeletonAnimation spineAnim;
    Transform spineTr;

    public bool UpdateZ;
    public float zOffset;


    void Awake()
    {
        spineTr = transform;
        // Falls back to the SkeletonAnimation on this object when none is assigned, and Start
        // subscribes only after this has run.
        if (!(bool)spineAnim)
        {
            spineAnim = GetComponent<SkeletonAnimation>();
        }
    }

    void Start()
    {
        spineAnim.state.Complete += State_Complete;
    }

    void Update()
    {
        if (UpdateZ)
        {
            // Example: y 2 with zOffset 0.5 gives z 2.5.
            spineTr.position = new Vector3(spineTr.position.x, spineTr.position.y, spineTr.position.y + zOffset);
        }
    }


    private void State_Complete(TrackEntry trackEntry)
    {
        PoolManager.ReleaseObject(gameObject);
    }

    public void SetAnim(string animName)
    {
        // Plays without looping, so Complete fires at the end and releases the object.
        spineAnim.AnimationState.SetAnimation(0, animName, false);
    }

    private void OnDestroy()
    {
        spineAnim.state.Complete -= State_Complete;
    }
}
