// Stand-in for the EZ GUI plug-in: UIManager, which hands pointer input to the controls and to the pointer
// listeners. There is no screen to touch: UIManager.Tap(name) is the one entry the start and the tests use to tap
// a control by its object's name.
using System;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public delegate void PointerInfoDelegate(POINTER_INFO ptr);

	static UIManager s_instance;

	// While set, no tap gets through.
	public bool blockInput;

	// While false, taps reach the controls but not the pointer listeners.
	public bool AllowListeners { get; set; } = true;

	PointerInfoDelegate listeners;

	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new GameObject("UIManager").AddComponent<UIManager>();
			return s_instance;
		}
	}

	public void AddMouseTouchPtrListener(PointerInfoDelegate del)
	{
		listeners += del;
	}

	public void RemoveMouseTouchPtrListener(PointerInfoDelegate del)
	{
		listeners -= del;
	}

	/// Replaces every pointer listener with this one; null clears them all.
	public void SetMouseTouchPtrListener(PointerInfoDelegate del)
	{
		listeners = del;
	}

	/// Taps the control on the active object with this name (the most recently made one if several react): its
	/// input delegates get a TAP, then the pointer listeners do. A null or empty name taps the empty screen (the
	/// listeners only, with no target). False if input is blocked or no such control would react.
	public static bool Tap(string objectName)
	{
		ControlBase target = null;
		if (!string.IsNullOrEmpty(objectName))
		{
			foreach (ControlBase control in FindObjectsOfType<ControlBase>())
				if (control.name == objectName && control.Reacts)
					target = control;
			if (target == null)
				return false;
		}
		return TapControl(target);
	}

	internal static bool TapControl(ControlBase target)
	{
		UIManager manager = instance;
		if (manager.blockInput)
			return false;
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP, targetObj = target };
		if (target != null)
			target.OnInput(ref ptr);
		if (manager.AllowListeners && manager.listeners != null)
			manager.listeners(ptr);
		return true;
	}
}
