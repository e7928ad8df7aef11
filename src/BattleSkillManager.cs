/*
 * Drives the targeting preview for a player card skill. StartSkillDisplay takes the skill object
 * from the pool and sizes an elliptical range marker from its collider. UpdateSkillDisplay moves
 * the marker and arms the cast, and EndSkillDisplay either fires the skill at the marker or hides
 * it. StopSkillDisplay cancels outright. The cached cardSkill and skillLevel are shared state, so
 * StartSkillDisplay must come before the others.
 */
using UnityEngine;

public class BattleSkillManager : MonoBehaviour
{    
    private static BattleSkillManager instance;
    /// <summary>
    /// Looks up the scene instance when Awake has not set it yet; logs and returns null if none
    /// exists.
    /// </summary>
    public static BattleSkillManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(BattleSkillManager)) as BattleSkillManager;
                if (instance== null)
                {
                    Debug.Log("BattleSkillManager 찾을 수 없음");
                }
            }

            return instance;
        }
    }

    public GameObject skillRangeDisplay;
    public Transform skillRangeTr;

    private CardSkill cardSkill;
    float rangeX;
    float rangeY;
    int skillLevel;
    public bool canCardSkill;
    public bool onSkillDisplay;

    private void Awake()
    {
        instance = this;
    }

	public void StartSkillDisplay(string skillName)
	{
        GameObject gameObject = PoolManager.SpawnObject(skillName, skillRangeTr.localPosition, Quaternion.identity);
        cardSkill = ComponentPool.Instance.TryGetComponent<CardSkill>(gameObject);
        skillLevel = BattleUIMaster.GetUnitLevel(skillName);
        SetSkillRange(cardSkill.detectCollider.RadiusX);
        skillRangeDisplay.SetActive(true);
        onSkillDisplay = true;
    }
    public void UpdateSkillDisplay(Vector2 pos)
	{
        skillRangeTr.localPosition = pos;
        onSkillDisplay = true;
        // Only a move arms the cast, so a press released without any UpdateSkillDisplay call is
        // cancelled in EndSkillDisplay.
        canCardSkill = true;
	}
    /// <summary>
    /// Returns true when the skill was cast and false when it was hidden instead.
    /// </summary>
    public bool EndSkillDisplay()
	{
        skillRangeDisplay.SetActive(false);
        onSkillDisplay = false;
        if(canCardSkill)
		{
            canCardSkill = false;
            // The skill is placed at the marker's world position before Use, so it acts where the
            // player aimed.
            cardSkill.transform.position = skillRangeTr.position;
            ActionSkill();
            return true;
		}
        else
        {
            if (cardSkill != null)
            {
                cardSkill.gameObject.SetActive(false);
            }
            return false;
        }
	}
    public void StopSkillDisplay()
	{
		skillRangeDisplay.SetActive(false);
        onSkillDisplay = false;
        canCardSkill = false;
        cardSkill.gameObject.SetActive(false);
    }
    public void ActionSkill()
	{
        cardSkill.Use(Team.Ally, skillLevel, false);
	}

	#region private functions

	/// <summary>
	/// The marker is an ellipse flattened to 30 percent height: radius 4 gives a scale of 8 by 2.4.
	/// </summary>
	void SetSkillRange(float radius)
	{
        rangeX = radius * 2;
        rangeY = rangeX * 0.3f;
        skillRangeTr.localScale = new Vector2(rangeX, rangeY);
	}
	#endregion

}
