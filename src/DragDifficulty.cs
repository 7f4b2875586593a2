using UnityEngine;

/// <summary>
/// Per-level drag difficulty, kept in PlayerPrefs across runs. It starts at 1, rises a step each
/// time the player goes through a round and falls a step on a loss, within 0.8 to 1.2. The drag
/// mode multiplies the AI's power and split times by it.
/// </summary>
public static class DragDifficulty
{
	const float Start = 1f;
	const float Step = 0.05f;
	const float Min = 0.8f;
	const float Max = 1.2f;

	public static float Get(string level)
	{
		return PlayerPrefs.GetFloat("DRAG_DIFFICULTY_" + level, Start);
	}

	public static void Win(string level)
	{
		Set(level, Get(level) + Step);
	}

	public static void Loss(string level)
	{
		Set(level, Get(level) - Step);
	}

	static void Set(string level, float value)
	{
		PlayerPrefs.SetFloat("DRAG_DIFFICULTY_" + level, Mathf.Clamp(value, Min, Max));
		PlayerPrefs.Save();
	}
}
