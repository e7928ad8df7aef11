/*
 * Result popup that counts two reward labels up from zero with iTween, plays star and reward
 * sounds, and loads the Room scene when its OK button is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleResultPopup : MonoBehaviour
{
	public Transform[] starPos;

	public GameObject[] starEffect;

	public UILabel boltLabel;

	public UILabel gemLabel;

	public UIButton okButton;

	private void Awake()
	{
		// The OK handler is wired in Awake, so it is in place before any Start code runs.
		okButton.onClick.Add(new EventDelegate(OkButtonEvent));
	}

	public void Start()
	{
	}

	public void PlayStarEffect(int i)
	{
		// The index must lie within starEffect; each call switches on one star effect and plays
		// the star sound.
		starEffect[i].gameObject.SetActive(value: true);
		SoundManager.Instance.EffectSoundPlay("Star1");
	}

	public void PlayGetSound()
	{
		SoundManager.Instance.EffectSoundPlay("BoxRewardEffect");
	}

	public void WinEvent()
	{
	}

	public void SetBoltValue()
	{
		// iTween calls TweenBoltValueOnUpdate by name on this object every update, passing the
		// eased integer from 0 up to the fixed target over 1.5 seconds.
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0, "to", 7119, "time", 1.5f, "onupdatetarget", base.gameObject, "onupdate", "TweenBoltValueOnUpdate", "easetype", iTween.EaseType.easeOutQuad));
	}

	public void SetGemValue()
	{
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0, "to", 13, "time", 1.5f, "onupdatetarget", base.gameObject, "onupdate", "TweenGemValueOnUpdate", "easetype", iTween.EaseType.easeOutQuad));
	}

	private void TweenBoltValueOnUpdate(int newValue)
	{
		boltLabel.text = newValue.ToString();
	}

	private void TweenGemValueOnUpdate(int newValue)
	{
		gemLabel.text = newValue.ToString();
	}

	private void OkButtonEvent()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.EffectSoundPlay("Button");
		}
		// The load is asynchronous, so the popup stays visible until the Room scene replaces it.
		SceneManager.LoadSceneAsync("Room");
	}
}
