/*
 * Swaps the attached UILabel's true-type font for one loaded from Resources, only on Korean
 * systems.
 */
using UnityEngine;

public class MultiFont : MonoBehaviour
{
	private void Start()
	{
		UILabel component = GetComponent<UILabel>();
		if (Application.systemLanguage != SystemLanguage.Korean)
		{
			return;
		}
		component.trueTypeFont = Resources.Load<Font>("Font/Korean");
	}
}
