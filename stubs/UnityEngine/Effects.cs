// Stand-in of the Unity engine: particles, animation, audio and colliders. Nothing is shown or
// heard: members hold what is set on them, and played states run their course on the frame
// loop's clock (a particle system lives duration + startLifetime seconds, an animator state
// one second at speed 1) so that code waiting on them goes on.

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float startSize = 1f;
		public float startLifetime = 5f;
		public float duration = 5f;
		bool m_Playing = true;
		/// The system plays on its own from when it is first looked at: a copy made by
		/// Instantiate (whose m_PlayedBy is the original's id) starts anew.
		int m_PlayedBy;
		float m_PlayedAt;

		float Age
		{
			get
			{
				if (m_PlayedBy != GetInstanceID()) { m_PlayedBy = GetInstanceID(); m_PlayedAt = Time.time; }
				return Time.time - m_PlayedAt;
			}
		}

		public void Play() { m_Playing = true; m_PlayedBy = GetInstanceID(); m_PlayedAt = Time.time; }
		public void Stop() { m_Playing = false; }
		public void Pause() { m_Playing = false; }
		public bool IsAlive(bool withChildren) { return Age < duration + startLifetime && m_Playing; }
	}

	/// The legacy particle emitter: Emit shows nothing.
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float angularVelocity;
		public float rndAngularVelocity;
		public bool rndRotation;
		public void Emit() { }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;
		public float normalizedTime { get { return m_NormalizedTime; } }
		public bool IsName(string name) { return m_Name == name; }
	}

	/// Holds the state last played and its parameters; a state takes one second at speed 1.
	public class Animator : Behaviour
	{
		string m_State;
		float m_StartTime, m_PlayedAt;
		float m_Speed = 1f;

		public float speed
		{
			get { return m_Speed; }
			set { m_StartTime = Elapsed; m_PlayedAt = Time.time; m_Speed = value; }
		}

		float Elapsed { get { return m_StartTime + (Time.time - m_PlayedAt) * m_Speed; } }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName;
			m_StartTime = normalizedTime;
			m_PlayedAt = Time.time;
		}

		public void SetBool(string name, bool value) { }
		public void SetTrigger(string name) { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = m_State, m_NormalizedTime = Elapsed };
		}
	}

	public enum WrapMode { Once = 1, Loop = 2 }

	public enum QueueMode { CompleteOthers = 0 }

	/// The legacy animation component: plays nothing.
	public class Animation : Behaviour
	{
		public WrapMode wrapMode;

		public bool Play() { return true; }
		public bool Play(string animation) { return true; }
		public void PlayQueued(string animation, QueueMode queue) { }
		public void Stop() { }
		public void Rewind() { }
	}

	public class AudioClip : Object { }

	/// Plays nothing; remembers the clip and the switches.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;

		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
