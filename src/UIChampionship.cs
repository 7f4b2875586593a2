/*
 * Championship picker that enlarges one selection transform and shrinks the others. Start restores
 * the saved choice, while taps on the named buttons and Next/Previous move the selected counter.
 * Every path ends in Select, which animates the scales and sets the depth. OnEnable also calls
 * Awake, and a flag limits the setup to the first call.
 */
using System.Linq;

using UnityEngine;
using GameEntities;
using MadLevelManager;

public class UIChampionship : Menu
{
	public Transform[] selections;
	public Transform front;
	public float speed;
	public float smallScale; //small scale while not selected
	public float largeScale; //scale selected
	public UITrophy[] trophies;
	
	public lint selected;
	public UIButton3D[] ChampionshipButtons;
	
	private bool awake = false;
	public static UIChampionship Instance;
	
	public override void OnUpdateLanguage ()
	{
		
	}

	void Awake()
	{
		// This is read before the guard, so every enable resets smallScale from the first button's
		// scale and overwrites the inspector value.
		this.smallScale = ChampionshipButtons[0].transform.localScale.x;
		if (awake) return;
		awake = true;

		this.selected = new lint(0, this.selections.Length - 1);
		UIChampionship.Instance = this;
	}

	public override void Start ()
	{
		base.Start();

		ChampionshipProgress prog;
		if (Database.GetChampionshipProgress(Database.Profile.championship, out prog))
		{
			// Saved championship numbers start at 1 and indexes start at 0, so saved championship
			// 3 selects index 2.
			Select(prog.championship - 1, this.speed);
			this.selected.Value = prog.championship - 1 ;
		}
		else
			Select(0, this.speed);
	}
	
	public void OnEnable()
	{
		this.Awake();
	}

	public void GetInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			switch (ptr.targetObj.name)
			{
			case "championship_1":
				this.selected.Value = 0;
				this.Select(0, this.speed);
				break;
			case "championship_2":
				this.selected.Value = 1;
				this.Select(1, this.speed);
				break;
			case "championship_3":
				this.selected.Value = 2;
				this.Select(2, this.speed);
				break;
			case "championship_4":
				this.selected.Value = 3;
				this.Select(3, this.speed);
				break;
			default:
				break;
			}
			// This runs on every tap, including taps on objects whose name matches no case.
			GameModeMainMenu.Instance.SetChampionship();
		}
	}
	
	public void Next()
	{
		this.selected.Next();
		this.Select(this.selected.Value, this.speed);
	}
	
	public void Previous()
	{
		this.selected.Previous();
		this.Select(this.selected.Value, this.speed);
	}
	
	public void Select(int i, float duration)
	{
		// Out-of-range indexes are clamped; for example, 7 with four selections becomes 3. The
		// loop pushes every selection back to z 1, and only the chosen one is then moved to z 0.1,
		// in front.
		i = Mathf.Clamp(i, 0, this.selections.Length - 1);
		for (int j = 0; j < this.selections.Length; j++)
		{
			this.selections[j].position = new Vector3(this.selections[j].position.x, this.selections[j].position.y, 1f); //set small
			
			if (j != i)
			{
				AnimateScale.Do(this.selections[j].gameObject, EZAnimation.ANIM_MODE.To, (Vector3.one * this.smallScale), EZAnimation.linear, duration, 0f, null, null);
			}
		}
		AnimateScale.Do(this.selections[i].gameObject, EZAnimation.ANIM_MODE.To, (Vector3.one * this.largeScale), EZAnimation.linear, duration, 0f, null, null);
		this.selections[i].position = new Vector3(this.selections[i].position.x, this.selections[i].position.y, 0.1f); //set large
	}
}
