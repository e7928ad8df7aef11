namespace Renvanex
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// Serializable so the label references can be assigned in the inspector as a nested group.
    /// </summary>
    [Serializable]
    public class GameUserDataUI
    {
        /// <summary>
        /// 유저 이름 라벨
        /// </summary>
        public UILabel userNameLabel;

        /// <summary>
        /// 유저 클랜 라벨
        /// </summary>
        public UILabel userClanNameLabel;

        /// <summary>
        /// 레이팅 포인트 라벨
        /// </summary>
        public UILabel rankPointLabel;
    }

    /// <summary>
    /// Versus screen shown while the battle scene loads in the background.
    /// </summary>
    public class MatchingPopup : MonoBehaviour
    {
        /// <summary>
        /// 카드 아틀라스
        /// </summary>
        public UIAtlas cardAtlas;

        /// <summary>
        /// 빈 카드 아틀라스
        /// </summary>
        public UIAtlas emptyCardAtlas;

        /// <summary>
        /// 좌측 테이블 
        /// </summary>
        public UIWidget leftWidget;

        /// <summary>
        /// 플레이어 UI 데이터
        /// </summary>
        public GameUserDataUI playerInfoUI;

        /// <summary>
        /// 카드 그리드 리스트
        /// </summary>
        public UIGrid playerCardGrid;

        /// <summary>
        /// 플레이어 카드 UI
        /// </summary>
        public UISprite[] playerCardUIs;

        /// <summary>
        /// 우측 테이블
        /// </summary>
        public UIWidget rightWidget;

        /// <summary>
        /// 적 UI 데이터
        /// </summary>
        public GameUserDataUI enemyInfoUI;

        /// <summary>
        /// 적 카드 그리드
        /// </summary>
        public UIGrid enemyCardGrid;

        /// <summary>
        /// 적 카드 UI
        /// </summary>
        public UISprite[] enemyCardUIs;

        private void Awake()
        {
            // Splits the root in half: the left widget covers 0 to 0.5 of the width and the right
            // 0.5 to 1, both full height.
            this.leftWidget.SetAnchor(TopMenuManager.Instance.transform.parent.gameObject, 0f, 0, 0f, 0, 0.5f, 0, 1f, 0);
            this.rightWidget.SetAnchor(TopMenuManager.Instance.transform.parent.gameObject, 0.5f, 0, 0f, 0, 1f, 0, 1f, 0);
        }

        /// <summary>
        /// This function is called when the object becomes enabled and active.
        /// </summary>
        private void OnEnable()
        {
            // Lowered while shown and restored to 11 on disable, as in the loading popup.
            TopMenuManager.Instance.topUiPanel.depth = 9;
            // Loading starts as soon as the popup is enabled, independent of whether SetUI has
            // been called.
            this.StartCoroutine(this.SceneChange());
        }

        /// <summary>
        /// This function is called when the behaviour becomes disabled or inactive.
        /// </summary>
        private void OnDisable()
        {
            TopMenuManager.Instance.topUiPanel.depth = 11;
        }

        public void SetUI(UserData enemyData, CardDeckData enemyCard)
        {
            // 플레이어 정보
            this.playerInfoUI.userNameLabel.text = GameData.userDataInfo.userData.name;

            // A blank or whitespace clan name shows the localised no-clan text.
            this.playerInfoUI.userClanNameLabel.text = string.IsNullOrWhiteSpace(GameData.userDataInfo.userData.clanName) ?
                NGUILocalization.GetValue("noClan") : GameData.userDataInfo.userData.clanName;

            this.playerInfoUI.rankPointLabel.text = GameData.userDataInfo.userData.rankingPoint.ToString();

            // 현재 플레이어 덱
            CardDeckData playerCard = GameData.userDataInfo.cardDecks[GameData.userDataInfo.userData.selectCardDeck];
            // Always fills every slot; slots past the deck's length or with a blank card name show
            // the empty box sprite.
            for (int i = 0; i < this.playerCardUIs.Length; i++)
            {
                // 선택한 카드가 있다면
                if (playerCard.cards.Length > i && !string.IsNullOrWhiteSpace(playerCard.cards[i]))
                {
                    this.playerCardUIs[i].atlas = this.cardAtlas;
                    this.playerCardUIs[i].spriteName = playerCard.cards[i];
                }
                // 없다면 빈상자 표시
                else
                {
                    this.playerCardUIs[i].atlas = this.emptyCardAtlas;
                    this.playerCardUIs[i].spriteName = "box";
                }
            }

            // 적 정보
            this.enemyInfoUI.userNameLabel.text = enemyData.name;

            this.enemyInfoUI.userClanNameLabel.text = string.IsNullOrWhiteSpace(enemyData.clanName) ?
                NGUILocalization.GetValue("noClan") : enemyData.clanName;

            this.enemyInfoUI.rankPointLabel.text = enemyData.rankingPoint.ToString();

            // 적 덱
            for (int i = 0; i < this.enemyCardUIs.Length; i++)
            {
                // 선택한 카드가 있다면
                if (enemyCard.cards.Length > i && !string.IsNullOrWhiteSpace((enemyCard.cards[i])))
                {
                    this.enemyCardUIs[i].atlas = this.cardAtlas;
                    this.enemyCardUIs[i].spriteName = enemyCard.cards[i];
                }
                // 없다면 빈상자 표시
                else
                {
                    this.enemyCardUIs[i].atlas = this.emptyCardAtlas;
                    this.enemyCardUIs[i].spriteName = "box";
                }
            }
        }

        /// <summary>
        /// 씬 전환
        /// </summary>
        /// <returns>코루틴 반환값</returns>
        private IEnumerator SceneChange()
        {
            // Loads in single mode, so the lobby scene is replaced when loading completes.
            AsyncOperation op = SceneManager.LoadSceneAsync("BattleScene");
            while (!op.isDone)
            {
                yield return null;
            }

            // 씬 전환 후 팝업 닫기
            PopupManager.Instance.ClosePopup();
        }
    }
}
