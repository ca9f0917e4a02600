/*
 * Draws the central star as two layers of one model through the same shader: the surface, then a
 * larger corona added on top. LoadContent must run before Draw, because it stores the device and
 * loads the model, effect and four textures. Draw builds each layer's world matrix from game time
 * and hands it to DrawLayer, which sets shader parameters per mesh and issues the indexed draws.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpacePirates
{
    /// <summary>
    /// The star at the centre (the origin) of the solar system. It is drawn as two turning layers of the
    /// sun model through the star shader: the surface and a larger glowing corona.
    /// </summary>
    public class Star
    {
        /// <summary>
        /// Radius of the visible surface
        /// </summary>
        public float Radius = 20000;

        GraphicsDevice graphics;
        Model sunModel;
        Effect starEffect;
        Texture2D surfaceColour;
        Texture2D surfaceAlpha;
        Texture2D coronaColour;
        Texture2D coronaAlpha;

        public void LoadContent(GraphicsDevice graf, ContentManager content)
        {
            graphics = graf;
            sunModel = content.Load<Model>("sun");
            starEffect = content.Load<Effect>("Shaders\\StarShader");
            surfaceColour = content.Load<Texture2D>("Textures\\SunTexture1");
            surfaceAlpha = content.Load<Texture2D>("Textures\\SunTexture2");
            coronaColour = content.Load<Texture2D>("Textures\\SunTexture3");
            coronaAlpha = content.Load<Texture2D>("Textures\\SunTexture4");
        }

        public void Draw(Matrix view, Matrix projection, GameTime gameTime)
        {
            float t = (float)gameTime.TotalGameTime.TotalSeconds;

            // Scale comes first, then rotation: at t = 100 s the surface has turned 2 radians
            // about Y, scaled by Radius.
            Matrix world = Matrix.CreateScale(Radius) * Matrix.CreateRotationY(t * 0.02f);
            DrawLayer(world, view, projection, surfaceColour, surfaceAlpha);

            // The corona turns the other way and is added over the surface.
            BlendState oldBlend = graphics.BlendState;
            DepthStencilState oldDepth = graphics.DepthStencilState;
            graphics.BlendState = BlendState.Additive;
            // DepthRead tests against the surface's depth but writes none, so the corona never
            // hides anything drawn after it.
            graphics.DepthStencilState = DepthStencilState.DepthRead;
            // The corona is 1.15 times the radius, 23000 with the default, and turns about Y at
            // −0.03 and about X at 0.01 radians per second.
            world = Matrix.CreateScale(Radius * 1.15f) * Matrix.CreateRotationY(-t * 0.03f) * Matrix.CreateRotationX(t * 0.01f);
            DrawLayer(world, view, projection, coronaColour, coronaAlpha);
            // Restoring both saved states keeps additive blending and read-only depth from leaking
            // into whatever is drawn next.
            graphics.BlendState = oldBlend;
            graphics.DepthStencilState = oldDepth;
        }

        /// <summary>
        /// Bone transforms are copied fresh on every call, and the light direction and blend level
        /// are fixed, so only the world matrix and the two textures differ between the layers.
        /// </summary>
        void DrawLayer(Matrix world, Matrix view, Matrix projection, Texture2D colour, Texture2D alpha)
        {
            starEffect.CurrentTechnique = starEffect.Techniques["DiffuseShader"];
            Matrix[] transforms = new Matrix[sunModel.Bones.Count];
            sunModel.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in sunModel.Meshes)
            {
                Matrix meshWorld = transforms[mesh.ParentBone.Index] * world;
                starEffect.Parameters["matWorldViewProj"].SetValue(meshWorld * view * projection);
                starEffect.Parameters["matInverseWorld"].SetValue(Matrix.Invert(meshWorld));
                starEffect.Parameters["vLightDirection"].SetValue(new Vector4(1, 1, 1, 1));
                starEffect.Parameters["ColorMap"].SetValue(colour);
                starEffect.Parameters["AlphaMap"].SetValue(alpha);
                starEffect.Parameters["blendlevel"].SetValue(1.0f);

                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    graphics.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                    graphics.Indices = meshPart.IndexBuffer;
                    foreach (EffectPass pass in starEffect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        // Base vertex is 0 because SetVertexBuffer already applied the part's
                        // vertex offset.
                        graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                }
            }
        }
    }
}
