/*
 * Holds the references for a championship progress screen: championship and event displays, name
 * and point text arrays, trophies, winnings and cash widgets, and the ladder and
 * end-of-championship menus. Its language hook is empty.
 */
using UnityEngine;

public class UIChampionshipProgress : Menu
{
	public static UIChampionshipProgress instance;
	public Renderer championshipDisplay;
	public Material[] championshipMaterial;
	
	public UIButton race;
	public UIButton3D back;

	public SpriteText[] names;
	public SpriteText[] points;
	
	public SpriteText eventProgress;
	public SpriteText eventName;
	public SpriteText eventType;
	public SpriteText event1stPlace;
	public Renderer eventDisplay;
	
	//for highlight
	public Material highlightTextMaterial;

	//trophies
	public UITrophy[] trophies;
	
	//winnings
	public SpriteText position;
	public UICashCustom winnings;
	public SpriteText winnings_animated;
	
	//cash
	public UICash cash;
	
	public SimpleSprite[] championshipLogo;
	
	public Menu ladder;
	public Menu endChampionship;
	
	public override void OnUpdateLanguage ()
	{
	}
}
