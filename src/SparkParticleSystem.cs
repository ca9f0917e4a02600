/*
 * Configures the shared particle base for short spark bursts. They use their own texture, last 0.8
 * seconds, take the emitter's full velocity and shrink instead of growing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// Fast, small blue-white plasma sparks thrown off by laser hits.
    /// </summary>
    public class SparkParticleSystem : ParticleSystem
    {
        public SparkParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/spark";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(0.8);

            settings.EmitterVelocitySensitivity = 1;
            settings.MinRandomVelocity = 400;
            settings.MaxRandomVelocity = 1500;
            // Random speeds of 400 to 1500 are the highest among these systems, throwing sparks
            // far within their 0.8 seconds.
            settings.EndVelocity = 0.2f;

            settings.MinColor = new Color(120, 180, 255, 255);
            settings.MaxColor = new Color(230, 240, 255, 255);

            settings.MinStartSize = 10;
            settings.MaxStartSize = 30;
            settings.MinEndSize = 2;
            // End sizes of 2 to 6, against start sizes of 10 to 30, make each spark shrink;
            // additive blending then lets them brighten where they overlap.
            settings.MaxEndSize = 6;

            settings.BlendState = BlendState.Additive;
        }
    }
}
