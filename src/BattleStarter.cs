/*
 * Ends the battle through BattleSceneManager when it is not playing, then deactivates its own
 * GameObject.
 */
using UnityEngine;

public class BattleStarter : MonoBehaviour
{

    public void BattleState()
    {
        if (!BattleSceneManager.Instance.isPlay)
        {
            BattleSceneManager.Instance.BattleEnd();
        }

        gameObject.SetActive(false);
    }
}
