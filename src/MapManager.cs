/*
 * Sets up the battle map from stage or test play data. InitMapSize picks a width of 100, 150 or
 * 200, writes the four corner bounds and the spawn preview vertices, and places the return and
 * goal lines. Start then loads obstacle prefabs from the data table and pushes the bounds into the
 * navigation and area colliders. Guard stages use the whole map as the spawn area, other stages
 * only the left half up to x = 0. Start reads stageData and mapBounds, which only InitMapSize
 * fills, so InitMapSize has to run before it.
 */
using System.Collections.Generic;
using UnityEngine;
using PolyNav;
using Renvanex;

/// <summary>
/// Holds one chapter's obstacle prefabs as an inspector-editable array; obstacle rows index into it
/// by obstacleKey.
/// </summary>
[System.Serializable]
public class ObstacleObjects
{
    public GameObject[] obstacles;
}

public class MapManager : MonoBehaviour
{
    private static MapManager instance;
    public static MapManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(MapManager)) as MapManager;
                if (instance == null)
                {
                    Debug.Log("MapManager 찾을 수 없음");
                }
            }

            return instance;
        }
    }

    public PolyNav2D groundMap;
    public PolyNav2D airMap;
    public PolygonCollider2D groundMapCollider;
    public PolygonCollider2D airMapCollider;
    public PolygonCollider2D spawnAreaCollider;
    public PolygonCollider2D skillAreaCollider;

    public GameObject spawnAreaDisplay;
    private Mesh mesh;
    public MeshFilter meshFilter;
	public MeshRenderer spawnRangeRenderer;
	public GameObject escortDraw;
    /// <summary>
    /// Six vertices and six indices form two triangles for the spawn area preview, both refilled by
    /// InitMapSize.
    /// </summary>
    private Vector3[] vertices;
    private int[] triangles;

    public GameObject[] mapObject;
    public ObstacleObjects[] obstacleObjects;
    List<ObstacleListData> obstacleDatas = new();

    private BattleStageData stageData;

    public float spawnMaxRange = 100f;

    // Escort Battle
    public float allyCoreReturnPos;   // ally TNTe 귀환 -> 왼쪽 TNTe보다 오른쪽에 있다
    /// <summary>
    /// Enemy counterpart of the return line, mirrored near the left edge; both are read by
    /// GetCoreReturnPos.
    /// </summary>
    public float enemyCoreReturnPos;
    public float guardGoalPos;

    // General
    private Vector2 allyBasePos;
    private Vector2 enemyBasePos;
    private float rightEnd;
    private float leftEnd;
    public MapSize mapSize;
    /// <summary>
    /// Corners in the order left top, right top, right down, left down, matching the properties
    /// below.
    /// </summary>
    private Vector2[] mapBounds;
    float halfWidth;
    float mapWidth;
    int mapIndex;
    int obstacleKey;

    /// <summary>
    /// X of the spawn limit, measured from the map's left edge: width 150 with the default 100
    /// gives -75 + 100 = 25.
    /// </summary>
    private float SpawnMaxRange { get { return MapLeftDown.x + spawnMaxRange; } }

    public Vector2 MapLeftTop { get { return mapBounds[0]; } }
    public Vector2 MapRightTop { get { return mapBounds[1]; } }
    public Vector2 MapRightDown { get { return mapBounds[2]; } }
    public Vector2 MapLeftDown { get { return mapBounds[3]; } }

    public Vector2 AllyBasePos { get { return allyBasePos; } }
    public Vector2 EnemyBasePos { get { return enemyBasePos; } }
    public float MapWidth { get { return mapWidth; } }
    public float RightEnd { get { return rightEnd; } }
    public float LeftEnd { get { return leftEnd; } }

    private void Awake()
    {
        instance = this;
        // The arrays are allocated in InitManager here so InitMapSize can fill them whenever it is
        // called afterwards.
        InitManager();
    }

    void InitManager()
    {
        mesh = new Mesh();
        // The inspector value is replaced by the first MeshFilter found on this object or its
        // children.
        meshFilter = GetComponentInChildren<MeshFilter>();

        mapBounds = new Vector2[4];
        vertices = new Vector3[6];
        triangles = new int[6];
    }

    private void Start()
    {
        if (TestPlay.IsTest)
		{
            mapIndex = TestPlay.Chapter;
            obstacleKey = TestPlay.ObstacleKey;
            mapSize = TestPlay.MapSize;

            for (int i = 0; i< GameData.obstacleDatas.Count; i++)
			{
                if(GameData.obstacleDatas[i].key == obstacleKey)
				{
                    obstacleDatas.Add(GameData.obstacleDatas[i]);
				}

            }

            SetMapSize();
            LoadObstacle(obstacleDatas);
        }
		else
		{
            // Gives GameData a chapter 1, stage 1 selection when none is set; the values below
            // still come from stageData.
            if(GameData.selectStageData == null)
            {
                GameData.selectStageData = new();
                GameData.selectStageData.chapterId = 1;
                GameData.selectStageData.stageId = 1;
            }

            // Chapter ids start at 1, so chapter 1 shows mapObject 0; the index is kept within 0
            // to 4.
            mapIndex = Mathf.Clamp(stageData.chapterId - 1, 0, 4);
            obstacleKey = stageData.obstacleListKey;

			for (int i = 0; i < GameData.obstacleDatas.Count; i++)
			{
				if (GameData.obstacleDatas[i].key == obstacleKey)
				{
					obstacleDatas.Add(GameData.obstacleDatas[i]);
				}

			}

			LoadObstacle(obstacleDatas);
            SetMapSize();
        }
    }

    public void MapLoad()
    {
        // Shows the map object for the chapter chosen in Start.
        mapObject[mapIndex].gameObject.SetActive(true);
    }

    public void InitMapSize()
    {
        stageData = BattleSceneManager.StageData;

        // 테스트 배틀일 경우 별도로 처리
        if (TestPlay.IsTest)
        {
            switch (TestPlay.MapSize)
            {
                case MapSize.Short:
                    this.mapWidth = 100;
                    break;
                case MapSize.Medium:
                    this.mapWidth = 150;
                    break;
                case MapSize.Long:
                    this.mapWidth = 200;
                    break;
                default:
                    this.mapWidth = 100;
                    break;
            }
        }
        else
        {
            // Stage data uses 1, 2 and 3 for the three widths; any other value falls back to width
            // 100, as the test branch does for unknown sizes.
            int value = stageData.mapSize;
            switch (value)
            {
                case 1:
                    this.mapWidth = 100;
                    break;
                case 2:
                    this.mapWidth = 150;
                    break;
                case 3:
                    this.mapWidth = 200;
                    break;
                default:
                    this.mapWidth = 100;
                    break;
            }
        }

        // The map is centred on x = 0 with a fixed height from y = -9 to 9: width 150 gives ends
        // at -75 and 75.
        halfWidth = mapWidth * 0.5f;
        rightEnd = halfWidth;
        leftEnd = -halfWidth;

        if (BattleSceneManager.StageType == StageType.Guard)
        {
            mapBounds[0] = new Vector2(-halfWidth, 9);
            mapBounds[1] = new Vector2(halfWidth, 9);
            mapBounds[2] = new Vector2(halfWidth, -9);
            mapBounds[3] = new Vector2(-halfWidth, -9);

            // Two triangles, left down, left top, right top, then right top, right down, left
            // down, cover the whole rectangle.
            vertices[0] = MapLeftDown;
            vertices[1] = MapLeftTop;
            vertices[2] = MapRightTop;
            vertices[3] = MapRightTop;
            vertices[4] = MapRightDown;
            vertices[5] = MapLeftDown;
        }
        else // 모함 지키기
        {
            mapBounds[0] = new Vector2(-halfWidth, 9);
            mapBounds[1] = new Vector2(halfWidth, 9);
            mapBounds[2] = new Vector2(halfWidth, -9);
            mapBounds[3] = new Vector2(-halfWidth, -9);

            // The same two triangles cut at x = 0, so the preview covers only the left half.
            vertices[0] = MapLeftDown;
            vertices[1] = MapLeftTop;
            vertices[2] = new Vector2(0, MapLeftTop.y);
            vertices[3] = new Vector2(0, MapLeftTop.y);
            vertices[4] = new Vector2(0, MapLeftDown.y);
            vertices[5] = MapLeftDown;
        }
        // Indices follow vertex order, since each vertex is listed once per triangle.
        for (int i = 0; i < triangles.Length; i++)
        {
            triangles[i] = i;
        }
        // 테스트 배틀 도중 적을 잡아서 계속 따라오기 때문에
        // 참조, 귀환 거리를 증가시켰습니다.
        allyCoreReturnPos = MapRightTop.x - 5;
        // With width 150, the ally return line is at 70, the enemy line at -70 and the guard goal
        // at 57.
        enemyCoreReturnPos = MapLeftTop.x + 5;
        guardGoalPos = MapRightTop.x - 18;
		if (BattleSceneManager.StageType == StageType.Guard)
		{
            escortDraw.SetActive(true);
            // The escort marker is drawn at the ally return line, only on Guard stages.
            escortDraw.transform.position = new Vector2(allyCoreReturnPos, 0);
		}
  
        // The bases sit on the left and right edges at y = 0.
        allyBasePos = new Vector2(MapLeftDown.x, 0);
        enemyBasePos = new Vector2(MapRightDown.x, 0);

        spawnAreaDisplay.SetActive(false);
    }
    private void SetMapSize()
    {
        // The ground, air and skill area colliders all take the same rectangle, and GenerateMap
        // rebuilds both nav maps from the new shapes.
        groundMapCollider.points = mapBounds;
        airMapCollider.points = mapBounds;
        skillAreaCollider.points = mapBounds; 
        groundMap.GenerateMap();
        airMap.GenerateMap();

        #region 스폰 영역 콜라이더
        // Spawn collider corners mirror the preview mesh: the full map on Guard stages, the left
        // half otherwise.
        Vector2[] points = new Vector2[4];
		if (BattleSceneManager.StageType == StageType.Guard)
		{
            points[0] = MapLeftDown;
            points[1] = MapLeftTop;
            points[2] = MapRightTop;
            points[3] = MapRightDown;
        }
		else // 모함 지키기
		{
            points[0] = MapLeftDown;
            points[1] = MapLeftTop;
            points[2] = new Vector2(0, MapLeftTop.y);
            points[3] = new Vector2(0, MapLeftDown.y);
		}
        
        spawnAreaCollider.points = points;
        #endregion
    }

    public void DisplaySpawnMap(bool flag)
    {
        if (flag)
        {
            spawnAreaDisplay.SetActive(true);
            // The mesh is rebuilt from the current vertices each time the area is shown, so a size
            // set by InitMapSize appears on the next display.
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
            meshFilter.mesh = mesh;
        }
        else
        {
            spawnAreaDisplay.SetActive(false);
        }
    }

    private void LoadObstacle(List<ObstacleListData> obstacleDataList)
    {
        ObstacleObjects obstacleObjectsObjectArray;
        if (TestPlay.IsTest)
        {
            // Test play uses the chapter value directly as the index, while stage data subtracts
            // one from its chapter id.
            obstacleObjectsObjectArray = obstacleObjects[TestPlay.Chapter];
        }
        else
        {
            obstacleObjectsObjectArray = obstacleObjects[stageData.chapterId - 1];
        }

        for (int i = 0; i < obstacleDataList.Count; i++)
        {
            int key = obstacleDataList[i].obstacleKey;
            // obstacleKey indexes the chapter's prefab array, and each row places one instance at
            // its posX, posY.
            GameObject obstaclePrefab = obstacleObjectsObjectArray.obstacles[key];
            Vector2 pos = new Vector2(obstacleDataList[i].posX, obstacleDataList[i].posY);
            Instantiate(obstaclePrefab, pos, Quaternion.identity);
        }

        // The ground nav map is regenerated so the new obstacles affect pathing.
        groundMap.GenerateMap();
    }

    // 특정 위치 지나았는 지 확인할 수 있는 메서드
    public static bool GetCoreReturnPos(Team team, float xPos)
    {
        // Reads the static field directly, so it needs the instance set in Awake. Ally units count
        // as past the line when x is beyond allyCoreReturnPos, enemy units when x is below
        // enemyCoreReturnPos.
        if (team == Team.Ally)
        {
            return instance.allyCoreReturnPos < xPos ? true : false;
        }
        else
        {
            return instance.enemyCoreReturnPos > xPos ? true : false;
        }
    }
}
