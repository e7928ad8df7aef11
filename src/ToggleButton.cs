/*
 * Flips a private flag on each click; the listener is removed in OnDestroy.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour
{
	public UISprite buttonSprite;

	public EventDelegate buttonEvent;

	private bool toggle;

	private void Awake()
	{
		UIEventListener.Get(base.gameObject).onClick += OnClick;
	}

	private void OnDestroy()
	{
		UIEventListener.Get(base.gameObject).onClick -= OnClick;
	}

	private void OnClick(GameObject sender)
	{
		toggle = !toggle;
		Debug.Log("Switch " + toggle);
	}
}
