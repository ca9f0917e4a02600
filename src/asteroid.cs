using System;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// An asteroid going round the sun. Large asteroids (Scale 1) hold ore and heavy elements that
    /// mining droids take out one crate at a time.
    /// </summary>
    public class asteroid
    {
        /// <summary>
        /// Index into Game1.AsteroidZoo
        /// </summary>
        public int Model;

        /// <summary>
        /// Ore left to mine
        /// </summary>
        public int Ore;

        /// <summary>
        /// Heavy elements left to mine
        /// </summary>
        public int HeavyElems;

        /// <summary>
        /// Pushes ships away within 50000 units (Game1.DoGravity)
        /// </summary>
        public float Mass;

        /// <summary>
        /// 1 for the large asteroids, the only ones mining droids are sent to
        /// </summary>
        public float Scale;

        public float OrbitalDistance;
        public float OrbitalPeriod;

        public Vector3 Position;
        public Matrix World;

        /// <summary>
        /// Tumble rates about the X and Y axes, in radians per second
        /// </summary>
        public Vector2 Spin;

        /// <summary>
        /// Sets the size, starting position and tumble of the asteroid and fills it with ore and heavy
        /// elements in proportion to its size.
        /// </summary>
        public void Initialize(int scale, Vector3 position, Vector2 spin)
        {
            Scale = scale;
            Position = position;
            Spin = spin;
            Mass = 50 * scale;
            Ore = 10 * scale;
            HeavyElems = 5 * scale;
            World = Matrix.CreateScale(Scale) * Matrix.CreateTranslation(Position);
        }

        /// <summary>
        /// Moves the asteroid round the sun. elapsed is the game's running clock (Game1.Elapsed, in
        /// milliseconds); the starting angle comes from the orbital distance so asteroids are spread round.
        /// </summary>
        public void Update(GameTime gameTime, float elapsed)
        {
            double angle = OrbitalDistance + (double)elapsed / (OrbitalPeriod * 100);
            Position = new Vector3((float)Math.Cos(angle) * OrbitalDistance, 0, (float)Math.Sin(angle) * OrbitalDistance);
            float seconds = elapsed / 1000;
            World = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(Spin.X * seconds) * Matrix.CreateRotationY(Spin.Y * seconds) *
                Matrix.CreateTranslation(Position);
        }
    }
}
