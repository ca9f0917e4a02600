/*
 * Fills in the ParticleSettings for a fireball effect by overriding InitializeSettings. The
 * ParticleSystem base class owns the particles and uses these values. Each particle leaves at a
 * random speed of 200 to 1000, slows to rest over two seconds, and grows from 100–200 to 600–1200
 * in size. Its tint lies between deep orange and pale yellow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// Hot, bright fireballs that burst outwards from a blast and slow to a stop.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/explosion";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.EmitterVelocitySensitivity = 0.5f;
            settings.MinRandomVelocity = 200;
            settings.MaxRandomVelocity = 1000;
            settings.EndVelocity = 0;

            settings.MinColor = new Color(255, 120, 20, 255);
            settings.MaxColor = new Color(255, 230, 140, 255);

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 100;
            settings.MaxStartSize = 200;
            settings.MinEndSize = 600;
            settings.MaxEndSize = 1200;

            // Additive blending adds overlapping fireballs together, so the dense centre of a
            // blast brightens toward white.
            settings.BlendState = BlendState.Additive;
        }
    }
}
