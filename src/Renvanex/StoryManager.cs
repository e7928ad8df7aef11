/*
 * Plays a story conversation through TalkManager. Setting loads the localized script and the story
 * data for a stage and place, then shows the first talk. Each next click moves on one entry, and
 * after the last entry the next click ends the story. Start hooks up the next and skip buttons.
 * EndTalk runs the follow-up for the place code and hides the object.
 */
using UnityEngine;

namespace Renvanex
{
	public class StoryManager : MonoBehaviour
	{
		static StoryManager instance;
		public static StoryManager Instance
		{
			get
			{
				// Created on demand as a component on TalkManager's object, so this stays null
				// while TalkManager is missing.
				if (instance == null && TalkManager.Instance != null)
				{
					instance = TalkManager.Instance.gameObject.AddComponent<StoryManager>();

				}
				return instance;
			}
		}

		StoryData storyData;
		int talkIndex;
		public string mainIllustSpineName;
		public Spine.Unity.SkeletonAnimation illustSpine;


		GameObject character;

		int characterState;
		bool illusttemp = false;
		bool texturetemp = false;

		string activePlace;

		EventDelegate endTalk;

		void Start()
		{
			TalkManager.Instance.nextButton.onClick.Add(new EventDelegate(this.NextTalk));
			TalkManager.Instance.skipButton.onClick.Add(new EventDelegate(this.EndTalk));

			TalkManager.Instance.nextButton.gameObject.SetActive(true);
			TalkManager.Instance.skipButton.gameObject.SetActive(true);

			endTalk = (new EventDelegate(this.EndTalk));
		}

		public void Setting(StageData stageData, string activePlace, bool neeBackground)
		{
			TalkManager.Instance.gameObject.SetActive(true);

            // Removes the ending hook that NextTalk added during an earlier story, so the next
            // button advances talks again.
            TalkManager.Instance.nextButton.onClick.Remove(endTalk);
			if (neeBackground)
			{
				TalkManager.Instance.background01.SetActive(true);
				TalkManager.Instance.background02.SetActive(false);

			}
			else
			{
				TalkManager.Instance.background01.SetActive(false);
				TalkManager.Instance.background02.SetActive(true);
			}

			this.activePlace = activePlace;

			talkIndex = 0;

			characterState = 0;


            // Korean and English systems use their own folder; any other system language falls
            // back to English.
            string language = Application.systemLanguage == SystemLanguage.English || Application.systemLanguage == SystemLanguage.Korean ? Application.systemLanguage.ToString() : SystemLanguage.English.ToString();

            // For chapter 1, stage 3 on an English system this loads English/StoryData01-03.
            LanguageScriptObject.Key_Language storyScript = (Resources.Load<LanguageScriptObject>(language + "/StoryData" + (stageData.chapterId).ToString("00") + "-" + (stageData.stageId).ToString("00"))).languageDictionary;

			Debug.Log ("Story/StoryData" + (stageData.chapterId).ToString ("00")  + "-" + (stageData.stageId).ToString ("00") + "_"+activePlace);
			// Story data is also split by place, so place BA gives Story/StoryData01-03_BA.
			storyData = Resources.Load<StoryData> ("Story/StoryData" + (stageData.chapterId).ToString ("00")  + "-" + (stageData.stageId).ToString ("00") + "_"+activePlace);

			TalkManager.Instance.Setting(storyScript);
			TalkManager.Instance.SetTalk(storyData.talkDataList[0], true);

		}

		void NextTalk()
		{
			talkIndex++;
			// With three entries, the third click raises the index to 3, past the last entry. The
			// next indicator hides and the ending hook is added, so the following click ends the
			// story.
			if (storyData.talkDataList.Count < talkIndex + 1)
			{
				TalkManager.Instance.nextObject.gameObject.SetActive(false);
                TalkManager.Instance.nextButton.onClick.Add(endTalk);
				return;
			}


			TalkManager.Instance.SetTalk(storyData.talkDataList[talkIndex], true);					

		}

		void EndTalk()
		{
			// A place code other than the four listed only hides the object.
			switch(activePlace)
			{
			case "LB":
				{
					SceneLoadManager.Instance.ChangeScene ("BattleScene", SceneLoadManager.SCENE_TYPE.STORY);
				}
				break;
			case "BA":
				{
					BattleSceneManager.Instance.BattleEndRequest();
					BattleSceneManager.Instance.SetActiveUI (true);
				}
				break;
			case "BB":
				{
					BattleSceneManager.Instance.BattleModeEffect();

					BattleSceneManager.Instance.SetActiveUI (true);

				}
				break;
			case "LA":
				{
					GameData.selectStageData=null;
				}
				break;

			}

            // When this was created through Instance, this is TalkManager's object, so the whole
            // talk UI is hidden.
            this.gameObject.SetActive(false);
		}
	}
}
