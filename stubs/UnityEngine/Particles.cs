// Stand-in for the Unity engine: particle data holders (ParticleSystem, legacy ParticleEmitter and Particle); nothing is emitted.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing, paused;
		public bool isPlaying { get { return playing && !paused; } }
		public bool isPaused { get { return paused; } }
		public void Play() { playing = true; paused = false; }
		public void Pause() { if (playing) paused = true; }
	}

	public struct Particle
	{
		public Vector3 velocity { get; set; }
		public float angularVelocity { get; set; }
	}

	public class ParticleEmitter : Component
	{
		Particle[] list = new Particle[0];
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		/// <summary>A copy, as in Unity; assign the array back to change the particles.</summary>
		public Particle[] particles { get { return (Particle[])list.Clone(); } set { list = (Particle[])value.Clone(); } }
	}
}
