/*
 * A tower that, once combat starts, deals area damage to units inside aoeDetectCollider at a fixed
 * pulse until it dies. Its two effect objects are shown in preview and during combat, and hidden
 * on spawn and on death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Teslatower : BuildingUnit
{
    public DetectCollider2D aoeDetectCollider;
    public GameObject groundSpin;
    public GameObject electricitySpine;
    private List<Entity> damageTargets;
    private AoeEffect aoeDamageEffect;
    private string loopAnimName = "2-2.idle_loop";

    protected override void OtherInit()
    {
        base.OtherInit();

        // The area effect is built once in OtherInit, using the targetLayer value held at that
        // point.
        aoeDamageEffect = new AoeEffect(new DamageEffect(), aoeDetectCollider, targetLayer, TargetType.Unit, false);
    }

    public override void DisplayMode()
    {
        base.DisplayMode();

        groundSpin.SetActive(true);
        electricitySpine.SetActive(true);
    }
    public override void Spawn(Team team)
    {
        base.Spawn(team);

        groundSpin.SetActive(false);
        electricitySpine.SetActive(false);
    }
    public override void StartCombat()
    {
        base.StartCombat();
        skeletonAnim.AnimationState.SetAnimation(0, loopAnimName, true);
        groundSpin.SetActive(true);
        electricitySpine.SetActive(true);
        StartCoroutine(DamageLoop());
    }

    IEnumerator DamageLoop()
    {
        ChangeState(StateType.Idle);

        while (isDead == false)
        {
            // Waits eleven msUpdateInterval yields between pulses, so the first pulse comes only
            // after the first full wait.
            for (int i = 0; i < 11; i++)
            {
                yield return CombatUtils.msUpdateInterval;
            }

            aoeDamageEffect.Apply(this, null);
        }
    }
    protected override void DeadState()
    {
        base.DeadState();
        groundSpin.SetActive(false);
        electricitySpine.SetActive(false);
    }
}
