// J32: BattlePreparation's chapters and stages; a stage pays its energy (/battle/stageCost) and loads BattleScene;
// too little energy refuses.
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StageSelectTests
{
    const string Chapters = "StageManager/chapterView/chapterScrollView/chapterGrid";
    const string Stages = "StageManager/stageView/stageScrollView/stageGrid";

    /// <summary>Waits for the opening scroll to settle on the last unlocked chapter, then taps chapter index i.</summary>
    internal static void OpenChapter(int i)
    {
        UILabel title = Game.Object("StageManager/chapterView/chapterTitleLabel").GetComponent<UILabel>();
        // The title stays empty until the carousel has settled, and a tap before then is not
        // asserted on.
        Assert.True(Game.Until(() => title.text != "", 10f), "the chapter carousel never settled");
        Game.Click(Game.Object(Chapters).transform.GetChild(i).gameObject);
        // Two frames for the stage view to open.
        Game.Frames(2);
    }

    /// <summary>Stage i of chapter 1 chosen, its story before the battle skipped, until the battle plays.</summary>
    internal static BattleSceneManager StartStageSkippingStory(int i)
    {
        OpenChapter(0);
        // Stage indices start at 0, so StartStageSkippingStory(1) chooses stage 1-2.
        Game.Click(Stage(i).battleButton);
        SkipStory();
        BattleInput.WaitForStart();
        return Game.Find<BattleSceneManager>();
    }

    /// <summary>Waits for a story's line and taps its skip button.</summary>
    internal static void SkipStory()
    {
        TalkManager talk = null;
        // Skip is tapped only once the first line is up.
        Assert.True(Game.Until(() => (talk = Game.Find<TalkManager>()) != null && talk.nextObject.activeSelf, 30f), "no story");
        Game.Click(talk.skipButton);
    }

    internal static StagePanel Stage(int i) { return Game.Object(Stages).transform.GetChild(i).GetComponent<StagePanel>(); }


    /// <summary>
    /// One sprite name per star, joined with commas.
    /// </summary>
    static string Stars(StagePanel p) { return string.Join(",", p.startSprites.Select(s => s.spriteName)); }

    [Fact]
    public void J32_ChooseAStage_PaysItsEnergyAndLoadsTheBattle()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            OpenChapter(0);

            Assert.Equal("Chapter 1", Game.Object("StageManager/stageView/stageChapterLabel").GetComponent<UILabel>().text);
            Assert.Equal(new[] { "1-1", "1-2", "1-3" }, Enumerable.Range(0, 3).Select(i => Stage(i).stageLabel.text));
            Assert.Equal("star,star,star", Stars(Stage(0)));
            // Stage 1-2 starts with two stars, star_b being the one not yet earned; BattleEndTests
            // raises it to three.
            Assert.Equal("star,star,star_b", Stars(Stage(1)));
            Assert.True(Stage(2).cubeSprite.gameObject.activeSelf);

            // Stage 1-3 (no story): deck 1 costs 12 energy (the cards' energy at their levels).
            Game.Click(Stage(2).battleButton);
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "BattleScene", 20f), "BattleScene never loaded");

            // 80 energy before the stage, less deck 1's 12, leaves 68 on the server and in the
            // client.
            Assert.Equal(68, s.State.Accounts["10001"].Res.energy);
            Assert.Equal(68, GameData.userDataInfo.userResourceData.energy);
            Assert.Equal(3, GameData.selectStageData.stageId);
            Assert.Equal("Loading the story...", SceneLoadManager.Instance.tipLabel.text);
            // The energy mission counts the 12 spent.
            lock (s.State.Sync) Assert.Equal(12, s.State.Accounts["10001"].Mission("a_a_useEnergy").cnt);
        }
    }

    [Fact]
    public void Refusals_TooLittleEnergyAndServerErrors_KeepThePreparationAndTheEnergy()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            // Only the server's count is lowered, so the client still holds 80 (see the last
            // asserts) and its own check lets the request through.
            lock (s.State.Sync) s.State.Accounts["10001"].Res.energy = 5;
            OpenChapter(0);

            // The local count (80) lets the request go; the server answers 4 (too little energy).
            Game.Click(Stage(2).battleButton);
            CheckPopupManager check = null;
            Assert.True(Game.Until(() => (check = Game.Find<CheckPopupManager>()) != null, 10f), "no refusal shown");
            Assert.Equal("Not enough energy to enter the stage.", check.descriptionLabel.text);
            lock (s.State.Sync) Assert.Contains(s.State.Requests, r => r.Cmd == "req_consume_stage_cost" && r.ResultCode == 4);
            Game.Click(check.cancelButton);
            Game.Frames(2);

            // A server error (2) shows its message.
            s.Server.Fail("/battle/stageCost", 1, 2);
            Game.Click(Stage(2).battleButton);
            ConfirmPopupManager confirm = null;
            Assert.True(Game.Until(() => (confirm = Game.Find<ConfirmPopupManager>()) != null, 10f), "no error shown");
            Assert.Equal("The server did not answer. Please try again.", confirm.descriptionLabel.text);

            // Two seconds show that the error did not leave BattlePreparation.
            Game.Seconds(2f);
            Assert.Equal("BattlePreparation", SceneManager.GetActiveScene().name);
            // Neither refusal paid energy: the server keeps 5 and the client keeps 80.
            Assert.Equal(5, s.State.Accounts["10001"].Res.energy);
            Assert.Equal(80, GameData.userDataInfo.userResourceData.energy);
            Assert.True(Servers.Errors.Length == 0, string.Join("\n", Servers.Errors));
        }
    }

    [Fact]
    public void LockedChapter_IsGreyAndIgnoresTaps_AndBackReturnsToTheChapters()
    {
        using (Servers s = Servers.Start("BattlePreparation"))
        {
            // Clears reach 1-2, so chapter 2 stays locked: a tap neither opens it nor scrolls to it.
            UILabel title = Game.Object("StageManager/chapterView/chapterTitleLabel").GetComponent<UILabel>();
            Assert.True(Game.Until(() => title.text != "", 10f));
            ChapterPanel locked = Game.Object(Chapters).transform.GetChild(1).GetComponent<ChapterPanel>();
            Assert.True(locked.chapterSprite.isGrayScale);
            Game.Click(locked.gameObject);
            Game.Seconds(1f);
            // The title still names chapter 1 after the tap on chapter 2.
            Assert.Equal("The Quiet Shelter", title.text);
            Assert.False(Game.Find<StageManager>().stageViewObject.activeSelf);

            OpenChapter(0);
            Game.Click(Game.Object("StageManager/stageView/backButton"));
            Assert.True(Game.Object("StageManager/chapterView").activeSelf);
            Assert.False(Game.Find<StageManager>().stageViewObject.activeSelf);
            Assert.True(Servers.Errors.Length == 0, string.Join("\n", Servers.Errors));
        }
    }
}
