// J38 the end of a battle: a win (stage 1-2, a defence held until its timer runs out, chosen in BattlePreparation)
// scores its stars, reports /battle/stageClear and the missions and shows the win screen; the exit goes back.
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static BattleInput;

public class BattleEndTests
{
    /// <summary>Stage 1-2 chosen in BattlePreparation, its story before the battle skipped.</summary>
    static void StartStage1_2() { StageSelectTests.StartStageSkippingStory(1); }

    [Fact]
    public void J38_BattleEnd_AWinScoresTheStarsReportsAndShowsTheRewards()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            StartStage1_2();
            BattleSceneManager battle = Battle;
            // Stage 1-2 is a defence, so there is no enemy base to attack, only the 30-second
            // timer.
            Assert.False(battle.enemyBase.gameObject.activeSelf);
            Assert.Equal("00:30", Hud.defenseTimerLabel.text);
            // Two units hold the line before the ship.
            Assert.True(Drag(Card("sasha"), new Vector2(-32f, 1f)));
            // The second card's collider is off until it can be played again; dragging it sooner
            // would fail the next assert.
            Assert.True(Game.Until(() => Card("tracey").GetComponent<BoxCollider>().enabled, 10f));
            Assert.True(Drag(Card("tracey"), new Vector2(-32f, -1f)));
            int coins, played, units;
            // Counts are taken before the battle ends so the later asserts check the change, not
            // the seeded values. Sync guards the state the server writes.
            lock (s.State.Sync)
            {
                var account = s.State.Accounts["10001"];
                (coins, played, units) = (account.Res.coin, account.Mission("d_a_playStoryMode").cnt, account.Mission("m_b_useUnitcard").cnt);
            }

            // 40 seconds leaves room beyond the 30-second timer.
            Assert.True(Game.Until(() => !battle.isPlay, 40f), "the defence never ended");
            Assert.True(battle.isClear);
            Assert.Equal("00:00", Hud.defenseTimerLabel.text);

            // Stage 1-2's after-battle story (J33, StoryTests) comes before the report and the win screen.
            StageSelectTests.SkipStory();
            Assert.True(Game.Until(() => Hud.winResult.activeInHierarchy, 10f), "no win screen");
            // Lets the win screen bring up its stars and values before they are read.
            Game.Seconds(4.5f);
            BattleWinUI win = Hud.winResult.GetComponent<BattleWinUI>();
            Assert.True(win.leftStar.activeSelf && win.cneterStar.activeSelf && win.rightStar.activeSelf);
            Assert.Equal("Hold out until time runs out", win.oneStarLabel.text);
            Assert.Equal("Defeat 5 enemies or more", win.twoStarLabel.text);
            Assert.Equal("Keep base health at 50% or more", win.threeStarLabel.text);
            Assert.Equal("250", win.goldValueLabel.text);
            Assert.Equal("40", win.expValueLabel.text);
            Assert.Equal("32%", win.expRatioLabel.text);
            Assert.True(win.cubeResult.activeSelf);

            lock (s.State.Sync)
            {
                GameServer.RequestRecord clear = s.State.Requests.Single(r => r.Cmd == "req_stage_clear_result");
                // Three stars reported, matching the three stars shown.
                Assert.Equal(("1", "2", "3"), (clear.Form["chapterId"], clear.Form["stageId"], clear.Form["acquiredStar"]));
                var account = s.State.Accounts["10001"];
                Assert.Equal(3, account.Clears.Single(c => c.chapterNumber == 1 && c.stageNumber == 2).acquiredStar);
                // The 250 gold shown on the win screen is what the server adds.
                Assert.Equal(coins + 250, account.Res.coin);
                Assert.Equal(played + 1, account.Mission("d_a_playStoryMode").cnt);
                // One unit-card use for each of the two cards dragged.
                Assert.Equal(units + 2, account.Mission("m_b_useUnitcard").cnt);
                Assert.Equal(1, account.Mission("m_b_storyClear_sasha").cnt);
            }
            Assert.Equal(3, GameData.userDataInfo.clearStageDataList.Single(c => c.chapterNumber == 1 && c.stageNumber == 2).acquiredStar);
            Assert.Equal("CUBE_1", GameData.getCubeId);

            Game.Click(Game.Object("BattleUIMaster/result/exitButton"));
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "BattlePreparation", 10f), "the exit did not go back");
            Assert.True(Servers.Errors.Length == 0, string.Join("\n", Servers.Errors));
        }
    }

    [Fact]
    public void StageClear_AFailedReportIsSentAgain()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            // With one failure the first report gets the injected 2 and the resend goes through
            // with 1.
            Assert.Equal(new[] { 2, 1 }, WinWhileReportsFail(s, 1));
            lock (s.State.Sync)
            {
                // After the resend the client's stars for 1-2 match the server's.
                Assert.Equal(s.State.Accounts["10001"].Clears.Single(c => c.chapterNumber == 1 && c.stageNumber == 2).acquiredStar,
                    GameData.userDataInfo.clearStageDataList.Single(c => c.chapterNumber == 1 && c.stageNumber == 2).acquiredStar);
            }
        }
    }

    [Fact]
    public void StageClear_ThreeFailedReportsStillShowTheResult()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            // Three failed tries are the reports counted when the win screen shows, and the screen
            // still appears.
            Assert.Equal(new[] { 2, 2, 2 }, WinWhileReportsFail(s, 3));
        }
    }

    /// <summary>Plays stage 1-2 to its win screen while the first stage-clear reports fail; the result codes the reports got.</summary>
    static int[] WinWhileReportsFail(Servers s, int failures)
    {
        StartStage1_2();
        // Set before the battle ends so the failures hit the first reports.
        s.Server.Fail("/battle/stageClear", failures, 2);

        Assert.True(Game.Until(() => !Battle.isPlay, 40f), "the defence never ended");
        StageSelectTests.SkipStory();
        Assert.True(Game.Until(() => Hud.winResult.activeInHierarchy, 10f), "no win screen");
        // Result codes in the order the reports arrived.
        lock (s.State.Sync) return s.State.Requests.Where(r => r.Cmd == "req_stage_clear_result").Select(r => r.ResultCode).ToArray();
    }
}
