// Stand-in for the TouchScript plug-in: TouchManager, where the start or a test begins and ends a touch at a
// screen point. A touch that ends is a tap on the EZ GUI control under its point (the control whose position an
// enabled camera shows at that point), or on the empty screen.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript
{
	public enum TouchSource
	{
		Mobile
	}

	public class TouchManager
	{
		static TouchManager instance;
		readonly Dictionary<int, Vector2> touches = new Dictionary<int, Vector2>();
		int nextId;

		public static TouchManager Instance
		{
			get { return instance ?? (instance = new TouchManager()); }
		}

		public int BeginTouch(Vector2 position, TouchSource source)
		{
			touches[++nextId] = position;
			return nextId;
		}

		public void EndTouch(int id)
		{
			Vector2 position;
			if (!touches.TryGetValue(id, out position))
				return;
			touches.Remove(id);
			ControlBase under = null;
			foreach (Camera cam in Camera.allCameras)
				foreach (ControlBase control in UnityEngine.Object.FindObjectsOfType<ControlBase>())
					if (control.Reacts && Vector2.Distance(cam.WorldToScreenPoint(control.transform.position), position) < 1f)
						under = control;
			UIManager.TapControl(under);
		}
	}
}
