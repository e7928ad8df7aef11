// J44: the Ranking scene shows the global and the local (same country) lists and the player's own rank in each.
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class RankingTests
{
    /// <summary>
    /// The top three ranks show a medal sprite named after the rank instead of label text, so both
    /// are read here as one string, such as "medal 1" or "7".
    /// </summary>
    static string Rank(PersonalRankingPanel row)
    {
        return row.topRankingSprite.gameObject.activeSelf ? "medal " + row.topRankingSprite.spriteName : row.rankingLabel.text;
    }

    [Fact]
    public void J44_Ranking_ShowsGlobalAndLocalListsAndThePlayersOwnRank()
    {
        using (Servers servers = Social.LogIn("10001"))
        {
            Game.Click(Game.Object("LobbyManager/right/rankingButton"));
            Assert.True(Game.Until(() => Game.Find<RankingManager>() != null, 10f), Game.LogText);
            RankingManager ranking = Game.Find<RankingManager>();
            // Rows arrive after the scene loads, so wait for all seven before reading the grid.
            Assert.True(Game.Until(() => Social.Rows<PersonalRankingPanel>(ranking.globalUIGrid).Count == 7), Game.LogText);
            var global = Social.Rows<PersonalRankingPanel>(ranking.globalUIGrid);
            Assert.Equal(new[] { "Hana", "Yuri", "Commander", "Mina", "Jun", "Leo", "Kai" }, global.Select(r => r.nameLabel.text));
            Assert.Equal(new[] { "medal 1", "medal 2", "medal 3", "4", "5", "6", "7" }, global.Select(Rank));
            Assert.Equal("1500", global[0].rankingPointabel.text);

            var local = Social.Rows<PersonalRankingPanel>(ranking.localUIGrid);
            // Five of the seven global names appear here, with Hana and Leo left out.
            Assert.Equal(new[] { "Yuri", "Commander", "Mina", "Jun", "Kai" }, local.Select(r => r.nameLabel.text));

            Assert.Equal("Commander", ranking.globalUserRankingPanel.nameLabel.text);
            Assert.Equal("medal 3", Rank(ranking.globalUserRankingPanel));
            // The player is third globally but second in the local list.
            Assert.Equal("medal 2", Rank(ranking.localUserRankingPanel));
            Assert.Equal(2, GameData.userDataInfo.userData.rankingAll);

            // Clans by clan point, and the player's own clan in first place.
            Assert.Equal(new[] { "Iron Shelter", "Night Owls", "Sun Riders" }, Social.Rows<ClanRankingPanel>(ranking.globalClanGrid).Select(r => r.nameLabel.text));
            Assert.Equal("Iron Shelter", ranking.globalClanRankingPanel.nameLabel.text);
            // The "no clan" object stays hidden because the player's clan is ranked.
            Assert.True(ranking.globalClanRankingPanel.topRankingSprite.gameObject.activeSelf && !ranking.noneClanObject.activeSelf);
            Assert.Equal("1", ranking.globalClanRankingPanel.topRankingSprite.spriteName);
            Assert.Empty(Servers.Errors);
        }
    }

    [Fact]
    public void Ranking_RetriesFiveTimesThenSaysTheServerDidNotAnswer()
    {
        using (Servers servers = Servers.Start())
        {
            // Fail exactly as many times as the scene tries, so every attempt fails. The count of
            // five below shows the scene stops there and does not send a sixth request.
            servers.Server.Fail("/ranking/data", 5);
            Engine.LoadScene("Ranking");
            Assert.True(Game.Until(() => Game.Find<ConfirmPopupManager>() != null), Game.LogText);
            Assert.Equal(NGUILocalization.GetValue("serverResponseError"), Game.Find<ConfirmPopupManager>().descriptionLabel.text);
            Assert.Equal(5, servers.State.Requests.Count(r => r.Cmd == "req_ranking_data"));
            // After the final failure, no rows are built.
            Assert.Empty(Social.Rows<PersonalRankingPanel>(Game.Find<RankingManager>().globalUIGrid));
        }
    }
}
