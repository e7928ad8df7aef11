/*
 * An aura that increments the stateCount of one effectStateList entry on Apply and decrements it
 * on Reverse, so the two calls must be paired.
 */
using UnityEngine;

public class StateModAura : IAura
{
    public int stateId;

    public StateModAura(int newStateId)
    {
        stateId = newStateId;
    }

    public void Apply(Entity combat)
    {
        combat.effectStateList[stateId].stateCount++;
    }

    public void Reverse(Entity combat)
    {
        combat.effectStateList[stateId].stateCount--;
    }

    public IAura Clone()
    {
        return new StateModAura(stateId);
    }
}
