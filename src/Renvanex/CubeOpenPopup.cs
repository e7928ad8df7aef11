/*
 * Shows a popup that deals cards face down, reveals them one by one, and lets the player open them
 * singly or all at once before closing. SettingPopup resets the counters, grows the reusable card
 * list to fit the draw, sizes the grid and starts ShowCard, which enables the open-all button once
 * every card has its data. Each card reports its finished opening through CheckOpenCardCnt, and
 * when the count reaches the draw size the open-all button gives way to the close button. Card
 * effects are pooled in stacks keyed by name: GetCardEffect pops or loads one and tracks it as
 * active, and the close button pushes every active effect back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System;

namespace Renvanex
{

    public class CubeOpenPopup : MonoBehaviour
    {
        public UIPanel uiPanel;                  // Panel 컴포넌트
        public Transform titleTransform;
        public UIWidget uIWidget;
        public GameObject cardPrefab;
        public UIGrid cardGrid;

        public UILabel allconfirmLabel;
        public UIButton allconfirmButton;
        public UIButton closeButton;

        /// <summary>
        /// Only grows: cards made for an earlier, larger draw stay as children of the grid and are
        /// reused.
        /// </summary>
        private List<CubeOpneCard> cubeOpenCardList = new List<CubeOpneCard>();
        /// <summary>
        /// The close handler finds a stack by each effect object's name, so a returned object's
        /// name must equal one of these keys or the lookup throws.
        /// </summary>
        private Dictionary<string, Stack<GameObject>> cardEffectDictionary = new Dictionary<string, Stack<GameObject>>();
        private List<GameObject> activeCardEffectList = new List<GameObject>();

        /// <summary>
        /// Number of cards whose open animation has finished, reported through CheckOpenCardCnt and
        /// reset only by SettingPopup.
        /// </summary>
        private int nowOpenCardCnt;
        private int maxOpenCardCnt;
        /// <summary>
        /// Handle of the running open-all coroutine, kept so OpenCardRutineCheck can stop and
        /// restart it; null until open-all is first pressed.
        /// </summary>
        private IEnumerator opCardRoutine = null;

        private static CubeOpenPopup instance;
        /// <summary>
        /// Finds the scene's popup lazily and caches it; when none exists it logs and returns null.
        /// </summary>
        public static CubeOpenPopup Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(CubeOpenPopup)) as CubeOpenPopup;

                    if (!instance)
                    {
                        Debug.Log("CubeOpenPopup 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        private void Awake()
        {
            cardEffectDictionary.Add("rareCardEffect", new Stack<GameObject>());
            cardEffectDictionary.Add("epicCardEffect", new Stack<GameObject>());
            cardEffectDictionary.Add("legendaryCardEffect", new Stack<GameObject>());

            // NGUI anchor to the top menu's parent: full width, bottom edge on its bottom, top
            // edge 130 pixels above that, giving a fixed-height bar along the bottom.
            bottomBarSprite.SetAnchor(TopMenuManager.Instance.transform.parent.gameObject, 0f, 0, 0f, 0, 1f, 0, 0f, 130);

            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // Walks backwards because items are removed during the loop; each effect is hidden
                // and pushed onto its stack so the next draw reuses it.
                for (int index = activeCardEffectList.Count - 1; index >= 0; index--)
                {
                    activeCardEffectList[index].SetActive(false);
                    cardEffectDictionary[activeCardEffectList[index].name].Push(activeCardEffectList[index]);
                    activeCardEffectList.RemoveAt(index);
                }

                PopupManager.Instance.ClosePopup();
            }));

            allconfirmButton.onClick.Add(new EventDelegate(OpenAllButton));
        }

        /// <summary>
        /// Puts this panel above every open popup and drops the top menu panel to 9 so it draws
        /// beneath; OnDisable puts it back to 11.
        /// </summary>
        private void OnEnable()
        {
            // Panel의 Depth 설정
            uiPanel.depth = PopupManager.Instance.GetTopPanelDepth();

            TopMenuManager.Instance.topUiPanel.depth = 9;
        }

        private void OnDisable()
        {
            // Panel의 Depth 설정
            TopMenuManager.Instance.topUiPanel.depth = 11;
        }

        public void SettingPopup(List<CardData> cardList, List<UserCardData> newCardList)
        {
            // Open-all is shown but disabled until ShowCard finishes, and close stays hidden until
            // all cards are open.
            allconfirmButton.gameObject.SetActive(true);
            DisableButton();
            closeButton.gameObject.SetActive(false);

            nowOpenCardCnt = 0;
            maxOpenCardCnt = cardList.Count;

            // Creates only the missing cards: a previous draw of 5 followed by one of 8 adds 3 new
            // instances.
            for (int index = 0; index < cardList.Count; index++)
            {
                if (index >= cubeOpenCardList.Count)
                {
                    cubeOpenCardList.Add(NGUITools.AddChild(cardGrid.gameObject, cardPrefab).GetComponent<CubeOpneCard>());
                }
            }

            // Row layout from the pooled card count: 4 gives one row of 4; 7 is rounded up to 8
            // for 4 per line, so two rows; 21 gives 7 per line with the title lowered to 180.
            int cardCnt = cubeOpenCardList.Count;
            if (cardCnt <= 5)
            {
                titleTransform.localPosition = new Vector3(0f, 280f, 0f);
                cardGrid.maxPerLine = cardCnt;
            }
            else if (cardCnt <= 20)
            {
                titleTransform.localPosition = new Vector3(0f, 280f, 0f);
                cardCnt = cardCnt % 2 == 0 ? cardCnt : (cardCnt + 1);
                cardGrid.maxPerLine = cardCnt / 2;
            }
            else
            {
                titleTransform.localPosition = new Vector3(0f, 180f, 0f);
                cardGrid.maxPerLine = cardCnt / 3;
            }

            StartCoroutine(ShowCard(cardList.Count, cardList));
        }

        /// <summary>
        /// Hides every pooled card, activates the draw's cards with their backs so the grid can be
        /// positioned, hides them again, then shows each one and 0.1 s later gives it its data.
        /// </summary>
        IEnumerator ShowCard(int cardCnt, List<CardData> cardList)
        {
            for (int index = 0; index < cubeOpenCardList.Count; index++)
            {
                cubeOpenCardList[index].gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(0.2f);

            maxOpenCardCnt = cardList.Count;
            for (int index = 0; index < maxOpenCardCnt; index++)
            {
                if (cardCnt < index)
                    break;

                cubeOpenCardList[index].gameObject.SetActive(true);
                cubeOpenCardList[index].BeforeSetting(cardList[index].cardRankType);
            }

            // Runs while the draw's cards are active with their backs set.
            cardGrid.Reposition();

            for (int index = 0; index < maxOpenCardCnt; index++)
            {
                if (cardCnt < index)
                    break;

                cubeOpenCardList[index].gameObject.SetActive(false);
            }

            for (int index = 0; index < maxOpenCardCnt; index++)
            {
                if (cardCnt < index)
                    break;

                cubeOpenCardList[index].gameObject.SetActive(true);

                // The card becomes active first and receives its data and effect 0.1 s later, so
                // cards appear one after another.
                yield return new WaitForSeconds(0.1f);

                cubeOpenCardList[index].Setting(cardList[index]);
            }

            // Open-all is enabled only here, after every card has its data, so OpenCardRoutine
            // never opens a card without data.
            EnableButton();
        }

        /// <summary>
        /// Disables open-all and every card's button so no single taps run during the sequence,
        /// then starts OpenCardRoutine and keeps its handle.
        /// </summary>
        private void OpenAllButton()
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            DisableButton();
            for (int index = 0; index < cubeOpenCardList.Count; index++)
            {
                cubeOpenCardList[index].button.enabled = false;
            }
            opCardRoutine = OpenCardRoutine();
            StartCoroutine(opCardRoutine);
        }

        private void CheckeNewCard(string cardId)
        {
        }

        /// <summary>
        /// Restarts the open-all sequence from the first card only if it has been started before;
        /// otherwise it does nothing.
        /// </summary>
        private void OpenCardRutineCheck()
        {
            if (opCardRoutine != null)
            {
                StopCoroutine(opCardRoutine);
                opCardRoutine = OpenCardRoutine();
                StartCoroutine(opCardRoutine);
            }
        }

        /// <summary>
        /// A card whose name label is hidden counts as unopened, because a card's OnEnable hides it
        /// and its open animation shows it. Example: 3 unopened cards open 0.2 s apart, then after
        /// a further 0.5 s card buttons return and close appears.
        /// </summary>
        IEnumerator OpenCardRoutine()
        {
            for (int index = 0; index < maxOpenCardCnt; index++)
            {
                if (!cubeOpenCardList[index].cardName.gameObject.activeSelf)
                {
                    cubeOpenCardList[index].CardOpen();
                    CheckeNewCard(cubeOpenCardList[index].cardData.id);
                    yield return new WaitForSeconds(0.2f);
                }
            }

            yield return new WaitForSeconds(0.5f);
            for (int index = 0; index < cubeOpenCardList.Count; index++)
            {
                cubeOpenCardList[index].button.enabled = true;
            }

            // The buttons are switched here too, not only in CheckOpenCardCnt, so close appears at
            // the end of the sequence.
            allconfirmButton.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(true);
            Debug.Log("닫기 버튼을 누르면 배경 Off");
        }

        /// <summary>
        /// Called by each card when its open animation ends; once the count reaches the draw size,
        /// for example 5 of 5, open-all is hidden and close shown.
        /// </summary>
        public void CheckOpenCardCnt(string cardId)
        {
            nowOpenCardCnt++;
            CheckeNewCard(cardId);
            if (nowOpenCardCnt >= maxOpenCardCnt)
            {
                allconfirmButton.gameObject.SetActive(false);
                closeButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Disabled look: the off sprite and a dark outline on the label; EnableButton restores the
        /// normal sprite and outline.
        /// </summary>
        private void DisableButton()
        {
            allconfirmButton.enabled = false;
            allconfirmButton.normalSprite = "completion_off";
            allconfirmLabel.effectColor = CommonUtility.HexToColor("454545FF");
        }

        private void EnableButton()
        {
            allconfirmButton.enabled = true;
            allconfirmButton.normalSprite = "button";
            allconfirmLabel.effectColor = CommonUtility.HexToColor("19488CFF");
        }

        /// <summary>
        /// Pops a pooled effect or loads one from Resources under UI/CardEffect, such as
        /// UI/CardEffect/rareCardEffect, as a child of the popup. kindEffect must be a registered
        /// key, or the dictionary indexer throws.
        /// </summary>
        public GameObject GetCardEffect(string kindEffect)
        {
            GameObject returnObj;

            if (cardEffectDictionary[kindEffect].Count > 0)
            {
                returnObj = cardEffectDictionary[kindEffect].Pop();
            }
            else
            {
                returnObj = NGUITools.AddChild(gameObject, Resources.Load<GameObject>(new StringBuilder("UI/CardEffect/").Append(kindEffect).ToString()));
            }

            // Binds the effect's particles to uIWidget, then returns it inactive and recorded as
            // active so the close button can pool it again.
            returnObj.GetComponent<NGUIEffect>().SetParticle(uIWidget);
            returnObj.SetActive(false);
            activeCardEffectList.Add(returnObj);

            return returnObj;
        }
        /// <summary>
        /// Bottom bar anchored in Awake.
        /// </summary>
        public UISprite bottomBarSprite;
    }
}
