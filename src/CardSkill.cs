/*
 * Base for card skills. A subclass's Use calls this Use first, which turns applyTeam and
 * includeAir into a layer mask relative to the user's team, stores the user team and stage flag,
 * and loads the level's stats. GetTarget then fills skillTargets with entities overlapping a
 * collider on that mask, and AutoUse is left to each subclass.
 */
using UnityEngine;
using System.Collections.Generic;
using Renvanex;

public abstract class CardSkill : MonoBehaviour
{
    Team useTeam;
    bool isStage;

    public int skillLevel;
    public Team applyTeam;
    public bool includeAir;               // 대상 레이어
    public LayerMask targetLayer;
    public DetectCollider2D detectCollider;
    public List<Entity> skillTargets;

    //CardSkill의 대부분은 카드별 스탯, 스탯 종류는 동일
    protected ScienceStatData stat;
    public string cardId;

    public abstract bool AutoUse(Team useTeam);

    protected virtual void Awake()
    {
        detectCollider = GetComponentInChildren<DetectCollider2D>();
        skillTargets = new List<Entity>();
    }

    // 카드 레벨에 따른 스탯 설정
    protected virtual void SetStat(int cardLevel)
    {
        // Levels are 1-based: level 1 reads index 0 of the card's stat list, and cardId must be a
        // key in the dictionary.
        stat = GameData.scienceStatDataInfoDictionary[cardId].scienceStatDataList[cardLevel - 1];
    }

    public virtual void Use(Team useTeam, int level, bool isStage)
    {
        targetLayer = GetTargetLayer(useTeam);
        this.useTeam = useTeam;
        this.isStage = isStage;
        SetStat(level);
    }

    protected void GetTarget()
    {
        skillTargets.Clear();

        // Stage use or an ally user checks the skill's own detect collider; an enemy user outside
        // stage mode uses BattleAi's shared collider instead, which AutoUse can move into place.
        if (isStage || useTeam == Team.Ally)
        {
            CombatUtils.OverlapCollider(detectCollider.Collider, targetLayer, out skillTargets);
        }
        else
        {
            CombatUtils.OverlapCollider(BattleAi.DetectcCollider.Collider, targetLayer, out skillTargets);
        }
    }

    protected LayerMask GetTargetLayer(Team team)
    {
        // applyTeam is relative to the user: with applyTeam Enemy and includeAir, an Ally user
        // gets Enemy|AirEnemy and an Enemy user gets Ally|AirAlly; Team.All ignores both, and any
        // other value falls back to the Default layer.
        switch (applyTeam)
        {
            case Team.Ally:
                if (includeAir)
                {
                    return (team == Team.Ally ? 1 << LayerMask.NameToLayer("Ally") | 1 << LayerMask.NameToLayer("AirAlly") : 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("AirEnemy"));
                }
                else
                {
                    return (team == Team.Ally ? 1 << LayerMask.NameToLayer("Ally") : 1 << LayerMask.NameToLayer("Enemy"));
                }
            case Team.Enemy:
                if (includeAir)
                {
                    return (team == Team.Ally ? 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("AirEnemy") : 1 << LayerMask.NameToLayer("Ally") | 1 << LayerMask.NameToLayer("AirAlly"));
                }
                else
                {
                    return (team == Team.Ally ? 1 << LayerMask.NameToLayer("Enemy") : 1 << LayerMask.NameToLayer("Ally"));
                }
            case Team.All:
                return 1 << LayerMask.NameToLayer("Ally") | 1 << LayerMask.NameToLayer("AirAlly") | 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("AirEnemy");
            default:
                return 1 << LayerMask.NameToLayer("Default");
        }
    }
}
