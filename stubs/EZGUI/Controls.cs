// Stand-in for the EZ GUI plug-in: its controls (UIButton, UIButton3D, UISlider, UIProgressBar, UIScrollList,
// UIListItemContainer), SimpleSprite, EZScreenPlacement and the pointer types. Nothing is drawn; the controls keep
// their state and delegates, and UIManager.Tap delivers taps to them.
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IUIObject
{
	string name { get; }
	bool controlIsEnabled { get; set; }
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE, PRESS, RELEASE, TAP
	}

	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);

/// A sprite: it can be hidden (its renderer turned off) and sized.
[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public float width = 1f;
	public float height = 1f;
	bool hidden;

	public bool IsHidden()
	{
		return hidden;
	}

	public void Hide(bool tf)
	{
		hidden = tf;
		if (renderer != null)
			renderer.enabled = !tf;
	}

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}
}

public class SimpleSprite : SpriteRoot
{
}

/// The common part of the controls: enabled state and input delegates. A control reacts to a tap only while
/// its object is active, the component enabled, the control enabled, not hidden and not sized to nothing.
public class ControlBase : SpriteRoot, IUIObject
{
	EZInputDelegate inputDelegate;

	public bool controlIsEnabled { get; set; } = true;

	internal bool Reacts
	{
		get { return isActiveAndEnabled && controlIsEnabled && !IsHidden() && width != 0f && height != 0f; }
	}

	// EZ GUI controls build their meshes here; the stand-in has nothing to build.
	public virtual void Start()
	{
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	internal void OnInput(ref POINTER_INFO ptr)
	{
		if (inputDelegate != null)
			inputDelegate(ref ptr);
	}
}

public class UIButton : ControlBase
{
}

public class UIButton3D : ControlBase
{
}

public class UIListItemContainer : ControlBase
{
}

/// A slider from 0 to 1; a change of Value calls the value-changed delegates.
public class UISlider : ControlBase
{
	public float defaultValue;
	float? value;
	EZValueChangedDelegate changeDelegate;

	public float Value
	{
		get { return value ?? defaultValue; }
		set
		{
			float old = Value;
			this.value = Mathf.Clamp01(value);
			if (this.value != old && changeDelegate != null)
				changeDelegate(this);
		}
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}
}

public class UIProgressBar : ControlBase
{
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

/// A list of items; ScrollPosition runs from 0 (first item at the top) to 1 (last item).
public class UIScrollList : ControlBase
{
	readonly List<UIListItemContainer> items = new List<UIListItemContainer>();

	public float ScrollPosition { get; private set; }

	public void AddItem(UIListItemContainer item)
	{
		items.Add(item);
		item.transform.parent = transform;
	}

	// The scroll is not animated: the list is at the item at once.
	public void ScrollToItem(int index, float scrollTime)
	{
		ScrollPosition = items.Count > 1 ? Mathf.Clamp01(index / (float)(items.Count - 1)) : 0f;
	}
}

/// Keeps an object at a place on the screen; the game only sets where.
public class EZScreenPlacement : MonoBehaviour
{
	public enum HORIZONTAL_ALIGN
	{
		NONE, SCREEN_LEFT, SCREEN_RIGHT, SCREEN_CENTER
	}

	public enum VERTICAL_ALIGN
	{
		NONE, SCREEN_TOP, SCREEN_BOTTOM, SCREEN_CENTER
	}

	[Serializable]
	public class RelativeTo
	{
		public HORIZONTAL_ALIGN horizontal = HORIZONTAL_ALIGN.SCREEN_LEFT;
		public VERTICAL_ALIGN vertical = VERTICAL_ALIGN.SCREEN_TOP;
	}

	public Vector3 screenPos = Vector3.zero;
	public RelativeTo relativeTo = new RelativeTo();
}
