// J31: a new player's first Lobby runs Tutorial01 to its end.
using System;
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    static TalkManager Talk { get { return TalkManager.Instance; } }

    /// <summary>Waits for the line to be typed and the next button to come back, then taps it.</summary>
    static void Next()
    {
        // Both must hold: the line has finished typing and the next arrow is back. The failure
        // message carries the errors logged so far.
        Assert.True(Game.Until(() => Talk.nextButton.enabled && Talk.nextObject.activeSelf, 10f), "next stays off: " + string.Join("\n", Game.Errors));
        Game.Click(Talk.nextButton);
        Game.Frames(2);
    }

    /// <summary>The tutorial's own tap target (UI/EmptyButton), once it is up and a player's moment has passed.</summary>
    static void TapTarget()
    {
        UIButton target = null;
        // The assignment inside the predicate keeps the found button for the click below.
        Assert.True(Game.Until(() => (target = Talk.GetComponentsInChildren<UIButton>().FirstOrDefault(b => b.name == "EmptyButton")) != null, 10f),
            "no tap target: " + string.Join("\n", Game.Errors));
        Game.Seconds(0.5f);
        Game.Click(target);
        Game.Frames(2);
    }

    [Fact]
    public void J31_Tutorial_RunsToItsEnd_NameCollectThreeRoomsSaved()
    {
        using (Servers servers = ShelterPlay.LogInNewPlayer(out string userId))
        {
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<Tutorial01>());
            // These three rooms stay hidden until the tutorial's build steps show them.
            foreach (string hidden in new[] { "energyStorage", "energyProduction", "itemStorage" })
                Assert.False(ShelterPlay.Room(hidden).gameObject.activeSelf);

            // Six lines lead to the name popup. The count must match the tutorial's script.
            for (int i = 0; i < 6; i++) Next();                       // greetings, up to the name
            NamePopup name = Talk.GetComponentInChildren<NamePopup>();
            name.nameInput.value = "Nova";
            Game.Click(name.confirmButton);
            Assert.True(Game.Until(() => GameData.userDataInfo.userData.name == "Nova", 5f));
            Assert.Equal("Nova", LobbyManager.Instance.userNameLabel.text);

            Next();                                                   // the change button, lifted over the talk
            // The tutorial waits for the change button itself, not for the next arrow.
            Game.Click(LobbyManager.Instance.changeButton);
            Assert.True(Game.Until(() => ShelterCamera.Instance.shelterMode == ShelterCamera.SHELTER_MODE.SHELTER, 5f));
            Next();                                                   // the workshop
            Next();
            TapTarget();                                              // collect its coins
            // Collecting adds NewPlayerCoinStock to the starting 3000.
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.coin == 3000 + GameServer.ServerState.NewPlayerCoinStock, 5f));
            Next(); Next(); Next(); Next();                           // the vault, the top bar
            Next();                                                   // down to the add-room slot
            TapTarget();                                              // the build list
            Next(); Next(); Next();
            TapTarget();                                              // battery room
            TapTarget();                                              // generator
            TapTarget();                                              // the build list again
            TapTarget();                                              // storeroom
            Next(); Next(); Next();                                   // the alarm, good luck

            // progressedValue is the tutorial's done flag, checked on the client first, then on
            // the server.
            Assert.True(Game.Until(() => GameData.userDataInfo.userTutorialDataList.Single(t => t.tutorialId == "Tutorial01").progressedValue, 5f));
            Assert.True(servers.State.Accounts[userId].Tutorials.Single(t => t.tutorialId == "Tutorial01").progressedValue);
            Assert.Equal("Nova", servers.State.Accounts[userId].User.name);
            // Only the collect changed the coins. Building the three rooms left the total
            // unchanged.
            Assert.Equal(3000 + GameServer.ServerState.NewPlayerCoinStock, servers.State.Accounts[userId].Res.coin);
            foreach (string built in new[] { "energyStorage", "energyProduction", "itemStorage" })
                Assert.True(ShelterPlay.Room(built).gameObject.activeSelf);
            Assert.False(Talk.gameObject.activeSelf);
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void TutorialName_TooLongIsNotSent_ATakenOneIsRefused_AFreeOneGoesOn()
    {
        using (Servers servers = ShelterPlay.LogInNewPlayer(out string userId))
        {
            for (int i = 0; i < 6; i++) Next();
            NamePopup name = Talk.GetComponentInChildren<NamePopup>();

            name.nameInput.value = "Commander";                       // nine letters
            // Nine letters is over the limit of 8. Confirm is disabled, the guide says why, and a
            // click anyway must send nothing.
            Assert.False(name.confirmButton.enabled);
            Assert.Equal("Up to 8 characters", name.guideLabel.text);
            Game.Click(name.confirmButton);
            Assert.DoesNotContain(servers.State.Requests, r => r.Cmd == "req_change_user_name");

            name.nameInput.value = "Mina";                            // another player's
            Game.Click(name.confirmButton);
            Assert.True(Game.Until(() => name.guideLabel.text == "That name is already taken.", 5f));
            // A refused name leaves the server's name unset. Null and empty both count as unset.
            Assert.Equal("", servers.State.Accounts[userId].User.name ?? "");

            name.nameInput.value = "Nova";
            Game.Click(name.confirmButton);
            Assert.True(Game.Until(() => GameData.userDataInfo.userData.name == "Nova", 5f));
            Next();                                                   // the tutorial goes on
            Assert.Equal("Nova", servers.State.Accounts[userId].User.name);
            ShelterPlay.NoFaults();
        }
    }
}
