// J33: a stage with a story plays its talk lines before or after the battle, where the code plays them: a
// lobby-before story in BattlePreparation (its end loads BattleScene), a battle-before story in BattleScene before
// the mode intro, a battle-after story after a win before the result, a lobby-after story back in BattlePreparation.
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests
{
    static TalkManager Talk() { return Game.Find<TalkManager>(); }

    /// <summary>Waits until the shown line is fully typed (the next mark appears) and returns it.</summary>
    static string Line()
    {
        Assert.True(Game.Until(() => Talk() != null && Talk().nextObject.activeSelf, 10f), "no talk line finished");
        return Talk().characterNameLabel.text + ": " + Talk().talkLabel.text;
    }

    static void Next() { Game.Click(Talk().nextButton); }

    static bool InScene(string name) { return Game.Until(() => SceneManager.GetActiveScene().name == name, 20f); }

    [Fact]
    public void J33_Story_BeforeTheStage_PlaysItsLinesThenLoadsTheBattle()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            StageSelectTests.OpenChapter(0);
            Game.Click(StageSelectTests.Stage(0).battleButton);

            Assert.Equal("Sasha: Commander, machines were seen near the old road.", Line());
            TalkManager talk = Talk();
            Assert.True(talk.transform.Find("sasha").gameObject.activeSelf);
            Next();
            Assert.Equal("Tracey: I saw them too. They're heading for us.", Line());
            Assert.Equal("tracey", Talk().textureCharacter.mainTexture.name);
            Next();
            Assert.Equal("Sasha: Let's stop them before they reach the shelter.", Line());
            Game.Seconds(1f);
            Assert.Equal("BattlePreparation", SceneManager.GetActiveScene().name);

            Next();
            Assert.True(InScene("BattleScene"), "the story's end did not load the battle");
            Assert.False(talk.gameObject.activeSelf);
            Assert.Equal(68, s.State.Accounts["10001"].Res.energy);
        }
    }

    [Fact]
    public void Skip_EndsTheStoryAtOnce()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            StageSelectTests.OpenChapter(0);
            Game.Click(StageSelectTests.Stage(0).battleButton);
            Line();
            Game.Click(Talk().skipButton);
            Assert.True(InScene("BattleScene"), "skip did not load the battle");
        }
    }

    [Fact]
    public void J33_Story_BeforeTheBattle_PlaysInBattleSceneThenTheModeIntro()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            StageSelectTests.OpenChapter(0);
            Game.Click(StageSelectTests.Stage(1).battleButton);
            Assert.True(InScene("BattleScene"), "BattleScene never loaded");

            BattleSceneManager battle = Game.Find<BattleSceneManager>();
            Assert.Equal("Sasha: They're attacking the shelter itself!", Line());
            TalkManager talk = Talk();
            Assert.False(battle.defenceModeEffect.activeSelf);
            Next();
            Assert.Equal("???: Hold on until the storm passes.", Line());
            Next();
            Assert.Equal("Sasha: You heard it. We just need to hold out!", Line());
            Next();
            Game.Frames(2);

            Assert.False(talk.gameObject.activeSelf);
            Assert.True(battle.defenceModeEffect.activeSelf || battle.isPlay, "the defence intro did not follow the story");
        }
    }

    [Fact]
    public void J33_Story_AfterAWin_PlaysBeforeTheResultAndBackInThePreparation()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            BattleSceneManager battle = StageSelectTests.StartStageSkippingStory(1);
            Assert.True(Game.Until(() => !battle.isPlay, 40f), "the defence never ended");
            Assert.True(battle.isClear);

            // The after-battle story comes before the result is sent and shown.
            Assert.Equal("Tracey: The storm is over. The shelter held!", Line());
            TalkManager talk = Talk();
            BattleUIMaster hud = Game.Find<BattleUIMaster>();
            Assert.False(hud.winResult.activeInHierarchy);
            lock (s.State.Sync) Assert.DoesNotContain(s.State.Requests, r => r.Cmd == "req_stage_clear_result");
            Next();
            Assert.Equal("Sasha: Everyone, back inside before the next wave.", Line());
            Next();
            Assert.True(Game.Until(() => hud.winResult.activeInHierarchy, 10f), "no win screen after the story");
            lock (s.State.Sync) Assert.Contains(s.State.Requests, r => r.Cmd == "req_stage_clear_result");

            // Back in BattlePreparation a won stage with a lobby-after story plays it, then forgets the stage.
            GameObject exit = null;
            Assert.True(Game.Until(() => (exit = GameObject.Find("BattleUIMaster/result/exitButton")) != null, 10f), "no exit");
            Game.Click(exit);
            Assert.True(InScene("BattlePreparation"), "the exit did not go back");
            Assert.Equal("Sasha: Commander, the shelter is safe for now.", Line());
            Next();
            Assert.Equal("The Voice: Safe? Nothing is safe for long.", Line());
            Next();
            Game.Frames(2);
            Assert.False(talk.gameObject.activeSelf);
            Assert.Null(GameData.selectStageData);
        }
    }

    [Fact]
    public void ALoss_SkipsTheAfterBattleStory()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            // Stage 1-1 has an after-battle story, but its battle is lost when nobody plays a card.
            BattleSceneManager battle = StageSelectTests.StartStageSkippingStory(0);
            Assert.True(Game.Until(() => !battle.isPlay, 150f), "the battle did not end");

            BattleUIMaster hud = Game.Find<BattleUIMaster>();
            Assert.True(Game.Until(() => hud.loseResult.activeInHierarchy, 10f), "no lose screen");
            Assert.False(battle.isClear);
            Assert.Null(Talk());   // no story is showing
        }
    }
}
