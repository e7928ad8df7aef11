/*
 * A mobile fighter built on Entity that steers a nav agent on the ground or air map and stops it
 * on every non-moving state. It adds knockback, stun, team skins and a win or lose reaction to
 * battle end. Allied units that reach the core return position give back a core and leave. Flying
 * units move to the air layers, so only attackers that include air layers in their mask detect
 * them.
 */
using System.Collections;
using PolyNav;
using UnityEngine;

public class Unit : Entity
{
    /* polyNav */
    public PolyNavAgent agent;
    /// <summary> 타겟을 찾았는지 여부 체크 </summary>
    public bool findTaget;
    public string hitAnimName = "battle_damage";
    public string winAnimName = "victory";
    public string dragAnimName = "drag";
    public bool backMove;
    public bool isFly;

    private IEnumerator knockback;

    protected override void InitEntity()
    {
        base.InitEntity();

        // The check uses Unity's object bool conversion, so a destroyed reference also triggers
        // the lookup.
        if (agent == false)
        {
            agent = GetComponent<PolyNavAgent>();
        }

        // Flying units path on the air map; all others use the ground map.
        agent.map = isFly == true ? MapManager.Instance.airMap : MapManager.Instance.groundMap;

        BattleSceneManager.battleEnd += WinState;
    }

    private void OnDestroy()
    {
        BattleSceneManager.battleEnd -= WinState;
    }
    public override void Spawn(Team team)
    {
        base.Spawn(team);
        // Stores white at phase 0 as the origin values that HitEffect restores after each flash.
        SetColor(Color.white, 0);
        SetSkin(team);
        PoolManager.SpawnObject("DropEffect", myTr.position, Quaternion.identity);
    }
    public override void SetTeam(Team team)
    {
        base.SetTeam(team);

        if (isFly)
        {
            detectSize.gameObject.layer = team == Team.Ally ? LayerMask.NameToLayer("AirAlly") : LayerMask.NameToLayer("AirEnemy");
        }
    }
    public virtual void SetSkin(Team team)
    {
        if (team == Team.Ally)
        {
            skeletonAnim.skeleton.SetSkin("shadow_on");
        }
        else
        {
            skeletonAnim.skeleton.SetSkin("shadow_on_enemy");
        }
        skeletonAnim.skeleton.SetSlotsToSetupPose();
    }
    /// <summary>
    /// Adds one core and returns the unit to the pool without going through DeadState or Dead, so
    /// neither death counter changes.
    /// </summary>
    private void CoreReturn()
    {
        PoolManager.SpawnObject("DropEffect", myTr.position, Quaternion.identity);
        BattleUIMaster.Instance.CoreValue = BattleUIMaster.Instance.CoreValue + 1;
        PoolManager.ReleaseObject(gameObject);
    }
    public override void StartCombat()
    {
        base.StartCombat();
    }
    protected override void OtherUpdate()
    {
        UpdateZ();
    }
    public override void DisplayMode()
    {
        base.DisplayMode();
        skeletonAnim.transform.localScale = new Vector2(1, 1);
        agent.restrict = false;
    }
    protected override void DetectAction()
    {
        base.DetectAction();

        // Runs after the base tick: an allied unit past the core return position hands back a core
        // and leaves.
        if (team == Team.Ally && MapManager.GetCoreReturnPos(team, myTr.position.x))
        {
            CoreReturn();
        }

    }
    protected override void DragState()
    {
        skeletonAnim.AnimationState.SetAnimation(0, dragAnimName, true);
    }
    protected override void AttackState()
    {
        agent.Stop();
        // Faces the target before the attack animation starts. targetEntity comes from the detect
        // tick that chose Attack.
        if (myTr.position.x < targetEntity.myTr.position.x)
        {
            FlipX(false);
        }
        else
        {
            FlipX(true);
        }
        base.AttackState();
    }
    protected override void SpecialActionState()
    {
        agent.Stop();
        base.SpecialActionState();
    }
    protected override void IdleState()
    {
        agent.Stop();
        base.IdleState();
    }
    protected override void StopState()
    {
        agent.Stop();
    }
    protected override void HitState()
    {
        agent.Stop();
        skeletonAnim.AnimationState.SetAnimation(0, hitAnimName, false);
    }
    protected override void DeadState()
    {
        base.DeadState();
        agent.Stop();

        // A non-trigger collider on the Dead layer falls outside the Ally, Enemy and air layers
        // that target masks are built from. Buffs and effects are cleared before the death
        // animation, whose completion calls Dead.
        detectSize.isTrigger = false;
        detectSize.gameObject.layer = LayerMask.NameToLayer("Dead");
        buffs.RemoveAllBuff();
        effectStateList.EffectStateReset();
        skeletonAnim.AnimationState.SetAnimation(0, deadAnimName, false);

        if (hpBar)
            PoolManager.ReleaseObject(hpBar.gameObject);
    }
    protected override void Move()
    {
        CombatUtils.SetMovePos(this);
        // Speed is refreshed on every move tick, so MoveSpeed buffs take effect on the next tick.
        agent.maxSpeed = statList.stats[StatType.MoveSpeed].FinalValue;
    }
    protected override void State_Complete(Spine.TrackEntry trackEntry)
    {
        base.State_Complete(trackEntry);
        // When the hit animation completes, the unit returns to Idle, which stops the agent until
        // the next detect tick.
        if (trackEntry.Animation.Name.Equals(hitAnimName))
        {
            ChangeState(StateType.Idle);
        }
    }
    public void KnockBack(float force)
    {
        if (effectStateList[EffectStateType.IgnoreKnockback].InEffect) return;
        if (isDead == true) return;

        // A new knockback replaces a running one instead of stacking with it.
        if (knockback is object)
            StopCoroutine(knockback);
        knockback = Knockback(force);
        StartCoroutine(knockback);
    }
    private IEnumerator Knockback(float force)
    {
        float t = 0;
        // Each frame lerps from the current position toward a point shifted force units along x,
        // with t growing, for up to 0.8 seconds. Force -2 therefore pushes left with an easing-out
        // motion. The loop stops at the first point outside the nav map.
        Vector2 backVector = new Vector2(myTr.position.x + force, this.myTr.position.y);
        while (t < 0.8f)
        {
            t += Time.deltaTime;
            Vector2 lerpVec = Vector2.Lerp(myTr.position, backVector, t);

            if (!agent.map.PointIsValid(lerpVec))
            {
                break;
            }

            myTr.position = lerpVec;
            UpdateZ();
            yield return null;
        }
    }
    protected override void SpawnState()
    {
        base.SpawnState();
        skeletonAnim.transform.localScale = new Vector2(0.8f, 0.8f);
        ChangeState(StateType.Idle);
    }
    protected virtual void WinState(Team winTeam)
    {
        if (isDead) return;

        // Winners go Idle and loop the win animation; losers are sent to Dead. Idle is set before
        // detection stops, so a unit caught mid-attack leaves its attack state.
        ChangeState(StateType.Idle);
        StopCoroutine(detect);
        StopCoroutine(spawnTimer);
        if (team == winTeam)
            skeletonAnim.AnimationState.SetAnimation(0, winAnimName, true);
        else
        {
            ChangeState(StateType.Dead);
        }
    }

    public void SetColor(Color fillColor, float fillPhase)
    {
        originColor = fillColor;
        originFillPhase = fillPhase;
        mpb.SetColor(fillColorName, originColor);
        mpb.SetFloat(fillPhaseName, originFillPhase);
        skeletonMesh.SetPropertyBlock(mpb);
    }
    public void SetStun(bool flag)
    {
        // Stun freezes Spine time and stops the agent. Releasing it resumes time and goes Idle, so
        // the next detect tick can pick a new state.
        if (flag == true)
        {
            skeletonAnim.AnimationState.TimeScale = 0;
            agent.Stop();
        }
        else
        {
            skeletonAnim.AnimationState.TimeScale = 1;
            ChangeState(StateType.Idle);
        }
    }
}
