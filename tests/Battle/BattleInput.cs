// Test support for the battle: the input a player gives in BattleScene (NGUI card drags, boost taps, touches on the
// battle camera) and where to look for what the battle shows.
using System.Linq;
using UnityEngine;
using Xunit;

static class BattleInput
{
    public static BattleSceneManager Battle { get { return Game.Find<BattleSceneManager>(); } }
    public static BattleUIMaster Hud { get { return Game.Find<BattleUIMaster>(); } }
    public static GeneratorManager Field { get { return Game.Find<GeneratorManager>(); } }

    /// <summary>Waits out the mode intro: the battle is playing.</summary>
    public static void WaitForStart()
    {
        Assert.True(Game.Until(() => Battle != null && Battle.isPlay, 15f), "the battle never started");
        Game.Frames(1);
    }

    /// <summary>The hand card that shows this card id.</summary>
    public static DragCardItem Card(string id)
    {
        return Hud.cardItems.FirstOrDefault(c => c.cardData.id == id);
    }

    public static string[] Hand { get { return Hud.cardItems.Select(c => c.cardData.id).ToArray(); } }

    /// <summary>The screen point over a world point, through the battle camera.</summary>
    public static Vector2 ScreenOf(Vector2 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(world.x, world.y, 0f));
        return new Vector2(p.x, p.y);
    }

    /// <summary>
    /// Drags a hand card onto the battlefield and lets go over a world point, the way NGUI delivers it: press, drag start,
    /// drag steps under the finger (UICamera.hoveredObject is the field behind the HUD, or the card grid), drag end,
    /// release. NGUI sends nothing to a card whose collider is off (not enough core): false then.
    /// </summary>
    public static bool Drag(DragCardItem card, Vector2 world, bool backOverTheHand = false)
    {
        if (!card.GetComponent<BoxCollider>().enabled) return false;
        GameObject go = card.gameObject;
        UICamera.hoveredObject = go;
        go.SendMessage("OnPress", true);
        go.SendMessage("OnDragStart");
        Game.Frames(1);
        UICamera.hoveredObject = Game.Object("BattleUIMaster/BattleField");
        Input.mousePosition = ScreenOf(world);
        for (int i = 0; i < 2; i++)
        {
            go.SendMessage("OnDrag", new Vector2(0f, 40f));
            Game.Frames(1);
        }
        if (backOverTheHand)
        {
            UICamera.hoveredObject = Hud.cardGrid.gameObject;
            Input.mousePosition = new Vector3(640f, 100f, 0f);
            go.SendMessage("OnDrag", new Vector2(0f, -40f));
            Game.Frames(1);
        }
        go.SendMessage("OnDragEnd");
        go.SendMessage("OnPress", false);
        UICamera.hoveredObject = null;
        Game.Frames(1);
        return true;
    }

    /// <summary>Taps a boost button of the HUD (air blast, core max, rail gun, wide heal).</summary>
    public static void Boost(string name)
    {
        Game.Click(Game.Object("BattleUIMaster/battleUI/buffRoot/" + name));
    }


    public static Entity[] Allies { get { return Field.allys.ToArray(); } }
    public static Entity[] Enemies { get { return Field.enemys.ToArray(); } }
}
