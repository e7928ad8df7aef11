/*
 * Runs one scene transition at a time behind a fading overlay. The overlay fades in with a loading
 * bar and tip picked by scene type, the scene loads asynchronously, then the overlay fades out and
 * its bars are hidden. The sceneChange field is both the running coroutine and the lock, and
 * beforeSceneName lets BeforeSceneLoad go back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections;

public class SceneLoadManager : MonoBehaviour
{
	#region variable

	public enum SCENE_TYPE
	{
		PVP,
		STORY,
		NORMAL,
	}

	private static SceneLoadManager instance = null;
	public TweenAlpha tweenAlpha = null;

	private string beforeSceneName = "";
	private GameObject otherSceneLoadingObject = null;
	private GameObject battleSceneLoadingObject = null;
	private GameObject storySceneLoadingObject = null;

	public UILabel loadingLabel = null;
	public UITable tipTable = null;
	public GameObject tipGameObject = null;
	public UILabel tipLabel = null;

	private IEnumerator sceneChange = null;

	#endregion

	public static SceneLoadManager Instance
	{
		get
		{
			if(!instance)
			{
				// Built lazily from the Resources prefab and kept across scene loads, so one
				// overlay serves every transition.
				instance = Instantiate(Resources.Load<GameObject>("SceneLoadManager")).GetComponent<SceneLoadManager>();
				instance.gameObject.name = "SceneLoadManager";
				DontDestroyOnLoad(instance.gameObject);
			}

			if(instance == null)
				Debug.Log("SceneLoadManager 찾을 수 없음");

			return instance;
		}
	}

	public void ChangeScene(string sceneName, SCENE_TYPE sceneType = SCENE_TYPE.NORMAL)
	{
		// Requests made while a transition is running are dropped, not queued.
		if(sceneChange == null)
		{
			beforeSceneName = SceneManager.GetActiveScene().name;
			sceneChange = SceneChange(sceneName, sceneType);
			StartCoroutine(sceneChange);
		}
	}

	public void BeforeSceneLoad()
	{
		if(!string.IsNullOrEmpty(beforeSceneName) && sceneChange == null)
		{
			sceneChange = SceneChange(beforeSceneName, SCENE_TYPE.NORMAL);
			StartCoroutine(sceneChange);
			// StartCoroutine has only run up to the coroutine's first wait at this point, so the
			// active scene is still the one being left; two calls in turn therefore swap between
			// two scenes.
			beforeSceneName = SceneManager.GetActiveScene().name;
		}
	}

	IEnumerator SceneChange(string sceneName, SCENE_TYPE sceneType = SCENE_TYPE.NORMAL)
	{
		tweenAlpha.gameObject.SetActive(true);

		// PVP has no case here, so it shows no loading bar and the tip keeps whatever state the
		// last transition left.
		switch(sceneType)
		{
			case SCENE_TYPE.STORY:
				if(storySceneLoadingObject == null)
				{
					storySceneLoadingObject = NGUITools.AddChild(tweenAlpha.gameObject, Resources.Load("UI/Loading_bar_s") as GameObject);
					UISprite storySpriteWidget = storySceneLoadingObject.GetComponent<UISprite>();
					storySpriteWidget.leftAnchor.Set(tweenAlpha.transform.parent, 0.0f, 0);
					storySpriteWidget.rightAnchor.Set(tweenAlpha.transform.parent, 1.0f, 0);
				}
				else
					storySceneLoadingObject.SetActive(true);
				tipGameObject.SetActive(false);
				tipLabel.text = NGUILocalization.GetValue("storyLoading");
				break;
			case SCENE_TYPE.NORMAL: 
				if(otherSceneLoadingObject == null)
				{
					otherSceneLoadingObject = NGUITools.AddChild(tweenAlpha.gameObject, Resources.Load("UI/Loading_bar_n") as GameObject);
					UISprite normalSpriteWidget = otherSceneLoadingObject.GetComponent<UISprite>();
					normalSpriteWidget.leftAnchor.Set(tweenAlpha.transform.parent, 0.0f, 0);
					normalSpriteWidget.rightAnchor.Set(tweenAlpha.transform.parent, 1.0f, 0);
				}
				else
					otherSceneLoadingObject.SetActive(true);
				tipGameObject.SetActive(true);
				// Integer Random.Range excludes its upper bound, so the key is tip_1, tip_2 or
				// tip_3.
				tipLabel.text = NGUILocalization.GetValue("tip_" + UnityEngine.Random.Range(1, 4));
				break;
		}

		tipTable.Reposition();

		tweenAlpha.PlayForward();
		yield return new WaitForSeconds(0.5f);

		// Loading starts only after the half-second wait, so the overlay has had time to fade in
		// first.
		AsyncOperation op = SceneManager.LoadSceneAsync(sceneName);
		while(!op.isDone)
		{
			yield return new WaitForEndOfFrame();
		}

		tweenAlpha.PlayReverse();
		yield return new WaitForSeconds(0.5f);
		tweenAlpha.gameObject.SetActive(false);

		if(battleSceneLoadingObject != null)
			battleSceneLoadingObject.SetActive(false);
		if(storySceneLoadingObject != null)
			storySceneLoadingObject.SetActive(false);
		if(otherSceneLoadingObject != null)
			otherSceneLoadingObject.SetActive(false);
		// Clearing the field reopens ChangeScene and BeforeSceneLoad for the next transition.
		sceneChange = null;
	}
}
