/*
 * Drives the battle HUD. It builds the card queue from the selected deck and regenerates a core
 * resource each frame, capped at 10. It also enables only the cards whose core cost is covered.
 * When a card is used, the card goes to the back of the queue. A hover card then tweens from the
 * next-card slot into the freed slot, and TweenMoveEnd refills that slot from the queue. It also
 * shows the HP, guard and timer widgets for the stage type and the win or lose result. Static
 * accessors read the instance set in Awake.
 */
using System;
using System.Collections.Generic;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleUIMaster : MonoBehaviour
{
	private static BattleUIMaster instance;

	public GameObject[] battleInterfaces;

	public UIWidget resultUIwidget;

	public GameObject winResult;

	public GameObject loseResult;

	public GameObject pauseUI;

	public GameObject fadeBackground;

	public GameObject timerUI;

	public GameObject defenseTimerUI;

	public GameObject guardGaugeRoot;

	public GameObject buffRoot;

	public GameObject enemyHealthRoot;

	public UILabel timerLabel;

	public UILabel defenseTimerLabel;

	public UILabel allyLevelLabel;

	public UILabel enemyLevelLabel;

	public UIAtlas[] atlasArray;

	public Dictionary<string, UIAtlas> atlasDictionary;

	public UISprite coreGauge;

	public UILabel coreValuelabel;

	public GameObject coreMaxEffect;

	public GameObject coreRegenDoubleIconEffect;

	public GameObject coreRegenDoubleUIEffect;

	public DragCardItem[] cardItems;

	private BoxCollider[] cardColliders;

	public UIGridCustom cardGrid;

	public Transform nextCardTr;

	public UISprite nextCardSprite;

	public UILabel nextCardCoreLabel;

	public Transform hoverCardTr;

	public UISprite hoverCardSprite;

	public Queue<CardData> cardQueue;

	public UIProgressBar allyBuildingHp;

	public UIProgressBar enemyBuildingHp;

	public UIProgressBar guardGauge;

	public TweenPosition tweenPosition;

	public TweenWidth tweenWidth;

	private Dictionary<string, int> userCardLevelData;

	private Vector2[] cardPositions;

	private int cardWidth;

	private int selectCardIndex;

	private string[] coreValueStrings;

	private float curCoreValue;

	private float prevCoreValue;

	private float coreRegenSpeed;

	public float baseCoreRegenSpeed = 0.15f;

	/// <summary>
	/// Returns the cached instance, falling back to a scene search; the result can still be null if
	/// no BattleUIMaster exists.
	/// </summary>
	public static BattleUIMaster Instance
	{
		get
		{
			if ((bool)instance)
			{
				return instance;
			}
			instance = UnityEngine.Object.FindObjectOfType<BattleUIMaster>();
			if ((bool)instance)
			{
				return instance;
			}
			Debug.Log("BattleUIMaster 찾을 수 없음");
			return instance;
		}
	}

	/// <summary>
	/// Reads and writes the private instance field directly, so it only works after Awake has
	/// assigned it.
	/// </summary>
	public static float CoreRegenSpeed
	{
		get
		{
			return instance.coreRegenSpeed;
		}
		set
		{
			instance.coreRegenSpeed = value;
		}
	}

	public static int screenWdith
	{
		get
		{
			return instance.resultUIwidget.width;
		}
	}

	/// <summary>
	/// Every write is ignored while canCoreRegen is false; otherwise the value is capped at 10 and
	/// the gauge is redrawn.
	/// </summary>
	public float CoreValue
	{
		get
		{
			return curCoreValue;
		}
		set
		{
			if (BattleSceneManager.Instance.canCoreRegen)
			{
				curCoreValue = value;
				if (curCoreValue >= 10f)
				{
					curCoreValue = 10f;
				}
				UpdateCoreGauge(curCoreValue);
			}
		}
	}

	private void Awake()
	{
		instance = this;
		OtherAwake();
	}

	private void OtherAwake()
	{
		cardPositions = new Vector2[4];
		cardColliders = new BoxCollider[4];
		coreValueStrings = new string[11];
		cardQueue = new Queue<CardData>();
		atlasDictionary = new Dictionary<string, UIAtlas>();
		userCardLevelData = new Dictionary<string, int>();
		// selectCardDeck is 1-based, so it is decremented to index cardDecks.
		int selectCardDeck = GameData.userDataInfo.userData.selectCardDeck;
		selectCardDeck--;
		string[] cards = GameData.userDataInfo.cardDecks[selectCardDeck].cards;
		// Empty slots are skipped; a card id appearing twice in the deck makes the dictionary Add
		// throw.
		for (int i = 0; i < cards.Length; i++)
		{
			if (!string.IsNullOrEmpty(cards[i]))
			{
				CardData item = GameData.gameCardDataInfoList.Find((GameCardDataInfo findData) => findData.cardData.id.Equals(cards[i])).cardData;
				userCardLevelData.Add(cards[i], GetCardLevel(cards[i]));
				cardQueue.Enqueue(item);
			}
		}
		// cardColliders has four entries, so cardItems must have no more than four items.
		for (int j = 0; j < cardItems.Length; j++)
		{
			cardColliders[j] = cardItems[j].GetComponent<BoxCollider>();
		}
		for (int k = 0; k < atlasArray.Length; k++)
		{
			atlasDictionary.Add(atlasArray[k].name, atlasArray[k]);
		}
		// Cached label strings for every whole core value 0 to 10, the full range the clamped
		// CoreValue can reach.
		coreValueStrings[0] = "0";
		coreValueStrings[1] = "1";
		coreValueStrings[2] = "2";
		coreValueStrings[3] = "3";
		coreValueStrings[4] = "4";
		coreValueStrings[5] = "5";
		coreValueStrings[6] = "6";
		coreValueStrings[7] = "7";
		coreValueStrings[8] = "8";
		coreValueStrings[9] = "9";
		coreValueStrings[10] = "10";
		tweenPosition.enabled = false;
		cardWidth = cardItems[0].cardSprite.width;
		// The hover card is moved onto each card in world space to read that card's position in
		// the hover card's local space. It is then returned to the next-card slot. UsedCard uses
		// these positions as tween targets.
		for (int l = 0; l < cardItems.Length; l++)
		{
			cardItems[l].cardIndex = l;
			hoverCardTr.position = cardItems[l].transform.position;
			cardPositions[l] = hoverCardTr.localPosition;
			hoverCardTr.position = nextCardTr.position;
		}
		// The hover card starts fully transparent until UsedCard makes it visible.
		hoverCardSprite.color = new Color(0f, 0f, 0f, 0f);
	}

	private void Start()
	{
		TopMenuManager.Instance.gameObject.SetActive(value: false);
		UpdateGuardGauge(0f);
		guardGaugeRoot.SetActive(value: false);
		buffRoot.SetActive(value: false);
		enemyHealthRoot.SetActive(value: false);
		switch (BattleSceneManager.StageType)
		{
		case StageType.Nomal:
			buffRoot.SetActive(value: true);
			enemyHealthRoot.SetActive(value: true);
			break;
		case StageType.Guard:
			guardGaugeRoot.SetActive(value: true);
			break;
		case StageType.Defense:
			buffRoot.SetActive(value: true);
			defenseTimerUI.SetActive(value: true);
			break;
		}
		// Four cards are dealt and UpdateNextCard then peeks, so the deck needs at least five
		// non-empty slots or the queue throws.
		for (int i = 0; i < 4; i++)
		{
			cardItems[i].SetCardUI(cardQueue.Dequeue());
		}
		UpdateNextCard();
	}

	private void Update()
	{
		if (CoreValue <= 10f)
		{
			// Regeneration scales with frame time; at a rate of 0.3 per second, core goes from 0
			// to 3 in 10 seconds.
			CoreValue += Time.deltaTime * coreRegenSpeed;
			for (int i = 0; i < cardItems.Length; i++)
			{
				// Colliders are toggled only when their state differs, so affordable cards become
				// draggable and unaffordable ones stop receiving input.
				if (cardItems[i].SetCardFill(curCoreValue))
				{
					if (!cardColliders[i].enabled)
					{
						cardColliders[i].enabled = true;
					}
				}
				else if (cardColliders[i].enabled)
				{
					cardColliders[i].enabled = false;
				}
			}
		}
	}

	public void TimerUpdate(int second)
	{
		// Only the minutes and seconds components are shown, so 95 gives "01:35" and 3725 gives
		// "02:05" because the hour is dropped.
		TimeSpan timeSpan = TimeSpan.FromSeconds(second);
		timerLabel.text = $"{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
	}

	public void DefenseTimerUpdate(int second)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(second);
		defenseTimerLabel.text = $"{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
	}

	private void UpdateCoreGauge(float coreValue)
	{
		// The label changes only when the integer part changes; for example, going from 6.9 to 7.0
		// updates it, while 7.0 to 7.8 does not.
		if ((int)prevCoreValue != (int)coreValue)
		{
			prevCoreValue = coreValue;
			coreValuelabel.text = coreValueStrings[(int)coreValue];
		}
		// The gauge fills linearly over 0 to 10; a value of 6.5 gives 0.65.
		coreGauge.fillAmount = coreValue * 0.1f;
		if (coreValue >= 10f)
		{
			coreMaxEffect.SetActive(value: true);
		}
		else if (coreMaxEffect.activeSelf)
		{
			coreMaxEffect.SetActive(value: false);
		}
	}

	public void CoreRegenDouble()
	{
		// Each call doubles the current rate again, so two calls take 0.15 to 0.6.
		coreRegenSpeed *= 2f;
		coreRegenDoubleIconEffect.SetActive(value: true);
		coreRegenDoubleUIEffect.SetActive(value: true);
	}

	public void UpdateGuardGauge(float value)
	{
		guardGauge.value = value;
	}

	public void UpdateAllyHp(float ratio)
	{
		allyBuildingHp.value = ratio;
	}

	public void UpdateEnemyHp(float ratio)
	{
		enemyBuildingHp.value = ratio;
	}

	public void SetLevelInfo(Team team, int level)
	{
		if (team == Team.Ally)
		{
			allyLevelLabel.gameObject.SetActive(value: true);
			allyLevelLabel.text = "Lv." + level;
		}
		else
		{
			enemyLevelLabel.gameObject.SetActive(value: true);
			enemyLevelLabel.text = "Lv." + level;
		}
	}

	public void UsedCard(int cardIndex, CardData cardData)
	{
		SoundManager.Instance.EffectSoundPlay("button");
		// The used card rejoins the back of the queue before TweenMoveEnd dequeues, so the queue
		// keeps at least one card to peek at.
		cardQueue.Enqueue(cardData);
		selectCardIndex = cardIndex;
		cardItems[selectCardIndex].CardSetActive(flag: false);
		// The hover card, already showing the next card, grows from the next-card width to the
		// hand card width while moving to the freed slot.
		tweenWidth.from = (int)nextCardTr.GetComponent<UIWidget>().localSize.x;
		hoverCardSprite.color = new Color(1f, 1f, 1f, 1f);
		tweenPosition.to = cardPositions[selectCardIndex];
		tweenWidth.to = cardWidth;
		tweenPosition.PlayForward();
		tweenWidth.PlayForward();
		// Each used card type adds one to its own mission counter, and unit cards also raise the
		// spawn count.
		switch (cardData.cardType)
		{
		case CARD_TYPE.UNIT:
			BattleDataMessage.AddMissionData("m_b_useUnitcard", 1);
			BattleSceneManager.SpawnUnit++;
			break;
		case CARD_TYPE.BUILDING:
			BattleDataMessage.AddMissionData("m_b_useBuildingcard", 1);
			break;
		case CARD_TYPE.SCIENCE_AND_TECHNOLOGY:
			BattleDataMessage.AddMissionData("m_b_useSkillcard", 1);
			break;
		}
	}

	public void UpdateCardsState()
	{
		for (int i = 0; i < cardItems.Length; i++)
		{
			cardItems[i].enabled = true;
			if (cardItems[i].SetCardFill(curCoreValue))
			{
				cardColliders[i].enabled = true;
			}
			else
			{
				cardColliders[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// With flag false, every card except selectIndex is disabled so only the pressed card stays
	/// live. With flag true, all cards are re-enabled, including the selected one.
	/// </summary>
	public void LockCard(bool flag, int selectIndex)
	{
		for (int i = 0; i < cardItems.Length; i++)
		{
			if (flag || i != selectIndex)
			{
				cardItems[i].enabled = flag;
				cardColliders[i].enabled = flag;
			}
		}
	}

	public void LockCardAll(bool flag)
	{
		for (int i = 0; i < cardItems.Length; i++)
		{
			cardItems[i].enabled = flag;
			cardColliders[i].enabled = flag;
		}
	}

	public void SetActivePauseUI(bool flag)
	{
		fadeBackground.SetActive(flag);
		pauseUI.SetActive(flag);
		// Unpausing turns the max effect on regardless of core value. UpdateCoreGauge switches it
		// off again on a later write if core is below 10.
		coreMaxEffect.SetActive(!flag);
	}

	private void UpdateNextCard()
	{
		CardData cardData = cardQueue.Peek();
		string key = null;
		// Every listed type maps to the same atlas; an unlisted type leaves key null and the
		// dictionary lookup throws.
		switch (cardData.cardType)
		{
		case CARD_TYPE.UNIT:
			key = "Card";
			break;
		case CARD_TYPE.BUILDING:
			key = "Card";
			break;
		case CARD_TYPE.SCIENCE_AND_TECHNOLOGY:
			key = "Card";
			break;
		}
		nextCardSprite.atlas = atlasDictionary[key];
		hoverCardSprite.atlas = atlasDictionary[key];
		nextCardSprite.spriteName = cardData.id;
		hoverCardSprite.spriteName = cardData.id;
		nextCardCoreLabel.text = cardData.core.ToString();
	}

	public void TweenMoveEnd()
	{
		// Refills the slot freed by the last UsedCard, then updates the preview. It resets the
		// move tween so the next PlayForward starts from the next-card slot again.
		cardItems[selectCardIndex].CardSetActive(flag: true);
		cardItems[selectCardIndex].SetCardUI(cardQueue.Dequeue());
		UpdateNextCard();
		tweenPosition.ResetToBeginning();
		cardGrid.Reposition();
	}

	public void TweenScaleEnd()
	{
		tweenWidth.ResetToBeginning();
	}

	public void BattleResult(Team winTeam)
	{
		coreMaxEffect.SetActive(value: false);
		for (int i = 0; i < battleInterfaces.Length; i++)
		{
			battleInterfaces[i].gameObject.SetActive(value: false);
		}
		resultUIwidget.gameObject.SetActive(value: true);
		if (winTeam == Team.Ally)
		{
			winResult.SetActive(value: true);
		}
		else
		{
			loseResult.SetActive(value: true);
		}
	}

	/// <summary>
	/// Uses the first catalogue entry with matching id that has user data; unowned or unknown cards
	/// default to level 1.
	/// </summary>
	private int GetCardLevel(string unitId)
	{
		int count = GameData.gameCardDataInfoList.Count;
		for (int i = 0; i < count; i++)
		{
			if (unitId.Equals(GameData.gameCardDataInfoList[i].cardData.id) && GameData.gameCardDataInfoList[i].userCardData != null)
			{
				return GameData.gameCardDataInfoList[i].userCardData.level;
			}
		}
		return 1;
	}

	public static int GetUnitLevel(string unitId)
	{
		// Only ids from the selected deck were cached in OtherAwake; any other id throws
		// KeyNotFoundException.
		return instance.userCardLevelData[unitId];
	}

	public void LoadLobbyScene()
	{
		// Time scale is reset to normal speed before the scene change.
		Time.timeScale = 1f;
		loseResult.gameObject.SetActive(value: false);
		BuffDataManager.Instance.ProcessUseBuffData();
		SoundManager.Instance.MusicSoundPlay("main");
		SceneLoadManager.Instance.ChangeScene("BattlePreparation", SceneLoadManager.SCENE_TYPE.NORMAL);
	}
}
