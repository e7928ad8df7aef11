/*
 * A building that spawns its configured unit at its front edge, then waits createTime update
 * intervals, repeating until it dies or the battle ends. OtherInit builds the loop enumerator,
 * StartCombat runs it, and the battleEnd handler stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwordsmanshipLab : BuildingUnit
{
    private Vector2 spawnPos;
    private IEnumerator spawnLoop;
    private int spawnTime;

    protected override void OtherInit()
    {
        base.OtherInit();
        spawnLoop = SpawnUnit();

        BattleSceneManager.battleEnd += WinState;
    }

    private void OnDestroy()
    {
        BattleSceneManager.battleEnd -= WinState;
    }

    public override void SetStat()
    {
        base.SetStat();
        spawnTime = Renvanex.GameData.buildingDataDictionary[entityID].createTime;
    }

    public override void StartCombat()
    {
        base.StartCombat();

        // The spawn point is the collider's right edge for allies and its left edge for enemies,
        // at mid height.
        spawnPos = team == Team.Ally
                ? new Vector2(detectSize.bounds.max.x, detectSize.bounds.center.y)
                : new Vector2(detectSize.bounds.min.x, detectSize.bounds.center.y);

        StartCoroutine(spawnLoop);
    }

    IEnumerator SpawnUnit()
    {
        while (isDead == false)
        {
            GeneratorManager.Instance.SpawnEntity(Renvanex.GameData.buildingDataDictionary[entityID].unit, team, spawnPos, entityLevel);

            for (int i = 0; i < spawnTime; i++)
            {
                yield return CombatUtils.updateInterval;
            }

            // When createTime is zero or less, this single-frame yield stops the loop from
            // spawning repeatedly without ever yielding.
            if (spawnTime <= 0)
            {
                yield return null;
            }
        }
    }

    void WinState(Team winTeam)
    {
        StopCoroutine(spawnLoop);
    }
}
