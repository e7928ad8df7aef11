/*
 * Win screen. It shows one star per earned star, then on request labels each star with the next
 * met condition. It can animate a result bar sliding in and count experience percentage,
 * experience and gold up from zero with iTween. Label updates arrive by name through the iTween
 * onupdate callbacks.
 */
using System.Collections;
using UnityEngine;

public class BattleWinUI : MonoBehaviour
{
	public GameObject winBackground;

	public GameObject leftStar;

	public GameObject cneterStar;

	public GameObject rightStar;

	public GameObject oneStar;

	public GameObject twoStar;

	public GameObject threeStar;

	public GameObject levelUpEffect;

	public GameObject cubeResult;

	public UILabel expRatioLabel;

	public UILabel expValueLabel;

	public UILabel goldValueLabel;

	public UILabel levelLabel;

	public UILabel oneStarLabel;

	public UILabel twoStarLabel;

	public UILabel threeStarLabel;

	public UIProgressBar expProgressBar;

	public UIWidget resultScreenWidget;

	public UIWidget resultBarWidget;

	public UIWidget levelUpBarWidget;

	public TweenPosition barTweenPosition;

	public int starCount;

	private void Start()
	{
		SetWinUI();
	}

	public void SetWinUI()
	{
		starCount = BattleSceneManager.StarCount;
		winBackground.SetActive(value: true);
		leftStar.SetActive(value: false);
		cneterStar.SetActive(value: false);
		rightStar.SetActive(value: false);
		oneStar.SetActive(value: false);
		twoStar.SetActive(value: false);
		threeStar.SetActive(value: false);
		oneStarLabel.gameObject.SetActive(value: false);
		twoStarLabel.gameObject.SetActive(value: false);
		threeStarLabel.gameObject.SetActive(value: false);
		// Stars fill left to right; a count of 2 shows the left and center stars only.
		if (starCount > 0)
		{
			leftStar.SetActive(value: true);
		}
		if (starCount > 1)
		{
			cneterStar.SetActive(value: true);
		}
		if (starCount > 2)
		{
			rightStar.SetActive(value: true);
		}
		if (string.IsNullOrEmpty(Renvanex.GameData.getCubeId))
		{
			cubeResult.SetActive(value: false);
		}
		else
		{
			cubeResult.SetActive(value: true);
		}
	}

	public void ResultWinBarStart()
	{
		resultBarWidget.gameObject.SetActive(value: true);
		int width = resultScreenWidget.width;
		resultBarWidget.width = width;
		levelUpBarWidget.width = width;
		// The bar starts one full screen width to the left and slides in to x 0 at a fixed height.
		barTweenPosition.from = new Vector3(-width, -155f, 0f);
		barTweenPosition.to = new Vector3(0f, -155f, 0f);
		barTweenPosition.PlayForward();
	}

	public void StarLabelOn(int starNumber)
	{
		// Star numbers above the earned count are ignored.
		if (starCount < starNumber)
		{
			return;
		}
		string text = string.Empty;
		// The first still-checked condition is consumed by clearing its flag, so calls for stars
		// 1, 2 and 3 take successive met conditions; if none remain, the label is empty.
		for (int i = 0; i < BattleSceneManager.StarCheckDatas.Length; i++)
		{
			if (BattleSceneManager.StarCheckDatas[i].check)
			{
				text = BattleSceneManager.StarCheckDatas[i].conditionDesc;
				BattleSceneManager.StarCheckDatas[i].check = false;
				break;
			}
		}
		switch (starNumber)
		{
		case 1:
			oneStar.SetActive(value: true);
			oneStarLabel.text = text;
			oneStarLabel.gameObject.SetActive(value: true);
			break;
		case 2:
			twoStar.SetActive(value: true);
			twoStarLabel.text = text;
			twoStarLabel.gameObject.SetActive(value: true);
			break;
		case 3:
			threeStar.SetActive(value: true);
			threeStarLabel.text = text;
			threeStarLabel.gameObject.SetActive(value: true);
			break;
		}
	}

	private void ValueToResult()
	{
		int resultExp = Renvanex.GameData.resultExp;
		int currentLevel = BattleSceneManager.CurrentLevel;
		// Level info is indexed by current level minus one.
		float experience = Renvanex.GameData.userLevelInfoList[currentLevel - 1].experience;
		float totalExp = BattleSceneManager.CurrentExp + resultExp;
		// Percentage of the current level's requirement, truncated; 40 current plus 30 gained
		// against 100 required gives 70.
		int newValue = (int)(totalExp / experience * 100f);
		levelLabel.text = currentLevel.ToString();
		Hashtable hashtable = new Hashtable();
		hashtable.Add("from", 0);
		hashtable.Add("to", newValue);
		hashtable.Add("time", 2f);
		hashtable.Add("onupdate", "UpdateFromExpRatio");
		iTween.ValueTo(base.gameObject, hashtable);
		hashtable.Clear();
		hashtable.Add("from", 0);
		hashtable.Add("to", resultExp);
		hashtable.Add("time", 2f);
		hashtable.Add("onupdate", "UpdateFromExp");
		iTween.ValueTo(base.gameObject, hashtable);
		int resultGold = Renvanex.GameData.resultGold;
		hashtable.Clear();
		hashtable.Add("from", 0);
		hashtable.Add("to", resultGold);
		hashtable.Add("time", 2f);
		hashtable.Add("onupdate", "UpdateFromCoin");
		iTween.ValueTo(base.gameObject, hashtable);
	}

	private void UpdateFromExpRatio(int newValue)
	{
		expProgressBar.value = newValue * 0.01f;
		expRatioLabel.text = newValue + "%";
		// At 100 or more, the label switches to a level-up message and shows the level already
		// stored in user data.
		if (newValue >= 100)
		{
			levelUpEffect.SetActive(value: true);
			expRatioLabel.text = "LEVEL UP!";
			int level = Renvanex.GameData.userDataInfo.userData.level;
			levelLabel.text = level.ToString();
		}
	}

	private void UpdateFromExp(int newValue)
	{
		expValueLabel.text = newValue.ToString();
	}

	private void UpdateFromCoin(int newValue)
	{
		goldValueLabel.text = newValue.ToString();
	}
}
