// Test support for the social jobs: logging a player in through the developer login (so the Lobby loads the
// player's clan the way a logged-in start does), and finding the rows a list shows.
using System.Collections.Generic;
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

static class Social
{
    /// <summary>Fresh servers and app; the player types the id on the developer login and reaches the Lobby.</summary>
    public static Servers LogIn(string userId, System.Action<Servers> before = null)
    {
        Servers servers = Servers.LogIn(userId, before);
        Assert.True(Game.Until(() => ClanPopupManager.Instance != null && !GameData.isCheckWebMessage), Game.LogText);
        Game.Frames(10);
        return servers;
    }

    /// <summary>Runs frames until the chat server has the player logged in (the clan chat popup connects when it opens).</summary>
    public static void ChatLoggedIn(Servers servers, string userId)
    {
        Assert.True(Game.Until(() => servers.State.Find(userId).ClientAddress != null, 10f), Game.LogText);
    }

    /// <summary>The active rows of type T under parent, in sibling order.</summary>

    public static List<T> Rows<T>(Component parent) where T : Component
    {
        return Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i))
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<T>()).Where(c => c != null).ToList();
    }

    /// <summary>Runs frames until the popup has started and its close button is enabled (its opening tween ran CheckAnimation).</summary>
    public static void Opened(UIButton closeButton)
    {
        Game.Frames(2);
        Assert.True(Game.Until(() => closeButton.enabled, 5f), "popup did not open\n" + Game.LogText);
    }
}
