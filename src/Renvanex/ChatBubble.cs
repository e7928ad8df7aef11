/*
 * Lays out one chat message bubble, reports its height, and tracks whether it is still visible
 * while the list scrolls. Setting fills the name, level and message labels, then either anchors
 * the background to the message label or sizes it from the name row, depending on which is wider.
 * Update runs only while the scroll view has vertical momentum. When the bubble changes from
 * visible to hidden, Update calls TopCheck or BottomCheck on clanChatManger, depending on which
 * side of world y 0 it left by.
 */
using System.Text;
using UnityEngine;

namespace Renvanex
{
    public class ChatBubble : MonoBehaviour
    {
        /// <summary>
        /// Chooses between the player and non-player anchor offsets, and decides whether the
        /// message label is shifted in the narrow case.
        /// </summary>
        public bool isPlayer;
        public UITable table;
        public UISprite masterMarkSprite;
        public UILabel userNameLabel;
        public UILabel userLevelLabel;
        public UILabel bubbleChatLabel;

        public UISprite bubbleBackgroundSprite;
        /// <summary>
        /// Set to the background height at the end of each Setting call; it starts at 90, the same
        /// fixed height the narrow layout uses.
        /// </summary>
        [HideInInspector] public int bubbleSize = 90;

        /// <summary>
        /// Update calls TopCheck or BottomCheck on this manager when the bubble scrolls out of
        /// view, so it must be assigned before scrolling starts.
        /// </summary>
        [HideInInspector] public ClanChatManager clanChatManger;  

        [HideInInspector] public Transform panelTransform;

        [HideInInspector] public int index; 


        /// <summary>
        /// Home position of the message label in player layouts; the narrow player case shifts a
        /// copy of it to the left.
        /// </summary>
        private Vector2 bubbleChatLabelPos = new Vector2(312.0f,-26.0f);
        /// <summary>
        /// Restored as the background position in the narrow case, where the background is sized
        /// directly rather than anchored.
        /// </summary>
        public Vector2 startBubbleBackgroundSpritePos; 

        [HideInInspector] public UIScrollView uiScrollView;
        [HideInInspector] public UIPanel scrollPanel; 
        /// <summary>
        /// Last visibility seen by Update, so manager callbacks fire only on a change; it starts
        /// false.
        /// </summary>
        bool isVisible;

        private void Awake()
        {
            panelTransform = transform;
        }
        /// <summary>
        /// Returns the bubble height so the caller can stack bubbles, and names the GameObject
        /// after index.
        /// </summary>
        public int Setting(ChatData chatData, bool isMaster,int index)
        {
            name = index.ToString();
            this.index = index; 
            
            userNameLabel.text = chatData.name;
            masterMarkSprite.gameObject.SetActive(isMaster);

            // A level of 0 or below shows "-": level 0 gives "(Lv.-)", while level 12 gives
            // "(Lv.12)".
            string levelString = "-";

            if(chatData.level > 0)
            {
                levelString = chatData.level.ToString(); 
            }

            StringBuilder sb = new StringBuilder("(Lv.").Append(levelString).Append(")");
            userLevelLabel.text = sb.ToString(); 

            // Header row width, used to decide whether the message or the header sets the bubble
            // width.
            int nameWidth = masterMarkSprite.width + userNameLabel.width + userLevelLabel.width;

            bubbleChatLabel.text = chatData.chat;

            // Lays out the table after the texts change and before the widths are compared and
            // anchors are set.
            table.Reposition();

            // Wide message: the background follows the message label through anchors with fixed
            // pixel margins, so its height grows with the text. Narrow message: the width becomes
            // nameWidth + 60 and the height is fixed at 90.
            if (nameWidth < bubbleChatLabel.width)
            { 
                if (isPlayer)
                {
                    // Player margins are -6 on the left and +44 on the right; the other layout
                    // mirrors them with -52 and +10.
                    bubbleBackgroundSprite.leftAnchor.Set(bubbleChatLabel.transform, 0.0f, -6.0f);
                    bubbleBackgroundSprite.rightAnchor.Set(bubbleChatLabel.transform, 1.0f, 44.0f);
                    bubbleBackgroundSprite.bottomAnchor.Set(bubbleChatLabel.transform, 0.0f, -14.0f);
                    bubbleBackgroundSprite.topAnchor.Set(bubbleChatLabel.transform, 1.0f, 52.0f);
                    bubbleChatLabel.transform.localPosition = bubbleChatLabelPos;
                    // ResetAnchors then UpdateAnchors applies the new anchor targets at once, so
                    // the height read at the end reflects them.
                    bubbleBackgroundSprite.ResetAnchors();
                    bubbleBackgroundSprite.UpdateAnchors();
                }
                else
                {
                    bubbleBackgroundSprite.leftAnchor.Set(bubbleChatLabel.transform, 0.0f, -52.0f);
                    bubbleBackgroundSprite.rightAnchor.Set(bubbleChatLabel.transform, 1.0f, 10.0f);
                    bubbleBackgroundSprite.bottomAnchor.Set(bubbleChatLabel.transform, 0.0f, -14.0f);
                    bubbleBackgroundSprite.topAnchor.Set(bubbleChatLabel.transform, 1.0f, 52.0f);
                    bubbleBackgroundSprite.ResetAnchors();
                    bubbleBackgroundSprite.UpdateAnchors();
                }
            }
            else
            {
                
                bubbleBackgroundSprite.transform.localPosition = startBubbleBackgroundSpritePos; 
                if (isPlayer)
                {
                    bubbleBackgroundSprite.width = 60 + nameWidth;
                    bubbleBackgroundSprite.height = 90;
                  
                    Vector2 pos = bubbleChatLabelPos;
                    // For example, with nameWidth 200 and label width 120, x = 312 - (200 - 120 +
                    // 3) = 229, which moves the label 83 pixels left.
                    pos.x -= nameWidth - bubbleChatLabel.width + 3;
                    bubbleChatLabel.transform.localPosition = pos;
                }
                else
                {
                    bubbleBackgroundSprite.width = 60 + nameWidth;
                    bubbleBackgroundSprite.height = 90;
                }
            }
            
           
            // This is the anchored height in the wide case and 90 in the narrow case.
            bubbleSize = bubbleBackgroundSprite.height;
            return bubbleSize;
        }
        void Update()
        {
            // Mathf.Abs makes scrolling in either direction count; when the list is still, no
            // visibility work is done.
            if (scrollPanel != null && Mathf.Abs(uiScrollView.currentMomentum.y) > 0.0f)
            {
                bool isVisibleCheck = scrollPanel.IsVisible(bubbleBackgroundSprite);
                if(isVisibleCheck != isVisible)
                {
                    isVisible = isVisibleCheck;
                    if(isVisible == false)
                    {  
                      
                        // Leaving above y 0 reports TopCheck and leaving below reports
                        // BottomCheck. At exactly 0, neither is called.
                        if(panelTransform.position.y > 0.0f)
                        {
                            clanChatManger.TopCheck(this);
                        }
                        else if(panelTransform.position.y < 0.0f)
                        {
                            clanChatManger.BottomCheck(this);
                        }
                    }
                }
            }
        }
    }
}
