using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpacePirates
{
    /// <summary>
    /// The race track of a system: a line of checkpoints that winds from the start point (the
    /// marker near the sun where races begin) to the end point. Racers pass them in list order.
    /// </summary>
    public class raceTrack
    {
        /// <summary>
        /// The checkpoints, in the order they must be passed
        /// </summary>
        public List<CheckPoint> CheckPoints = new List<CheckPoint>();

        /// <summary>
        /// The index of the player's next checkpoint
        /// </summary>
        public int NextCheckPoint;

        /// <summary>
        /// Where the race starts (the first checkpoint)
        /// </summary>
        public CheckPoint StartPoint;

        public Vector3 StartPosition;
        public Vector3 EndPosition;

        /// <summary>
        /// How many times the track winds round the straight line from start to end
        /// </summary>
        public int Turns;

        /// <summary>
        /// Checkpoints on each turn
        /// </summary>
        public int PointsPerTurn;

        /// <summary>
        /// How far the track swings out from the straight line, 1 = an eightieth of a turn's length.
        /// The racers' steering (aiRacer) misses a checkpoint on any sharper bend and then circles it
        /// for good, so the swing stays small.
        /// </summary>
        public float Twist;

        GraphicsDevice graphics;
        Model checkPointModel;
        Effect checkPointEffect;
        Texture2D baseTexture;
        Texture2D alphaTexture;
        Texture2D alphaTexture2;

        public void Initialize(ContentManager content, GraphicsDevice graf, Vector3 startPosition, Vector3 endPosition, int turns, int pointsPerTurn, float twist)
        {
            graphics = graf;
            StartPosition = startPosition;
            EndPosition = endPosition;
            Turns = turns;
            PointsPerTurn = pointsPerTurn;
            Twist = twist;

            checkPointEffect = content.Load<Effect>("Shaders\\StarShader");
            baseTexture = content.Load<Texture2D>("Textures\\RaceTexture1");
            alphaTexture = content.Load<Texture2D>("Textures\\SkullTexture2");
            alphaTexture2 = content.Load<Texture2D>("Textures\\SkullTexture3");
            checkPointModel = content.Load<Model>("sphere2");
        }

        /// <summary>
        /// Lays Turns * PointsPerTurn checkpoints from StartPosition to EndPosition, swinging round the
        /// straight line between them; the first is the start point and the last lies on the end point.
        /// The next checkpoint is fully visible and the later ones fade as the race code fades them.
        /// </summary>
        public void GenerateCheckPoints()
        {
            CheckPoints.Clear();
            NextCheckPoint = 0;

            Vector3 line = EndPosition - StartPosition;
            Vector3 dir = Vector3.Normalize(line);
            Vector3 side = Vector3.Cross(dir, Vector3.Up);
            if (side.LengthSquared() < 0.0001f) side = Vector3.Cross(dir, Vector3.Right);
            side.Normalize();
            Vector3 up = Vector3.Cross(side, dir);
            float swing = line.Length() / (Turns * 80) * Twist;

            int count = Turns * PointsPerTurn;
            for (int i = 0; i < count; i++)
            {
                float t = (float)i / (count - 1);
                float angle = t * Turns * MathHelper.TwoPi;
                CheckPoint cp = new CheckPoint();
                cp.Position = StartPosition + line * t +
                    (side * (float)Math.Sin(angle) + up * (float)Math.Sin(2 * angle) * 0.5f) * swing;
                cp.Alpha = (i == 0) ? 1 : 1f / ((i + 1) * 2);
                CheckPoints.Add(cp);
            }
            StartPoint = CheckPoints[0];
        }

        /// <summary>
        /// Draws the marker of the race area (the next checkpoint, the start point unless a race was left
        /// half run), or during a race every checkpoint not yet passed, as two spinning
        /// layers faded by the checkpoint's Alpha.
        /// </summary>
        public void DrawPoint(GameTime gameTime, bool inRaceMode)
        {
            float t = (float)gameTime.TotalGameTime.TotalSeconds;
            BlendState oldBlend = graphics.BlendState;
            graphics.BlendState = BlendState.AlphaBlend;

            if (!inRaceMode)
                DrawCheckPoint(CheckPoints[NextCheckPoint].Position, 1.0f, t);
            else
                for (int i = NextCheckPoint; i < CheckPoints.Count; i++)
                    if (CheckPoints[i].Alpha > 0)
                        DrawCheckPoint(CheckPoints[i].Position, CheckPoints[i].Alpha, t);

            graphics.BlendState = oldBlend;
        }

        void DrawCheckPoint(Vector3 position, float alpha, float t)
        {
            Matrix view = Game1.Camera.View;
            Matrix projection = Game1.Camera.Projection;
            if (Vector3.Distance(Game1.Camera.Position, position) > 200000) return;

            Matrix world = Matrix.CreateScale(750.0f) * Matrix.CreateRotationX(t * 0.7f) * Matrix.CreateRotationY(t * 0.5f) * Matrix.CreateTranslation(position);
            DrawLayer(world, view, projection, alphaTexture, alpha);
            world = Matrix.CreateScale(1000.0f) * Matrix.CreateRotationX(-t * 0.4f) * Matrix.CreateRotationY(t * 0.9f) * Matrix.CreateTranslation(position);
            DrawLayer(world, view, projection, alphaTexture2, alpha);
        }

        void DrawLayer(Matrix world, Matrix view, Matrix projection, Texture2D alphaMap, float alpha)
        {
            checkPointEffect.CurrentTechnique = checkPointEffect.Techniques["DiffuseShader"];
            Matrix[] transforms = new Matrix[checkPointModel.Bones.Count];
            checkPointModel.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in checkPointModel.Meshes)
            {
                Matrix meshWorld = transforms[mesh.ParentBone.Index] * world;
                checkPointEffect.Parameters["matWorldViewProj"].SetValue(meshWorld * view * projection);
                checkPointEffect.Parameters["matInverseWorld"].SetValue(Matrix.Invert(meshWorld));
                checkPointEffect.Parameters["vLightDirection"].SetValue(new Vector4(1, 1, 1, 1));
                checkPointEffect.Parameters["ColorMap"].SetValue(baseTexture);
                checkPointEffect.Parameters["AlphaMap"].SetValue(alphaMap);
                checkPointEffect.Parameters["blendlevel"].SetValue(alpha);

                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    graphics.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                    graphics.Indices = meshPart.IndexBuffer;
                    foreach (EffectPass pass in checkPointEffect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                }
            }
        }
    }
}
