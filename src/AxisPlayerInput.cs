/*
 * Supplies player throttle, brake, steering and pitch by delegating to a subclass's ReadAxis, but
 * reports all four as zero whenever the showMenu delegate is set and returns true.
 */
using UnityEngine;
using System;

public abstract class AxisPlayerInput : AbstractPlayerInput
{
	
	protected Func<string, float> getAxis;
	protected Func<string, bool> isAxisDefined;
	protected Func<string, bool> isKeyDefined;
	protected Action<string, string, string> setAxis;
	protected Action<string, string, string> ChangeKey;
	protected Func<bool> showMenu;
	protected abstract void ReadAxis(out float throttle, out float brake, out float steering, out float pitch);
	protected abstract void SetAxis();	
	
	protected AxisPlayerInput()
	{
	}
	
	public override void GetPlayerInput(out float throttle, out float brake, out float steering, out float pitch)	
	{
		// A null showMenu counts as no menu being shown, so the axes are still read.
		if (!(showMenu != null && showMenu()))
		{
			ReadAxis(out throttle, out brake, out steering, out pitch);
		}
		else
		{
			throttle = 0.0F;
			brake = 0.0F;
			steering = 0.0F;
			pitch = 0.0F;
		}
	}
}
