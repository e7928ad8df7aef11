// J4: SoundManager plays music and effects; the settings popup's two switches mute and unmute them and keep the choice.
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class SoundTests
{
    /// <summary>
    /// The music and effect players are children of SoundManager, found by name.
    /// </summary>
    static AudioSource Source(string name) { return Game.Object("SoundManager/" + name).GetComponent<AudioSource>(); }

    [Fact]
    public void J4_SoundAndMusic_PlayAndTheSettingSwitchesMuteAndUnmuteThem()
    {
        using Servers servers = Servers.Start("Lobby");
        // A few frames let SoundManager start the music before it is checked.
        Game.Frames(5);
        AudioSource music = Source("music"), effect = Source("effect");
        Assert.Equal("main", music.clip.name);
        Assert.True(music.isPlaying && !music.mute && !effect.mute);

        Game.Click(LobbyManager.Instance.settingButton);
        Game.Frames(2);
        // Opening settings plays the button effect.
        Assert.Equal("Button", effect.Played.Last().name);
        string popup = "PopupManager/panel/SettingPoppup/";

        // Each press flips one switch, mutes or unmutes its player at once, and saves the new
        // CheckMode under its own key.
        Game.Click(Game.Object(popup + "effectSoundButton"));
        Assert.True(effect.mute);
        Assert.Equal((int)SoundManager.CheckMode.OFF, PlayerPrefs.GetInt("effectSound"));
        Game.Click(Game.Object(popup + "backgroundSoundButton"));
        Assert.True(music.mute);
        Assert.Equal((int)SoundManager.CheckMode.OFF, PlayerPrefs.GetInt("backgroundSound"));

        Game.Click(Game.Object(popup + "effectSoundButton"));
        Game.Click(Game.Object(popup + "backgroundSoundButton"));
        Assert.False(effect.mute || music.mute);
        Assert.Equal((int)SoundManager.CheckMode.ON, PlayerPrefs.GetInt("effectSound"));
        Assert.Equal((int)SoundManager.CheckMode.ON, PlayerPrefs.GetInt("backgroundSound"));
    }

    [Fact]
    public void AKeptChoice_MutesTheNextStartAndTheSwitchShowsIt()
    {
        using Servers servers = Servers.Start();
        // The choice is saved before the scene loads, so the start of the scene reads it.
        PlayerPrefs.SetInt("backgroundSound", (int)SoundManager.CheckMode.OFF);
        Engine.LoadScene("Lobby");
        Game.Frames(5);
        Assert.True(Source("music").mute);
        Assert.False(Source("effect").mute);

        Game.Click(LobbyManager.Instance.settingButton);
        Game.Frames(2);
        string popup = "PopupManager/panel/SettingPoppup/";
        // Each switch's animator state must match the saved choice.
        Assert.True(Game.Object(popup + "backgroundSoundButton").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("OffState"));
        Assert.True(Game.Object(popup + "effectSoundButton").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("OnState"));
    }
}
