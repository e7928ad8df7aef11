/*
 * Copies units inside the skill's area. Use plays the background animation, upAnim and sound, then
 * CloneAction spawns a pooled copy of each Unit target whose Clone state is not in effect, with
 * the same entity id, level and team. Each copy is marked with a Clone count, registered in its
 * team's list and given the shared buff: its start callback knocks the copy back, tints it green
 * and sets its health ratio to 0.33, and its end callback restores white. The skill object returns
 * to the pool when the background animation completes, and AutoUse never fires it.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class Clone : CardSkill
{
    public GameObject upAnim;
    public SkeletonAnimation bgAnim;

    private GameObject cloneEffect;//복제될 이펙트

    ActionBuff cloneBuff; // 복제된 유닛에 부여될 버프
    public override bool AutoUse(Team useTeam)
    {
        return false;
    }

    protected override void Awake()
    {
        base.Awake();
        // One buff instance is shared by every copy; its callbacks receive the entity they run on.
        cloneBuff = new ActionBuff(-1, CloneStart, CloneEnd, "CloneOn", false);
        // The completion handler is attached once, with the object briefly active, and the object
        // then stays hidden until Use shows it.
        bgAnim.gameObject.SetActive(true);
        bgAnim.state.Complete += State_Complete;
        bgAnim.gameObject.SetActive(false);
    }

    public override void Use(Team useTeam, int level, bool isStage)
    {
        base.Use(useTeam, level, isStage);
        bgAnim.gameObject.SetActive(true);
        upAnim.SetActive(true);
        bgAnim.state.SetAnimation(0, "2.Clone_bg", false);
        SoundManager.Instance.EffectSoundPlay("clone");
        CloneAction();
    }

    void CloneAction()
    {
        GetTarget();

        for(int i = 0, count = skillTargets.Count; i < count; ++i)
        {
            if (skillTargets[i] is Unit)
            {
                Entity target = skillTargets[i];

                // Skips units whose Clone state is in effect; the copies made below have their
                // Clone count raised.
                if (!target.effectStateList[EffectStateType.Clone].InEffect)
                {
                    GameObject go = PoolManager.SpawnObject(target.entityID, target.myTr.position, Quaternion.identity);

                    Entity copyUnit = ComponentPool.Instance.TryGetComponent<Entity>(go);
                    copyUnit.effectStateList[EffectStateType.Clone].stateCount += 1;
                    copyUnit.entityLevel = target.entityLevel;
                    copyUnit.DisplayMode();
                    copyUnit.Spawn(target.team);
                    copyUnit.buffs.AddBuff(cloneBuff);

                    // Copies join the same tracking lists as spawned units, e.g.
                    // GeneratorManager.allys for an ally copy.
                    if (copyUnit.team == Team.Ally)
                        GeneratorManager.Instance.allys.Add(copyUnit);
                    else
                        GeneratorManager.Instance.enemys.Add(copyUnit);
                }
            }
        }
    }

    private void CloneStart(Entity cloneUnit)
    {
        (cloneUnit as Unit).KnockBack((cloneUnit.team == Team.Ally ? -10 : 10));
        (cloneUnit as Unit).SetColor(Color.green, 0.75f);
        cloneUnit.SetHealthRatio(0.33f);
    }

    private void CloneEnd(Entity cloneUnit)
    {
        (cloneUnit as Unit).SetColor(Color.white, 0);
    }

    protected virtual void State_Complete(TrackEntry trackEntry)
    {       
        upAnim.SetActive(false);
        PoolManager.ReleaseObject(gameObject);
    }
}
