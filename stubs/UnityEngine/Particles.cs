// Stand-in for Unity's ParticleSystem: no particles are made; it keeps play/stop state (a system that does not loop ends after its delay and duration).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public float startDelay;
		private bool m_Playing;
		private float m_StartTime;

		public bool isPlaying
		{
			get
			{
				if (m_Playing && !loop && duration > 0f && Time.time - m_StartTime >= startDelay + duration)
				{
					m_Playing = false;
				}
				return m_Playing;
			}
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			m_StartTime = Time.time;
			m_Playing = true;
			if (withChildren)
			{
				foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>())
				{
					if (ps != this)
					{
						ps.Play(false);
					}
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			m_Playing = false;
			if (withChildren)
			{
				foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>())
				{
					if (ps != this)
					{
						ps.Stop(false);
					}
				}
			}
		}

		public void Clear()
		{
		}
	}
}
