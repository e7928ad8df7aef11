/*
 * Plays the enemy side on its own. A deck built from aiCards feeds a four-card hand, and a
 * coroutine keeps trying to play a random hand card at a random point. AutoCard picks the card and
 * the point. For units and buildings it first checks for room with a probe collider sized to the
 * entity's detect shape, then spawns through GeneratorManager or the pool. After a successful
 * play, AiPlay sends the used card to the back of the queue and draws the next card into the same
 * slot.
 */
using Renvanex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AiCardData
{
    public string cardName;
    public int cardLevel;
}

public class BattleAi : Singleton<BattleAi>
{
    /// <summary>
    /// Cards waiting to be drawn, while cardArray holds the four-card hand that plays are picked
    /// from.
    /// </summary>
    private Queue<CardData> cardQueue;
    private CardData[] cardArray;

    public AiCardData[] aiCards;

    ContactFilter2D detectFilter;

    int useCardIndex;

    public CircleCollider2D circleSize;
    public BoxCollider2D boxSize;
    public DetectCollider2D detectCollider;
    public static DetectCollider2D DetectcCollider => Instance.detectCollider;

    List<Entity> obstacleList = new List<Entity>();

    float coreValue;

    Unit spawnUnit;
    /// <summary>
    /// Static buffer for overlap results that every probe shares, so a probe returns at most 10
    /// hits.
    /// </summary>
    private static Collider2D[] targets = new Collider2D[10];

    BuildingUnit spawnBuilding;
    CardSkill spawnSkill;

    private void Awake()
    {
        cardQueue = new Queue<CardData>();
        cardArray = new CardData[4];

        // Cards are matched by id against the game card list and enqueued in the same order as
        // aiCards.
        for (int i = 0; i < aiCards.Length; i++)
        {
            var data = GameData.gameCardDataInfoList.Find((findData) => findData.cardData.id.Equals(aiCards[i].cardName));
            {
                CardData card = data.cardData;


                cardQueue.Enqueue(card);
            }
        }

        // Filling the hand dequeues four cards, so aiCards must supply at least four. With exactly
        // four, a played card is queued and then drawn straight back.
        for (int i = 0; i < cardArray.Length; i++)
        {
            cardArray[i] = cardQueue.Dequeue();
        }
    }

    void Start()
    {
        detectFilter.useLayerMask = true;
        detectFilter.useTriggers = true;
        // The probes only see colliders on the Ally, Enemy and Obstacle layers, triggers included.
        detectFilter.SetLayerMask(1 << LayerMask.NameToLayer("Ally") | 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Obstacle"));

        StartCoroutine(AiPlay());
    }

    void Update()
    {
        // Pressing A plays a card at once but does not rotate the hand, because only AiPlay draws
        // replacements.
        if (Input.GetKeyDown(KeyCode.A))
        {
            AutoCard(CombatDirection.Left);
        }
    }

    public bool AutoCard(CombatDirection direction)
    {
        //카드 등록된 개수 만큼 rand로 돌리기
        useCardIndex = UnityEngine.Random.Range(0, cardArray.Length);

        CardData card = cardArray[useCardIndex];

        GeneratorManager.Instance.FrontVector(direction);

        // The int overload of Random.Range excludes the upper bound, so y is a whole number from
        // -9 to 8, while x is a float from 0 to 41.5.
        float y = UnityEngine.Random.Range(-9, 9);
        float x = UnityEngine.Random.Range(0f, 41.5f);

        //사용할 카드 레벨
        int cardLevel = GetCardLevel(card.id);

        Vector2 pos = new Vector2(x, y);

        //유닛일때
        if (card.cardType.Equals(CARD_TYPE.UNIT))
        {
            //생성될 유닛의 정보
            spawnUnit = PoolManager.PeekObject(card.id).GetComponent<Unit>();

            // The probe collider is moved to the candidate point before SpawnUnitCheck sizes it
            // and tests for overlaps.
            circleSize.transform.position = pos;

            if (SpawnUnitCheck(spawnUnit))
            {
                GeneratorManager.Instance.SpawnEntity(card.id, Team.Enemy, pos, cardLevel);
                return true;
            }
        }
        else if (card.cardType.Equals(CARD_TYPE.BUILDING))
        {
            spawnBuilding = PoolManager.PeekObject(card.id).GetComponent<BuildingUnit>();

            boxSize.transform.position = pos;

            if (SpawnUnitCheck(spawnBuilding))
            {
                GeneratorManager.Instance.SpawnEntity(card.id, Team.Enemy, pos, cardLevel);
                return true;
            }
        }
        else if (card.cardType.Equals(CARD_TYPE.SCIENCE_AND_TECHNOLOGY))
        {
            spawnSkill = PoolManager.PeekObject(card.id).GetComponent<CardSkill>();

            if (spawnSkill.AutoUse(Team.Enemy))
            {
                // A skill card spawns at the detect collider's local position instead of the
                // random point.
                GameObject cloneObj = PoolManager.SpawnObject(card.id, detectCollider.transform.localPosition, Quaternion.identity);
                ComponentPool.Instance.TryGetComponent<CardSkill>(cloneObj).Use(Team.Enemy, cardLevel, false);
                return true;
            }
        }

        return false;
    }



    /// <summary>
    /// Uses the first aiCards entry whose name matches, and falls back to level 1 when none does.
    /// </summary>
    private int GetCardLevel(string cardName)
    {
        for (int i = 0; i < aiCards.Length; i++)
        {
            if (aiCards[i].cardName.Equals(cardName))
            {
                return aiCards[i].cardLevel;
            }
        }

        return 1;
    }

    bool SpawnUnitCheck(Entity entity)
    {
        // Flying units skip the overlap test and can always be placed.
        if (entity is Unit && (entity as Unit).isFly)
        {
            return true;
        }

        TargetClear();

        int indexValue = 0;

        if (entity is Unit)
        {
            circleSize.radius = (entity.detectSize as CircleCollider2D).radius;

            indexValue = circleSize.OverlapCollider(detectFilter, targets);
        }
        else if (entity is BuildingUnit)
        {
            boxSize.size = (entity.detectSize as BoxCollider2D).size;
            indexValue = boxSize.OverlapCollider(detectFilter, targets);
        }

        if (indexValue > 0)
        {
            for (int i = 0; i < indexValue; i++)
            {
                if (!targets[i].CompareTag("AirUnit"))
                {
                    // Any overlap not tagged AirUnit blocks placement, except a Character-tagged
                    // hit when a Unit is being placed.
                    if (!(entity is Unit) || !targets[i].CompareTag("Character"))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        // A placement is allowed when nothing overlaps, and also when the entity is neither a Unit
        // nor a BuildingUnit.
        return true;
    }

    /// <summary>
    /// Stops at the first null entry, which assumes earlier probes filled the buffer from index 0
    /// with no gaps.
    /// </summary>
    void TargetClear()
    {
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i] != null)
            {
                targets[i] = null;
            }
            else
            {
                return;
            }
        }
    }

    IEnumerator AiPlay()
    {
        // Waits four update intervals before the first play.
        for (int i = 0; i < 4; i++)
        {
            yield return CombatUtils.updateInterval;
        }

        while (true)
        {
            if (AutoCard(CombatDirection.Left))
            {
                //카드덱의 카드사용 
                //사용할 카드를 배열에서 꺼낸 다음
                // 빈 배열에 카드덱에서 카드(queue)를 하나씩 불러옴
                cardQueue.Enqueue(cardArray[useCardIndex]);
                cardArray[useCardIndex] = cardQueue.Dequeue();
                // Counting the wait at the end of the loop, a successful play is followed by five
                // intervals and a failed attempt by one.
                for (int i = 0; i < 4; i++)
                {
                    yield return CombatUtils.updateInterval;
                }
            }
            yield return CombatUtils.updateInterval;
        }
    }
}
