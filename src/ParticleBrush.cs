/*
 * Draws a stroke as particles that the code places itself: SetBrushProperties copies a catalog
 * entry's rate, speed, rotation and pressure ranges into fields, and each UpdatePosition call
 * turns the accumulated rate into whole particles emitted at the pointer. Emission by the particle
 * system itself is switched off in Awake, so every particle comes from UpdatePosition. Each
 * particle gets a pressure-scaled size, a speed proportional to that size in a random direction,
 * and an alpha that is either random or a pressure-scaled opacity.
 */
using UnityEngine;

public class ParticleBrush : BaseBrushScript
{
   float m_ParticleRate;
   float m_AccumulatedParticleRate;
   float m_ParticleSpeed;
   float m_ParticleLifetime = 100000.0f;
   float m_ParticleInitialRotationRange;
   /// <summary>
   /// Speed per unit of particle size, set in SetBrushProperties so that a particle at the
   /// catalog's minimum brush size moves at m_ParticleSpeed.
   /// </summary>
   float m_SizeToSpeedRatio;

   float m_BaseOpacity;
   float m_BaseSize;
   float m_Size;
   bool m_ParticleSeedAlpha;

   Vector2 m_PressureSizeRange;
   Vector2 m_PressureOpacityRange;

   ParticleSystem m_ParticleSystem = null;

   void Awake()
   {
      m_ParticleSystem = GetComponent<ParticleSystem>();	
      // prevent the particle system from running by default
      m_ParticleSystem.emissionRate = 0.0f;
   }

   public override void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
   {
      if (m_ParticleSystem != null)
      {
         // The rate is added once per call, so a rate of 0.25 emits one particle every fourth
         // call, and a rate of 2.5 emits two or three particles a call.
         m_AccumulatedParticleRate += m_ParticleRate;
         while (m_AccumulatedParticleRate >= 1.0f)
         {
            // Example: base size 0.1 with pressure 0.3, clamped into a range of 0.5 to 1, gives
            // 0.05. Pressure outside the range never shrinks or grows the particle past the range
            // ends.
            m_Size = m_BaseSize * Mathf.Clamp(fPressure, m_PressureSizeRange.x, m_PressureSizeRange.y);
            if (m_ParticleSeedAlpha == true)
            {
               // Random alpha from 0 to 255 for each particle, ignoring both pressure and base
               // opacity.
               m_Color.a = (byte)(Random.Range(0.0f, 1.0f) * 255.0f);
            }
            else
            {
               float fPressureOpacity = Mathf.Clamp(fPressure, m_PressureOpacityRange.x, m_PressureOpacityRange.y);
               float fOpacity = m_BaseOpacity * fPressureOpacity;
               // Example: opacity 0.8 and clamped pressure 0.5 give 0.4, which is stored as byte
               // 102.
               m_Color.a = (byte)(fOpacity * 255.0f);
            }

            // create particle that persists for at least the full length of the brush stroke			
            ParticleSystem.Particle pParticle = new ParticleSystem.Particle();
            pParticle.randomSeed = (uint)Random.Range(0, 1024);
            // The position is the pointer's world position made relative to this brush's
            // transform; vPos is not used for it.
            pParticle.position = PointerScript.m_Instance.transform.position - transform.position;
            pParticle.startLifetime = m_ParticleLifetime;
            pParticle.lifetime = m_ParticleLifetime;
            pParticle.rotation = Random.Range(0.0f, m_ParticleInitialRotationRange);
            pParticle.size = m_Size;
            // Example: speed 0.2 over a minimum brush size of 0.01 gives a ratio of 20, so a
            // particle of size 0.02 moves at 0.4 in a random direction.
            pParticle.velocity = Random.onUnitSphere * m_SizeToSpeedRatio * m_Size;
            pParticle.color = m_Color;

            m_ParticleSystem.Emit(pParticle);
            
            // Consumes one unit per particle, and the fractional remainder carries into the next
            // call.
            m_AccumulatedParticleRate -= 1.0f;
         }
      }
   }

   public override void SetBrushProperties(Color rColor, float fSize, string sBrushGuid)
   {
      base.SetBrushProperties(rColor, fSize, sBrushGuid);

      BrushCatalog.Brush rBaseCreateBrush = BrushCatalog.m_Instance.GetBrush(sBrushGuid);
      if (rBaseCreateBrush != null)
      {
         m_ParticleSystem = GetComponent<ParticleSystem>();
         m_PressureSizeRange = rBaseCreateBrush.m_PressureSizeRange;
         m_PressureOpacityRange = rBaseCreateBrush.m_PressureOpacityRange;
         m_ParticleRate = rBaseCreateBrush.m_ParticleRate;
         m_ParticleSpeed = rBaseCreateBrush.m_ParticleSpeed;
         m_ParticleInitialRotationRange = rBaseCreateBrush.m_ParticleInitialRotationRange;
         m_BaseSize = fSize;
         m_SizeToSpeedRatio = m_ParticleSpeed / rBaseCreateBrush.m_BrushSizeRange.x;
         m_BaseOpacity = rBaseCreateBrush.m_Opacity;
         m_Color = rColor;
         m_ParticleSeedAlpha = rBaseCreateBrush.m_ParticleSeedAlpha;
      }
   }
}
