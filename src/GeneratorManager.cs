/*
 * Spawns battle units from the object pool and keeps a list for each team, which FrontVector scans
 * to find each side's frontmost x. Keys handled in Update spawn units by hand, AutoSpawnEntity
 * spawns them by slot, and an enemy iterator is created in Start. The SpawnDisplay region previews
 * a player-placed unit with its attack range and detect area before EndSpawnDisplay commits or
 * discards it. Allies hold negative x and enemies positive x, so spawn positions are clamped on
 * either side of zero. When a battle ends, any pending preview is released and the enemy iterator
 * is stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GeneratorManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this directly, so the last GeneratorManager to wake becomes the instance;
    /// Instance searches the scene only when accessed before any Awake.
    /// </summary>
    static GeneratorManager instance;

    /// <summary>
    /// Each unit spawned through this class is added to one of these lists by team, and nothing in
    /// this class removes units. FrontVector reads their positions.
    /// </summary>
    public List<Entity> allys;
    public List<Entity> enemys;

    public static GeneratorManager Instance
    {
        get
        {

            if (!instance)
            {

                instance = FindObjectOfType<GeneratorManager>();

                if (!instance) { Debug.Log("GeneratorManager 찾을 수 없음"); }

            }

            return instance;

        }

    }

    void Awake()
    {
        instance = this;

        OtherAwake();
    }

    /// <summary>
    /// Subscribes to the static battle-end event and creates empty team lists. OnDestroy
    /// unsubscribes, so the static event stops calling a destroyed manager.
    /// </summary>
    void OtherAwake()
    {
        BattleSceneManager.battleEnd += EndBattle;

        allys = new List<Entity>();
        enemys = new List<Entity>();
    }

    private void OnDestroy()
    {
        BattleSceneManager.battleEnd -= EndBattle;
    }

    void Start()
    {
        // Creates the enemy iterator; EndBattle stops it through this same reference.
        spawnEnemy = SpawnEnemy();
    }

    // Update is called once per frame
    void Update()
    {
        // Keys 1 to 6 spawn a named ally and Q to U a named enemy. Ally x is drawn from -41.5 to
        // -20, then clamped between the allies' front line and 0, so a draw of -30 with the front
        // at -15 becomes -15. Enemy x is drawn from 0 to 41.5 and clamped between the enemies'
        // front and 41.5. y is drawn from -9 to 9.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {

            var x = Mathf.Clamp(Random.Range(-41.5f, -20f), FrontVector(CombatDirection.Right), 0);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("tracey", Team.Ally, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            var x = Mathf.Clamp(Random.Range(-41.5f, -20f), FrontVector(CombatDirection.Right), 0);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("veronica", Team.Ally, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            var x = Mathf.Clamp(Random.Range(-41.5f, -20f), FrontVector(CombatDirection.Right), 0);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("alice", Team.Ally, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            var x = Mathf.Clamp(Random.Range(-41.5f, -20f), FrontVector(CombatDirection.Right), 0);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("eva", Team.Ally, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            var x = Mathf.Clamp(Random.Range(-41.5f, -20f), FrontVector(CombatDirection.Right), 0);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("kuroyami", Team.Ally, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            var x = Mathf.Clamp(Random.Range(-41.5f, -20f), FrontVector(CombatDirection.Right), 0);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("sasha", Team.Ally, new Vector2(x, y));
        }

        // Enemy

        if (Input.GetKeyDown(KeyCode.Q))
        {
            var x = Mathf.Clamp(Random.Range(0, 41.5f), FrontVector(CombatDirection.Left), 41.5f);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("tracey", Team.Enemy, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            var x = Mathf.Clamp(Random.Range(0, 41.5f), FrontVector(CombatDirection.Left), 41.5f);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("veronica", Team.Enemy, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            var x = Mathf.Clamp(Random.Range(0, 41.5f), FrontVector(CombatDirection.Left), 41.5f);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("sena", Team.Enemy, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            var x = Mathf.Clamp(Random.Range(0, 41.5f), FrontVector(CombatDirection.Left), 41.5f);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("eva", Team.Enemy, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            var x = Mathf.Clamp(Random.Range(0, 41.5f), FrontVector(CombatDirection.Left), 41.5f);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("kuroyami", Team.Enemy, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            var x = Mathf.Clamp(Random.Range(0, 41.5f), FrontVector(CombatDirection.Left), 41.5f);

            var y = Random.Range(-9f, 9f);
            
            SpawnEntity("sasha", Team.Enemy, new Vector2(x, y));
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            var x = Mathf.Clamp(Random.Range(0, 41.5f), FrontVector(CombatDirection.Left), 41.5f);

            var y = Random.Range(-9f, 9f);

            SpawnEntity("iris", Team.Enemy, new Vector2(x, y));
        }
    }

    /// <summary>
    /// Takes a pooled object, sets its level and display mode, adds it to its team's list and only
    /// then calls Spawn with the team.
    /// </summary>
    public void SpawnEntity(string id, Team team, Vector2 createPos, int level = 1)
    {
        Entity entity;

        var unit = PoolManager.SpawnObject(id, createPos, Quaternion.identity);

        entity = ComponentPool.Instance.TryGetComponent<Entity>(unit);

        entity.entityLevel = level;

        entity.DisplayMode();

        if(team == Team.Ally)
        {
            allys.Add(entity);
        }
        else
        {
            enemys.Add(entity);
        }

        entity.Spawn(team);
    }

    /// <summary>
    /// Follows the same steps as SpawnEntity for a building, which is flagged as a stage building
    /// before it is spawned.
    /// </summary>
    public void SpawnStageBuilding (string id, Team team, Vector2 createPos, int level = 1)
    {
        BuildingUnit entity;

        var unit = PoolManager.SpawnObject(id, createPos, Quaternion.identity);

        entity = ComponentPool.Instance.TryGetComponent<BuildingUnit>(unit);

        entity.isStageBuilding = true;
        entity.entityLevel = level;

        entity.DisplayMode();

        if (team == Team.Ally)
        {
            allys.Add(entity);
        }
        else
        {
            enemys.Add(entity);
        }

        entity.Spawn(team);
    }
    
    /// <summary>
    /// Chooses x by slot: NEAR uses the team's current front line, MIDDLE uses -10 or 10, and FAR
    /// uses the back edge, -41.5 or 41.5. y is random from -9 to 9. With the furthest ally at -15,
    /// NEAR spawns an ally at x = -15. A position outside these three spawns nothing.
    /// </summary>
    public void AutoSpawnEntity(string id, Team team, UnitPosition position)
    {
        var pos = 0f;
        var max = 0f;
        if(team == Team.Ally)
        {
            pos = FrontVector(CombatDirection.Right);
            max = -10;
        }
        else
        {
            pos = FrontVector(CombatDirection.Left);
            max = 10;
        }

        var min = team == Team.Ally ? -41.5f : 41.5f;

        var y = Random.Range(-9f, 9f);

        switch(position)
        {
            case UnitPosition.NEAR:
                {
                    SpawnEntity(id, team, new Vector2(pos, y));
                }
                break;

            case UnitPosition.MIDDLE:
                {
                    SpawnEntity(id, team, new Vector2(max, y));
                }
                break;
            case UnitPosition.FAR:
                {
                    SpawnEntity(id, team, new Vector2(min, y));
                }
                break;
        }
    }

    /// <summary>
    /// Returns the x of a team's most advanced unit. For allies that is the largest x, starting
    /// from -49, clamped to -49..0; for enemies it is the smallest x, starting from 49, clamped to
    /// 0..49. With no units the result is -49 or 49, and an ally at x = 5 is clamped back to 0.
    /// </summary>
    public float FrontVector(CombatDirection direction)
    {
        var count = 0;
        var limit = 0f;
        
        if(direction == CombatDirection.Right)
        {
            count = allys.Count;

            limit = -49f;

            for(int i = 0; i < count; i++)
            {
                if (allys[i].myTr.position.x > limit)
                {
                    limit = allys[i].myTr.position.x;
                }
            }
        }
        else
        {
            count = enemys.Count;

            limit = 49f;

            for (int i = 0; i < count; i++)
            {
                if (enemys[i].myTr.position.x < limit)
                {
                    limit = enemys[i].myTr.position.x;
                }
            }
        }


        return Mathf.Clamp(limit, direction == CombatDirection.Right ? -49f : 0, direction == CombatDirection.Right ? 0 : 49f);
    }

    #region SpawnDisplay
    /// <summary>
    /// The unit being previewed for placement. It must be set before StartSpawnDisplay, and
    /// EndSpawnDisplay clears it.
    /// </summary>
    public Entity spawnDisplay;
    public RangeDraw rangeDraw;
    public SpriteRenderer spawnRange;

    /// <summary>
    /// Must be true when EndSpawnDisplay runs for the preview to become a real ally; a successful
    /// spawn resets it.
    /// </summary>
    public bool canSpawn;

    public bool onDisplay;

    /// <summary>
    /// Draws the preview's attack range in the shape of its detect collider. Circle, cone and
    /// trapezoid use the MaxAttackRange stat, and rectangle uses the collider's two radii. Without
    /// a detect collider nothing is drawn.
    /// </summary>
    public void StartSpawnDisplay()
    {
        if(spawnDisplay.detectCollider == null)
        {
            return;
        }
        if (spawnDisplay.detectCollider.colliderType == ColliderType.Circle)
        {

            rangeDraw.DrawEllipse(spawnDisplay.detectCollider.originTr, spawnDisplay.statList[StatType.MaxAttackRange].FinalValue);
        }
        else if (spawnDisplay.detectCollider.colliderType == ColliderType.Rectangle)
        {

            rangeDraw.DrawRectangle(spawnDisplay.detectCollider.originTr, spawnDisplay.detectCollider.RadiusX, spawnDisplay.detectCollider.RadiusY);
        }
        else if(spawnDisplay.detectCollider.colliderType == ColliderType.Cone)
        {
            rangeDraw.DrawCone(spawnDisplay.detectCollider.originTr, spawnDisplay.statList[StatType.MaxAttackRange].FinalValue);
        }
        else if(spawnDisplay.detectCollider.colliderType == ColliderType.Trapzoid)
        {
            rangeDraw.DrawTrapezoid(spawnDisplay.detectCollider.originTr, spawnDisplay.statList[StatType.MaxAttackRange].FinalValue);
        }
    }

    /// <summary>
    /// Activates the preview on first use, moves it to spawnPos and calls UpdateZ after each move.
    /// </summary>
    public void UpdateSpawnDisplay(Vector2 spawnPos)
    {
        if (!spawnDisplay.gameObject.activeSelf)
        {
            spawnDisplay.gameObject.SetActive(true);
        }

        spawnDisplay.myTr.position = spawnPos;

        spawnDisplay.UpdateZ();
    }

    /// <summary>
    /// Parents the range sprite to the preview's detect collider and sizes it in that collider's
    /// local space. A box keeps it at the local origin and scales it to the box size. A circle
    /// offsets it and scales it to the diameter, so radius 3 gives a 6 by 6 scale.
    /// </summary>
    public void ActiveSpawnRange()
    {
        spawnRange.gameObject.SetActive(true);
        spawnRange.transform.SetParent(spawnDisplay.detectSize.transform);

        if (spawnDisplay.detectSize is BoxCollider2D)
        {
            spawnRange.transform.localPosition = (spawnDisplay.detectSize as BoxCollider2D).offset;
            spawnRange.transform.localPosition = Vector2.zero;
            spawnRange.transform.localScale = (spawnDisplay.detectSize as BoxCollider2D).size;
        }
        else if (spawnDisplay.detectSize is CircleCollider2D)
        {
            spawnRange.transform.localPosition = (spawnDisplay.detectSize as CircleCollider2D).offset;
            spawnRange.transform.localScale = new Vector2((spawnDisplay.detectSize as CircleCollider2D).radius * 2f, (spawnDisplay.detectSize as CircleCollider2D).radius * 2f);
        }
    }

    /// <summary>
    /// Hides the range visuals and spawn map. A visible preview with canSpawn set becomes an ally
    /// and the method returns true; otherwise the preview is deactivated and it returns false. Both
    /// paths clear spawnDisplay, so a new preview must be assigned before the next display.
    /// </summary>
    public bool EndSpawnDisplay()
    {
        rangeDraw.RangeSetActive(false);

        MapManager.Instance.DisplaySpawnMap(false);

        onDisplay = false;

        if (spawnRange.gameObject.activeSelf)
            spawnRange.gameObject.SetActive(false);

        if (spawnDisplay.gameObject.activeSelf && canSpawn)
        {
            spawnDisplay.Spawn(Team.Ally);

            // Here the unit is added to allys after Spawn, whereas SpawnEntity adds it before.
            allys.Add(spawnDisplay);

            canSpawn = false;

            spawnDisplay = null;

            return true;
        }

        spawnDisplay.gameObject.SetActive(false);

        spawnDisplay = null;

        return false;
    }
    #endregion
    #region Enemy
    /// <summary>
    /// Ids that SpawnEnemy spawns in turn, wrapping to the first after the last.
    /// </summary>
    public string[] enemyList;

    IEnumerator spawnEnemy;

    /// <summary>
    /// Returns any preview still held to the pool and stops the enemy iterator.
    /// </summary>
    void EndBattle(Team winTeam)
    {
        if(spawnDisplay != null)
        {
            PoolManager.ReleaseObject(spawnDisplay.gameObject);
        }

        StopCoroutine(spawnEnemy);
    }
    /// <summary>
    /// Waits three update intervals, then spawns the next enemy from enemyList at x = 45 every six
    /// intervals, without end. y is redrawn from -8 to 8 until it falls outside -2.1..2.1, which
    /// keeps spawns off the middle band: a draw of 1.5 is rejected and 5.2 kept.
    /// </summary>
    IEnumerator SpawnEnemy()
    {
        for (int i = 0; i < 3; i++)
        {
            yield return CombatUtils.updateInterval;
        }

        while (true)
        {
            var index = Random.Range(0, 8);

            var x = 45f;

            var y = 0f; 

            while(y < 2.1f && y > -2.1f)
            {
                y = Random.Range(-8f, 8f);
            }

            // spawnIndex is used and then advanced, and it wraps to 0 after the last id, so a
            // three-id list spawns 0, 1, 2, 0 and so on.
            SpawnEntity(enemyList[spawnIndex++], Team.Enemy, new Vector2(x, y));

            if (spawnIndex >= enemyList.Length)
            {
                spawnIndex = 0;
            }

            for (int i = 0; i < 6; i++)
            {
                yield return CombatUtils.updateInterval;
            }
        }
    }

    /// <summary>
    /// Index in enemyList of the next enemy; nothing in this class resets it between battles.
    /// </summary>
    int spawnIndex;
    #endregion

}
