using System;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// The space station (the "gate machine"), orbiting planet 3 of the system. Ships dock within
    /// 5000 units of its Position.
    /// </summary>
    public class SpaceStation
    {
        /// <summary>
        /// Index into Game1.ModelZoo
        /// </summary>
        public int Model;

        /// <summary>
        /// Distance from the parent planet's centre
        /// </summary>
        public float OrbitalDistance;

        /// <summary>
        /// The larger, the slower the station goes round its planet
        /// </summary>
        public float OrbitalPeriod;

        /// <summary>
        /// Position of the planet the station orbits, set before each Update
        /// </summary>
        public Vector3 ParentPosition;

        public Vector3 Position;
        public Matrix World;

        /// <summary>
        /// Size of the station model (the station's shield is 1400 units across)
        /// </summary>
        public float Scale = 10;

        /// <summary>
        /// Places the station on its orbit round ParentPosition. elapsed is the game's running clock
        /// (Game1.Elapsed).
        /// </summary>
        public void Update(GameTime gameTime, float elapsed)
        {
            float angle = elapsed / OrbitalPeriod;
            Position = ParentPosition + new Vector3((float)Math.Cos(angle) * OrbitalDistance, 0, (float)Math.Sin(angle) * OrbitalDistance);
            World = Matrix.CreateScale(Scale) * Matrix.CreateTranslation(Position);
        }
    }
}
