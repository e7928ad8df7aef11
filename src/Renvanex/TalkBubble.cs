/*
 * Shows a speech bubble: ShowTalk sets the text, plays the scale tween forward and the alpha tween
 * in reverse, and HideTalk plays the alpha tween forward.
 */
using UnityEngine;

namespace Renvanex
{
    public class TalkBubble : MonoBehaviour
    {
        public UILabel talkLabel;
        
        public TweenScale tweenScale;
        public TweenAlpha tweenAlpha;

        public void ShowTalk(string talk)
        {
            talkLabel.text = talk;
            tweenScale.PlayForward();
            tweenAlpha.PlayReverse();
        }
        public void HideTalk()
        {
            tweenAlpha.PlayForward();
        }

    }
}
