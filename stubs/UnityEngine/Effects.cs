// A plain stand-in for the engine's particle system and trail renderer (no simulation); not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[NonSerialized] List<Particle> m_Particles;

		public struct Particle
		{
			public uint randomSeed { get; set; }
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float startLifetime { get; set; }
			public float lifetime { get; set; }
			public float rotation { get; set; }
			public float size { get; set; }
			public Color32 color { get; set; }
		}

		public float emissionRate { get; set; } = 10.0f;
		public int particleCount { get { return m_Particles == null ? 0 : m_Particles.Count; } }

		/// <summary>
		/// Only appends: unlike Unity, these particles never age or die, so particleCount only
		/// grows.
		/// </summary>
		public void Emit(Particle rParticle)
		{
			if (m_Particles == null)
			{
				m_Particles = new List<Particle>();
			}
			m_Particles.Add(rParticle);
		}

		public int GetParticles(Particle[] aParticles)
		{
			int iCount = Math.Min(aParticles.Length, particleCount);
			if (iCount > 0)
			{
				m_Particles.CopyTo(0, aParticles, 0, iCount);
			}
			return iCount;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth { get; set; } = 1.0f;
		public float endWidth { get; set; } = 1.0f;
	}
}
