// J36 the battle boosts: each spends a stored boost or 30 gems and acts; the used boosts are reported at the end
// (/inventory/itemManagement). BattleScene started on its own (stage 1-1) behind the certificate.
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static BattleInput;

public class BoostTests
{
    static SpecialBuff Button(string name) { return Game.Object("BattleUIMaster/battleUI/buffRoot/" + name).GetComponent<SpecialBuff>(); }

    static bool Full(Entity e) { return e.CurrentHealthPoint == (int)e.statList.stats[StatType.HealthPoint].FinalValue; }

    [Fact]
    public void J36_BattleBoosts_SpendAStoredBoostOrGemsAndAct()
    {
        using (Servers s = Servers.Start("BattleScene"))
        {
            WaitForStart();
            Assert.Equal(new[] { "x2", "x1", "x1", "x30" }, new[] { "airBlast", "coreMax", "railGun", "wideHeal" }.Select(n => Button(n).valueLabel.text));

            // Rail gun (one stored): the ship fires its great cannon into the enemies before it.
            Entity target = null;
            Assert.True(Game.Until(() => (target = Enemies.FirstOrDefault(e => e.myTr.position.x < -24f && e.myTr.position.x > -36f
                && Mathf.Abs(e.myTr.position.y) < 2.5f)) != null, 40f), "no enemy came near the ship");
            Boost("railGun");
            Assert.True(Game.Until(() => target.isDead, 3f), "the rail gun missed");
            Assert.False(Button("railGun").buttonCollider.enabled);

            // Core max (one stored): the core gauge fills at once; the core pays for three cards.
            Boost("coreMax");
            Assert.Equal(10f, Hud.CoreValue);
            Assert.Equal("10", Hud.coreValuelabel.text);
            Game.Frames(1);
            Assert.True(Drag(Card("sasha"), new Vector2(-20f, 2f)));
            Assert.True(Drag(Card("tracey"), new Vector2(-20f, -2f)));
            Assert.True(Drag(Card("alice"), new Vector2(-24f, 0f)));
            Assert.Equal(3, Allies.Length);

            // Wide heal (none stored, so 30 gems): every ally is healed to full.
            Assert.True(Game.Until(() => Allies.Any(e => !e.isDead && !Full(e)), 30f), "no ally was hurt");
            Boost("wideHeal");
            Assert.All(Allies.Where(e => !e.isDead), e => Assert.True(Full(e)));
            Assert.Equal(470, GameData.userDataInfo.userResourceData.gem);

            // Three boosts in one battle: the boost bar goes away.
            Assert.False(Hud.buffRoot.activeSelf);

            // The end reports the boosts used; the server takes them from the store, and gems for the one it lacks.
            Assert.True(Game.Until(() => Hud.loseResult.activeInHierarchy, 120f), "the battle did not end");
            Game.Seconds(1f);
            Game.Click(Game.Object("BattleUIMaster/result/exitButton"));
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "BattlePreparation", 10f), "the exit did not go back");
            Game.Seconds(1f);
            lock (s.State.Sync)
            {
                var account = s.State.Accounts["10001"];
                Assert.Equal(new[] { 2, 0, 0, 0 }, new[] { "buff01", "buff02", "buff03", "buff04" }.Select(id => account.Buffs.Single(b => b.id == id).cnt));
                Assert.Equal(470, account.Res.gem);
                Assert.Equal(3, account.Mission("m_b_useBuffitem").cnt);
            }
            Assert.Equal(470, GameData.userDataInfo.userResourceData.gem);
            Assert.True(Servers.Errors.Length == 0, string.Join("\n", Servers.Errors));
        }
    }

    [Fact]
    public void AirBlast_ThrowsEveryEnemyBack_AndTheButtonCoolsDown()
    {
        using (Servers s = Servers.Start("BattleScene"))
        {
            WaitForStart();
            Assert.True(Game.Until(() => Enemies.Count(e => e.myTr.position.x < 10f) >= 2, 40f), "no enemy came");
            Unit[] near = Enemies.OfType<Unit>().Where(e => e.myTr.position.x < 10f).ToArray();
            float[] before = near.Select(e => e.myTr.position.x).ToArray();
            Boost("airBlast");
            SpecialBuff blast = Button("airBlast");
            Assert.False(blast.buttonCollider.enabled);
            Assert.False(blast.valueLabel.gameObject.activeSelf);
            Game.Seconds(1.5f);
            for (int i = 0; i < near.Length; i++)
                Assert.True(near[i].myTr.position.x > before[i] + 20f, near[i].entityID + " stayed at " + near[i].myTr.position);

            // Ten seconds later the button is ready again, one stored boost fewer.
            Game.Seconds(9f);
            Assert.True(blast.buttonCollider.enabled);
            Assert.Equal("x1", blast.valueLabel.text);
            Assert.Equal(500, GameData.userDataInfo.userResourceData.gem);
        }
    }
}
