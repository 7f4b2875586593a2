/*
 * Lets the player pick two, three or four players for multiplayer. A tap on a count button
 * destroys this menu and switches the game mode machine to a new multiplayer mode with that count.
 * A tap on back only destroys the menu.
 */
using System;
using UnityEngine;

public class UIMultiplayerPlayers : Menu
{
	[SerializeField]
	private UIButton3D back;

	[SerializeField]
	private UIButton3D two;

	[SerializeField]
	private UIButton3D three;

	[SerializeField]
	private UIButton3D four;

	public UIMultiplayerPlayers()
	{
	}

	private void Awake()
	{
		base.Awake();
		this.back.SetInputDelegate(new EZInputDelegate(this.OnBackInput));
		this.two.SetInputDelegate(new EZInputDelegate(this.OnTwoPlayersInput));
		this.three.SetInputDelegate(new EZInputDelegate(this.OnThreePlayersInput));
		this.four.SetInputDelegate(new EZInputDelegate(this.OnFourPlayersInput));
	}

	private void OnBackInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void OnTwoPlayersInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Unity's Destroy is deferred to the end of the frame, so the mode switch below still
			// runs on this live component.
			UnityEngine.Object.Destroy(base.gameObject);
			GameModeMachine.Instance.Mode = new GameModeMultiplayer(2);
		}
	}

	private void OnThreePlayersInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			GameModeMachine.Instance.Mode = new GameModeMultiplayer(3);
		}
	}

	private void OnFourPlayersInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			GameModeMachine.Instance.Mode = new GameModeMultiplayer(4);
		}
	}
}
