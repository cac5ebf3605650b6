// Stand-in for the Unity engine: AudioSource (play state and play time, no sound) and Animator (state name and normalized time, no clips).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private AudioClip _clip;
		private float _pitch = 1f;
		private bool _loop;
		private float position;		// play time in seconds
		private bool playing, paused, seeked;
		private float lastTime;

		public float volume { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public AudioClip lastOneShot { get; private set; }	// the stand-in's own: the clip PlayOneShot was last given

		// Assigning another clip stops the source, as in the engine.
		public AudioClip clip
		{
			get => _clip;
			set { Advance(); if (value != _clip) { playing = paused = seeked = false; position = 0f; } _clip = value; }
		}

		public float pitch { get => _pitch; set { Advance(); _pitch = value; } }
		public bool loop { get => _loop; set { Advance(); _loop = value; } }
		public bool isPlaying { get { Advance(); return playing && !paused; } }

		public float time
		{
			get { Advance(); return position; }
			set { Advance(); position = Mathf.Clamp(value, 0f, _clip != null ? _clip.length : 0f); seeked = true; }
		}

		public int timeSamples
		{
			get => _clip != null ? (int)(time * _clip.frequency) : 0;
			set { if (_clip != null) time = (float)value / _clip.frequency; }
		}

		// Play restarts from the beginning, or from the time set since the last Play/Stop.
		public void Play()
		{
			Advance();
			if (_clip == null) return;
			if (!seeked) position = 0f;
			playing = true;
			paused = seeked = false;
		}

		public void Stop() { Advance(); playing = paused = seeked = false; position = 0f; }
		public void Pause() { Advance(); if (playing) paused = true; }
		public void UnPause() { Advance(); paused = false; }
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }

		private void OnEnable() { if (playOnAwake && _clip != null) Play(); }
		private void OnDisable() { playing = paused = seeked = false; position = 0f; }

		// Play time follows the unscaled clock while playing; a looping source wraps, another one stops at the clip's end.
		private void Advance()
		{
			float now = Time.unscaledTime, dt = now - lastTime;
			lastTime = now;
			if (!playing || paused || _clip == null || dt <= 0f) return;
			position += dt * Math.Abs(_pitch);
			float len = _clip.length;
			if (position < len) return;
			if (_loop && len > 0f) position %= len;
			else { playing = paused = false; position = 0f; }
		}
	}

	public struct AnimatorStateInfo
	{
		private readonly string state;

		internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }

		public float normalizedTime { get; }
		public float length => 1f;
		public bool IsName(string name) => state != null && (name == state || name == "Base Layer." + state);
	}

	public class Animator : Behaviour
	{
		private float _speed = 1f;
		private string state;
		private float normalizedTime;	// clips here last 1 s, so this is also the seconds played; it is not wrapped
		private float lastTime;
		private Dictionary<string, AnimationClip> clips;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get => _speed; set { Advance(); _speed = value; } }

		// Without a normalized time, playing the state that is already playing keeps it going, as in the engine.
		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime)
		{
			Advance();
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (stateName == state) return;
				normalizedTime = 0f;
			}
			state = stateName;
			this.normalizedTime = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			return new AnimatorStateInfo(state, normalizedTime);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			string n = state ?? "";
			clips ??= new Dictionary<string, AnimationClip>();
			if (!clips.TryGetValue(n, out AnimationClip c)) clips[n] = c = new AnimationClip { name = n };
			return new AnimatorClipInfo[] { new AnimatorClipInfo { clip = c } };
		}

		// No controller data here: every state is taken to exist.
		public bool HasState(int layerIndex, int stateID) => true;

		// CRC-32 of the name's UTF-8 bytes, as the engine.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		private void Advance()
		{
			float now = Time.time, dt = now - lastTime;
			lastTime = now;
			if (state != null && dt > 0f) normalizedTime += dt * _speed;
		}
	}
}
