/*
 * Drives a pressable UI button built on NGUI widgets. When the button is held, it darkens its
 * widgets and slider colors by multiplying stored base colors by pushColor and enlarges its
 * BoxCollider; on release it restores both. Awake records the collider's resting size, and Start
 * records the widgets' base colors through ColorRegister and can add a scale tween. A click plays
 * a sound chosen by the GameObject's name, then sends ButtonMessageReceiver with that name to
 * _root. The arrays widget and imageColor are kept in step, so imageColor[j] is the base color of
 * the j-th widget.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ボタンベース
/// </summary>
public class ButtonBase : MonoBehaviour
{
    /// <summary>
    /// ボタン押したときの色情報
    /// </summary>
	public static Vector4 pushColor = new Vector4(0.4f, 0.4f, 0.4f, 1.0f);
    /// <summary>
    /// ボタン押してないときの色情報
    /// </summary>
    public static Vector4 normalColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Receives the ButtonMessageReceiver message on click; when it is unassigned, a click only
    /// plays the sound.
    /// </summary>
    public GameObject _root;
    /// <summary>
    /// Filled by ColorRegister or InitColorRegister, in the same order as imageColor.
    /// </summary>
    protected UIWidget[] widget;
    /// <summary>
    /// Set by OnPress and read by OnHover, so hover recoloring only happens while the button is
    /// held.
    /// </summary>
    protected bool press;
    protected bool hover;
    /// <summary>
    /// Resting collider size captured in Awake and restored on release; it stays zero when there is
    /// no BoxCollider.
    /// </summary>
    protected Vector3 _buttonSize;
    /// <summary>
    /// Collider growth factor while held, e.g. a size of (100, 40, 0) becomes (150, 60, 0).
    /// </summary>
    public static float _buttonBairitsu = 1.5f;
    public bool enableScaleAnimation = false;
    private UIButtonScale uiButtonScale = null;
    /// <summary>
    /// Holds a slider's original colors only between a press and the next release; the entry is
    /// removed on release.
    /// </summary>
    private Dictionary<UISliderColors, Color[]> sliderBaseColors = new Dictionary<UISliderColors, Color[]>();
    /// <summary>
    /// When true, colors come from changeColorWidget's children instead of this object's children,
    /// so changeColorWidget must be assigned.
    /// </summary>
    public bool enableChangeColorWidget = false;
    public GameObject changeColorWidget;
    protected List<Color> imageColor = new List<Color>();

    /// <summary>
    /// Awake runs before any press, so the size recorded here is the unenlarged collider size.
    /// </summary>
    protected void Awake()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
        {
            _buttonSize = box.size;
        }
    }

    protected void Start()
    {
        // Colors captured here become the base that later presses multiply.
        ColorRegister();
        uiButtonScale = GetComponent<UIButtonScale>();

        // A scale tween is added only when enabled and none is present; an existing UIButtonScale
        // keeps its own settings.
        if (enableScaleAnimation && !uiButtonScale)
        {
            uiButtonScale = gameObject.AddComponent<UIButtonScale>();
            uiButtonScale.hover = Vector3.one;
            // Pressing shrinks the button to 90% over 0.1 seconds; hovering keeps the scale at 1.
            uiButtonScale.pressed = new Vector3(0.9f, 0.9f, 0.9f);
            uiButtonScale.duration = 0.1f;
        }
    }

	/// <summary>
	/// ボタンクリック時の処理
	/// </summary>
	protected void OnClick()
    {
        // The sound plays before the message is sent to _root.
        SelectSound();
		SendButtonMessage();
    }

    /// <summary>
    /// ボタン押した時の処理
    /// </summary>
    /// <param name="isDown">押したか</param>
    protected void OnPress(bool isDown)
    {
        press = isDown;
        // ChangeColor runs before the collider is resized.
        ChangeColor(isDown);
        //タップ座標の確立を上げるためにコライダーを少し大きくする
        if (isDown)
        {
            BoxCollider box = GetComponent<BoxCollider>();
            if (box != null)
            {
                box.size = _buttonSize * _buttonBairitsu;
            }
        }
        else
        {
            BoxCollider box = GetComponent<BoxCollider>();
            if (box != null)
            {
                box.size = _buttonSize;
            }
        }
    }

    /// <summary>
    /// ホバー処理
    /// </summary>
    /// <param name="hover">ボタン上にあるフラグ</param>
    protected void OnHover(bool hover)
    {
        // While the button is held, sliding off it passes false and restores the normal color, and
        // sliding back passes true and darkens it again.
        if (press)
        {
            this.ChangeColor(hover);
        }
    }

	/// <summary>
	/// ボタン押下したときに処理するメッセージ送信
	/// </summary>
	public void SendButtonMessage()
    {
        // Unity's boolean test on a destroyed object returns false, so a destroyed _root is
        // skipped like a null one.
        if (_root)
        {
            Debug.Log("SendButtonMessage:" + name);
            // SendMessage with default options logs an error when no component on _root has a
            // ButtonMessageReceiver method.
            _root.SendMessage("ButtonMessageReceiver", name);

        }
    }

    /// <summary>
    /// 色をレジストする
    /// </summary>
    public void ColorRegister()
    {
        // Clearing first keeps imageColor the same length as the newly fetched widget array. The
        // colors present at call time become the base colors.
        imageColor.Clear();

        if (enableChangeColorWidget)
        {
            // Passing true also collects inactive children, so their colors are recorded too.
            widget = changeColorWidget.GetComponentsInChildren<UIWidget>(true);
        }
        else
        {
            widget = GetComponentsInChildren<UIWidget>(true);
        }

        if (widget.Length != 0)
        {
            foreach (UIWidget w in widget)
            {
                imageColor.Add(w.color);
            }
        }
    }

    /// <summary>
    /// 色をレジストする
    /// </summary>
    public void InitColorRegister(Color color)
    {
        // Collects the same widgets as ColorRegister, but records the given color as the base for
        // every one of them.
        imageColor.Clear();

        if (enableChangeColorWidget)
        {
            widget = changeColorWidget.GetComponentsInChildren<UIWidget>(true);
        }
        else
        {
            widget = GetComponentsInChildren<UIWidget>(true);
        }

        if (widget.Length != 0)
        {
            foreach (UIWidget w in widget)
            {
                imageColor.Add(color);
            }
        }
    }

    /// <summary>
    /// ボタン色変更
    /// </summary>
    /// <param name="isDown">押されたかどうか</param>
    public void ChangeColor(bool isDown)
    {
        // Registers again when nothing is recorded yet or when the counts disagree, so that
        // indexing imageColor[j] stays in range.
        if (imageColor.Count == 0 || widget.Length != imageColor.Count)
        {
            ColorRegister();
        }

        int j = 0;
        //ボタンを押された時の色
        foreach (UIWidget w in widget)
        {
            // Destroyed widgets are skipped.
            if (w == null) continue;
            if (isDown)
            {
                // The multiplication is per component, e.g. base (1, 0.5, 0.5, 1) times pushColor
                // gives (0.4, 0.2, 0.2, 1): darker, with alpha kept.
                w.color = imageColor[j++] * pushColor;
            }
            //ボタンを押されてない時の色
            else
            {
                // normalColor is white, so this writes back the recorded base color unchanged.
                w.color = imageColor[j++] * normalColor;
            }
        }

        UISliderColors[] sliderWidget;

        if (enableChangeColorWidget)
        {
            // Unlike the widget lookup, this call omits true, so only active sliders are
            // recolored.
            sliderWidget = changeColorWidget.GetComponentsInChildren<UISliderColors>();
        }
        else
        {
            sliderWidget = GetComponentsInChildren<UISliderColors>();
        }

        if (sliderWidget.Length != 0)
        {
            foreach (UISliderColors w in sliderWidget)
            {
                if (w == null) continue;
                Color[] baseColors;
                if (isDown)
                {
                    // Slider colors are stored on the first press and darkened from that stored
                    // copy, so repeated presses do not build up.
                    if (!sliderBaseColors.TryGetValue(w, out baseColors) || baseColors.Length != w.colors.Length)
                    {
                        // The array is cloned so that the in-place writes below do not alter the
                        // stored originals. The copy is also retaken if the slider's color count
                        // has changed.
                        baseColors = (Color[])w.colors.Clone();
                        sliderBaseColors[w] = baseColors;
                    }
                    for (int i = 0; i < w.colors.Length; i++)
                    {
                        // Each press darkens from the stored copy, so pressing twice still gives
                        // base × 0.4 and not base × 0.16.
                        w.colors[i] = baseColors[i] * pushColor;
                    }
                }
                //ボタンを押されてない時の色
                else if (sliderBaseColors.TryGetValue(w, out baseColors))
                {
                    // The original array goes back to the slider. Without a recorded press, the
                    // slider's colors are left untouched.
                    w.colors = baseColors;
                    sliderBaseColors.Remove(w);
                }
            }
        }
    }

    /// <summary>
    /// ボタン押したときの色操作
    /// </summary>
    /// <param name="widget">UIWidget</param>
    /// <param name="isDown">判定</param>
    public static void ChangeColor(UIWidget[] widget, bool isDown)
    {
        // Works from each widget's current color rather than a stored base, so two presses give
        // 1.0 → 0.4 → 0.16. The release branch multiplies by white, which leaves the color as it
        // is.
        if (widget == null) return;
        //ボタンを押された時の色
        foreach (UIWidget w in widget)
        {
            if (w == null) continue;
            if (isDown)
            {
                w.color = w.color * pushColor;
            }
            //ボタンを押されてない時の色
            else
            {
                w.color = w.color * normalColor;
            }
        }
    }

    /// <summary>
    /// 選択音処理
    /// </summary>
    protected void SelectSound()
    {
        // The sound is chosen by the GameObject's name. "BoostBuyBtn" plays nothing, and every
        // unlisted name plays OBJECT_SELECT.
        if (name == "sell")
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.SELL_BUTTON, false, 1f, false);
        }
        else if (name == "goal")
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_BUTTON, false, 1f, false);
        }
        else if (name == "Collection")
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.COLLECTION_BUTTON, false, 1f, false);
        }
        else if (name == "BoostBuyBtn")
        {
        }
        else
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1f, false);
        }
    }
}
