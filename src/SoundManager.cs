using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound effects by name and the two volumes the player sets. A mode loads its group of effects;
/// Play sounds one through the manager's AudioSource at the sound volume. The volumes are kept in
/// the saved settings; the music volume also scales the jukebox.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
	static float musicVolume = 0.5f;
	static float soundVolume = 1f;

	AudioSource source;

	void Awake()
	{
		instance = this;
		source = GetComponent<AudioSource>();
		if (source == null)
			source = gameObject.AddComponent<AudioSource>();
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Reads the saved volumes once the database is open.
	/// </summary>
	public void Initialise()
	{
		GameEntities.SystemProperty p;
		if (Database.GetSystemProperty(Database.SystemPropertyEnum.MusicVolume, out p))
			musicVolume = p.valFloat;
		if (Database.GetSystemProperty(Database.SystemPropertyEnum.SoundVolume, out p))
			soundVolume = p.valFloat;
		Jukebox.Volume = Jukebox.Volume;
	}

	public static float MusicVolume
	{
		get { return musicVolume; }
		set
		{
			musicVolume = value;
			Database.SetSystemProperty(Database.SystemPropertyEnum.MusicVolume, value);
			Jukebox.Volume = Jukebox.Volume;
		}
	}

	public static float SoundVolume
	{
		get { return soundVolume; }
		set
		{
			soundVolume = value;
			Database.SetSystemProperty(Database.SystemPropertyEnum.SoundVolume, value);
		}
	}

	/// <summary>
	/// Replaces the loaded effects with the group's.
	/// </summary>
	public static void Load(SoundGroup group)
	{
		clips.Clear();
		string[] names = group == SoundGroup.MainMenu ? new string[] { "TAP", "slide" } : new string[] { "TAP" };
		foreach (string name in names)
			clips[name] = (AudioClip)Resources.Load("Assets/Sounds/" + group + "/" + name, typeof(AudioClip));
	}

	public static void Play(string id)
	{
		AudioClip clip;
		if (instance != null && clips.TryGetValue(id, out clip) && clip != null)
			instance.source.PlayOneShot(clip, soundVolume);
	}
}
