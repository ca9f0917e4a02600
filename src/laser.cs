/*
 * Moves a fired laser bolt in a straight line and keeps a Ray along its path for hit tests. Fire
 * sets its start, speed, damage and orientation. Each Update advances it, and once 750 ms of
 * wall-clock time have passed it stops the bolt and parks it at the origin.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
	public class laser {

        public Model BodyModel;
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Up;
        public Vector3 Right;
        public Vector3 Direction;
        public Matrix World;
        public int Damage;
        public DateTime Born;
        public int FiredBy;
        public int Vel;
        public float Rotation;
        public Ray LaserBeam;

        public void Update(GameTime gameTime)
        {
            // Age is measured with DateTime.Now rather than game time, so it keeps counting even
            // while game time is paused.
            if ((DateTime.Now - Born) > (new TimeSpan(0,0,0,0,750)))
            {
                Velocity = Vector3.Zero;
                Position = Vector3.Zero;
            }
            if (Velocity != Vector3.Zero)
            {
                // Rotation grows by 2 radians per second of game time while the bolt moves.
                Rotation += (float)gameTime.ElapsedGameTime.TotalSeconds * 2.0f;
                Position += Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // The ray starts where the bolt was before this step, so it covers the segment
                // just travelled.
                this.LaserBeam.Position = Position - (Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds);
                this.LaserBeam.Direction = Direction;
                World = Matrix.Identity;
                World.Forward = Direction;
                World.Up = Up;
                World.Right = Right;
                World.Translation = Position;
            }
            else
                Position = Vector3.Zero;
        }

        public void Fire(Vector3 StartPoint, Vector3 InitialDirection, int DamageRating, int vel, Model LaserModel, Vector3 up, Vector3 right)
        {
            this.Direction = InitialDirection;
            this.LaserBeam = new Ray(this.Position, Direction);
            this.Vel = vel;
            this.Position = StartPoint;
            // Speed is 6 × 10^Vel units per second along InitialDirection: Vel 3 gives 6000, which
            // covers about 4500 units in the 750 ms lifetime.
            this.Velocity = (InitialDirection * (float)(6.0d * (Math.Pow(10, Vel))));
            this.Born = DateTime.Now;
            this.Damage = DamageRating;
            this.Up = up;
            this.Right = right;
            this.BodyModel = LaserModel;
        }


	}
}
