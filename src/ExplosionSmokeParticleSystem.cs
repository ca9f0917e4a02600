/*
 * Supplies the ParticleSettings for the grey smoke of a blast through the InitializeSettings
 * override, and the base ParticleSystem does the rest. Smoke lives four seconds, twice as long as
 * the fireball. It starts slower, at 100 to 600, and spreads from 100–300 to 1000–2000 in size, so
 * it outlasts and outgrows the flash.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// The dark smoke cloud a blast leaves behind; it spreads wide and lingers.
    /// </summary>
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/smoke";

            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.EmitterVelocitySensitivity = 0.5f;
            settings.MinRandomVelocity = 100;
            settings.MaxRandomVelocity = 600;
            settings.EndVelocity = 0;

            settings.MinColor = new Color(60, 60, 60, 160);
            settings.MaxColor = new Color(140, 140, 140, 200);

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            settings.MinStartSize = 100;
            settings.MaxStartSize = 300;
            settings.MinEndSize = 1000;
            settings.MaxEndSize = 2000;

            // NonPremultiplied blending uses the 160 to 200 alpha as it stands, so the grey partly
            // covers what lies behind instead of brightening it the way the additive fireball
            // does.
            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
