/*
 * Runs the popup for picking the lobby's main character illustration. On each enable it rebuilds
 * the strip of owned unit cards and reads the saved name from PlayerPrefs. It then shows that
 * character as a Spine object or a flat texture under this popup, and 0.2 seconds later scrolls
 * the strip to it. Tapping a card previews it through IllustSpineMnager and centres it. The save
 * button stores the name, hands the illustration back to LobbyManager and closes the popup, while
 * cardName, illustSpine and the texture shared with LobbyManager carry the choice between these
 * steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Renvanex
{
    public class IllustManager : MonoBehaviour
    {
        public GameObject cardPanelPrefab;

        public UIScrollView uiScrollView;
        public UIGrid uiGrid;
        public UIButton saveButton;

        IllustSpine illustSpine; //보유 일러스트.
        UITexture illustTexture; //미보유 일러스트.


        List<IllustCardPanel> illustCardPanelList = new List<IllustCardPanel>();

        string cardName;

        private void Awake()
        {
            illustTexture = LobbyManager.Instance.illustTexture;

            saveButton.onClick.Add(new EventDelegate(delegate () {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // The saved name is what OnEnable reads the next time the popup opens, to restore
                // the selection.
                PlayerPrefs.SetString("SelectMainCharacter", cardName);
                illustTexture.gameObject.SetActive(false);
                illustTexture.transform.SetParent(LobbyManager.Instance.transform);

                LobbyManager.Instance.mainIllustSpineName = cardName;

                //보유유닛 
                if (illustSpine != null && cardName.Equals(illustSpine.name))
                {
                    // The Spine object is used only if it belongs to the chosen name, since
                    // illustSpine may still point at an earlier preview. It drops from the popup's
                    // render queue 4001 to 3001 and moves under LobbyManager; otherwise the flat
                    // texture is shown in the lobby.
                    illustSpine.SettingIllustSpine(3001);
                    illustSpine.transform.SetParent(LobbyManager.Instance.transform);
                    LobbyManager.Instance.illustSpine = illustSpine.GetComponent<Spine.Unity.SkeletonAnimation>();
                }
                else
                {
                    illustTexture.gameObject.SetActive(true);
                }

                //웹메세지 실행 가능 여부
                GameData.isCheckWebMessage = false;

                PopupManager.Instance.ClosePopup();
            }));
        }
        void OnEnable()
        {
            // SetCard runs on every enable, so the strip matches the current card list each time
            // the popup opens.
            SetCard();
            //팝업 열렸을 때 가운데 포지션 장착되있는 카드로 이동.
            TopMenuManager.Instance.topUiPanel.depth = 9;

            //웹메세지 실행 가능 여부
            GameData.isCheckWebMessage = true;

            // The saved name indexes characterDataDictionary directly, so it must be a key there;
            // as in TouchCard, illust[0] of 1 marks a Spine illustration and 2 marks a texture.
            cardName = PlayerPrefs.GetString("SelectMainCharacter");

            //보유 일러스트일 경우
            if (GameData.characterDataDictionary[cardName].illust[0] == 1)
            {
                illustSpine = IllustSpineMnager.Instance.GetIllustSpine(gameObject, cardName, 4001);
            }

            //미보유 일러스트일 경우, 
            if (illustTexture == null)
            {
                illustTexture = LobbyManager.Instance.illustTexture;
            }

            // The shared texture sits under this popup while it is open and is moved back under
            // LobbyManager on save.
            illustTexture.transform.SetParent(transform);

            //미보유에서 보유 이동할 때 보정.
            if (illustTexture.gameObject.activeSelf)
            {
                illustTexture.gameObject.SetActive(false);
                illustTexture.gameObject.SetActive(true);
            }

            // ActivePopup runs 0.2 seconds later through Invoke, after SetCard has already
            // repositioned the grid.
            Invoke("ActivePopup", 0.2f);
        }

        void OnDisable()
        {
            // Restores the top UI panel depth that OnEnable lowered to 9.
            TopMenuManager.Instance.topUiPanel.depth = 11;
        }

        void ActivePopup() //카드리스트에서 현재 카드 찾아 이동
        {
            for (int i = 0; i < illustCardPanelList.Count; i++)
            {
                if(illustCardPanelList[i].button.normalSprite.Equals(cardName))
                {
                    // Springs the scroll view so the matching card's x sits at the centre; e.g. a
                    // card at x 600 moves the view to -600, with y fixed at -255. If no card
                    // matches, the view stays where it is.
                    SpringPanel.Begin(uiScrollView.gameObject, new Vector3(((-1) * illustCardPanelList[i].transform.localPosition.x), -255f), 10f, 0.01f);
                    return;
                }
            }
        }

        void SetCard()
        {
            List<IllustCardPanel> illustCardPanelTempList = new List<IllustCardPanel>();
            StringBuilder logStringBuilder = new StringBuilder();
            // Logs every card id in GameData for debugging.
            foreach (GameCardDataInfo tempCardData in GameData.gameCardDataInfoList)
            {
                logStringBuilder.Append(tempCardData.cardData.id).Append(", ");
            }

            Debug.Log(logStringBuilder);
            int index = 0;
            for (int i = 0; i < GameData.gameCardDataInfoList.Count; i++)
            {
                if (GameData.gameCardDataInfoList[i].userCardData == null || GameData.gameCardDataInfoList[i].cardData.cardType != CARD_TYPE.UNIT)  //카드가 없거나 (카드 안보유 할 경우)         
                {
                    continue;
                }

                // Existing panels whose sprite name matches the card id are reused, so reopening
                // the popup does not duplicate them.
                bool isFoundCard = false;
                for (int j = 0; j < illustCardPanelList.Count; j++)
                {
                    if (illustCardPanelList[j].spriteName.Equals(GameData.gameCardDataInfoList[i].userCardData.id))
                    {
                        isFoundCard = true;
                        illustCardPanelList[j].cardIndex = index;
                        illustCardPanelTempList.Add(illustCardPanelList[j]);
                    }
                }

                if (!isFoundCard)
                {
                    // A new panel is created under the grid only for cards that have no panel yet,
                    // and its click handler captures that panel for TouchCard.
                    IllustCardPanel cardPanel = NGUITools.AddChild(uiGrid.gameObject, cardPanelPrefab).GetComponent<IllustCardPanel>();

                    cardPanel.Setting(GameData.gameCardDataInfoList[i].cardData.id, uiScrollView);
                    cardPanel.cardIndex = index;
                    cardPanel.button.onClick.Add(new EventDelegate(delegate () {
                        TouchCard(cardPanel);
                    }));

                    illustCardPanelTempList.Add(cardPanel);
                    index++;
                }


            }

            // Moving each panel to the end of the sibling list puts the grid's children in card
            // list order before Reposition, and the new list replaces the old one.
            for (int i = 0; i < illustCardPanelTempList.Count; i++)
            {
                illustCardPanelTempList[i].transform.SetAsLastSibling();
            }
            illustCardPanelList = illustCardPanelTempList;

            uiGrid.Reposition();
        }

        void TouchCard(IllustCardPanel cardPanel)
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            cardName = cardPanel.spriteName;
            Debug.Log("선택된 카드 " + cardName);

            // Code 1 shows the Spine illustration and hides the texture; code 2 shows the texture,
            // and the manager hides the current Spine. Any other code leaves the illustration
            // unchanged but still centres the card.
            switch (GameData.characterDataDictionary[cardName].illust[0])
            {
                case 1:
                    if (illustTexture.gameObject.activeSelf)
                    {
                        illustTexture.gameObject.SetActive(false);
                    }
                    illustSpine = IllustSpineMnager.Instance.GetIllustSpine(gameObject, cardName, 4001);
                    break;
                case 2:
                    if (!illustTexture.gameObject.activeSelf)
                    {
                        illustTexture.gameObject.SetActive(true);
                    }
                    IllustSpineMnager.Instance.GetIllusttexture(illustTexture, cardName);
                    break;
            }

            SpringPanel.Begin(uiScrollView.gameObject, new Vector3(((-1) * cardPanel.transform.localPosition.x), -255f), 10f, 0.01f);
        }
    }
}
