/*
 * Runs the in-game pause menu and the pause state behind the static IsPaused flag. Setting
 * IsPaused stores the flag and calls Pause on the single instance registered in Awake. Pause shows
 * or hides the menu, pauses or resumes the game mode machine and tells every Pausable in the
 * scene. Restart and End Run clear the pause, then call each registered PauseMenuDelegate with the
 * chosen action. Other code adds these delegates through AddDelegate and clears them all with
 * RemoveDelegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPause : Menu
{
	[SerializeField]
	private UIButton3D options;

	[SerializeField]
	private UIButton3D mainMenu;

	[SerializeField]
	private UIButton3D resume;

	[SerializeField]
	private UIButton3D restart;

	[SerializeField]
	public UIButton3D endRun;

	private static bool isPaused;

	private static UIPause instance;

	private List<PauseMenuDelegate> pauseDelegate = new List<PauseMenuDelegate>();

	public override bool Visibility
	{
		get
		{
			return this.visibility;
		}
		set
		{
			this.visibility = value;
			this.SetVisibility(value);
		}
	}

	public UIPause()
	{
	}

	public static void AddDelegate(PauseMenuDelegate del)
	{
		// These static helpers check the instance first and do nothing before a pause menu exists.
		if (UIPause.instance)
		{
			UIPause.instance.pauseDelegate.Add(del);
		}
	}

	public static void ShowEndRun(bool value)
	{
		if (UIPause.instance)
		{
			UIPause.instance.endRun.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Visible reads or writes the stored flag only; unlike the Visibility setter, it does not call
	/// SetVisibility.
	/// </summary>
	public static bool Visible
	{
		get
		{
			if (!UIPause.instance)
			{
				return false;
			}
			return UIPause.instance.visibility;
		}
		set
		{
			if (UIPause.instance)
			{
				UIPause.instance.visibility = value;
			}
		}
	}

	public static void RemoveDelegate()
	{
		if (UIPause.instance)
		{
			UIPause.instance.pauseDelegate.Clear();
		}
	}

	private void Pause(bool val)
	{
		this.Pause(val, true);
	}

	private void Pause(bool val, bool show)
	{
		// Pausables are found fresh on each call, so objects created since the last pause are
		// included.
		Pausable[] pausables = (Pausable[])UnityEngine.Object.FindObjectsOfType(typeof(Pausable));
		if (!val)
		{
			this.Visibility = false;
			GameModeMachine.Pause(false);
			foreach (Pausable pausable in pausables)
			{
				pausable.OnUnpause();
			}
		}
		else
		{
			// The show flag allows pausing without showing the menu, while the one-argument Pause
			// always shows it.
			if (show)
			{
				this.Visibility = true;
			}
			GameModeMachine.Pause(true);
			foreach (Pausable pausable in pausables)
			{
				pausable.OnPause();
			}
		}
	}

	public void MainMenuInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIPause.IsPaused = false;
			// Unpausing first resumes the machine and all Pausables, and only then does the mode
			// change.
			GameModeMachine.Instance.Mode = new GameModeMainMenu(GameEntities.LevelInfo.Current, GameEntities.ChampionshipInfo.Current);
		}
	}

	public void OptionsInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIOptions.CreateFromPause();
			// Only hides this menu: the game stays paused until Back or Restore in the options
			// menu sets IsPaused again.
			this.Visibility = false;
		}
	}

	public override void OnUpdateLanguage()
	{
		Language.Update(Menu.GetText("ui_pause/restart/skip"), "RESTART RUN");
		Language.Update(Menu.GetText("ui_pause/resume/skip"), "RESUME RUN");
		Language.Update(Menu.GetText("ui_pause/options/skip"), "OPTIONS");
		Language.Update(Menu.GetText("ui_pause/end_run/skip"), "END RUN");
		Language.Update(Menu.GetText("ui_pause/mainmenu/skip"), "MAIN MENU");
	}

	public void EndRunInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIPause.IsPaused = false;
			foreach (PauseMenuDelegate current in this.pauseDelegate)
			{
				if (current != null)
				{
					current(PauseMenuAction.EndRun);
				}
			}
		}
	}

	public override void Awake()
	{
		UIPause.instance = this;
		// Registers the instance and calls the base Start; this class's own Start override wires
		// the buttons when Unity calls it.
		base.Start();
	}

	public override void Start()
	{
		this.options.SetInputDelegate(new EZInputDelegate(this.OptionsInputDelegate));
		this.resume.SetInputDelegate(new EZInputDelegate(this.ResumeInputDelegate));
		this.mainMenu.SetInputDelegate(new EZInputDelegate(this.MainMenuInputDelegate));
		this.restart.SetInputDelegate(new EZInputDelegate(this.RestartInputDelegate));
		this.endRun.SetInputDelegate(new EZInputDelegate(this.EndRunInputDelegate));
	}

	public static bool IsPaused
	{
		get
		{
			return UIPause.isPaused;
		}
		set
		{
			UIPause.isPaused = value;
			// Needs a pause menu registered through Awake, because the setter calls Pause on it
			// directly.
			UIPause.instance.Pause(value);
		}
	}

	protected override void OnEscapeKey()
	{
		POINTER_INFO ptr = new POINTER_INFO()
		{
			evt = POINTER_INFO.INPUT_EVENT.TAP
		};
		// Escape acts as a tap on Resume.
		this.ResumeInputDelegate(ref ptr);
	}

	public void ResumeInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Debug.Log("UNPAUSE CALLED");
			UIPause.IsPaused = false;
		}
	}

	public void RestartInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIPause.IsPaused = false;
			foreach (PauseMenuDelegate current in this.pauseDelegate)
			{
				if (current != null)
				{
					current(PauseMenuAction.Restart);
				}
			}
		}
	}
}
