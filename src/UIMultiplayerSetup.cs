/*
 * Lets the player choose up to three levels for a multiplayer session and reports the choice
 * through an event. Awake reads the level list to size three selectors and wires every arrow
 * button of the three level panels to four shared handlers. It then draws the panels and stretches
 * the background. Each arrow handler finds the tapped panel from the input's target object, moves
 * that panel's selector and redraws all three panels. Start passes the three selected numbers to
 * OnStart subscribers, and Quit only raises OnQuit.
 */
using GameEntities;
using System;
using UnityEngine;

public class UIMultiplayerSetup : Menu
{
	[SerializeField]
	public UIButton3D btnQuit;

	[SerializeField]
	public UIButton3D btnStart;

	[SerializeField]
	public UIButton3D btnLevelTwo;

	[SerializeField]
	public UIButton3D btnLevelThree;

	[SerializeField]
	public UIMultiplayerSetup.UIMultiplayerLevel level1;

	[SerializeField]
	public UIMultiplayerSetup.UIMultiplayerLevel level2;

	[SerializeField]
	public UIMultiplayerSetup.UIMultiplayerLevel level3;

	[SerializeField]
	public Transform background;

	[SerializeField]
	public Transform setup;

	[SerializeField]
	public SpriteText ConnectedPlayers;

	public static UIMultiplayerSetup Instance;

	public Material isSelected;

	public Material notSelected;

	/// <summary>
	/// Selected level numbers for the three panels, each built in Awake with the level count as its
	/// second argument; UpdateLevels reads them for screenshots and captions.
	/// </summary>
	private lint first;

	private lint second;

	private lint third;

	/// <summary>
	/// With no setup transform assigned, the getter reports false and the setter does nothing.
	/// </summary>
	public bool SetupVisibility
	{
		get
		{
			if (this.setup != null)
			{
				return this.setup.gameObject.activeSelf;
			}
			return false;
		}
		set
		{
			if (this.setup != null)
			{
				this.setup.gameObject.SetActive(value);
			}
		}
	}

	public UIMultiplayerSetup()
	{
	}

	public event UIMultiplayerSetup.OnStartEvent OnStart;

	public event UIMultiplayerSetup.OnQuitEvent OnQuit;

	public override void Awake()
	{
		LevelInfo[] levelInfoArray;
		Database.Levels(out levelInfoArray);
		// The first argument is 1 for the first selector and 0 for the other two. The first
		// selector's Value is then set to 1, and UpdateLevels shows a Value of 0 as N/A.
		this.first = new lint(1, levelInfoArray.Length);
		this.second = new lint(0, levelInfoArray.Length);
		this.third = new lint(0, levelInfoArray.Length);
		this.first.Value = 1;
		UIMultiplayerSetup.Instance = this;
		this.btnQuit.AddInputDelegate(new EZInputDelegate(this.OnQuitInput));
		this.btnStart.AddInputDelegate(new EZInputDelegate(this.OnStartInput));
		// One handler per arrow kind is shared by all three panels, and the handler tells them
		// apart by ptr.targetObj.
		this.level1.next.AddInputDelegate(new EZInputDelegate(this.OnNextInput));
		this.level2.next.AddInputDelegate(new EZInputDelegate(this.OnNextInput));
		this.level3.next.AddInputDelegate(new EZInputDelegate(this.OnNextInput));
		this.level1.nextMore.AddInputDelegate(new EZInputDelegate(this.OnNextMoreInput));
		this.level2.nextMore.AddInputDelegate(new EZInputDelegate(this.OnNextMoreInput));
		this.level3.nextMore.AddInputDelegate(new EZInputDelegate(this.OnNextMoreInput));
		this.level1.previous.AddInputDelegate(new EZInputDelegate(this.OnPrevInput));
		this.level2.previous.AddInputDelegate(new EZInputDelegate(this.OnPrevInput));
		this.level3.previous.AddInputDelegate(new EZInputDelegate(this.OnPrevInput));
		this.level1.previousMore.AddInputDelegate(new EZInputDelegate(this.OnPrevMoreInput));
		this.level2.previousMore.AddInputDelegate(new EZInputDelegate(this.OnPrevMoreInput));
		this.level3.previousMore.AddInputDelegate(new EZInputDelegate(this.OnPrevMoreInput));
		// UpdateLevels has to run after the selectors exist, because it reads their values to load
		// screenshots and captions.
		this.UpdateLevels();
		this.ScaleBackground();
	}

	private void ScaleBackground()
	{
		// Half the orthographic size times the aspect ratio. For example, size 5 on a 1920x1080
		// screen gives 2.5 × 1.778 ≈ 4.44 for x, and z is half of that, about 2.22.
		float width = UICameraOrtho.Instance.camera.orthographicSize / 2f * ((float)Screen.width / (float)Screen.height);
		this.background.transform.localScale = new Vector3(width, 1f, width * 0.5f);
	}

	private void OnNextInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Each check compares the tapped object with one panel's button, so only the panel
			// whose button was hit moves. All three panels are redrawn afterward either way.
			if (ptr.targetObj == this.level1.next)
			{
				this.first.Next();
			}
			if (ptr.targetObj == this.level2.next)
			{
				this.second.Next();
			}
			if (ptr.targetObj == this.level3.next)
			{
				this.third.Next();
			}
			this.UpdateLevels();
		}
	}

	private void OnNextMoreInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (ptr.targetObj == this.level1.nextMore)
			{
				// Jumps by five through the Value property instead of calling Next.
				this.first.Value += 5;
			}
			if (ptr.targetObj == this.level2.nextMore)
			{
				this.second.Value += 5;
			}
			if (ptr.targetObj == this.level3.nextMore)
			{
				this.third.Value += 5;
			}
			this.UpdateLevels();
		}
	}

	private void OnPrevInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (ptr.targetObj == this.level1.previous)
			{
				this.first.Previous();
			}
			if (ptr.targetObj == this.level2.previous)
			{
				this.second.Previous();
			}
			if (ptr.targetObj == this.level3.previous)
			{
				this.third.Previous();
			}
			this.UpdateLevels();
		}
	}

	private void OnPrevMoreInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (ptr.targetObj == this.level1.previousMore)
			{
				this.first.Value -= 5;
			}
			if (ptr.targetObj == this.level2.previousMore)
			{
				this.second.Value -= 5;
			}
			if (ptr.targetObj == this.level3.previousMore)
			{
				this.third.Value -= 5;
			}
			this.UpdateLevels();
		}
	}

	private void OnQuitInput(ref POINTER_INFO ptr)
	{
		// Quit and Start do nothing when there are no subscribers, because the event is null then.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && this.OnQuit != null)
		{
			this.OnQuit();
		}
	}

	private void OnStartInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && this.OnStart != null)
		{
			// Passes the three current level numbers in panel order, so a panel showing N/A passes
			// 0.
			this.OnStart(this.first.Value, this.second.Value, this.third.Value);
		}
	}

	private void UpdateLevels()
	{
		// The screenshot path pads the level number to two digits, so level 7 loads
		// screenshot_level_07 and level 12 loads screenshot_level_12.
		this.level1.renderer.material.mainTexture = (Texture2D)Resources.Load("Assets/Levels/Screenshots_High/screenshot_level_" + this.first.Value.ToString("D2"), typeof(Texture));
		this.level2.renderer.material.mainTexture = (Texture2D)Resources.Load("Assets/Levels/Screenshots_High/screenshot_level_" + this.second.Value.ToString("D2"), typeof(Texture));
		this.level3.renderer.material.mainTexture = (Texture2D)Resources.Load("Assets/Levels/Screenshots_High/screenshot_level_" + this.third.Value.ToString("D2"), typeof(Texture));
		// A value of 0 shows N/A; any other value shows as Level followed by the number, e.g.
		// Level 3.
		this.level1.levelName.Text = (this.first.Value == 0 ? "N/A" : string.Concat("Level ", this.first.Value.ToString()));
		this.level2.levelName.Text = (this.second.Value == 0 ? "N/A" : string.Concat("Level ", this.second.Value.ToString()));
		this.level3.levelName.Text = (this.third.Value == 0 ? "N/A" : string.Concat("Level ", this.third.Value.ToString()));
	}

	/// <summary>
	/// Scene references for one level panel: the screenshot renderer, the name label, and the
	/// single-step and five-step arrow buttons.
	/// </summary>
	[Serializable]
	public class UIMultiplayerLevel
	{
		public MeshRenderer renderer;

		public SpriteText levelName;

		public UIButton3D next;

		public UIButton3D nextMore;

		public UIButton3D previous;

		public UIButton3D previousMore;

		public UIMultiplayerLevel()
		{
		}
	}

	public delegate void OnQuitEvent();

	public delegate void OnStartEvent(int first, int second, int third);
}
