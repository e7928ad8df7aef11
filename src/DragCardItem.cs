/*
 * Draggable hand card. Pressing it locks the other cards and freezes screen movement. Dragging
 * shows a placement preview: a pooled entity for unit and building cards, or a skill display for
 * skill cards. The preview appears once the pointer is over the matching area, and hovering back
 * over CardGrid cancels it. On release the card either commits through BattleUIMaster, paying its
 * core cost, or returns to the hand.
 */
using Renvanex;
using UnityEngine;

public class DragCardItem : UIDragDropItem
{
	public UISprite cardSprite;

	public UISprite cardFillSprite;

	public UISprite cardCoreSprite;

	public UIWidget cardWidget;

	public UIWidget cardCoreWidget;

	public UIWidget coreLabelWidget;

	public UILabel coreValueLabel;

	public int coreValue;

	public CardRating cardRating;

	public CardData cardData;

	private Collider2D area;

	private bool canSpawn;

	public int cardIndex;

	private int cardLevel;

	public void SetCardUI(CardData cardData)
	{
		this.cardData = cardData;
		switch (cardData.cardType)
		{
		case CARD_TYPE.UNIT:
			cardSprite.atlas = BattleUIMaster.Instance.atlasDictionary["Card"];
			break;
		case CARD_TYPE.BUILDING:
			cardSprite.atlas = BattleUIMaster.Instance.atlasDictionary["Card"];
			break;
		case CARD_TYPE.SCIENCE_AND_TECHNOLOGY:
			cardSprite.atlas = BattleUIMaster.Instance.atlasDictionary["Card"];
			break;
		}
		// The level comes from BattleUIMaster's deck cache, so the card id must be part of the
		// selected deck.
		cardLevel = BattleUIMaster.GetUnitLevel(cardData.id);
		cardSprite.spriteName = cardData.id;
		cardFillSprite.spriteName = cardData.id;
		coreValue = cardData.core;
		coreValueLabel.text = coreValue.ToString();
	}

	public void CardHighlight(bool flag)
	{
		// Unhighlighted cards are dimmed to half brightness.
		cardSprite.color = (flag ? Color.white : new Color(0.5f, 0.5f, 0.5f));
	}

	protected override void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			ScreenHandler.Instance.CanMove = false;
			BattleUIMaster.Instance.LockCard(false, cardIndex);
		}
		else
		{
			ScreenHandler.Instance.CanMove = true;
			BattleUIMaster.Instance.LockCard(true, cardIndex);
		}
		base.OnPress(isPressed);
	}

	protected override void OnDragStart()
	{
		ScreenHandler.Instance.CanMove = false;
		base.OnDragStart();
		// Raised depths draw the dragged card and its cost above the other cards; OnDragEnd
		// restores them.
		cardWidget.depth = 3;
		cardCoreWidget.depth = 3;
		coreLabelWidget.depth = 4;
		switch (cardData.cardType)
		{
		case CARD_TYPE.UNIT:
		case CARD_TYPE.BUILDING:
		{
			// The preview entity is taken from the pool at the origin and kept hidden until the
			// pointer first enters the spawn area.
			GameObject obj = PoolManager.SpawnObject(cardData.id, Vector2.zero, Quaternion.identity);
			Entity spawnDisplay = ComponentPool.Instance.TryGetComponent<Entity>(obj);
			GeneratorManager.Instance.spawnDisplay = spawnDisplay;
			GeneratorManager.Instance.spawnDisplay.entityLevel = cardLevel;
			GeneratorManager.Instance.spawnDisplay.DisplayMode();
			GeneratorManager.Instance.spawnDisplay.gameObject.SetActive(value: false);
			MapManager.Instance.DisplaySpawnMap(flag: true);
			MapManager.Instance.spawnRangeRenderer.materials[0].color = new Color(0f, 1f, 0f, 0.5f);
			break;
		}
		case CARD_TYPE.SCIENCE_AND_TECHNOLOGY:
			canSpawn = true;
			break;
		}
	}

	protected override void OnDrag(Vector2 delta)
	{
		base.OnDrag(delta);
		Vector2 point = ScreenHandler.Instance.Camera.ScreenToWorldPoint(Input.mousePosition);
		switch (cardData.cardType)
		{
		case CARD_TYPE.UNIT:
		case CARD_TYPE.BUILDING:
			// Only colliders on the SpawnArea layer count, so area is null anywhere outside it.
			area = Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer("SpawnArea"));
			if (!GeneratorManager.Instance.onDisplay)
			{
				if (cardData.cardType == CARD_TYPE.BUILDING)
				{
					GeneratorManager.Instance.ActiveSpawnRange();
				}
				if (area != null)
				{
					GeneratorManager.Instance.StartSpawnDisplay();
					GeneratorManager.Instance.onDisplay = true;
					CardSetActive(flag: false);
				}
			}
			else if (UICamera.hoveredObject.name.Equals("CardGrid"))
			{
				CardSetActive(flag: true);
				GeneratorManager.Instance.spawnDisplay.gameObject.SetActive(value: false);
				GeneratorManager.Instance.onDisplay = false;
			}
			else if (area != null)
			{
				GeneratorManager.Instance.UpdateSpawnDisplay(point);
				if (cardData.cardType != CARD_TYPE.SCIENCE_AND_TECHNOLOGY)
				{
					// The preview and range turn blue and green when the spot is valid and red
					// when it is not; canSpawn records the result for placement.
					if (CombatUtils.CanSpawnCheck(GeneratorManager.Instance.spawnDisplay))
					{
						GeneratorManager.Instance.canSpawn = true;
						GeneratorManager.Instance.spawnRange.color = new Color(0f, 0.41f, 1f, 0.5f);
						MapManager.Instance.spawnRangeRenderer.materials[0].color = new Color(0f, 1f, 0f, 0.5f);
					}
					else
					{
						GeneratorManager.Instance.canSpawn = false;
						GeneratorManager.Instance.spawnRange.color = new Color(1f, 0f, 0f, 0.5f);
						MapManager.Instance.spawnRangeRenderer.materials[0].color = new Color(0.8f, 0f, 0f, 0.5f);
					}
				}
			}
			break;
		case CARD_TYPE.SCIENCE_AND_TECHNOLOGY:
			area = Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer("SkillArea"));
			if (!BattleSkillManager.Instance.onSkillDisplay)
			{
				if (area != null)
				{
					BattleSkillManager.Instance.StartSkillDisplay(cardData.id);
					BattleSkillManager.Instance.UpdateSkillDisplay(point);
					CardSetActive(flag: false);
				}
			}
			else if (UICamera.hoveredObject.name.Equals("CardGrid"))
			{
				CardSetActive(flag: true);
				BattleSkillManager.Instance.StopSkillDisplay();
			}
			else if (area != null)
			{
				BattleSkillManager.Instance.UpdateSkillDisplay(point);
			}
			break;
		}
	}

	protected override void OnDragEnd()
	{
		base.OnDragEnd();
		bool placed = false;
		cardWidget.depth = 1;
		cardCoreWidget.depth = 1;
		coreLabelWidget.depth = 2;
		switch (cardData.cardType)
		{
		case CARD_TYPE.UNIT:
		case CARD_TYPE.BUILDING:
			placed = GeneratorManager.Instance.EndSpawnDisplay();
			break;
		case CARD_TYPE.SCIENCE_AND_TECHNOLOGY:
			placed = BattleSkillManager.Instance.EndSkillDisplay();
			break;
		}
		// Placing a card reports it to BattleUIMaster and deducts its cost; otherwise the card is
		// shown again in its slot.
		if (placed)
		{
			BattleUIMaster.Instance.UsedCard(cardIndex, cardData);
			BattleUIMaster.Instance.CoreValue -= cardData.core;
		}
		else
		{
			CardSetActive(flag: true);
		}
		// Repositioning the grid snaps the dragged card back into its slot.
		BattleUIMaster.Instance.cardGrid.Reposition();
		ScreenHandler.Instance.CanMove = true;
	}

	public bool SetCardFill(float coreValue)
	{
		// The fill is the ratio of core to cost; 3 core for a cost of 4 gives 0.75 and returns
		// false, and it returns true once core reaches the cost.
		float fill = coreValue / cardData.core;
		cardSprite.fillAmount = fill;
		return fill >= 1f;
	}

	public void CardSetActive(bool flag)
	{
		// Only the visuals are hidden; the component and its collider keep their own state.
		cardSprite.enabled = flag;
		cardFillSprite.enabled = flag;
		cardCoreSprite.enabled = flag;
		coreValueLabel.enabled = flag;
	}

	public void SetCardLevel()
	{
		int count = GameData.gameCardDataInfoList.Count;
		for (int i = 0; i < count; i++)
		{
			// Same lookup as BattleUIMaster's level lookup: the first matching entry with user
			// data wins, otherwise level 1.
			if (cardData.id.Equals(GameData.gameCardDataInfoList[i].cardData.id) && GameData.gameCardDataInfoList[i].userCardData != null)
			{
				cardLevel = GameData.gameCardDataInfoList[i].userCardData.level;
				Debug.Log(cardData.id + " Card Level " + cardLevel);
				return;
			}
		}
		cardLevel = 1;
	}
}
