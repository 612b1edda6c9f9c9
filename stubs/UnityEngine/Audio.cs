// Stand-in for Unity's AudioSource and AudioClip: no sound is made; a source keeps its settings and a play clock.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; a blank clip (one the repo does not hold) has length 0.
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		private bool m_Playing;
		private float m_Time;
		private float m_Stamp;

		// Brings the play position up to now; a clip that is not looping stops at its end (a clip of length 0 plays until stopped).
		private void Advance()
		{
			float now = Time.time;
			if (m_Playing)
			{
				m_Time += (now - m_Stamp) * pitch;
				float len = clip != null ? clip.length : 0f;
				if (len > 0f && m_Time >= len)
				{
					if (loop)
					{
						m_Time %= len;
					}
					else
					{
						m_Time = 0f;
						m_Playing = false;
					}
				}
			}
			m_Stamp = now;
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				return m_Playing;
			}
		}

		public float time
		{
			get
			{
				Advance();
				return m_Time;
			}
			set
			{
				Advance();
				m_Time = value;
			}
		}

		public void Play()
		{
			Advance();
			m_Playing = clip != null;
			m_Time = 0f;
		}

		public void Stop()
		{
			Advance();
			m_Playing = false;
			m_Time = 0f;
		}
	}
}
