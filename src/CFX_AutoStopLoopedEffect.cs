/*
 * Counts down from effectDuration each time the object is enabled. When the countdown reaches zero
 * it stops the particle system and its children, and disables any CFX_Demo_Translate on the same
 * object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;

	private float defTime;

	private void OnEnable()
	{
		defTime = effectDuration;
	}

	private void Update()
	{
		if (defTime > 0f)
		{
			defTime -= Time.deltaTime;
			if (defTime <= 0f)
			{
				base.GetComponent<ParticleSystem>().Stop(true);
				CFX_Demo_Translate cFX_Demo_Translate = base.gameObject.GetComponent<CFX_Demo_Translate>();
				if (cFX_Demo_Translate != null)
				{
					cFX_Demo_Translate.enabled = false;
				}
			}
		}
	}
}
