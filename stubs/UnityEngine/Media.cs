// Stand-in for the Unity engine (UnityEngine): legacy Animation, Animator, audio and particles as plain
// holders. Nothing is drawn or heard; a playing animation or audio source only moves its time on with the
// frames and stops at the clip's end, so that code that waits for the end goes on.
// Written from the callers in src/; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4,
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }

		/// <summary>
		/// Here sampling poses nothing. In Unity it sets the object's animated properties to their
		/// values at that time in the clip.
		/// </summary>
		internal void SampleAnimation(GameObject go, float time)
		{
		}
	}

	public sealed class AnimationState
	{
		internal bool playing;

		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		// An enabled state is a playing one: its time moves on at its speed.
		public bool enabled { get { return playing; } set { playing = value; } }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// Clip lengths per second.
		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : 0f; }
			set { speed = value * length; }
		}

		// Unity's TrackedReference: a state tests as true when it exists.
		public static implicit operator bool(AnimationState state)
		{
			return !ReferenceEquals(state, null);
		}
	}

	// Frame-driven holders register here to move their time on.
	internal static class Playback
	{
		internal static readonly List<Action<float>> tickers = new List<Action<float>>();
		static bool hooked;

		internal static void Hook()
		{
			if (hooked)
				return;
			hooked = true;
			EngineLoop.FrameEnded += () =>
			{
				foreach (Action<float> tick in tickers.ToList())
					tick(Time.deltaTime);
			};
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> clipStates = new List<AnimationState>();
		bool clipsAdded;

		// The clips it was saved with; each becomes a state named after its clip when first used.
		[SerializeField]
		AnimationClip[] animations;

		List<AnimationState> states
		{
			get
			{
				if (!clipsAdded)
				{
					clipsAdded = true;
					foreach (AnimationClip c in animations ?? new AnimationClip[0])
						if (c != null)
							AddClip(c, c.name);
				}
				return clipStates;
			}
		}

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public AnimationCullingType cullingType;

		public Animation()
		{
			Playback.Hook();
			Playback.tickers.Add(Tick);
		}

		void Tick(float delta)
		{
			if (destroyed)
			{
				Playback.tickers.Remove(Tick);
				return;
			}
			if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
				return;
			foreach (AnimationState s in states.Where(s => s.playing))
			{
				s.time += delta * s.speed;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
					continue;
				if ((s.speed >= 0f && s.time >= s.length) || (s.speed < 0f && s.time <= 0f))
				{
					s.playing = false;
					s.enabled = false;
					s.time = 0f;
				}
			}
		}

		public AnimationState this[string name]
		{
			get { return states.FirstOrDefault(s => s.name == name); }
		}

		public IEnumerator GetEnumerator()
		{
			return states.ToList().GetEnumerator();
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
		}

		public void RemoveClip(string clipName)
		{
			states.RemoveAll(s => s.name == clipName);
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(PlayMode mode)
		{
			return Play();
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null && clip != null && clip.name == animation)
			{
				AddClip(clip, animation);
				s = this[animation];
			}
			if (s == null)
				return false;
			// Every other state stops, whatever its layer and whatever the mode. Unity's
			// StopSameLayer stops only the states on the played state's layer.
			foreach (AnimationState other in states)
				if (other != s)
					other.playing = other.enabled = false;
			s.playing = true;
			s.enabled = true;
			s.weight = 1f;
			if (s.speed < 0f && s.time <= 0f)
				s.time = s.length;
			return true;
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			// Here fadeLength is ignored and the animation switches at once. Unity blends the
			// weights over fadeLength seconds.
			Play(animation, mode);
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
			{
				s.playing = s.enabled = false;
				s.time = 0f;
			}
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }

		public void Play(string stateName)
		{
			Play(stateName, -1, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			parameters["#state"] = stateName;
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioListener : Behaviour
	{
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		bool paused;

		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public float time;

		public AudioSource()
		{
			Playback.Hook();
			Playback.tickers.Add(Tick);
		}

		void Tick(float delta)
		{
			if (destroyed)
			{
				Playback.tickers.Remove(Tick);
				return;
			}
			if (!playing || paused || clip == null)
				return;
			time += delta * pitch;
			if (time >= clip.length)
			{
				if (loop && clip.length > 0f)
					time %= clip.length;
				else
				{
					playing = false;
					time = 0f;
				}
			}
		}

		public bool isPlaying { get { return playing && !paused; } }

		public void Play()
		{
			playing = true;
			paused = false;
		}

		public void Play(ulong delay)
		{
			// The delay is ignored here and playback starts at once. Unity waits that many samples
			// before it starts.
			Play();
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			time = 0f;
		}

		public void Pause()
		{
			paused = true;
		}

		/// <summary>
		/// Nothing is created or heard here. Unity makes a temporary object with an AudioSource,
		/// plays the clip at that position, then destroys the object.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
		}
	}

	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public float size { get; set; }
		}

		readonly List<Particle> particles = new List<Particle>();

		public float startSize { get; set; } = 1f;
		public int particleCount { get { return particles.Count; } }

		/// <summary>
		/// Play and Stop emit and halt nothing here, unlike Unity. particleCount changes only
		/// through SetParticles or Clear.
		/// </summary>
		public void Play() { }
		public void Play(bool withChildren) { }
		public void Stop() { }
		public void Clear() { particles.Clear(); }

		public int GetParticles(Particle[] target)
		{
			int n = Math.Min(target.Length, particles.Count);
			particles.CopyTo(0, target, 0, n);
			return n;
		}

		public void SetParticles(Particle[] source, int size)
		{
			particles.Clear();
			particles.AddRange(source.Take(size));
		}
	}
}
