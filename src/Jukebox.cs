using System;
using UnityEngine;
using CorruptedSmileStudio.JukeBox;

/// <summary>
/// The music: tracks drawn from a shuffle bag, played through the jukebox's AudioSource at Volume
/// (0-100, set by each mode) scaled by the player's music volume. The next track starts when one
/// ends; listeners hear each new title.
/// </summary>
public class Jukebox : MonoBehaviour
{
	static readonly string[] tracks = { "Engine Room", "Crush Hour", "Mud Run", "Big Air", "Heavy Metal Dust" };
	static Jukebox instance;
	static float volume = 100f;

	URandom.ShuffleBagCollection<string> bag = new URandom.ShuffleBagCollection<string>();
	AudioSource source;
	bool started;
	event EventHandler<JukeBoxArgs> songChanged;

	public static Jukebox Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (Jukebox)FindObjectOfType(typeof(Jukebox));
				if (instance == null)
				{
					GameObject go = new GameObject("Jukebox");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<Jukebox>();
				}
			}
			return instance;
		}
	}

	public static float Volume
	{
		get { return volume; }
		set
		{
			volume = value;
			Instance.source.volume = volume / 100f * SoundManager.MusicVolume;
		}
	}

	void Awake()
	{
		instance = this;
		source = GetComponent<AudioSource>();
		if (source == null)
			source = gameObject.AddComponent<AudioSource>();
		foreach (string t in tracks)
			bag.Add(t);
	}

	public bool IsPlaying
	{
		get { return source.isPlaying; }
	}

	public void AddHandler(EventHandler<JukeBoxArgs> handler)
	{
		songChanged += handler;
	}

	public void NextTrack()
	{
		string title = bag.Next();
		source.clip = (AudioClip)Resources.Load("Assets/Music/" + title, typeof(AudioClip));
		source.volume = volume / 100f * SoundManager.MusicVolume;
		source.Play();
		started = true;
		if (songChanged != null)
			songChanged(this, new JukeBoxArgs(title));
	}

	void Update()
	{
		if (started && !source.isPlaying && !AudioListener.pause)
			NextTrack();
	}
}
