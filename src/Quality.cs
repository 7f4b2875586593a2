using UnityEngine;

/// <summary>
/// The five performance settings. Each is kept in PlayerPrefs and applied when set: resolution to
/// the screen size, shadows to the shadow distance, effects to the quality level (Fast, Good or
/// Fantastic), physics to the fixed step; decals are only kept, for the code that lays them.
/// </summary>
public static class Quality
{
	public enum ResolutionQuality { Low, Medium, High, Full }
	public enum ShadowQuality { Off, Low, High }
	public enum EffectsQuality { Low, Medium, High }
	public enum PhysicsQuality { Low, Medium, High }
	public enum DecalsQuality { Off, Low, High }

	static readonly float[] resolutionScale = { 0.5f, 0.66f, 0.8f, 1f };
	static readonly float[] shadowDistance = { 0f, 25f, 60f };
	static readonly float[] physicsStep = { 1f / 30f, 1f / 45f, 1f / 60f };

	static int nativeWidth;
	static int nativeHeight;

	/// <summary>
	/// Takes the screen's own size before any change and applies what was saved.
	/// </summary>
	public static void Init()
	{
		if (nativeWidth == 0)
		{
			nativeWidth = Screen.width;
			nativeHeight = Screen.height;
		}
		Resolution = Resolution;
		Shadow = Shadow;
		Effects = Effects;
		Physics = Physics;
	}

	/// <summary>
	/// Picks every setting from the frame rate the performance check measured.
	/// </summary>
	public static void SetDefaults(float avgFps)
	{
		int level = avgFps >= 50f ? 2 : avgFps >= 30f ? 1 : 0;
		Resolution = level == 2 ? ResolutionQuality.Full : (ResolutionQuality)level;
		Shadow = (ShadowQuality)level;
		Effects = (EffectsQuality)level;
		Physics = (PhysicsQuality)level;
		PlayerPrefs.SetInt("QUALITY_DECALS", level);
		PlayerPrefs.Save();
	}

	public static ResolutionQuality Resolution
	{
		get { return (ResolutionQuality)PlayerPrefs.GetInt("QUALITY_RESOLUTION", (int)ResolutionQuality.Full); }
		set
		{
			PlayerPrefs.SetInt("QUALITY_RESOLUTION", (int)value);
			float scale = resolutionScale[(int)value];
			if (nativeWidth > 0)
				Screen.SetResolution(Mathf.RoundToInt(nativeWidth * scale), Mathf.RoundToInt(nativeHeight * scale), true);
		}
	}

	public static ShadowQuality Shadow
	{
		get { return (ShadowQuality)PlayerPrefs.GetInt("QUALITY_SHADOW", (int)ShadowQuality.Low); }
		set
		{
			PlayerPrefs.SetInt("QUALITY_SHADOW", (int)value);
			QualitySettings.shadowDistance = shadowDistance[(int)value];
		}
	}

	public static EffectsQuality Effects
	{
		get { return (EffectsQuality)PlayerPrefs.GetInt("QUALITY_EFFECTS", (int)EffectsQuality.Medium); }
		set
		{
			PlayerPrefs.SetInt("QUALITY_EFFECTS", (int)value);
			QualitySettings.SetQualityLevel(1 + 2 * (int)value);
		}
	}

	public static PhysicsQuality Physics
	{
		get { return (PhysicsQuality)PlayerPrefs.GetInt("QUALITY_PHYSICS", (int)PhysicsQuality.High); }
		set
		{
			PlayerPrefs.SetInt("QUALITY_PHYSICS", (int)value);
			Time.fixedDeltaTime = physicsStep[(int)value];
		}
	}

	public static DecalsQuality Decals
	{
		get { return (DecalsQuality)PlayerPrefs.GetInt("QUALITY_DECALS", (int)DecalsQuality.Low); }
		set { PlayerPrefs.SetInt("QUALITY_DECALS", (int)value); }
	}
}
