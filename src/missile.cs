using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    public class missile : SpacePirates.Ship
    {
        public void CalculateRotation(GameTime gameTime, float TurnLimit) ///rotation calculation method
        {

            float TimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector3 aimvec = ChasePosition - Position;

            // Steering adds a fraction of the offset to the target onto the current heading; with
            // TurnLimit 100 the divisor is 160, so a target 8000 units away adds 50 to the heading
            // before normalising. Both values are float, so a TurnLimit of zero gives an infinite
            // divisor and no turn rather than an exception.
            Direction = Direction + (aimvec / (16000 / TurnLimit));

            Vector2 rot = Vector2.Zero;

            // rot starts at zero, so rot stays zero whatever RotationRate is and the rotation
            // matrix below is the identity.
            rot = rot * RotationRate * TimeDelta; 

                //// Apply rotation matrix to face direction and up vector
            Matrix rotmat = Matrix.CreateFromAxisAngle(Right, rot.Y) * Matrix.CreateRotationZ(rot.X);
            Direction = Vector3.TransformNormal(Direction, rotmat);
            Up = Vector3.TransformNormal(Up, rotmat);
                //// Recalculate the right vector by finding the cross product of the face and up
            Up.Normalize();
            // Right and Up are rebuilt from Direction so the three axes stay at right angles after
            // the heading has been nudged.
            Right = Vector3.Cross(Direction, Up);
            Right.Normalize();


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

        public bool Locked;

        public bool Launched;

        public int FiredBy;

        public void Fire(Vector3 StartPoint, Vector3 InitialDirection, int DamageRating, Vector3 up, Vector3 right, Vector3 InitialVelocity)
        {   
            Model = 3; //// set to missile model. This is not robust at all and will cause problems if I add more models

            Position = StartPoint;
            // Dropping the start point by 100 along up opens a gap between the missile and the
            // hull at launch.
            Position = Position - (up * 100);  /// gives it a better starting position
            Velocity = InitialVelocity;
            Born = DateTime.Now; /// stops missile after 30 seconds

            Damage = DamageRating;
            Up = up;
            Right = right;
            Launched = true;

        ThrustForce = 1900.0f;
        Mass = 8.0f;
        Drag = 0.99f;
        }

        public void LockOn(TargetType targetclass, int targetindex)
        {
            TargetClass = targetclass;
            TargetIndex = targetindex;
            Locked = true; 
        }

        public void LockOff()
        {
            TargetClass = TargetType.NONE;
            TargetIndex = -1;
            Locked = false; 
        }

        public void Update(GameTime gameTime)
        {
            if (Launched)
            {
                float TimeDelta;
                TimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        // A TurnLimit of 100 gives a divisor of 160, five times the droid's, so
                        // the missile turns far harder towards its target.
                        CalculateRotation(gameTime, 100.0f);

                        /// get the distance to the target to do an acceleration boost if its long range. it does it whether it has a target or not
                        Vector3 targetrange = ChasePosition - Position;

                        // ChasePosition is used even when not locked, so the boost follows
                        // whatever point it currently holds.
                        var distance = targetrange.Length();

                        var smart_thrust = 25.0f;

                        // Beyond 8000 units thrust rises from 25 to 37 times ThrustForce; with
                        // 1900 and mass 8 that is about 8790 rather than 5940 units per second
                        // squared.
                        if (distance > 8000.0f)
                        {
                            smart_thrust = 37;
                        }

                        Force = Direction * smart_thrust * ThrustForce;

                Acceleration = Force / Mass;

                Velocity = Velocity + (Acceleration * TimeDelta);
                // Drag is applied once per frame rather than per second, so the effective slowdown
                // depends on frame rate.
                Velocity = Velocity * Drag;

                Position = Position + ((Velocity * TimeDelta) * 1.4f); //// a fudge factor to make it faster


                // This uses wall-clock time from Fire, so pausing the game still ages the missile.
                // After 30 seconds the velocity, damage and thrust are zeroed, so the missile
                // stops.
                if (DateTime.Now - Born > new TimeSpan(0, 0, 30))
                {
                    Velocity = Vector3.Zero;
                    Damage = 0;
                    ThrustForce = 0;
                }
            }
        }

    }
}
