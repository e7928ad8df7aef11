// J37 pause and speed-up, J39 the battle camera: BattleScene started on its own (stage 1-1).
using System.Linq;
using UnityEngine;
using Xunit;
using static BattleInput;

public class BattleControlTests
{
    [Fact]
    public void J37_PauseAndSpeed_PauseStopsTheBattleAndSpeedUpDoublesTime()
    {
        using (Servers s = Servers.Start("BattleScene"))
        {
            WaitForStart();
            BattleSceneManager battle = Battle;
            Assert.True(Game.Until(() => Enemies.Any(e => e.state == StateType.Move), 10f));
            Entity walker = Enemies.First(e => e.state == StateType.Move);

            // Pause: nothing moves, the clock stands, the pause screen shows.
            Game.Click(battle.pauseUpButton);
            Assert.True(Hud.pauseUI.activeSelf);
            Vector3 at = walker.myTr.position;
            string clock = Hud.timerLabel.text;
            Game.Seconds(3f);
            Assert.Equal(at, walker.myTr.position);
            Assert.Equal(clock, Hud.timerLabel.text);

            // Speed-up is not taken while paused.
            Game.Click(battle.speedUpButton);
            Game.Seconds(1f);
            Assert.Equal(at, walker.myTr.position);

            // Resume: the battle goes on at its pace, one game second a second.
            Game.Click(battle.pauseUpButton);
            Assert.False(Hud.pauseUI.activeSelf);
            float t = Time.time;
            Game.Seconds(2f);
            Assert.Equal(2f, Time.time - t, 1);
            Assert.NotEqual(at, walker.myTr.position);

            // Speed-up: twice as fast, the button shows it; a pause in between keeps it.
            Game.Click(battle.speedUpButton);
            Assert.Equal(CommonUtility.HexToColor("FF7900FF"), battle.speedUpButton.defaultColor);
            t = Time.time;
            Game.Seconds(2f);
            Assert.Equal(4f, Time.time - t, 1);
            Game.Click(battle.pauseUpButton);
            Game.Click(battle.pauseUpButton);
            t = Time.time;
            Game.Seconds(2f);
            Assert.Equal(4f, Time.time - t, 1);

            // Speed-up again: back to normal.
            Game.Click(battle.speedUpButton);
            Assert.Equal(Color.white, battle.speedUpButton.defaultColor);
            t = Time.time;
            Game.Seconds(2f);
            Assert.Equal(2f, Time.time - t, 1);
        }
    }

    static Touch Finger(int id, Vector2 at, Vector2 delta, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = at, deltaPosition = delta, phase = phase };
    }

    /// <summary>One finger goes down at from and moves to to in steps; then it lifts.</summary>
    static void Swipe(Vector2 from, Vector2 to, int steps = 4)
    {
        Input.touches = new[] { Finger(0, from, Vector2.zero, TouchPhase.Began) };
        Game.Frames(1);
        for (int i = 1; i <= steps; i++)
        {
            Vector2 at = Vector2.Lerp(from, to, i / (float)steps);
            Input.touches = new[] { Finger(0, at, (to - from) / steps, TouchPhase.Moved) };
            Game.Frames(1);
        }
        Input.touches = new Touch[0];
    }

    /// <summary>Two fingers about the screen's middle move from one gap to another, a step a frame.</summary>
    static void Pinch(float fromGap, float toGap, int steps = 10)
    {
        float step = (toGap - fromGap) / steps;
        for (int i = 1; i <= steps; i++)
        {
            float gap = fromGap + step * i;
            Vector2 half = new Vector2(step / 2f, 0f);
            Input.touches = new[]
            {
                Finger(0, new Vector2(640f - gap / 2f, 360f), -half, TouchPhase.Moved),
                Finger(1, new Vector2(640f + gap / 2f, 360f), half, TouchPhase.Moved),
            };
            Game.Frames(1);
        }
        Input.touches = new Touch[0];
    }

    [Fact]
    public void J39_BattleCamera_DragPansAndPinchZoomsWithinTheMap()
    {
        using (Servers s = Servers.Start("BattleScene"))
        {
            WaitForStart();
            Camera camera = Camera.main;
            Assert.Equal(new Vector3(0f, 0f, -100f), camera.transform.position);
            Assert.Equal(10f, camera.orthographicSize);

            // A finger dragged 360 pixels to the left pans the view 10 units to the right (20 units a screen height).
            Swipe(new Vector2(800f, 360f), new Vector2(440f, 360f));
            Assert.Equal(10f, camera.transform.position.x, 1);
            Assert.Equal(0f, camera.transform.position.y, 1);
            Assert.Equal(-100f, camera.transform.position.z);

            // Far past the enemy base: the view stops where the map's end (x 50, plus 15) meets the screen's edge.
            Swipe(new Vector2(1200f, 360f), new Vector2(0f, 360f));
            Swipe(new Vector2(1200f, 700f), new Vector2(0f, 20f));
            Swipe(new Vector2(640f, 700f), new Vector2(640f, 20f));
            float halfWidth = 10f * 1280f / 720f;
            Assert.Equal(65f - halfWidth, camera.transform.position.x, 1);
            Assert.Equal(20f, camera.transform.position.y, 1);

            // Fingers spreading zoom in, no closer than size 5; let go, it eases back to 8.
            Pinch(100f, 900f);
            Assert.Equal(5f, camera.orthographicSize);
            Game.Seconds(3f);
            Assert.True(camera.orthographicSize > 7f && camera.orthographicSize <= 8f, "size " + camera.orthographicSize);

            // Fingers closing zoom out, no farther than 25; the view stays within the map as it grows.
            Pinch(1200f, 100f);
            Pinch(1200f, 100f);
            Assert.Equal(25f, camera.orthographicSize);
            Swipe(new Vector2(640f, 360f), new Vector2(600f, 340f));
            float size = camera.orthographicSize;
            Assert.Equal(65f - size * 1280f / 720f, camera.transform.position.x, 1);
            Assert.True(camera.transform.position.y <= 30f - size + 0.01f);

            // A card held in the hand holds the camera.
            Vector3 at = camera.transform.position;
            DragCardItem card = Hud.cardItems[0];
            card.gameObject.SendMessage("OnPress", true);
            Swipe(new Vector2(200f, 360f), new Vector2(900f, 360f));
            Assert.Equal(at, camera.transform.position);
            card.gameObject.SendMessage("OnPress", false);
        }
    }
}
