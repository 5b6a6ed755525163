using UnityEngine;
public class UIRect : MonoBehaviour {}
public class UIWidget : UIRect {}
public class UILabel : UIWidget {}
public class UISprite : UIWidget {}
public class UISlicedSprite : UISprite {}
public class UITexture : UIWidget {}
public class UIAtlas : MonoBehaviour {}
public class UIFont : MonoBehaviour {}
public class UISpriteData {}
public class UIPanel : UIRect {}
public class UIGrid : MonoBehaviour {}
public class UITable : MonoBehaviour {}
public class UIScrollView : MonoBehaviour {}
public class UIDragScrollView : MonoBehaviour {}
public class UIProgressBar : MonoBehaviour {}
public class UISlider : UIProgressBar {}
public class UIScrollBar : UISlider {}
public class UIToggle : MonoBehaviour {}
public class UIInput : MonoBehaviour {}
public class UIAnchor : MonoBehaviour {}
public class UIRoot : MonoBehaviour {}
public class UICamera : MonoBehaviour {}
public class UITweener : MonoBehaviour {}
public class TweenPosition : UITweener {}
public class TweenScale : UITweener {}
public class TweenAlpha : UITweener {}
public class TweenRotation : UITweener {}
public class EventDelegate {}
public class NGUITools {}
public class NGUIText {}
public class NGUIMath {}
public class SpringPanel : MonoBehaviour {}
public class UIWrapContent : MonoBehaviour {}
public class UIButtonScale : MonoBehaviour {}
public class UISliderColors : MonoBehaviour {}
public class UISpriteAnimation : MonoBehaviour {}
public class Localization {}
