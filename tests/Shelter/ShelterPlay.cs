// Test support for the shelter jobs: reach the Lobby after a login (a known player, or a fresh account), let time pass on
// both clocks, and touch the shelter the way a finger does.
using System;
using System.Net.Http;
using System.Text.Json;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public static class ShelterPlay
{
    public static readonly DateTime Start = new DateTime(2025, 1, 10, 9, 0, 0);

    /// <summary>The developer login (TempIntro) with a known user id, up to a Lobby whose shelter is built and whose clock runs.</summary>
    public static Servers LogIn(Action<GameServer.Account> before = null, string userId = "10001")
    {
        Servers servers = Servers.LogIn(userId, s => { s.Server.SetTime(Start); before?.Invoke(s.State.Accounts[userId]); });
        ShelterBuilt();
        return servers;
    }

    /// <summary>A fresh account made by the server's own /account/userCreate, then the developer login with its id.</summary>
    public static Servers LogInNewPlayer(out string userId)
    {
        Servers servers = Servers.Start("TempIntro");
        servers.Server.SetTime(Start);
        using (var http = new HttpClient())
        {
            var body = new StringContent("cmd=req_user_create&platformId=&deviceModel=test&osType=A&osVersion=1");
            string reply = http.PostAsync(servers.Server.WebUrl + "/account/userCreate", body).Result.Content.ReadAsStringAsync().Result;
            userId = JsonDocument.Parse(reply).RootElement.GetProperty("responseData")[0].GetProperty("data").GetString();
        }
        servers.EnterLobby(userId);
        ShelterBuilt();
        return servers;
    }

    static void ShelterBuilt()
    {
        Assert.True(Game.Until(() => ShelterManager.Instance != null && ShelterManager.Instance.roomManagerDictionary.Count > 0), Game.LogText);
        Game.Seconds(1);
    }

    /// <summary>The player leaves the app for a while: the server's clock moves on, and on return the client fetches it again.</summary>
    public static void Away(Servers servers, TimeSpan span)
    {
        Engine.Pause(true);
        servers.Server.Advance(span);
        Engine.Pause(false);
        Assert.True(Game.Until(() => TimerManager.isGetTimer));
        Game.Seconds(2);
    }

    /// <summary>The lobby's change button (unless the shelter is shown already), then the fade, until the shelter camera takes touches.</summary>
    public static void ShowShelter()
    {
        Game.Frames(2);
        if (ShelterCamera.Instance.shelterMode == ShelterCamera.SHELTER_MODE.SHELTER) return;   // the view kept from last time
        Game.Click(LobbyManager.Instance.changeButton);
        Assert.True(Game.Until(() => ShelterCamera.Instance.shelterMode == ShelterCamera.SHELTER_MODE.SHELTER, 5f));
        Game.Frames(2);
    }

    /// <summary>No exception or error was logged, but for the two Awake steps that stop at the hidden certificate.</summary>
    public static void NoFaults()
    {
        string[] faults = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(Game.Errors,
            e => !e.Contains("WebManager.Awake") && !e.Contains("ChattingTcpClientManager.Awake")));
        Assert.True(faults.Length == 0, string.Join("\n", faults));
    }

    public static RoomManager Room(string id) { return ShelterManager.Instance.roomManagerDictionary[id]; }

    /// <summary>Shows the shelter, taps the room to select it, then presses one of the room buttons that appear.</summary>
    public static void SelectAndPress(string roomId, UIButton roomButton)
    {
        ShowShelter();
        RoomManager room = Room(roomId);
        ScrollTo(room);
        Tap(room);
        Game.Click(roomButton);
        Game.Frames(2);
    }

    public static Vector2 ScreenPoint(Component c) { return ScreenPoint(c.transform.position); }
    public static Vector2 ScreenPoint(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    /// <summary>Drags the tower slowly, a little at a time, until the object is well inside the screen.</summary>
    public static void ScrollTo(Component c)
    {
        for (int i = 0; i < 30; i++)
        {
            float y = ScreenPoint(c).y;
            if (y > 150 && y < 570) return;
            float step = y < 150 ? 10 : -10;
            var at = new Vector2(40, 360 - step * 10);
            Touch(TouchPhase.Began, at);
            for (int k = 0; k < 15; k++) { at.y += step; Touch(TouchPhase.Moved, at); }
            Touch(TouchPhase.Ended, at);
            Input.touches = new UnityEngine.Touch[0];
            Game.Seconds(1.5f);
        }
        Assert.Fail(c.name + " stays off the screen at " + ScreenPoint(c));
    }

    /// <summary>A finger down, then up.</summary>
    public static void Tap(Vector2 at)
    {
        Touch(TouchPhase.Began, at);
        Touch(TouchPhase.Ended, at);
        Input.touches = new UnityEngine.Touch[0];
        Game.Frames(1);
    }

    public static void Tap(Component c) { Tap(ScreenPoint(c)); }

    public static void Touch(TouchPhase phase, Vector2 at)
    {
        Input.touches = new[] { new UnityEngine.Touch { phase = phase, position = at } };
        Game.Frames(1);
    }

    /// <summary>An NGUI drag of item onto target: press, drag, release over the target. Like UICamera, the drag's
    /// later messages go to what is being dragged (the item's copy when it drags a copy).</summary>
    public static void DragDrop(GameObject item, GameObject target)
    {
        item.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        item.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
        GameObject dragged = UIDragDropItem.draggedItems.Count > 0 ? UIDragDropItem.draggedItems[UIDragDropItem.draggedItems.Count - 1].gameObject : item;
        dragged.SendMessage("OnDrag", new Vector2(0f, 40f), SendMessageOptions.DontRequireReceiver);
        Game.Frames(1);
        UICamera.hoveredObject = target;
        dragged.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
        UICamera.hoveredObject = null;
        if (dragged != null) dragged.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        Game.Frames(1);
    }
}
