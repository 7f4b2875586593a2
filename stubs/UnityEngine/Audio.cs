// Stand-in for the Unity engine: audio data holders (AudioSource, AudioClip, AudioListener); nothing is played.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	/// <summary>Keeps its settings; "playing" lasts the clip's length of game time unless looped.</summary>
	public class AudioSource : Behaviour
	{
		double startedAt = -1;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying
		{
			get { return startedAt >= 0 && clip != null && (loop || Time.timeExact - startedAt < clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch))); }
		}
		public void Play() { startedAt = Time.timeExact; }
		public void Pause() { startedAt = -1; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}
}
