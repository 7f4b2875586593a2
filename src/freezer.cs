// FreezerParticleEmitter - keeps track of ParticleEmitters that have been frozen
using UnityEngine;

public class FreezerParticleEmitter
{
	public ParticleEmitter particleEmitter;
	public Vector3[] particleVelocity;
	public float[] particleAngularVelocity;
	public bool emit;
	public bool enabled;
	
	// Constructor
	public FreezerParticleEmitter(ParticleEmitter particleEmitter)
	{
		this.particleEmitter = particleEmitter;
		// Only sized here; the velocities are filled by Freezer.Freeze, and only for emitters that
		// are not ignored.
		this.particleAngularVelocity = new float[particleEmitter.particles.Length];
		this.particleVelocity = new Vector3[particleEmitter.particles.Length];
		this.emit = particleEmitter.emit;
		this.enabled = particleEmitter.enabled;
	}
}

// FreezerRigidbody - keeps track of Rigidbodies that have been frozen
public class FreezerRigidbody
{
	public Rigidbody rigidbody;
	public Vector3 velocity;
	public Vector3 angularVelocity;
	public bool isKinematic;
	
	// Constructor
	public FreezerRigidbody(Rigidbody rigidbody)
	{
		this.rigidbody = rigidbody;
		// Captures the state before the body is made kinematic, so UnFreeze can restore it.
		this.velocity = rigidbody.velocity;
		this.angularVelocity = rigidbody.angularVelocity;
		this.isKinematic = rigidbody.isKinematic;
	}
}

// FreezerMonoBehaviour - Keeps track of MonoBehaviours that have been disabled
public class FreezerMonoBehaviour
{
	public MonoBehaviour behaviour;
	public bool enabled;
}

public static class Freezer
{
	// The Rigidbodies in the Scene
	static Rigidbody[] rigidbodies;
	// The ParticleEmitters in the Scene
	static ParticleEmitter[] particleEmitters;
	// The ParticleSystems in the Scene
	static ParticleSystem[] particleSystems;

	// The frozen ParticleEmitters in the Scene
	static FreezerParticleEmitter[] freezerParticleEmitters;
	// The frozen Rigidbodies in the Scene
	static FreezerRigidbody[] freezerRigidbodies;
	// The frozen MonoBehaviours in the Scene
	static System.Collections.Generic.List<FreezerMonoBehaviour> freezerBehaviours = new System.Collections.Generic.List<FreezerMonoBehaviour>();

	// Freeze and unfreeze the scene
	static bool frozen;
	public static bool Frozen
	{
		get
		{
			return frozen;
		}
		set
		{
			// Setting the property never writes the flag directly; Freeze and UnFreeze do.
			if(value == true)
			{
				Freeze();
			}else{
				UnFreeze();
			}
		}
	}
	// By default Rigidbodies are frozen
	static bool freezeRigidbodies = true;
	public static bool FreezeRigidbodies
	{
		get
		{
			return freezeRigidbodies;
		}
		set
		{
			freezeRigidbodies = value;
		}
	}
	// By default ParticleEmitters are frozen
	static bool freezeParticles = true;
	public static bool FreezeParticles
	{
		get
		{
			return freezeParticles;
		}
		set
		{
			freezeParticles = value;
		}
	}
	
	// Behaviours that should always be disabled
	static System.Collections.Generic.List<System.Type> freezeBehaviours = new System.Collections.Generic.List<System.Type>();
	// Add a new Behavior to the Behaviors that should always be disabled
	public static void AddBehaviour(System.Type behaviour)
	{
		if(typeof(MonoBehaviour).IsAssignableFrom(behaviour))
		{
			if(!freezeBehaviours.Contains(behaviour)){
				freezeBehaviours.Add(behaviour);
			}
		}else{
			Debug.Log("Freezer.AddBehaviour("+behaviour.Name+") does not inherit from MonoBehaviour");
		}
	}
	// Remove a Behavior from the Behaviours that should always be disabled
	public static void RemoveBehaviour(System.Type behaviour)
	{
		if(freezeBehaviours.Contains(behaviour))
		{
			freezeBehaviours.Remove(behaviour);
		}
	}
	
	// Objects that should not be frozen
	static System.Collections.Generic.List<GameObject> ignoreObjects = new System.Collections.Generic.List<GameObject>();
	// Add a GameObject to the Objects that should not be frozen
	public static void AddIgnore(GameObject gameObject)
	{
		if(!ignoreObjects.Contains(gameObject))
		{
			ignoreObjects.Add(gameObject);
		}
	}
	// Remove a GameObject from the Objects that should not be frozen
	public static void RemoveIgnore(GameObject gameObject)
	{
		if(ignoreObjects.Contains(gameObject))
		{
			ignoreObjects.Remove(gameObject);
		}
	}
	
	public static void BulletTime(float percent)
	{
		frozen = false;
	}
	
	// Freeze
	static void Freeze()
	{
		if(frozen == false)
		{
			// A fresh list each freeze, so behaviours recorded by an earlier freeze are not
			// restored twice; with a kind of freezing switched off, UnFreeze finds none of that kind.
			freezerBehaviours = new System.Collections.Generic.List<FreezerMonoBehaviour>();
			rigidbodies = new Rigidbody[0];
			particleEmitters = new ParticleEmitter[0];
			
			frozen = true;
			if(freezeRigidbodies)
			{
				// Get the Rigidbodies in the Scene
				rigidbodies = (Rigidbody[])Object.FindObjectsOfType(typeof(Rigidbody));
				freezerRigidbodies = new FreezerRigidbody[rigidbodies.Length];
				
				// Store their current velocity and freeze them
				for(int i=0;i<rigidbodies.Length;i++)
				{
					// Every body is recorded, ignored or not, so indices stay aligned with the
					// rigidbodies array used by UnFreeze.
					freezerRigidbodies[i] = new FreezerRigidbody(rigidbodies[i]);
					if(!ignoreObjects.Contains(rigidbodies[i].gameObject))
					{
						// Ignored objects are recorded but left moving.
						rigidbodies[i].isKinematic = true;
					}
				}
			}
			if(freezeParticles)
			{
				// Get the ParticleEmitters in the Scene
				particleEmitters = (ParticleEmitter[])Object.FindObjectsOfType(typeof(ParticleEmitter));
				freezerParticleEmitters = new FreezerParticleEmitter[particleEmitters.Length];
				
				// Store their current velocity and freeze them
				for(int i=0;i<particleEmitters.Length;i++)
				{
					// Records emit and enabled before they are switched off below.
					freezerParticleEmitters[i] = new FreezerParticleEmitter(particleEmitters[i]);
					
					if(!ignoreObjects.Contains(particleEmitters[i].gameObject))
					{
						for(int ii=0;ii<particleEmitters[i].particles.Length;ii++)
						{
							freezerParticleEmitters[i].particleAngularVelocity[ii] = particleEmitters[i].particles[ii].angularVelocity;
							freezerParticleEmitters[i].particleVelocity[ii] = particleEmitters[i].particles[ii].velocity;
						}
						particleEmitters[i].emit = false;
						particleEmitters[i].enabled = false;
					}
					
				}
				
				// ParticleSystems are paused regardless of the ignore list.
				particleSystems = (ParticleSystem[])Object.FindObjectsOfType(typeof(ParticleSystem));
				for (int i=0;i<particleSystems.Length;i++)
				{
					
					particleSystems[i].Pause();
				}
			}
			
			if(freezeBehaviours.Count>0)
			{
				foreach(System.Type behaviour in freezeBehaviours)
				{
					// FindObjectsOfType returns only active objects, so behaviours on inactive
					// objects are not recorded or disabled.
					MonoBehaviour[] monoBehaviours = (MonoBehaviour[])Object.FindObjectsOfType(behaviour);
					foreach(MonoBehaviour mb in monoBehaviours)
					{
						FreezerMonoBehaviour freezerBehaviour = new FreezerMonoBehaviour();
						freezerBehaviour.behaviour = mb;
						// The prior enabled state is kept so a behaviour that was already off
						// stays off after UnFreeze.
						freezerBehaviour.enabled = mb.enabled;
						freezerBehaviours.Add(freezerBehaviour);
						if(!ignoreObjects.Contains(mb.gameObject))
						{
							mb.enabled = false;
						}
					}
				}
			}
			
		}
	}
	
	// Unfreeze
	static void UnFreeze()
	{
		
		// Only a frozen scene is restored, from the arrays filled by the last Freeze.
		if(frozen == false) return;
		frozen = false;
		
		// Restore the frozen rigidbodies to their old velocities
		for (int j=0; j<rigidbodies.Length;j++)
		{
			// The kinematic flag is restored first, and velocities are written back only to bodies
			// that are non-kinematic again.
			rigidbodies[j].isKinematic = freezerRigidbodies[j].isKinematic;
			if(!ignoreObjects.Contains(freezerRigidbodies[j].rigidbody.gameObject))
			{
				if(!rigidbodies[j].isKinematic)
				{
					rigidbodies[j].velocity = freezerRigidbodies[j].velocity;	
					rigidbodies[j].angularVelocity = freezerRigidbodies[j].angularVelocity;
				}
			}
		}
		// Restore the frozen ParticleEmitters to their old velocities
		for (int j=0; j<particleEmitters.Length;j++)
		{
			if(!ignoreObjects.Contains(particleEmitters[j].gameObject))
			{
				// particles returns a copy, so the restored copy is assigned back.
				Particle[] particles = particleEmitters[j].particles;
				for(int i=0;i<particles.Length;i++)
				{
					particles[i].angularVelocity = freezerParticleEmitters[j].particleAngularVelocity[i];
					particles[i].velocity = freezerParticleEmitters[j].particleVelocity[i];
				}
				particleEmitters[j].particles = particles;
				particleEmitters[j].emit = freezerParticleEmitters[j].emit;
				// Emitters get back the enabled value recorded by Freeze.
				particleEmitters[j].enabled = freezerParticleEmitters[j].enabled;
			}
		}
		
		// Restore the frozen MonoBehaviours to their previous state
		foreach(FreezerMonoBehaviour item in freezerBehaviours)
		{
			if(!ignoreObjects.Contains(item.behaviour.gameObject))
			{
				item.behaviour.enabled = item.enabled;
			}
		}
		particleSystems = (ParticleSystem[])Object.FindObjectsOfType(typeof(ParticleSystem));
		for (int i=0;i<particleSystems.Length;i++)
		{
			
			if(particleSystems[i].isPaused) particleSystems[i].Play();
		}
	}
}
