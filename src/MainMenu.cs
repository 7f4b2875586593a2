using UnityEngine;

/// <summary>
/// The main menu screen: its panels, texts and buttons, driven by GameModeMainMenu. The buttons
/// that GameModeMainMenu.MenuButton tells apart carry the object names its switch matches.
/// </summary>
public class MainMenu : Menu
{
	public static MainMenu Instance;

	public UIButton3D btnNext;
	public UIButton3D btnPrev;
	public UIButton3D btnMainGarage;
	public UIButton3D btnMainSingleEvent;
	public UIButton3D btnMainChampionship;
	public UIButton3D btnMainMultiplayer;
	public UIButton3D btnMainOptions;
	public UIButton3D btnNews;
	public UIButton3D btnInfo;
	public UIButton3D btnLeaderboard;
	public UIButton3D btnAchievements;
	public UIButton3D googlePlayLeaderboards;
	public UIButton3D googlePlayAchievements;
	public UIButton3D btnEventBack;
	public UIButton3D btnEventDrag;
	public UIButton3D btnEventFreestyle;
	public UIButton3D btnEventPractice;
	public UIButton3D btnChampionshipBack;
	public UIButton3D btnChampionshipSelect;
	public UIButton3D btnBuyBack;
	public UIButton3D btnExit;
	public UIButton3D btnGrim;
	public UIButton3D btnAddCash;
	public UIButton3D removeAdsButton;
	public UIButton3D unlocklevels;

	public Menu main;
	public Menu single;
	public Menu leaderboard;
	public Menu options;
	public Menu news;
	public Menu removeAds;
	public GameObject googlePlay;

	public UITruckBuyButton buy;
	public UIChampionship championship;
	public UIAddCash addCash;

	public SpriteText truck_name;
	public SpriteText removeAdsInApp;
	public SpriteText level_name;
	public SpriteText stat_1st;
	public SpriteText stat_points;
	public SpriteText stat_time;

	public UIProgressBar horsePower;
	public UINumber power;
	public Renderer level_display;
	public GameObject camLight;

	/// <summary>
	/// The truck camera, set by GameModeMainMenu when it opens.
	/// </summary>
	public CameraRotate camPerspective { get; set; }

	public override void Awake()
	{
		base.Awake();
		Instance = this;
		// The championship view opens only from its button.
		championship.Visibility = false;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Keeps the level screenshot's height and fits its width to the picture's proportions.
	/// </summary>
	public void ResizeLevelDisplay()
	{
		Texture picture = level_display.material.mainTexture;
		if (picture != null && picture.height > 0)
		{
			Vector3 scale = level_display.transform.localScale;
			level_display.transform.localScale = new Vector3(scale.y * picture.width / picture.height, scale.y, scale.z);
		}
	}
}
