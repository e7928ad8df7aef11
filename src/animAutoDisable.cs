using UnityEngine;

public class animAutoDisable : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Releases the animator's parent object to the pool as soon as this state is entered.
		PoolManager.ReleaseObject(animator.transform.parent.gameObject);
	}
}
