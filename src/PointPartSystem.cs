using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// The background star field: still points of light that keep their brightness until their
    /// Duration ends. Game1 sets the Duration and adds 15000 stars for each solar system.
    /// </summary>
    public class PointPartSystem : ParticleSystem
    {
        public PointPartSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/star";

            settings.MaxParticles = 16000;

            settings.Duration = TimeSpan.FromSeconds(60);

            settings.EmitterVelocitySensitivity = 1;

            settings.MinColor = new Color(180, 190, 255, 255);
            settings.MaxColor = new Color(255, 250, 230, 255);

            settings.MinStartSize = 400;
            settings.MaxStartSize = 1000;
            settings.MinEndSize = 400;
            settings.MaxEndSize = 1000;

            settings.Fade = false;

            settings.BlendState = BlendState.Additive;
        }
    }
}
