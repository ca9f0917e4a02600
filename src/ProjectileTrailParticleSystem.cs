/*
 * Configures the shared particle base for missile trails by overriding InitializeSettings. The
 * constructor only passes the game and content on to the base, and every value here is written
 * into the settings object the base supplies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// The thin smoke trail left behind missiles and burning fragments.
    /// </summary>
    public class ProjectileTrailParticleSystem : ParticleSystem
    {
        public ProjectileTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/smoke";

            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.EmitterVelocitySensitivity = 0.1f;
            settings.MinRandomVelocity = 0;
            settings.MaxRandomVelocity = 40;
            settings.EndVelocity = 1;

            settings.MinColor = new Color(100, 120, 140, 200);
            settings.MaxColor = new Color(220, 220, 220, 220);

            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;

            settings.MinStartSize = 20;
            settings.MaxStartSize = 40;
            // The end size range of 80 to 160 is four times the start range of 20 to 40, so each
            // puff widens as it ages.
            settings.MinEndSize = 80;
            settings.MaxEndSize = 160;

            // Non-premultiplied blending treats the alpha of 200 to 220 as straight transparency,
            // so the smoke dims what lies behind it instead of brightening it.
            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
