// The player's scene table: for each scene the scripts load, its root objects, each a view under Assets/Scenes
// (Assets/Scenes/<scene>/<root>.prefab.json) holding the inspector values the root needs. Index order is the build order.
using UnityEngine;

public static class SceneTable
{
    public static void Register()
    {
        Scene("Intro", "IntroManager", "BundleManager");
        Scene("Lobby", "ShelterManager", "LobbyManager", "ClanPopupManager");
        Scene("Shop", "ShopManager");
        Scene("BattlePreparation", "StageManager", "DeckManager");
        Scene("BattleScene", "MapManager", "ComponentPool", "BattleUIMaster", "ScreenHandler", "GeneratorManager", "BattleSkillManager",
            "PoolManager", "BattleSceneManager", "BattleAi");
        Scene("Friend", "FriendManager");
        Scene("Ranking", "RankingManager");
        Scene("Mission", "MissionManager");
        Scene("TempIntro", "TempIntroManager");
    }

    // Every scene has the UI camera and the popup layer; every scene but Intro and TempIntro starts with
    // DataLoadManager, which fills GameData when the scene is played without a login.
    static void Scene(string name, params string[] roots)
    {
        Engine.RegisterScene(name, () =>
        {
            Engine.SceneView("Scenes/UI Root");
            Engine.SceneView("Scenes/PopupManager");
            if (name != "Intro" && name != "TempIntro") Engine.SceneView("Scenes/DataLoadManager");
            foreach (string root in roots) Engine.SceneView("Scenes/" + name + "/" + root);
        });
    }
}
