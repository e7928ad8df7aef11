/*
 * Stretches a mode bar to the screen width, fades it with an alpha tween, and finally starts the
 * battle's start effect and hides itself.
 */
using UnityEngine;

public class ModeStater : MonoBehaviour
{
    public UIWidget modeBarWidget;
    public TweenAlpha tweenAlpha;

    void Awake()
    {
        modeBarWidget.width = BattleUIMaster.screenWdith;
    }
    public void FinishAnimation()
    {
        tweenAlpha.PlayForward();
    }

    public void FinishTween()
    {
        BattleSceneManager.Instance.BattleStartEffect();
        gameObject.SetActive(false);
    }
}
