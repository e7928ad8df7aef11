// J20-J21: the deck screen of scene BattlePreparation (cards dragged into a deck's slots, saved) and a card's detail
// popup (stats, skills, upgrade).
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class DeckTests
{
    /// <summary>
    /// An instance that exists but is inactive counts as not shown, which is how closed popups are
    /// checked.
    /// </summary>
    static T Shown<T>() where T : Component
    {
        T popup = Object.FindObjectOfType<T>();
        return popup != null && popup.gameObject.activeInHierarchy ? popup : null;
    }

    static CardPanel Card(DeckManager deck, string id) { return deck.cardPanelList.First(c => c.gameCardDataInfo.cardData.id == id); }

    /// <summary>Drags a card of the list onto an object the way NGUI delivers it: press, drag start, drag, release over the target.</summary>
    static void Drag(CardPanel card, GameObject target)
    {
        // Order matters: OnPress, then OnDragStart, creates the dragged item in draggedItems. The
        // drag and release go to that item, not to the list card.
        card.SendMessage("OnPress", true);
        card.SendMessage("OnDragStart");
        GameObject dragged = UIDragDropItem.draggedItems[0].gameObject;
        // The hovered object at OnDragEnd is what decides where the card drops.
        UICamera.hoveredObject = target;
        dragged.SendMessage("OnDrag", new Vector2(0f, -300f));
        dragged.SendMessage("OnDragEnd");
        Game.Frames(2);
    }

    static string Stat(DetailPopupManager popup, string stat)
    {
        return popup.GetComponentsInChildren<StatPanel>().First(p => p.statNameLabel.text == NGUILocalization.GetValue(stat)).statLabel.text;
    }

    [Fact]
    public void J20_Deck_PicksADeckDragsACardIntoASlotAndSavesIt()
    {
        using (Servers s = Servers.LogIn("10001", x => x.State.Accounts["10001"].Card("sena").cnt = 4))   // sena (normal, level 2) can reach level 3
        {
            Game.Click(PvPTests.OpenModePopup().storyButton);
            Assert.True(Game.Until(() => DeckManager.Instance != null, 10), Game.LogText);
            // Three frames let DeckManager fill its labels and panels.
            Game.Frames(3);
            DeckManager deck = DeckManager.Instance;
            Assert.Equal("12", deck.energyLabel.text);                  // deck 1: eight cards
            Assert.Equal("2.9", deck.coreLabel.text);

            Game.Click(deck.cardDeckButtonList[1]);
            Assert.Equal("on 1", deck.cardDeckButtonList[1].normalSprite);
            Assert.Equal("off 1", deck.cardDeckButtonList[0].normalSprite);
            Assert.Equal("11", deck.energyLabel.text);                  // deck 2: kuroyami, iris, eva, swordsmanshiplab, shockwave
            Assert.Equal("3.6", deck.coreLabel.text);

            Game.Click(deck.organizeDeckButton);
            Assert.True(deck.cardViewObject.activeSelf);
            Drag(Card(deck, "sasha"), deck.emptyList[7].gameObject);    // fills the first empty slot (6th)
            Assert.Equal("sasha", GameData.userDataInfo.cardDecks[1].cards[5]);
            Assert.False(Card(deck, "sasha").gameObject.activeSelf);
            Assert.Equal("sasha", deck.selectCardList[5].gameCardDataInfo.cardData.id);
            Assert.True(deck.selectCardList[5].gameObject.activeSelf);
            // 11 + 1 for sasha makes 12.
            Assert.Equal("12", deck.energyLabel.text);
            Assert.Equal("3.3", deck.coreLabel.text);
            // Nothing may stay in draggedItems after the drop, or the next Drag would pick up the
            // old item at index 0.
            Assert.Empty(UIDragDropItem.draggedItems);

            Game.Click(deck.saveButton);
            Assert.False(deck.cardViewObject.activeSelf);
            Assert.True(Game.Until(() => s.State.Accounts["10001"].Decks[1].cards[5] == "sasha"), Game.LogText);
            Assert.Equal(GameData.userDataInfo.cardDecks.Select(d => string.Join(",", d.cards)),
                s.State.Accounts["10001"].Decks.Select(d => string.Join(",", d.cards)));
            // selectCardDeck counts from 1: deck index 1 is saved as 2.
            Assert.Equal(2, GameData.userDataInfo.userData.selectCardDeck);

            // Sena upgraded to level 3 in deck 1 costs 2 energy instead of 1.
            Game.Click(deck.cardDeckButtonList[0]);
            Game.Click(deck.organizeDeckButton);
            // Index 4 of deck 1 is sena (sasha, tracey, alice, veronica, sena, ...).
            Game.Click(deck.selectCardList[4].cardButton);
            Game.Frames(2);
            Game.Click(Shown<DetailPopupManager>().upgradeButton);
            Assert.True(Game.Until(() => GameData.gameCardDataInfoList.First(c => c.cardData.id == "sena").userCardData.level == 3), Game.LogText);
            // Deck 1 was 12. Sena's cost rising from 1 to 2 makes 13, in both the label and the
            // counter.
            Assert.Equal(("13", 13), (deck.energyLabel.text, deck.enerygCnt));
        }
    }

    [Fact]
    public void Deck_ACardDroppedOnAFullDecksCardReplacesIt()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            Game.Frames(3);
            DeckManager deck = DeckManager.Instance;
            Game.Click(deck.organizeDeckButton);
            Drag(Card(deck, "eva"), deck.selectCardList[2].gameObject);   // onto alice, the 3rd card of the full deck 1
            // Eva takes alice's index 2, and the other seven cards keep their places.
            Assert.Equal("sasha,tracey,eva,veronica,sena,teslatower,healing,flamezone", string.Join(",", GameData.userDataInfo.cardDecks[0].cards));
            Assert.True(Card(deck, "alice").gameObject.activeSelf);
            Assert.False(Card(deck, "eva").gameObject.activeSelf);
            // 12 - 1 + 2 = 13.
            Assert.Equal("13", deck.energyLabel.text);                  // alice (normal, 1) out, eva (rare, 2) in
            Assert.Equal("2.9", deck.coreLabel.text);
        }
    }

    [Fact]
    public void J21_CardDetail_ShowsStatsAndSkillsAndAnUpgradeSpendsCoinsAndRaisesTheLevel()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            Game.Frames(3);
            DeckManager deck = DeckManager.Instance;
            Game.Click(deck.organizeDeckButton);
            Game.Frames(2);
            Game.Click(Card(deck, "kuroyami").cardButton);               // a list card: epic, level 1, one copy
            Game.Frames(2);
            DetailPopupManager popup = Shown<DetailPopupManager>();
            Assert.NotNull(popup);
            Assert.Equal(NGUILocalization.GetValue("kuroyami"), popup.cardNameLabel.text);
            Assert.Equal(NGUILocalization.GetValue("epic"), popup.cardRnakLabel.text);
            Assert.Equal("500", Stat(popup, "healthPoint"));              // level 1 stats
            Assert.Equal("55", Stat(popup, "attackDamage"));
            Assert.Equal(NGUILocalization.GetValue("kuroyamiSkill"), popup.GetComponentsInChildren<SkillPanel>().Single().skillNameLabel.text);
            Assert.Equal("400", popup.upgradePriceLabel.text);
            Assert.False(popup.upgradeButton.isEnabled);                 // two copies are needed
            Game.Click(popup.backButton);
            Assert.Null(Shown<DetailPopupManager>());

            Game.Click(deck.selectCardList[2].cardButton);               // alice, in deck 1: level 1, two copies, 100 coins
            Game.Frames(2);
            Assert.True(popup.upgradeButton.isEnabled);
            Game.Click(popup.upgradeButton);
            Assert.True(Game.Until(() => GameData.gameCardDataInfoList.First(c => c.cardData.id == "alice").userCardData.level == 2), Game.LogText);
            // 3000 - 100 for alice's upgrade.
            Assert.Equal(2900, GameData.userDataInfo.userResourceData.coin);
            Assert.Equal(2900, s.State.Accounts["10001"].Res.coin);
            Assert.Equal(2, s.State.Accounts["10001"].Card("alice").level);
            Assert.Equal("330", Stat(popup, "healthPoint"));                 // level 2 stats
            Assert.Equal("Lv.2", deck.selectCardList[2].levelLabel.text);
            Assert.Equal("Lv.2", popup.cardPanel.levelLabel.text);
            Assert.Equal("300", popup.upgradePriceLabel.text);
            Assert.False(popup.upgradeButton.isEnabled);                 // no copies left
        }
    }

    [Fact]
    public void CardUpgrade_TooFewCoinsOpensTheCheckPopupAndKeepsTheLevel()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            // Writes to the server's state go under State.Sync, as everywhere in these tests.
            lock (s.State.Sync) s.State.Accounts["10001"].Res.coin = 50;    // the server's count is below the 100 the card costs
            Game.Frames(3);
            DeckManager deck = DeckManager.Instance;
            Game.Click(deck.organizeDeckButton);
            Game.Click(deck.selectCardList[0].cardButton);               // sasha: level 1, three copies
            Game.Frames(2);
            DetailPopupManager popup = Shown<DetailPopupManager>();
            Game.Click(popup.upgradeButton);
            Assert.True(Game.Until(() => Shown<CheckPopupManager>() != null), Game.LogText);
            Assert.Equal(NGUILocalization.GetValue("DNHECTLUTC"), Shown<CheckPopupManager>().descriptionLabel.text);
            // The refused upgrade leaves the client at level 1. The server keeps level 1, three
            // copies and 50 coins.
            Assert.Equal(1, GameData.gameCardDataInfoList.First(c => c.cardData.id == "sasha").userCardData.level);
            Assert.Equal((1, 3, 50), (s.State.Accounts["10001"].Card("sasha").level, s.State.Accounts["10001"].Card("sasha").cnt, s.State.Accounts["10001"].Res.coin));
            // The refusal must leave no web request pending.
            Assert.False(GameData.isCheckWebMessage);
        }
    }
}
