using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// The radar and long-range scanner. Game1 rebuilds Bodies every frame and hands over the
    /// flight camera (Scanner*) and the radar camera (Radar*) matrices; HeadsUp sets the player's
    /// position and the range (50,000, or 500,000 with the long-range scanner). Update maps each
    /// body onto the radar display through the radar camera and onto the screen through the
    /// flight camera, and marks the bodies farther than RadarRange as out of range.
    /// </summary>
    public class Scanner
    {
        public List<ScannerBody> Bodies = new List<ScannerBody>();

        public Vector3 PlayerPosition;
        public float RadarRange = 50000;

        /// <summary>
        /// The World matrices are translations to their camera's position: a body is taken relative
        /// to that point and placed back in the world through the matrix before projection.
        /// </summary>
        public Matrix ScannerWorld = Matrix.Identity;
        public Matrix ScannerView = Matrix.Identity;
        public Matrix ScannerProjection = Matrix.Identity;
        public Matrix RadarWorld = Matrix.Identity;
        public Matrix RadarView = Matrix.Identity;
        public Matrix RadarProjection = Matrix.Identity;

        /// <summary>
        /// The screen area the flight camera projects onto.
        /// </summary>
        public Viewport ScreenViewport;

        public void Initialize(GraphicsDevice graphics)
        {
            ScreenViewport = graphics.Viewport;
            Bodies.Clear();
        }

        public void Update()
        {
            foreach (ScannerBody body in Bodies)
            {
                body.Range = Vector3.Distance(body.RealPosition, PlayerPosition);
                body.InRange = body.Range <= RadarRange;

                // Radar: the radar camera looks at the player from above and behind, so the
                // player sits at the centre of the display. Points beyond the edge of its view
                // are held on the edge.
                Vector3 radar;
                Project(body.RealPosition, RadarWorld, RadarView, RadarProjection, out radar);
                body.RadarPosition = new Vector2(MathHelper.Clamp(radar.X, -1, 1), MathHelper.Clamp(-radar.Y, -1, 1));

                Vector3 screen;
                bool inFront = Project(body.RealPosition, ScannerWorld, ScannerView, ScannerProjection, out screen);
                body.ScreenPosition = new Vector2(ScreenViewport.X + (screen.X + 1) * 0.5f * ScreenViewport.Width,
                                                  ScreenViewport.Y + (1 - screen.Y) * 0.5f * ScreenViewport.Height);
                body.OnScreen = inFront && Math.Abs(screen.X) <= 1 && Math.Abs(screen.Y) <= 1;
            }
        }

        /// <summary>
        /// Bodies the radar shows: those within RadarRange.
        /// </summary>
        public List<ScannerBody> InRangeBodies()
        {
            return Bodies.FindAll(b => b.InRange);
        }

        /// <summary>
        /// Projects a world position to normalised device coordinates (-1..1, y up). Returns false
        /// when the point is behind the camera.
        /// </summary>
        static bool Project(Vector3 position, Matrix world, Matrix view, Matrix projection, out Vector3 ndc)
        {
            Vector3 relative = position - world.Translation;
            Vector4 clip = Vector4.Transform(new Vector4(relative, 1), world * view * projection);
            if (clip.W <= 0)
            {
                // Behind the camera: the point is pushed far out in the direction it lies (clip x
                // and y keep the view-space sign), so clamping puts it on that edge.
                ndc = new Vector3(clip.X, clip.Y, 1) * 1e6f;
                return false;
            }
            ndc = new Vector3(clip.X / clip.W, clip.Y / clip.W, clip.Z / clip.W);
            return true;
        }
    }
}
