/*
 * Keeps one persistent top bar that shows energy, coin and gem counts from GameData and sends shop
 * clicks to the Shop scene. InitUI fills the labels, wires the shop buttons and fills a pool of
 * twenty flying icons. GetResource sends icons out of that pool, and EffectReset takes each one
 * back and starts that counter's count-up. Each count-up reads the shown number and climbs toward
 * the GameData value, with one per resource at a time. The Use methods only deduct from GameData.
 * Warning labels are pooled and returned after three seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Renvanex
{
    public class TopMenuManager : MonoBehaviour
    {
        static TopMenuManager instance;
        public static TopMenuManager Instance
        {
            get
            {
                // Unity's overloaded null test treats a destroyed bar as missing, so a new one is
                // built from the prefab.
                if (!instance)
                {
                    // The prefab must carry a TopMenuManager under its root. If none is found, a
                    // message is logged and null is returned, and the next access instantiates
                    // another copy.
                    var obj = Instantiate(Resources.Load("UI/UI Root_Top") as GameObject);
                    // The whole root survives scene loads, so the listeners and pooled objects
                    // made on it persist.
                    DontDestroyOnLoad(obj);
                    instance = obj.GetComponentInChildren<TopMenuManager>();

                    if (!instance)
                    {
                        Debug.Log("TopMenuManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

		// UI
		public UILabel maxEnergyLabel;
		public Transform energyIconTransform;
		public Animator energyAnimator;
		public ParticleSystem energyParticle;
		public UILabel energyLabel;

		public UILabel maxCoinLabel;
		public Transform coinIconTransform;
		public Animator coinAnimator;
		public ParticleSystem coinParticle;
		public UILabel coinLabel;

		public Transform gemIconTransform;
		public Animator gemAnimator;
		public ParticleSystem gemParticle;
		public UILabel gemLabel;


		/// <summary>
		/// Button i opens the shop and passes i to ShopTab, so the array order decides which tab
		/// each button selects.
		/// </summary>
		public UIButton[] shopButtons;

		/// <summary>
		/// This pool stays empty until InitUI fills it, so GetResource sends nothing before then.
		/// </summary>
		Queue<ResourceMove> resourceList = new Queue<ResourceMove>();
		public Queue<StateLabel> warningLabeQueue = new Queue<StateLabel>();

		/// <summary>
		/// Each field holds its resource's running count-up and is null when none runs; GetCoin,
		/// GetEnergy and GetGem check it to avoid starting a second one.
		/// </summary>
		IEnumerator coinEnumerator;
		IEnumerator energyEnumerator;
		IEnumerator gemEnumerator;

		public GameObject resourcesEventPrefab;
		public GameObject warningLabelPrefab;

		public UIPanel topUiPanel;


		public void SetActiveUI(bool nowActive = true)
		{
			gameObject.SetActive(nowActive);
		}

		void OnDisable()
		{
			// Deactivating stops running count-ups, so their slots are freed here.
			coinEnumerator = null;
			energyEnumerator = null;
			gemEnumerator = null;
		}

		// 초기 설정
		public void InitUI()
		{
			// Labels use the "n0" format, so 12345 shows as 12,345 under an English culture; the
			// count-ups later parse this text back.
			UserResourceData userResourceData = GameData.userDataInfo.userResourceData;
			energyLabel.text = userResourceData.energy.ToString("n0");
			coinLabel.text = userResourceData.coin.ToString("n0");
			gemLabel.text = userResourceData.gem.ToString("n0");

			// The bar outlives each Lobby, so its listeners and icons are made on the first call only.
			if (shopButtons.Length > 0 && shopButtons[0].onClick.Count > 0) return;
			for(int i = 0; i<shopButtons.Length; i++)
			{
				// Each listener needs its own copy, because capturing i would give every listener
				// the final loop value, which equals the button count.
				int index = i;
				shopButtons[i].onClick.Add(new EventDelegate(delegate {
                    if (!GameData.isCheckWebMessage)
                    {
                        if (SoundManager.Instance != null)
                            SoundManager.Instance.EffectSoundPlay("Button");

                        // The scene load is skipped when Shop is already active, but the tab is
                        // still switched.
                        if (!"Shop".Equals(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name))
                        {
                            SceneLoadManager.Instance.ChangeScene("Shop", SceneLoadManager.SCENE_TYPE.NORMAL);
                        }

                        // All shop buttons stay disabled until ShopTab finds the shop, which
                        // blocks repeat clicks while the scene loads.
                        for (int j = 0; j < shopButtons.Length; j++)
                        {
                            shopButtons[j].enabled = false;
                        }

                        StartCoroutine(ShopTab(index));
                    }
				}));
			}

			// Twenty icons are made, so at most twenty can fly at once.
			for(int i=0; i<20; i++)
			{
				GameObject tempObj = Instantiate(resourcesEventPrefab);
				// SetParent keeps world scale by default, so the local scale is reset to 1
				// afterwards.
				tempObj.transform.SetParent(TopMenuManager.Instance.transform);
				tempObj.transform.localScale = new Vector3(1f, 1f, 1f);
				tempObj.SetActive(false);
				resourceList.Enqueue(tempObj.GetComponent<ResourceMove>());
			}
		}

		/// <summary>
		/// Follows the same path as a shop button listener, fixed to tab index 0; GoShopCoin and
		/// GoShopGem use 1 and 2.
		/// </summary>
		public void GoShopEnergy()
		{
            if (!GameData.isCheckWebMessage)
            {
                if (SoundManager.Instance != null)
                    SoundManager.Instance.EffectSoundPlay("Button");

                if (!"Shop".Equals(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name))
                {
                    SceneLoadManager.Instance.ChangeScene("Shop", SceneLoadManager.SCENE_TYPE.NORMAL);
                }

                for (int i = 0; i < shopButtons.Length; i++)
                {
                    shopButtons[i].enabled = false;
                }



                StartCoroutine(ShopTab(0));
            }

		}

		public void GoShopCoin()
		{
            if (!GameData.isCheckWebMessage)
            {
                if (SoundManager.Instance != null)
                    SoundManager.Instance.EffectSoundPlay("Button");

                if (!"Shop".Equals(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name))
                {
                    SceneLoadManager.Instance.ChangeScene("Shop", SceneLoadManager.SCENE_TYPE.NORMAL);
                }

                for (int i = 0; i < shopButtons.Length; i++)
                {
                    shopButtons[i].enabled = false;
                }
                StartCoroutine(ShopTab(1));
            }
		}

		public void GoShopGem()
		{
            if (!GameData.isCheckWebMessage)
            {
                if (SoundManager.Instance != null)
                    SoundManager.Instance.EffectSoundPlay("Button");

                if (!"Shop".Equals(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name))
                {
                    SceneLoadManager.Instance.ChangeScene("Shop", SceneLoadManager.SCENE_TYPE.NORMAL);
                }

                for (int i = 0; i < shopButtons.Length; i++)
                {
                    shopButtons[i].enabled = false;
                }

                StartCoroutine(ShopTab(2));
            }
		}

		/// <summary>
		/// Closes popups first, then checks at each frame end until ShopManager.Instance exists. If
		/// it never appears, the shop buttons stay disabled.
		/// </summary>
		IEnumerator ShopTab(int index)
		{
			PopupManager.Instance.CloseAllPopup ();

			do {
				yield return new WaitForEndOfFrame();
			} while (!ShopManager.Instance);

			for (int i = 0; i < shopButtons.Length; i++)
			{
				shopButtons[i].enabled = true;
			}

			// Maps the tab index to a toggle: 0 to toggle 3, 1 to toggle 2 and 2 to toggle 0. Any
			// other index selects nothing.
			switch(index)
			{
			case 0:   
				ShopManager.Instance.uIToggles[3].Set(true, true);
				break;
			case 1:
				ShopManager.Instance.uIToggles[2].Set(true, true);
				break;
			case 2:
				ShopManager.Instance.uIToggles[0].Set(true, true);
				break;
			}
		}

		// 저장소 최대량 Set
		public void SetMaxResource()
		{
			// Scans every room entry. For an energyStorage or coinStorage room, the first upgrade
			// value becomes that storage maximum, and later matches overwrite earlier ones. With
			// no match, the old maximum and label stay.
			for (int i = 0; i < GameData.gameRoomDataInfoList.Count; i++)
			{
				if ("energyStorage".Equals(GameData.gameRoomDataInfoList[i].roomDataInfo.id))
				{
					GameData.energyStorageMax = GameData.gameRoomDataInfoList[i].roomUpgradeCostData.valuse[0];
					maxEnergyLabel.text = GameData.energyStorageMax.ToString("n0");
				}
				else if ("coinStorage".Equals(GameData.gameRoomDataInfoList[i].roomDataInfo.id))
				{
					GameData.coinStorageMax = GameData.gameRoomDataInfoList[i].roomUpgradeCostData.valuse[0];
					maxCoinLabel.text = GameData.coinStorageMax.ToString("n0");
				}
			}
		}

		// 자원 획득 연출
		public void GetResource(Vector2 startPos, string resourcesName, int cnt)
		{
			// An unknown name leaves the target at the origin, and only COIN and ENERGY play a
			// sound.
			Vector2 endPos = new Vector2();
			switch (resourcesName)
			{
			case "COIN":
				if (SoundManager.Instance != null)
					SoundManager.Instance.EffectSoundPlay("coin");

				endPos = coinIconTransform.position;

				break;
			case "ENERGY":
				if (SoundManager.Instance != null)
					SoundManager.Instance.EffectSoundPlay("energy");

				endPos = energyIconTransform.position;

				break;
			case "GEM":
				endPos = gemIconTransform.position;

				break;
			}

			// 오브젝트 활성화
			if (cnt > resourceList.Count)
			{
				cnt = resourceList.Count;
			}
			for(int i=0; i < cnt; i++)
			{
				ResourceMove resource = resourceList.Dequeue();
				resource.gameObject.SetActive(true);
				resource.SettingUIManager(startPos, endPos, resourcesName);
			}
		}

		// 연출 종료
		public void EffectReset(ResourceMove resource, string imageName)
		{
			// Starts the matching count-up and snaps the icon animator to its Icon state. The
			// particle object is switched off and on again, so it re-enables even when it is
			// already active.
			switch (imageName)
			{
			case "COIN":
				GetCoin();
				coinAnimator.CrossFade("Icon", 0);
				coinParticle.gameObject.SetActive(false);
				coinParticle.gameObject.SetActive(true);
				break;
			case "ENERGY":
				GetEnergy();
				energyAnimator.CrossFade("Icon", 0);
				energyParticle.gameObject.SetActive(false);
				energyParticle.gameObject.SetActive(true);
				break;
			case "GEM":
				GetGem();
				gemAnimator.CrossFade("Icon", 0);
				gemParticle.gameObject.SetActive(false);
				gemParticle.gameObject.SetActive(true);
				break;
			}

			// The icon returns to the pool whatever the name, which keeps the pool size constant.
			resourceList.Enqueue(resource);
		}

		private void ButtonSound()
		{
			if (SoundManager.Instance != null)
				SoundManager.Instance.EffectSoundPlay("Button");
		}

		// 코인 자원 획득 연출
		public void GetCoin()
		{
			// A call while a coin count-up is running does nothing. The running one compares
			// against the live coin value at every step, so later gains still reach the label.
			if (coinEnumerator == null)
			{
				coinEnumerator = GetCoinResource();
				StartCoroutine(coinEnumerator);
			}
		}

		IEnumerator GetCoinResource()
		{
			// Reads the shown number back with the current culture, so the label must keep "n0"
			// text.
			int beforeCoin = int.Parse(coinLabel.text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
			// The step is a tenth of the gap, cut to an integer. Label 1,000 and coin 1,250 give a
			// step of 25, so the label shows 1,025 through 1,225 every 0.05 s and then the final
			// 1,250.
			int cnt = (GameData.userDataInfo.userResourceData.coin - beforeCoin) / 10;
			// A gap under 10 gives step 0, which is raised to 1. If coin fell, the first step
			// already lands at or above the new value, so the label snaps to it: 1,000 to 950
			// gives step -5, and 995 ≥ 950.
			cnt = cnt == 0 ? 1 : cnt;
			while (true)
			{
				beforeCoin += cnt;
				if (beforeCoin >= GameData.userDataInfo.userResourceData.coin)
				{
					coinLabel.text = GameData.userDataInfo.userResourceData.coin.ToString("n0");
					break;
				}
				coinLabel.text = beforeCoin.ToString("n0");

				yield return new WaitForSeconds(0.05f);
			}

			// Frees the slot so the next GetCoin can start a new count-up.
			coinEnumerator = null;
		}

		// 에너지 자원 획득 연출
		public void GetEnergy()
		{
			if (energyEnumerator == null)
			{
				energyEnumerator = GetEnergyResource();
				StartCoroutine(energyEnumerator);
			}
		}

		IEnumerator GetEnergyResource()
		{
			int beforeEnergy = int.Parse(energyLabel.text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
			int cnt = (GameData.userDataInfo.userResourceData.energy - beforeEnergy) / 10;
			cnt = cnt == 0 ? 1 : cnt;
			while (true)
			{
				beforeEnergy += cnt;
				if (beforeEnergy >= GameData.userDataInfo.userResourceData.energy)
				{
					energyLabel.text = GameData.userDataInfo.userResourceData.energy.ToString("n0");
					break;
				}
				energyLabel.text = beforeEnergy.ToString("n0");

				yield return new WaitForSeconds(0.05f);
			}

			energyEnumerator = null;
		}

		// 보석 자원 획득 연출
		public void GetGem()
		{
			if (gemEnumerator == null)
			{
				gemEnumerator = GetGemResource();
				StartCoroutine(gemEnumerator);
			}
		}

		IEnumerator GetGemResource()
		{
			int beforeGem = int.Parse(gemLabel.text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
			int cnt = (GameData.userDataInfo.userResourceData.gem - beforeGem) / 10;
			cnt = cnt == 0 ? 1 : cnt;
			while (true)
			{
				beforeGem += cnt;
				if (beforeGem >= GameData.userDataInfo.userResourceData.gem)
				{
					gemLabel.text = GameData.userDataInfo.userResourceData.gem.ToString("n0");
					break;
				}
				gemLabel.text = beforeGem.ToString("n0");

				yield return new WaitForSeconds(0.05f);
			}

			gemEnumerator = null;
		}

		// 소모 연출
		public void UseResource()
		{
			// Writes the values at once with no count-up; this is how deductions made by the Use
			// methods reach the labels.
			energyLabel.text = GameData.userDataInfo.userResourceData.energy.ToString("n0");
			coinLabel.text = GameData.userDataInfo.userResourceData.coin.ToString("n0");
			gemLabel.text = GameData.userDataInfo.userResourceData.gem.ToString("n0");
		}

		// 코인 소모
		public void UseCoin(int cnt)
		{
			// If coin would drop below zero, only a log line is written and nothing changes. No
			// result is returned, so callers cannot tell which branch ran. UseGem and UseEnergy
			// keep the same rule.
			if ((GameData.userDataInfo.userResourceData.coin - cnt) < 0)
			{
				Debug.Log("코인 부족");
			}
			else
			{
				Debug.Log("코인 " + cnt + " 사용");
				GameData.userDataInfo.userResourceData.coin -= cnt;
			}
		}

		// 쥬얼 소모
		public void UseGem(int cnt)
		{
			if ((GameData.userDataInfo.userResourceData.gem - cnt) < 0)
			{
				Debug.Log("보석 부족");
			}
			else
			{
				Debug.Log("보석 " + cnt + " 사용 ");
				GameData.userDataInfo.userResourceData.gem -= cnt;
			}
		}

		// 에너지 소모
		public void UseEnergy(int cnt)
		{
			if ((GameData.userDataInfo.userResourceData.energy - cnt) < 0)
			{
				Debug.Log("에너지 부족");
			}
			else
			{
				Debug.Log("에너지 " + cnt + " 사용 ");
				GameData.userDataInfo.userResourceData.energy -= cnt;
			}
		}

		public void ShowWarningLabel(string warningText, Vector3 startPos)
		{
			// With no NGUI UI camera nothing is shown, and no label is taken from the pool.
			if(UICamera.mainCamera == null)
			{
				return;
			}

			StateLabel tempLabel;
			if (warningLabeQueue.Count>0)
			{
				tempLabel = warningLabeQueue.Dequeue();
				tempLabel.gameObject.SetActive(true);
			}
			else
			{
				GameObject tempObj = NGUITools.AddChild(this.gameObject, warningLabelPrefab);
				tempLabel = tempObj.GetComponent<StateLabel>();
			}

			// Projects the world point through the main camera to the screen, then back through
			// the UI camera. z is flattened and y is raised 0.1 units so the text sits above the
			// point.
			startPos = Camera.main.WorldToScreenPoint(startPos);
			startPos = UICamera.mainCamera.ScreenToWorldPoint(startPos);
			startPos.z = 0;
			startPos.y += 0.1f;
			tempLabel.transform.position = startPos;
			tempLabel.Setting(warningText);

			// Each label is hidden and queued again after three seconds, so the pool only grows
			// when more labels are visible at once than are queued.
			StartCoroutine(ResetWarningLabel(tempLabel));
		}

		IEnumerator ResetWarningLabel(StateLabel labelObejct)
		{
			yield return new WaitForSeconds(3f);
			labelObejct.gameObject.SetActive(false);
			warningLabeQueue.Enqueue(labelObejct);
		}
    }
}
