// J22-J25: the shelter built on Lobby load, browsing it, moving a resident, collecting production.
using System;
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class ShelterTests
{
    [Fact]
    public void J22_Shelter_BuildsOwnedRoomsResidentsAndRobots_OnTheServerClock()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            var owned = servers.State.Accounts["10001"].Rooms.Select(r => r.id).OrderBy(x => x);
            Assert.Equal(owned, ShelterManager.Instance.roomManagerDictionary.Keys.OrderBy(x => x));
            Assert.Equal("sasha(Clone)", ShelterPlay.Room("coinProduction").GetComponentInChildren<ShelterCharacter>().name);
            Assert.Equal("eva(Clone)", ShelterPlay.Room("reinforceCharacter").shelterCharacterList.Single().name);
            Assert.NotNull(ShelterPlay.Room("energyProduction").GetComponentInChildren<Minibot>());
            Assert.Equal(new[] { "alice(Clone)", "iris(Clone)", "kuroyami(Clone)", "sena(Clone)", "veronica(Clone)" },
                ShelterManager.Instance.shelterTopTrnasform.GetComponentsInChildren<ShelterCharacter>().Select(c => c.name).OrderBy(x => x));
            Assert.True(ShelterManager.Instance.addRoomTransform.gameObject.activeInHierarchy);   // scienceLab is not built yet
            Assert.InRange(TimerManager.nowDateTime, ShelterPlay.Start, ShelterPlay.Start.AddSeconds(5));

            // The workshop's production runs on the server's clock: ten minutes away fills it by 10 a minute.
            ShelterPlay.Away(servers, TimeSpan.FromMinutes(10));
            RoomManager workshop = ShelterPlay.Room("coinProduction");
            Assert.True(workshop.isResource);
            Assert.Equal("100", workshop.resourceLabel.text);
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void J23_BrowseShelter_ScrollSelectZoomAndDeselect()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            ShelterPlay.ShowShelter();
            Transform camera = ShelterCamera.Instance.transform;
            GameObject uiCamera = UICamera.mainCamera.gameObject;

            // A flick upward scrolls the camera down the tower.
            float top = camera.position.y;
            ShelterPlay.Touch(TouchPhase.Began, new Vector2(640, 150));
            ShelterPlay.Touch(TouchPhase.Moved, new Vector2(640, 400));
            ShelterPlay.Touch(TouchPhase.Ended, new Vector2(640, 500));
            Input.touches = new Touch[0];
            Game.Seconds(2);
            Assert.True(camera.position.y < top - 0.5f, "camera at " + camera.position);

            // A tap selects a room: the mark and the room's buttons.
            RoomManager vault = ShelterPlay.Room("energyStorage");
            ShelterPlay.Tap(vault);
            Assert.True(ShelterCamera.Instance.selectRoomMark.gameObject.activeSelf);
            Assert.Equal("Battery Room Lv.2", LobbyManager.Instance.roomNameLabel.text);

            // A second tap zooms in on it, a third zooms back out.
            Vector3 before = camera.position;
            ShelterPlay.Tap(vault);
            Game.Seconds(1.5f);
            Assert.Equal(ShelterCamera.SHELTER_CAMERA_MODE.OBSERVE, ShelterCamera.Instance.cameraMode);
            Assert.Equal(vault.transform.position.y, camera.position.y, 1);
            Assert.False(uiCamera.activeSelf);
            ShelterPlay.Tap(vault);
            Game.Seconds(1.5f);
            Assert.Equal(ShelterCamera.SHELTER_CAMERA_MODE.NOMAL, ShelterCamera.Instance.cameraMode);
            Assert.Equal(before.y, camera.position.y, 1);
            Assert.True(uiCamera.activeSelf);
            Assert.False(GameData.isCheckWebMessage);

            // A tap on empty space deselects.
            ShelterPlay.Tap(new Vector2(20, 360));
            Assert.False(ShelterCamera.Instance.selectRoomMark.gameObject.activeSelf);

            // A touch lifted over a button still ends: the frames after it run without one.
            ShelterPlay.Touch(TouchPhase.Began, new Vector2(640, 300));
            UICamera.hoveredObject = LobbyManager.Instance.changeButton.gameObject;
            ShelterPlay.Touch(TouchPhase.Ended, new Vector2(640, 300));
            UICamera.hoveredObject = null;
            Input.touches = new Touch[0];
            Game.Frames(2);
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void J24_MoveResident_LongPressAndDragIntoAnotherRoom_IsSaved()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            ShelterPlay.ShowShelter();
            RoomManager from = ShelterPlay.Room("coinProduction"), to = ShelterPlay.Room("coinStorage");
            ShelterCharacter sasha = from.shelterCharacterList.Single();

            Carry(sasha, to);                                     // a long press on her, then a drag into the vault
            Assert.True(Game.Until(() => !GameData.isCheckWebMessage, 5f));

            Assert.Same(to.transform, sasha.transform.parent);
            Assert.Equal(new[] { sasha }, to.shelterCharacterList);
            Assert.Empty(from.shelterCharacterList);
            var server = servers.State.Accounts["10001"];
            Assert.Equal(new[] { "sasha" }, server.Room("coinStorage").roomCharacterList);
            Assert.Empty(server.Room("coinProduction").roomCharacterList);
            ShelterPlay.NoFaults();
        }
    }

    static void Carry(ShelterCharacter who, Component to) { Carry(who, to.transform.position); }

    static void Carry(ShelterCharacter who, Vector3 to)
    {
        Vector2 from = ShelterPlay.ScreenPoint(who.transform.position + new Vector3(0, 0.4f, 0));
        ShelterPlay.Touch(TouchPhase.Began, from);
        ShelterPlay.Touch(TouchPhase.Stationary, from);
        Game.Seconds(0.5f);
        Vector2 target = ShelterPlay.ScreenPoint(to);
        ShelterPlay.Touch(TouchPhase.Moved, target);
        ShelterPlay.Touch(TouchPhase.Ended, target);
        Input.touches = new Touch[0];
        Game.Seconds(1);
    }

    [Fact]
    public void MoveRules_AFullRoomSendsHerBack_TheTopFloorTakesHerOut_AFreeOneMovesIn()
    {
        // The vault next door holds three residents already.
        using (Servers servers = ShelterPlay.LogIn(a => a.Room("coinStorage").roomCharacterList.AddRange(new[] { "alice", "sena", "iris" })))
        {
            ShelterPlay.ShowShelter();
            RoomManager workshop = ShelterPlay.Room("coinProduction"), vault = ShelterPlay.Room("coinStorage");
            ShelterCharacter sasha = workshop.shelterCharacterList.Single();
            Transform top = ShelterManager.Instance.shelterTopTrnasform;

            Carry(sasha, vault);
            Assert.Same(workshop.transform, sasha.transform.parent);
            Assert.Equal(3, vault.shelterCharacterList.Count);

            Carry(sasha, top.position + new Vector3(3.5f, 0, 0));     // the far end of the top floor
            Assert.Same(top, sasha.transform.parent);
            Assert.Empty(servers.State.Accounts["10001"].Room("coinProduction").roomCharacterList);

            ShelterCharacter veronica = top.GetComponentsInChildren<ShelterCharacter>().Single(c => c.name.StartsWith("veronica"));
            Carry(veronica, workshop);
            Assert.Same(workshop.transform, veronica.transform.parent);
            Assert.Equal(new[] { "veronica" }, servers.State.Accounts["10001"].Room("coinProduction").roomCharacterList);
            Assert.Equal(2, servers.State.Requests.Count(r => r.Cmd == "save_deployed_character_in_room"));
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void J25_CollectProduction_TappingTheWorkshopCollectsItsCoins()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            ShelterPlay.ShowShelter();
            ShelterPlay.Away(servers, TimeSpan.FromMinutes(10));
            RoomManager workshop = ShelterPlay.Room("coinProduction");
            Assert.Equal("100", workshop.resourceLabel.text);

            ShelterPlay.Tap(workshop);
            Assert.True(Game.Until(() => !workshop.isResource && !GameData.isCheckWebMessage, 5f));

            Assert.Equal(3100, servers.State.Accounts["10001"].Res.coin);
            Assert.Equal(3100, GameData.userDataInfo.userResourceData.coin);
            Assert.Equal("0", workshop.resourceLabel.text);
            Assert.False(workshop.roomResourcesObject.activeSelf);
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void CollectRules_AZoomTapOnTheSelectedWorkshopCollects_AFullVaultWarnsAndSendsNothing()
    {
        using (Servers servers = ShelterPlay.LogIn(a => a.Res.coin = 9900))   // the vault holds 10000
        {
            ShelterPlay.ShowShelter();
            RoomManager workshop = ShelterPlay.Room("coinProduction");
            ShelterPlay.Tap(workshop);                       // selected before anything is ready
            ShelterPlay.Away(servers, TimeSpan.FromMinutes(10));
            Assert.True(workshop.isResource);

            ShelterPlay.Tap(workshop);                       // the second tap zooms in, and collects
            Game.Seconds(1.5f);
            Assert.Equal(10000, servers.State.Accounts["10001"].Res.coin);
            Assert.Equal(10000, GameData.userDataInfo.userResourceData.coin);
            ShelterPlay.Tap(workshop);                       // back out
            Game.Seconds(1.5f);

            ShelterPlay.Away(servers, TimeSpan.FromMinutes(10));
            ShelterPlay.Tap(workshop);
            Game.Seconds(0.5f);
            StateLabel warning = UnityEngine.Object.FindObjectsOfType<StateLabel>().Single();
            Assert.Equal("Storage is full!", warning.uiLabel.text);
            Assert.Single(servers.State.Requests, r => r.Cmd == "req_produce_resource_end");
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void CollectRules_ProductionDueWhileObservingARoom_ShowsOnZoomOut_AndCollects()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            ShelterPlay.ShowShelter();
            RoomManager vault = ShelterPlay.Room("energyStorage"), workshop = ShelterPlay.Room("coinProduction");
            ShelterPlay.Tap(vault);
            ShelterPlay.Tap(vault);                          // zoomed in on the vault
            Game.Seconds(1.5f);
            Assert.Equal(ShelterCamera.SHELTER_CAMERA_MODE.OBSERVE, ShelterCamera.Instance.cameraMode);
            ShelterPlay.Away(servers, TimeSpan.FromMinutes(10));   // the workshop's production comes due meanwhile
            ShelterPlay.NoFaults();

            ShelterPlay.Tap(vault);                          // back out: the workshop shows its coins
            Game.Seconds(4);
            Assert.True(workshop.roomResourcesObject.activeSelf);
            Assert.Equal("100", workshop.resourceLabel.text);
            ShelterPlay.Tap(workshop);
            Assert.True(Game.Until(() => !workshop.isResource && !GameData.isCheckWebMessage, 5f));
            Assert.Equal(3100, servers.State.Accounts["10001"].Res.coin);
            ShelterPlay.NoFaults();
        }
    }
}
