/*
 * Configures the shared particle base for rail gun wakes through InitializeSettings: a one-second
 * lifetime, a small emitter velocity sensitivity of 0.05, and a blue colour range.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// The electric-blue wake a rail gun leaves hanging in space.
    /// </summary>
    public class RailGunParticleSystem : ParticleSystem
    {
        public RailGunParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/railgun";

            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(1);

            settings.EmitterVelocitySensitivity = 0.05f;
            settings.MinRandomVelocity = 0;
            settings.MaxRandomVelocity = 50;
            // An end velocity of 0, with random speeds of at most 50, keeps the wake close to
            // where it was emitted.
            settings.EndVelocity = 0;

            settings.MinColor = new Color(60, 120, 255, 200);
            settings.MaxColor = new Color(160, 210, 255, 255);

            settings.MinStartSize = 20;
            settings.MaxStartSize = 40;
            settings.MinEndSize = 60;
            settings.MaxEndSize = 120;

            // Additive blending adds each particle's colour to the scene, so overlapping blue
            // particles build toward white.
            settings.BlendState = BlendState.Additive;
        }
    }
}
