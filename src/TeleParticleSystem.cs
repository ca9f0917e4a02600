/*
 * Configures the shared particle base for teleport bursts: up to 800 large green sparkles, two
 * seconds each, taking the emitter's full velocity.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// The green shimmer of a teleport: large sparkles that fly apart and shrink to nothing.
    /// </summary>
    public class TeleParticleSystem : ParticleSystem
    {
        public TeleParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/teleport";

            settings.MaxParticles = 800;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.EmitterVelocitySensitivity = 1;
            settings.MinRandomVelocity = 200;
            settings.MaxRandomVelocity = 600;
            // Random speeds of 200 to 600 with an end velocity of 0 make particles fly apart and
            // slow to a stop.
            settings.EndVelocity = 0;

            settings.MinColor = new Color(80, 255, 180, 255);
            settings.MaxColor = new Color(200, 255, 255, 255);

            settings.MinRotateSpeed = -3;
            settings.MaxRotateSpeed = 3;

            settings.MinStartSize = 200;
            settings.MaxStartSize = 400;
            settings.MinEndSize = 10;
            // Sizes shrink from 200–400 to 10–40, the reverse of the smoke systems, and additive
            // blending makes overlapping sparkles brighten.
            settings.MaxEndSize = 40;

            settings.BlendState = BlendState.Additive;
        }
    }
}
