/*
 * Sends a PolyNav agent round the WPoints list in a loop. It moves to the next point whenever the
 * agent reports that its destination was reached or was invalid. The first move happens one second
 * after Start, and only when the list is not empty.
 */
using PolyNav;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PolyNavAgent))]
public class PatrolWaypoints : MonoBehaviour
{
    public List<Vector2> WPoints = new List<Vector2>();

    /// <summary>
    /// Starts at -1 so the first MoveNext goes to point 0.
    /// </summary>
    int currentIndex = -1;

    private PolyNavAgent _agent;
    private PolyNavAgent agent
    {
        get
        {
            if (_agent == null) 
                _agent = GetComponent<PolyNavAgent>();

            return _agent;
        }
    }

    private void OnEnable()
    {
        agent.OnDestinationReached += MoveNext;
        agent.OnDestinationInvalid += MoveNext;
    }

    private void OnDisable()
    {
        agent.OnDestinationReached -= MoveNext;
        agent.OnDestinationInvalid -= MoveNext;
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1f); // Wait for 1 sec
        if (WPoints.Count > 0)
        {
            MoveNext();
        }
    }

    void MoveNext()
    {
        // Wraps to the start, e.g. with 3 points, index 2 becomes Repeat(3, 3) = 0.
        currentIndex = (int)Mathf.Repeat(currentIndex + 1, WPoints.Count);
        agent.SetDestination(WPoints[currentIndex]);
    }

    private void OnDrawGizmosSelected()
    {
        for (int i = 0; i < WPoints.Count; i++)
        {
            Gizmos.DrawSphere(WPoints[i], 0.1f);
        }
    }
}
