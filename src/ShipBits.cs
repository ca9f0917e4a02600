using System;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// A piece of wreckage thrown out of a destroyed ship. It flies apart from the ship's velocity,
    /// spins, and after its lifetime sets Status to -1; Game1 then parks it at the origin, which
    /// frees its slot in Wreckage for WreckageAdd.
    /// </summary>
    public class ShipBits
    {
        /// <summary>
        /// Index into Game1.WreckageZoo (10 models).
        /// </summary>
        public int Model;
        /// <summary>
        /// 0 flying, -1 expired.
        /// </summary>
        public int Status;
        public Vector3 Position;
        public Vector3 Velocity;
        public Matrix World;
        public float Age;
        public float Lifespan;
        public Vector3 SpinAxis;
        public float SpinRate;
        public float Spin;

        static Random Rnd = new Random();

        /// <summary>
        /// Starts a piece at the wreck's position, moving at the ship's velocity plus a random
        /// burst of up to 600 units per second on each axis, with a random model, spin and a
        /// lifetime of 8 to 16 seconds.
        /// </summary>
        public void Initialize(Vector3 position, Vector3 velocity)
        {
            Model = Rnd.Next(10);
            Status = 0;
            Age = 0;
            Lifespan = 8f + (float)Rnd.NextDouble() * 8f;
            Position = position;
            Velocity = velocity + new Vector3(600 - (float)Rnd.NextDouble() * 1200,
                                              600 - (float)Rnd.NextDouble() * 1200,
                                              600 - (float)Rnd.NextDouble() * 1200);
            SpinAxis = Vector3.Normalize(new Vector3(0.5f - (float)Rnd.NextDouble(),
                                                     0.5f - (float)Rnd.NextDouble(),
                                                     0.5f - (float)Rnd.NextDouble()) + new Vector3(0.01f));
            SpinRate = 0.5f + (float)Rnd.NextDouble() * 3f;
            Spin = 0;
            World = Matrix.CreateTranslation(Position);
        }

        public void Update(GameTime gameTime)
        {
            if (Status == -1)
                return;

            float TimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Position += Velocity * TimeDelta;
            Spin += SpinRate * TimeDelta;
            World = Matrix.CreateFromAxisAngle(SpinAxis, Spin) * Matrix.CreateTranslation(Position);

            Age += TimeDelta;
            if (Age > Lifespan)
                Status = -1;
        }
    }
}
