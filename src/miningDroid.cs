/*
 * Steers a mining droid toward ChasePosition and switches it to mining once it arrives. Initialise
 * sets its model, start point, physics constants, capacity and crate spacing. Each Update while
 * not mining turns it toward the target with CalculateRotation, pushes it forward with thrust and
 * drag, and checks the range. Within 50 units it flips Mining on and from then on stays pinned to
 * ChasePosition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    public class miningDroid : SpacePirates.Ship
    {
        public void CalculateRotation(GameTime gameTime, float TurnLimit) ///rotation calculation method
        {

            float TimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector3 aimvec = ChasePosition - Position;

            // Nudges the heading toward the target by aimvec divided by 16000 / TurnLimit. With
            // TurnLimit 20 the divisor is 800, so a target 800 units away adds a unit-length pull
            // before normalising.
            Direction = Direction + (aimvec / (16000 / TurnLimit));

            Vector2 rot = Vector2.Zero;
            
            // rot stays zero, so rotmat is the identity and all turning comes from the nudge
            // above.
            rot = rot * RotationRate * TimeDelta; 

                //// Apply rotation matrix to face direction and up vector
            Matrix rotmat = Matrix.CreateFromAxisAngle(Right, rot.Y) * Matrix.CreateRotationZ(rot.X);
            Direction = Vector3.TransformNormal(Direction, rotmat);
            Up = Vector3.TransformNormal(Up, rotmat);
                //// Recalculate the right vector by finding the cross product of the face and up
            Up.Normalize();
            Right = Vector3.Cross(Direction, Up);
            Right.Normalize();


            // Recomputing Up from Right and Direction keeps the three axes perpendicular before
            // they go into World.
            Up = Vector3.Cross(Right, Direction);
            Direction.Normalize();
            Up.Normalize();

            World = Matrix.Identity;
            World.Translation = Position;
            World.Forward = Direction;
            World.Up = Up;
            World.Right = Right;



        }

        public DateTime Born;

        public bool Mining;

        public int Capacity;

        public TimeSpan CrateSpacing;

        public void Initialise(Vector3 StartPoint, Vector3 InitialDirection, Vector3 up, Vector3 right, Vector3 InitialVelocity)
        {   


            Model = 5; //// set to mining droide model. This is not robust at all and will cause problems if I add more models

            Position = StartPoint;
            Position = Position - (up * 100);  /// gives it a better starting position
            Velocity = InitialVelocity;
            Born = DateTime.Now;

            Up = up;
            Right = right;

            ThrustForce = 1600.0f;
            Mass = 12.0f;
            Drag = 0.98f;

            Capacity = 15;
            CrateSpacing = new TimeSpan(0, 0, 20);

        }

        public void Update(GameTime gameTime)
        {
            if (Mining == false)
            {
                float TimeDelta;
                TimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;


                CalculateRotation(gameTime, 20.0f);

                var smart_thrust = 18.0f;

                // 18 × 1600 gives a force of 28800 along Direction; divided by Mass 12 that is
                // 2400 units/s².
                Force = Direction * smart_thrust * ThrustForce;

                Acceleration = Force / Mass;

                Velocity = Velocity + (Acceleration * TimeDelta);
                // Drag multiplies velocity once per call, so the damping depends on frame rate,
                // not TimeDelta.
                Velocity = Velocity * Drag;

                Position = Position + ((Velocity * TimeDelta));

                Vector3 range = Position - ChasePosition;
                if (range.Length() < 50)
                {
                    Mining = true;
                    // Born is reset here so it records when mining began.
                    Born = DateTime.Now;
                }

            }

            if (Mining == true)
            {
                Position = ChasePosition;

            }

        }

    }
}
