/*
 * Holds a lobby button and its notice sprite for other scripts to set.
 */
using UnityEngine;

namespace Renvanex
{
    public class LobbyButton : MonoBehaviour
    {
        public UIButton button;
        public UISprite noticeSprite;
    }
}
