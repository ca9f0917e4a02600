using System;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// A camera that follows a chased object. The offsets are given in the chased object's own
    /// space (X right, Y up, -Z forward), so (0, 0, -80) is 80 units ahead of it and
    /// (0, 200, 2500) is above and behind it. Reset puts the camera straight on its desired
    /// position; Update pulls it there on a damped spring instead.
    /// </summary>
    public class ChaseCamera
    {
        // What is being chased.
        public Vector3 ChasePosition;
        public Vector3 ChaseDirection = Vector3.Forward;
        public Vector3 Up = Vector3.Up;

        // Where the camera wants to be and what it looks at, relative to the chased object.
        public Vector3 DesiredPositionOffset = new Vector3(0, 2, 2);
        public Vector3 LookAtOffset = new Vector3(0, 2.8f, 0);
        Vector3 desiredPosition;
        Vector3 lookAt;

        // Spring: a higher Stiffness pulls the camera harder towards its desired position, damping
        // slows it, and mass makes it heavier to move.
        public float Stiffness = 1800.0f;
        float damping = 600.0f;
        float mass = 50.0f;

        // Where the camera actually is and how fast it moves.
        public Vector3 Position;
        Vector3 velocity;

        // Perspective.
        public float AspectRatio = 4.0f / 3.0f;
        const float FieldOfView = MathHelper.PiOver4;
        public float NearPlaneDistance = 1.0f;
        public float FarPlaneDistance = 10000.0f;

        public Matrix View
        {
            get { return Matrix.CreateLookAt(Position, lookAt, Up); }
        }

        public Matrix Projection
        {
            get
            {
                return Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio,
                    NearPlaneDistance, FarPlaneDistance);
            }
        }

        /// <summary>
        /// Turns the offsets from the chased object's space into world positions.
        /// </summary>
        void UpdateWorldPositions()
        {
            Matrix transform = Matrix.Identity;
            transform.Forward = ChaseDirection;
            transform.Up = Up;
            transform.Right = Vector3.Cross(ChaseDirection, Up);

            desiredPosition = ChasePosition + Vector3.TransformNormal(DesiredPositionOffset, transform);
            lookAt = ChasePosition + Vector3.TransformNormal(LookAtOffset, transform);
        }

        /// <summary>
        /// Places the camera on its desired position at rest, with no spring motion.
        /// </summary>
        public void Reset()
        {
            UpdateWorldPositions();

            velocity = Vector3.Zero;
            Position = desiredPosition;
        }

        /// <summary>
        /// Moves the camera towards its desired position on a damped spring.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            UpdateWorldPositions();

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Hooke's law with damping: F = -k x - d v
            Vector3 stretch = Position - desiredPosition;
            Vector3 force = -Stiffness * stretch - damping * velocity;

            Vector3 acceleration = force / mass;
            velocity += acceleration * elapsed;
            Position += velocity * elapsed;
        }
    }
}
