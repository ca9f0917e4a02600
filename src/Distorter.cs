using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// One blast drawn into the distortion map by DistortionComponent. It drifts with its
    /// velocity and swells for a second of wall-clock time after Born, then parks at the origin
    /// with zero velocity, which frees its slot and stops it being drawn.
    /// </summary>
    public class Distorter
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public float Scale;
        public float DistortionScale;
        public DateTime Born;
        public string ModelName;
        public Matrix World;
        public Model Model;
        public DistortionComponent.DistortionTechnique Technique;
        public bool DistortionBlur;

        static readonly TimeSpan Lifespan = TimeSpan.FromSeconds(1);

        public void Update(GameTime gameTime)
        {
            // Spent slots stay parked.
            if (Velocity == Vector3.Zero)
                return;

            TimeSpan age = DateTime.Now - Born;
            if (age > Lifespan)
            {
                Velocity = Vector3.Zero;
                Position = Vector3.Zero;
                return;
            }

            Position += Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The blast grows to three times its starting size over its life.
            float grow = 1 + 2 * (float)(age.TotalSeconds / Lifespan.TotalSeconds);
            World = Matrix.CreateScale(Scale * grow) * Matrix.CreateTranslation(Position);
        }
    }
}
