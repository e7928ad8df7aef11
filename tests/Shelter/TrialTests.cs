using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TrialTests
{
    readonly ITestOutputHelper output;
    public TrialTests(ITestOutputHelper o) { output = o; }

    [Fact]
    public void Trial()
    {
        using (Servers s = ShelterPlay.LogIn())
        {
            ShelterPlay.ShowShelter();
            RoomManager room = ShelterPlay.Room("reinforceCharacter");
            ShelterPlay.ScrollTo(room);
            ShelterPlay.Tap(room);
            Game.Click(LobbyManager.Instance.cardPopupButton);
            Game.Frames(2);
            int n = Engine.Log.Count;
            RoomCardPopupManager popup = RoomCardPopupManager.Instance;
            CardPanel alice = popup.activeCardListGrid.GetComponentsInChildren<CardPanel>().Single(c => c.name == "alice");
            output.WriteLine("n " + n + " drag " + UIDragDropItem.draggedItems.Count + " dd " + alice.GetComponent<CardDragDropItem>().enabled + " cl " + alice.GetComponent<CardDragDropItem>().cloneOnDrag);
            alice.gameObject.SendMessage("OnPress", true);
            output.WriteLine("after press " + popup.name);
            alice.gameObject.SendMessage("OnDragStart");
            output.WriteLine("dragged " + UIDragDropItem.draggedItems.Count + " " + string.Join(",", UIDragDropItem.draggedItems.Select(d => d.name)));
            UICamera.hoveredObject = popup.emptyCardObject;
            alice.gameObject.SendMessage("OnDragEnd");
            output.WriteLine("end dragged " + UIDragDropItem.draggedItems.Count + " log " + Engine.Log.Count);
            Game.Seconds(1);
            foreach (var l in Engine.Log.Skip(n)) output.WriteLine(l.Length > 300 ? l.Substring(0, 300) : l);
        }
    }
}
