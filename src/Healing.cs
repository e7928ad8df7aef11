/*
 * A card skill that heals Units by a fraction of their health. SetStat turns the first stat value,
 * a percentage, into healRatio. For each Unit target, Use spawns pooled rising and floor effects
 * and applies a shared HealEffect sized by GetHealthRatio(healRatio). Update returns the object to
 * the pool once the particle system has finished after a use. AutoUse probes around a random entry
 * of GeneratorManager's enemys list and answers true if a Unit there is below 80% health.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Healing : CardSkill
{
    public ParticleSystem healingPs;
    float healRatio;
    HealEffect healEffect;
    static readonly string healingSound = "eva_skill";
    bool isUse;


    protected override void Awake()
    {
        base.Awake();
        healEffect = new HealEffect();
    }

    void Update()
    {
        // isUse keeps the object from being released before its first use, while the particle
        // system is not yet alive; it is cleared so the release happens once.
        if (isUse && !healingPs.IsAlive())
        {
            isUse = false;
            PoolManager.ReleaseObject(gameObject);
        }
    }

    protected override void SetStat(int cardLevel)
    {
        base.SetStat(cardLevel);
        // The int cast drops the fraction before scaling. Example: 25.7 becomes 25, which gives
        // 0.25.
        healRatio = (int)stat.floatToValues[0] * 0.01f;
    }

    public override void Use(Team useTeam, int level, bool isStage)
    {
        base.Use(useTeam, level, isStage);

        GetTarget();
        if (!String.IsNullOrEmpty(healingSound))
        {
            SoundManager.Instance.EffectSoundPlay(healingSound);
        }
        healingPs.Play();
        isUse = true;
        if (skillTargets != null)
        {
            int tagetCount = skillTargets.Count;
            for (int i = 0; i < tagetCount; i++)
            {
                if (skillTargets[i] is Unit)
                {
                    // The single healEffect is reused, so its healAmount is overwritten for each
                    // target just before Apply.
                    healEffect.healAmount = skillTargets[i].GetHealthRatio(healRatio);
                    GameObject healUpPs;

                    // Flying units get the rising effect at hitBox.BottomPivot and others at
                    // Pivot; the floor effect always uses Pivot.
                    if ((skillTargets[i] as Unit).isFly)
                    {
                        healUpPs = PoolManager.SpawnObject("HealBuffUp", skillTargets[i].hitBox.BottomPivot, Quaternion.identity);
                    }
                    else
                    {
                        healUpPs = PoolManager.SpawnObject("HealBuffUp", skillTargets[i].hitBox.Pivot, Quaternion.identity);
                    }

                    GameObject healFloorPs = PoolManager.SpawnObject("HealBuffFloor", skillTargets[i].hitBox.Pivot, Quaternion.identity);
                    healFloorPs.transform.SetParent(skillTargets[i].transform);

                    healUpPs.transform.SetParent(skillTargets[i].myTr);
                    // No attacker entity is passed to the heal.
                    healEffect.Apply(null, skillTargets[i]);
                }
            }
        }

    }

    public override bool AutoUse(Team useTeam)
    {
        List<Entity> enList = GeneratorManager.Instance.enemys;
        if (enList.Count == 0) { return false; }
        targetLayer = GetTargetLayer(useTeam);

         // The random index falls within 0 to Count-1, and Count is known to be non-zero here.
         int index = UnityEngine.Random.Range(0, enList.Count);
        

        // The shared detection collider is moved onto the chosen entity, and the overlap query
        // fills skillTargets with what it touches on targetLayer.
        BattleAi.DetectcCollider.transform.position = enList[index].myTr.position;
        CombatUtils.OverlapCollider(BattleAi.DetectcCollider.Collider, targetLayer, out skillTargets);

        if (skillTargets.Count > 0)
        {
            int tagetCount = skillTargets.Count;

            for(int i=0; i<tagetCount; i++)
            {
                if (skillTargets[i] is Unit)
                {
                        // Example: a Unit at ratio 0.75 makes AutoUse return true; at 0.8 or above
                        // it does not count.
                        if (skillTargets[i].HealthPointRatio < 0.8f)
                        {
                            return true;
                        }
                }
            }
        }
        return false;
    }

}
