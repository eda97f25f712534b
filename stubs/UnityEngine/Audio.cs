// A plain stand-in for the engine's audio components (state only, no sound); not the engine.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Stand-in constructor.
		public AudioClip(string sName) { name = sName; }
	}

	public class AudioSource : Behaviour
	{
		[NonSerialized] bool m_bPlaying;
		[NonSerialized] AudioClip m_LastOneShotClip;

		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1.0f;
		public bool loop { get; set; }
		public bool isPlaying { get { return m_bPlaying; } }

		// Stand-in only: the clip of the latest PlayOneShot.
		public AudioClip lastOneShotClip { get { return m_LastOneShotClip; } }

		public void Play() { m_bPlaying = true; }
		public void Stop() { m_bPlaying = false; }
		public void PlayOneShot(AudioClip rClip) { PlayOneShot(rClip, 1.0f); }
		public void PlayOneShot(AudioClip rClip, float fVolumeScale) { m_LastOneShotClip = rClip; }
	}
}
