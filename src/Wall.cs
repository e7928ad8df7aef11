/*
 * A building with a second skeleton, rootWall, which plays its own start, loop and end animations
 * alongside the main wall. The wall also has build and end sounds.
 */
using UnityEngine;

public class Wall : BuildingUnit
{
    public Spine.Unity.SkeletonAnimation rootWall;

    private const string wallLoop = "wall_loop";
    private const string wallLoopbadag = "wall_loopbadag";
    private const string wall_startbadag = "wall_startbadag";
    private const string wall_endbadag = "wall_endbadag";

    private const string endSound = "wall2";

    protected override void OtherInit()
    {
        base.OtherInit();
        buildSound = "wall1";
    }

    protected override void SpawnState()
    {
        base.SpawnState();
        rootWall.AnimationState.SetAnimation(0, wall_startbadag, false);
    }
    public override void StartCombat()
    {
        skeletonAnim.AnimationState.SetAnimation(0, wallLoop, true);
        rootWall.AnimationState.SetAnimation(0, wallLoopbadag, true);

        base.StartCombat();
    }
    protected override void DeadState()
    {
        // The end sound and the rootWall end animation start before base.DeadState releases the
        // bar and stops detection.
        SoundManager.Instance.EffectSoundPlay(endSound);
        rootWall.AnimationState.SetAnimation(0, wall_endbadag, false);
        base.DeadState();
    }
}
