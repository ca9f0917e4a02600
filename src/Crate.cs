using System;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// A crate of cargo, either in a ship's hold or floating in space (Game1.FloatingCargo).
    /// It is saved with the player's hold, so every public field must stay XML-serializable.
    /// </summary>
    public class Crate : SpacePirates.Ship
    {
        /// <summary>
        /// Index into Game1.CargoCatagory; 13 is a power-up crate, 14 mission cargo.
        /// </summary>
        public int CargoType;
        /// <summary>
        /// The system the crate was bought in; for a power-up crate (type 13) the power-up kind.
        /// </summary>
        public int PurchasedInSystem;
        public float PurchasedValue;
        /// <summary>
        /// For mission cargo, the name of the contact it is to be delivered to.
        /// </summary>
        public string BelongsTo;
        /// <summary>
        /// 0 floating in space, 1 captured into a hold, -1 expired (left floating too long).
        /// </summary>
        public int Status;
        /// <summary>
        /// Seconds of game time the crate has been floating since it was ejected.
        /// </summary>
        public float FloatingTime;

        /// <summary>
        /// A floating crate breaks up after three minutes of game time.
        /// </summary>
        public const float FloatingLifespan = 180.0f;

        /// <summary>
        /// Takes the crate into a hold: it stops moving and no longer ages.
        /// </summary>
        public void Capture()
        {
            Status = 1;
            Velocity = Vector3.Zero;
            FloatingTime = 0;
        }

        /// <summary>
        /// Throws the crate out into space at position, drifting with velocity.
        /// </summary>
        public void Eject(Vector3 position, Vector3 velocity)
        {
            Status = 0;
            FloatingTime = 0;
            Position = position;
            Velocity = velocity;
            Direction = Vector3.Forward;
            Up = Vector3.Up;
            Right = Vector3.Right;
            // The crate tumbles a little faster the faster it was thrown out.
            RotationRate = 0.5f + Math.Min(velocity.Length() / 1000f, 1.5f);
            UpdateWorld();
        }

        /// <summary>
        /// Drifts and tumbles a floating crate; once it has floated for FloatingLifespan seconds its
        /// Status becomes -1 and Game1 removes it. Captured or expired crates do not change.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (Status != 0)
                return;

            float TimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Position += Velocity * TimeDelta;

            // tumble about the crate's own right and up axes
            Matrix tumble = Matrix.CreateFromAxisAngle(Right, RotationRate * TimeDelta) *
                            Matrix.CreateFromAxisAngle(Up, RotationRate * 0.6f * TimeDelta);
            Direction = Vector3.Normalize(Vector3.TransformNormal(Direction, tumble));
            Up = Vector3.Normalize(Vector3.TransformNormal(Up, tumble));
            Right = Vector3.Normalize(Vector3.Cross(Direction, Up));
            Up = Vector3.Cross(Right, Direction);
            UpdateWorld();

            FloatingTime += TimeDelta;
            if (FloatingTime > FloatingLifespan)
                Status = -1;
        }

        void UpdateWorld()
        {
            World = Matrix.Identity;
            World.Forward = Direction;
            World.Up = Up;
            World.Right = Right;
            World.Translation = Position;
        }
    }
}
