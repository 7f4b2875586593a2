// Stand-in for the Input.Touches plug-in: IT_Gesture's swipe event and SwipeInfo. There is no touch screen, so
// the start or a test raises a swipe with IT_Gesture.RaiseSwipe.
using UnityEngine;

public class SwipeInfo
{
	public Vector2 direction;
	public float speed;
}

public static class IT_Gesture
{
	public delegate void SwipeEndHandler(SwipeInfo sw);

	public static event SwipeEndHandler onSwipeEndE;

	/// A finished swipe, as the plug-in reports one when the finger lifts.
	public static void RaiseSwipe(SwipeInfo sw)
	{
		if (onSwipeEndE != null)
			onSwipeEndE(sw);
	}
}
