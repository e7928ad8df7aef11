// J5: a scene started without login (the editor's play button) fills GameData from the data assets.
using Renvanex;
using Xunit;

public class DirectStartTests
{
    [Fact]
    public void J5_DirectSceneStart_FillsGameDataAndShowsThePlayer()
    {
        Game.Start("Lobby");
        Game.Frames(5);

        Assert.Equal("10001", GameData.userDataInfo.userData.id);
        Assert.NotEmpty(GameData.gameCardDataInfoList);
        Assert.NotNull(GameData.characterDataDictionary);
        Assert.Equal(GameData.userDataInfo.userData.name, LobbyManager.Instance.userNameLabel.text);
        Assert.Equal(GameData.userDataInfo.userData.level.ToString(), LobbyManager.Instance.userLevelLabel.text);
    }
}
