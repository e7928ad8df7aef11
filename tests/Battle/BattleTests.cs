// J34 the stage battle, J35 playing a card: BattleScene started on its own (the default stage 1-1, a normal battle),
// behind the certificate so that its reports reach the stand-in server.
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;
using static BattleInput;

public class BattleTests
{
    static bool Near(Vector3 p, float x, float y, float within = 0.5f) { return Mathf.Abs(p.x - x) <= within && Mathf.Abs(p.y - y) <= within; }

    [Fact]
    public void J34_StageBattle_RunsByItselfToTheEnd()
    {
        using (Servers s = Servers.Start("BattleScene"))
        {
            BattleSceneManager battle = Battle;
            Game.Frames(1);
            // The mode intro plays first; its end starts the battle.
            Assert.True(battle.nomalModeEffect.activeSelf);
            Assert.False(battle.isPlay);
            WaitForStart();
            Assert.False(battle.nomalModeEffect.activeSelf);
            Assert.True(battle.allyBase.gameObject.activeSelf && battle.enemyBase.gameObject.activeSelf);
            Assert.Equal(new Vector3(-50f, 0f, 0f), battle.allyBase.transform.position);
            Assert.Equal(new Vector3(50f, 0f, 0f), battle.enemyBase.transform.position);
            Assert.Equal("Lv.5", Hud.allyLevelLabel.text);
            Assert.Equal("Lv.1", Hud.enemyLevelLabel.text);

            // Stage 1-1's first wave: a tracey at (38, 2) two seconds in; the enemy AI plays its cards too.
            Assert.True(Game.Until(() => Enemies.Any(e => e.entityID == "tracey" && Near(e.myTr.position, 38f, 2f)), 3f), "no first wave");
            Assert.True(Game.Until(() => Enemies.Length >= 4, 10f), "the AI played no card");
            Assert.Matches("^00:0[4-9]$", Hud.timerLabel.text);

            // They march on the ship, which fires on them as they come into range; they tear it down.
            Entity first = Enemies[0];
            Assert.True(Game.Until(() => first.state == StateType.Move, 5f));
            float x = first.myTr.position.x;
            Game.Seconds(2f);
            Assert.True(first.myTr.position.x < x - 5f, "the enemy did not advance");
            Assert.True(Game.Until(() => battle.allyBase.CurrentHealthPoint < 1500, 40f), "nobody attacked the ship");
            Assert.True(Enemies.Any(e => e.CurrentHealthPoint < e.statList.stats[StatType.HealthPoint].FinalValue), "the ship never hit back");

            Assert.True(Game.Until(() => !battle.isPlay, 90f), "the battle did not end");
            Assert.Equal(0, battle.allyBase.CurrentHealthPoint);
            Assert.Equal(0f, Hud.allyBuildingHp.value);

            // The finish effect, then the lose screen with a tip; a loss is not reported as a clear.
            Assert.True(Game.Until(() => Hud.loseResult.activeInHierarchy, 5f), "no lose screen");
            Assert.False(Hud.winResult.activeSelf);
            Game.Seconds(1f);
            Assert.StartsWith("Tip: ", Hud.loseResult.GetComponent<BattleLoseUI>().tipLabel.text);
            Assert.Equal("lose", GameData.prevResult);
            lock (s.State.Sync)
            {
                Assert.DoesNotContain(s.State.Requests, r => r.Cmd == "req_stage_clear_result");
                Assert.Contains(s.State.Requests, r => r.Cmd == "req_save_mission_progress");
            }
            Assert.True(Servers.Errors.Length == 0, string.Join("\n", Servers.Errors));
        }
    }

    [Fact]
    public void J35_PlayACard_PlacesAUnitOrABuildingOrCastsASkill()
    {
        using (Servers s = Servers.Start("BattleScene"))
        {
            WaitForStart();
            Assert.Equal(new[] { "sasha", "tracey", "alice", "veronica" }, Hand);
            Assert.Equal("sena", Hud.nextCardSprite.spriteName);
            Assert.Equal("3", Hud.coreValuelabel.text);

            // A unit card in the spawn area: the unit stands there, the core pays 2, the slot deals the next card.
            Assert.True(Drag(Card("sasha"), new Vector2(-10f, 0f)));
            Entity sasha = Assert.Single(Allies);
            Assert.Equal("sasha", sasha.entityID);
            Assert.True(Near(sasha.myTr.position, -10f, 0f));
            Assert.Equal(Team.Ally, sasha.team);
            Assert.Equal(1f, Hud.CoreValue, 0);
            Game.Seconds(0.5f);
            Assert.Equal(new[] { "sena", "tracey", "alice", "veronica" }, Hand);
            Assert.Equal("teslatower", Hud.nextCardSprite.spriteName);

            // Too little core: the card takes no touch. Then: outside the spawn area (the enemy's half), onto the rock
            // at (-12, -5), or back over the hand: nothing is placed and the card stays.
            Assert.False(Drag(Card("alice"), new Vector2(-20f, 0f)));
            Assert.True(Game.Until(() => Card("tracey").GetComponent<BoxCollider>().enabled, 10f));
            float core = Hud.CoreValue;
            Assert.True(Drag(Card("tracey"), new Vector2(10f, 0f)));
            Assert.True(Drag(Card("tracey"), new Vector2(-12f, -5f)));
            Assert.True(Drag(Card("tracey"), new Vector2(-20f, 4f), backOverTheHand: true));
            Assert.Single(Allies);
            Assert.Contains("tracey", Hand);
            Assert.True(Hud.CoreValue >= core);

            Assert.True(Drag(Card("tracey"), new Vector2(-20f, 4f)));
            Assert.Equal(2, Allies.Length);
            Game.Seconds(0.5f);
            Assert.Equal(new[] { "sena", "teslatower", "alice", "veronica" }, Hand);
            Assert.True(Game.Until(() => Card("sena").GetComponent<BoxCollider>().enabled, 10f));
            Assert.True(Drag(Card("sena"), new Vector2(-15f, -2f)));
            Game.Seconds(0.5f);
            Assert.Equal(new[] { "healing", "teslatower", "alice", "veronica" }, Hand);

            // A skill card in the skill area: the healing heals the hurt allies there.
            Entity hurt = null;
            Assert.True(Game.Until(() => Card("healing").GetComponent<BoxCollider>().enabled
                && (hurt = Allies.FirstOrDefault(e => !e.isDead && e.CurrentHealthPoint < e.statList.stats[StatType.HealthPoint].FinalValue - 100)) != null, 30f),
                "nobody hurt " + string.Join(" ", Allies.Select(e => e.entityID + e.CurrentHealthPoint)));
            int before = hurt.CurrentHealthPoint;
            Assert.True(Drag(Card("healing"), hurt.myTr.position));
            Assert.True(hurt.CurrentHealthPoint > before);
            Game.Seconds(0.5f);
            Assert.Equal(new[] { "flamezone", "teslatower", "alice", "veronica" }, Hand);

            // A building: it is built (its build clip), then its field hits the enemies that come near, and it wears down.
            Assert.True(Game.Until(() => Card("teslatower").GetComponent<BoxCollider>().enabled, 20f));
            Assert.True(Drag(Card("teslatower"), new Vector2(-30f, 0f)));
            Entity tower = Allies.Single(e => e.entityID == "teslatower");
            int built = tower.CurrentHealthPoint;
            Assert.True(Game.Until(() => tower.CurrentHealthPoint < built, 3f), "the tower does not wear down");
            Assert.True(Game.Until(() => Enemies.Any(e => Vector2.Distance(e.myTr.position, tower.myTr.position) < 6f
                && e.CurrentHealthPoint < e.statList.stats[StatType.HealthPoint].FinalValue), 40f), "the tower hit nobody");

            lock (s.State.Sync) Assert.DoesNotContain(s.State.Requests, r => r.Cmd == "req_save_mission_progress");
            Assert.True(Servers.Errors.Length == 0, string.Join("\n", Servers.Errors));
        }
    }

    [Fact]
    public void DamageEffect_APointBonus_CountsOnce()
    {
        using (Servers s = Servers.Start("BattleScene"))
        {
            WaitForStart();
            // No caster: the base damage is 0 and there is no crit, so a hit lands exactly the point bonus.
            Entity target = Battle.enemyBase;
            int before = target.CurrentHealthPoint;
            new DamageEffect { damageBounsPoint = 100 }.Apply(null, target);
            Assert.Equal(before - 100, target.CurrentHealthPoint);
        }
    }

    [Fact]
    public void Hurricane_CastAgainFromThePool_KeepsItsSize()
    {
        using (Servers s = Servers.Start("BattleScene"))
        {
            WaitForStart();
            // A pooled skill object is cast, plays out and goes back to the pool; the next cast reuses it.
            Hurricane first = PoolManager.SpawnObject("hurricane", Vector3.zero, Quaternion.identity).GetComponent<Hurricane>();
            Game.Frames(1);
            first.Use(Team.Ally, 1, false);
            Assert.Equal(new Vector3(6f, 6f, 6f), first.centerTr.localScale);
            Assert.True(Game.Until(() => !first.gameObject.activeSelf, 10f), "the hurricane never ended");
            Hurricane again = PoolManager.SpawnObject("hurricane", Vector3.zero, Quaternion.identity).GetComponent<Hurricane>();
            Assert.Same(first, again);
            again.Use(Team.Ally, 1, false);
            Assert.Equal(new Vector3(6f, 6f, 6f), again.centerTr.localScale);
        }
    }
}
