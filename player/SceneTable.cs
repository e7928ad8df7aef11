// The player's scene table: for each scene the scripts load, its root objects (a component type, or a view under
// Assets/Scenes where the root needs inspector values). Index order is the build order.
using Renvanex;
using UnityEngine;

public static class SceneTable
{
    public static void Register()
    {
        Engine.RegisterScene("Intro", () =>
        {
            Common();
            Engine.SceneRoot("IntroManager", typeof(IntroManager));
            Engine.SceneRoot("BundleManager", typeof(BundleManager));
        });
        Engine.RegisterScene("Lobby", () =>
        {
            Common();
            Engine.SceneView("Scenes/Lobby/DataLoadManager");
            Engine.SceneView("Scenes/Lobby/GameSettingValue");
            Engine.SceneView("Scenes/Lobby/ShelterCamera");
            Engine.SceneView("Scenes/Lobby/ShelterManager");
            Engine.SceneView("Scenes/Lobby/LobbyManager");
        });
        Engine.RegisterScene("Shop", () =>
        {
            Common();
            Engine.SceneView("Scenes/Lobby/DataLoadManager");
            Engine.SceneRoot("ShopManager", typeof(ShopManager));
        });
        Engine.RegisterScene("BattlePreparation", () =>
        {
            Common();
            Engine.SceneView("Scenes/Lobby/DataLoadManager");
            Engine.SceneRoot("StageManager", typeof(StageManager));
            Engine.SceneRoot("DeckManager", typeof(DeckManager));
        });
        Engine.RegisterScene("BattleScene", () =>
        {
            Common();
            Engine.SceneView("Scenes/Lobby/DataLoadManager");
            Engine.SceneRoot("BattleSceneManager", typeof(BattleSceneManager));
        });
        Engine.RegisterScene("Friend", () =>
        {
            Common();
            Engine.SceneView("Scenes/Lobby/DataLoadManager");
            Engine.SceneRoot("FriendManager", typeof(FriendManager));
        });
        Engine.RegisterScene("Ranking", () =>
        {
            Common();
            Engine.SceneView("Scenes/Lobby/DataLoadManager");
            Engine.SceneRoot("RankingManager", typeof(RankingManager));
        });
        Engine.RegisterScene("Mission", () =>
        {
            Common();
            Engine.SceneView("Scenes/Lobby/DataLoadManager");
            Engine.SceneRoot("MissionManager", typeof(MissionManager));
        });
        Engine.RegisterScene("TempIntro", () =>
        {
            Common();
            Engine.SceneRoot("TempIntroManager", typeof(TempIntroManager));
        });
    }

    // Every scene's UI camera and popup layer.
    static void Common()
    {
        Engine.SceneView("Scenes/UI Root");
        Engine.SceneView("Scenes/PopupManager");
    }
}
