// temp
using UnityEngine;
public class UIRect : MonoBehaviour {}
public class UIWidget : UIRect {}
public class UIBasicSprite : UIWidget {}
public class UISprite : UIBasicSprite {}
public class UITexture : UIBasicSprite {}
public class UI2DSprite : UIBasicSprite {}
public class UILabel : UIWidget {}
public class UIPanel : UIRect {}
public class UIButtonColor : MonoBehaviour { public enum State { Normal, Hover, Pressed, Disabled } }
public class UIButton : UIButtonColor {}
public class UIGrid : MonoBehaviour {}
public class UITable : MonoBehaviour {}
public class UIScrollView : MonoBehaviour { public enum Movement { Horizontal, Vertical, Unrestricted, Custom } }
public class UIDragScrollView : MonoBehaviour {}
public class UICamera : MonoBehaviour {}
public class UIEventListener : MonoBehaviour {}
public class UIDragDropItem : MonoBehaviour { protected virtual void Awake(){} protected virtual void OnPress(bool p){} protected virtual void OnDragStart(){} protected virtual void OnDrag(Vector2 d){} protected virtual void OnDragEnd(){} protected virtual void OnDragDropRelease(GameObject s){} protected virtual void OnClone(GameObject o){} }
public class UIProgressBar : UIWidgetContainer {}
public class UIWidgetContainer : MonoBehaviour {}
public class UISlider : UIProgressBar {}
public class UIToggle : UIWidgetContainer {}
public class UIInput : MonoBehaviour {}
public class UIPopupList : UIWidgetContainer {}
public class UIAtlas : MonoBehaviour {}
public class UITweener : MonoBehaviour {}
public class TweenPosition : UITweener {}
public class TweenAlpha : UITweener {}
public class TweenScale : UITweener {}
public class TweenWidth : UITweener {}
public class SpringPanel : MonoBehaviour {}
public class UIDrawCall : MonoBehaviour {}
public class BetterList<T> {}
public class EventDelegate {}
public static class NGUITools {}
public static class Localization {}
