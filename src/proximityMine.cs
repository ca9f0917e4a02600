using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
	/// <summary>
	/// A mine that stays in place and pulses its scale over time.
	/// </summary>
	public class proximityMine
	{
        public Vector3 Position;
        public Vector3 Up;
        public Vector3 Right;
        public Vector3 Direction;
        public Matrix World;
        public int Damage;
        public DateTime Born;
        public int FiredBy;
        public float Pulse;

        public void Update(GameTime gameTime)
        {
            Pulse += (float)gameTime.ElapsedGameTime.TotalSeconds;
               
            World = Matrix.Identity;
            // The scale follows sin(Pulse), so it swings between -1 and 1 with a period of about
            // 6.28 seconds. It scales the axis rows, before the translation is set.
            World.Forward = Direction;
            World.Up = Up;
            World.Right = Right;
            World *= Matrix.CreateScale((float)Math.Sin((double)Pulse));
            World.Translation = Position;
        }

        public void Fire(Vector3 StartPoint, Vector3 InitialDirection, int DamageRating, Vector3 up, Vector3 right)
        {
            this.Position = StartPoint;
            this.Direction = InitialDirection;
            this.Born = DateTime.Now;
            this.Damage = DamageRating;
            this.Up = up;
            this.Right = right;
        }
	}
}
