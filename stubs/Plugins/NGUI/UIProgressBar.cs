// Stand-in for NGUI's input controls (progress bar, slider, scroll bar, toggle, input field,
// scroll view, button scale, slider colours, sprite animation). They keep what is set on them;
// nothing is drawn and nothing scrolls. A toggle in a group turns the others of its group off.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	/// Steps the value snaps to (0: none).
	public int numberOfSteps;
	public float alpha = 1f;

	float mValue = 1f;

	/// 0 to 1, snapped to the steps.
	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { mValue = Mathf.Clamp01(value); }
	}

	/// Redraws the bar; there is nothing to draw.
	public void ForceUpdate() { }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();

	/// Toggles of the same non-zero group are exclusive.
	public int group;
	public bool optionCanBeNone;

	bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (!value && !optionCanBeNone && group != 0 && mValue && !list.Exists(t => t != this && t.group == group && t.mValue)) return;
			mValue = value;
			if (!value || group == 0) return;
			foreach (UIToggle other in list.ToArray())
				if (other != this && other.group == group) other.mValue = false;
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void OnClick() { if (enabled) value = !value; }
}

public class UIInput : MonoBehaviour
{
	public string value = "";
	public bool isSelected;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
}

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition() { }
	public void Press(bool pressed) { }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIButtonScale : MonoBehaviour
{
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;
}

public class UISliderColors : MonoBehaviour
{
	public Color[] colors = new Color[] { Color.red, Color.yellow, Color.green };
}

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
}
