/*
 * Turns a physical distance into the event system's pixel drag threshold, so a drag needs about
 * the same finger travel on any screen density.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MobileTouch : MonoBehaviour {

    public EventSystem eventSystem;

    /// <summary>
    /// 1인치 = 2.54센티미터
    /// </summary>
    private const float inchToCm = 2.54f;

    /// <summary>
    /// 모바일 터치 민감도 측정치
    /// </summary>
    private float dragThresholdCM = 0.5f;

    private void Awake()
    {
        SetDragThreshold();
    }

    private void SetDragThreshold()
    {
        if (eventSystem != null)
        {
            // At 320 dpi, 0.5 * 320 / 2.54 ≈ 62.99, which the cast cuts to 62 pixels.
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }
    }
}
