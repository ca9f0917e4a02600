/*
 * Draws layered translucent shells around ships and stations, and moves a ship each frame by
 * summing distance-based pushes and pulls from nearby bodies. The three draw methods follow one
 * pattern. Each renders the sun model twice through ShieldsEffect's DiffuseShader technique: an
 * outer layer and an inner layer, each with its own scale, rotation angles (Rx1/Ry1 or Rx2/Ry2)
 * and alpha map, so the two layers are oriented independently. DoGravity gathers terms from
 * asteroids, planets, a fixed star at the origin, an optional station, racers and enemies into one
 * vector. It then scales that vector by frame time and subtracts it from the ship's position,
 * moving the position directly rather than a velocity.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace SpacePirates
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Shell size grows with ship mass, and ShieldStatus is passed to the shader as blendlevel.
        /// Example: a ship of mass 90 gets an outer scale of 120*90/90 = 120 and an inner scale of
        /// 119.5*90/100 = 107.55, so the inner layer is smaller than the outer one.
        /// </summary>
        void DrawShieldEffect(Ship body, GameTime gameTime) //draws an effect around a body, based on conditions
        {
            Matrix World_;

            World_ = Matrix.Identity * Matrix.CreateScale(120.0f * (body.Mass / 90.0f));
            // Rotation is applied after scaling and before the translation is written, so the
            // layer turns about its own centre and not about the world origin.
            World_ *= Matrix.CreateRotationX(Rx1) * Matrix.CreateRotationY(Ry1);
            // The outer layer is centred 50 times Direction behind the ship's position, while the
            // inner layer is centred on the position itself.
            World_.Translation = (body.Position) - (body.Direction * 50f);
            // The caller's blend state is saved here and restored at the end. NonPremultiplied
            // blends the alpha maps against straight, not premultiplied, colour.
            BlendState PREV = GraphicsDevice.BlendState;
            GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            Matrix worldViewProj2;
            // Matrices multiply world, then view, then projection. The same matrix is sent for
            // every mesh part, so all parts share this one placement.
            worldViewProj2 = World_ * Camera.View * Camera.Projection;
            // Draw model
            ShieldsEffect.CurrentTechnique = ShieldsEffect.Techniques["DiffuseShader"];

            // Copy any parent transforms.
            Matrix[] transforms = new Matrix[sun.Bones.Count];
            // The sun model's meshes supply the geometry for the layer. Its absolute bone
            // transforms are copied into an array sized to its bone count.
            sun.CopyAbsoluteBoneTransformsTo(transforms);


            // Passes form the outer loop, so every mesh part is drawn once for each pass of the
            // technique.
            foreach (EffectPass pass in ShieldsEffect.CurrentTechnique.Passes)
            {

                foreach (ModelMesh mesh in sun.Meshes)
                {
                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        Matrix world = transforms[mesh.ParentBone.Index] * World_;
                        // The inverse of the full world matrix, including scale and rotation, is
                        // what the shader receives as matInverseWorld.
                        Matrix worldInverseTranspose = Matrix.Invert(World_);
                        Vector4 lightDirection = new Vector4(1, 1, 1, 1);

                        ShieldsEffect.Parameters["matWorldViewProj"].SetValue(worldViewProj2);
                        ShieldsEffect.Parameters["matInverseWorld"].SetValue(worldInverseTranspose);
                        ShieldsEffect.Parameters["vLightDirection"].SetValue(lightDirection);

                        // Both layers share the Shields1 colour map and differ only in alpha map:
                        // Shields2 for the outer layer and Shields3 for the inner one.
                        ShieldsEffect.Parameters["ColorMap"].SetValue(Shields1);
                        ShieldsEffect.Parameters["AlphaMap"].SetValue(Shields2);
                        // ShieldStatus goes straight to the shader as the blend level for both
                        // layers, so the two layers change together as that value changes.
                        ShieldsEffect.Parameters["blendlevel"].SetValue(body.ShieldStatus);
                        // Parameters change inside the pass, so pass.Apply() must run
                        // before the draw call for them to take effect.
                        pass.Apply();
                        // Each part binds its own vertex buffer at its vertex offset and its own
                        // index buffer. The draw call then uses StartIndex and PrimitiveCount to
                        // draw only that part's triangles.
                        GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                        GraphicsDevice.Indices = meshPart.IndexBuffer;

                        GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                }

            }

            // The inner layer's mass factor divides by 100 instead of 90. For mass 100 that gives
            // 119.5 against the outer layer's 133.3.
            World_ = Matrix.Identity * Matrix.CreateScale(119.5f * (body.Mass / 100.0f));
            World_.Translation = body.Position;
            World_ *= Matrix.CreateRotationX(Rx2) * Matrix.CreateRotationY(Ry2);

            // Translation is written again because multiplying by the rotation also rotates the
            // translation row set before it. Setting it last keeps the layer centred on the ship.
            World_.Translation = body.Position;
            // here draw the effect

            worldViewProj2 = World_ * Camera.View * Camera.Projection;
            // Draw model
            ShieldsEffect.CurrentTechnique = ShieldsEffect.Techniques["DiffuseShader"];


            foreach (EffectPass pass in ShieldsEffect.CurrentTechnique.Passes)
            {

                foreach (ModelMesh mesh in sun.Meshes)
                {
                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        Matrix world = transforms[mesh.ParentBone.Index] * World_;
                        Matrix worldInverseTranspose = Matrix.Invert(World_);
                        Vector4 lightDirection = new Vector4(1, 1, 1, 1);

                        ShieldsEffect.Parameters["matWorldViewProj"].SetValue(worldViewProj2);
                        ShieldsEffect.Parameters["matInverseWorld"].SetValue(worldInverseTranspose);
                        ShieldsEffect.Parameters["vLightDirection"].SetValue(lightDirection);

                        ShieldsEffect.Parameters["ColorMap"].SetValue(Shields1);
                        ShieldsEffect.Parameters["AlphaMap"].SetValue(Shields3);
                        ShieldsEffect.Parameters["blendlevel"].SetValue(body.ShieldStatus);
                        pass.Apply();
                        GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                        GraphicsDevice.Indices = meshPart.IndexBuffer;

                        GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                }

            }

            // Restoring the saved blend state keeps later draws from inheriting NonPremultiplied.
            GraphicsDevice.BlendState = PREV;

        }
        /// <summary>
        /// Draws the same two-layer shell as the shield, but at fixed scales of 40 and 43
        /// regardless of mass, with the HS textures and fixed blend levels of 0.6 and 0.4. No blend
        /// state is set here, so the layers draw with whatever state the device already has.
        /// </summary>
        void DrawHyperSpaceEffect(Ship body, GameTime gameTime) //draws an effect around a body, based on conditions
        {


            // Copy any parent transforms.
            Matrix[] transforms = new Matrix[sun.Bones.Count];
            sun.CopyAbsoluteBoneTransformsTo(transforms);

            Matrix World_;
            // Both layers are centred on the ship's position, with no offset along Direction. The
            // second layer is slightly larger than the first.
            World_ = Matrix.Identity * Matrix.CreateScale(40.0f);
            World_ *= Matrix.CreateRotationX(Rx1) * Matrix.CreateRotationY(Ry1);
            World_.Translation = (body.Position);

            Matrix worldViewProj2;
            worldViewProj2 = World_ * Camera.View * Camera.Projection;
            // Draw model
            ShieldsEffect.CurrentTechnique = ShieldsEffect.Techniques["DiffuseShader"];


            foreach (EffectPass pass in ShieldsEffect.CurrentTechnique.Passes)
            {

                foreach (ModelMesh mesh in sun.Meshes)
                {
                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        Matrix world = transforms[mesh.ParentBone.Index] * World_;
                        Matrix worldInverseTranspose = Matrix.Invert(World_);
                        Vector4 lightDirection = new Vector4(1, 1, 1, 1);

                        ShieldsEffect.Parameters["matWorldViewProj"].SetValue(worldViewProj2);
                        ShieldsEffect.Parameters["matInverseWorld"].SetValue(worldInverseTranspose);
                        ShieldsEffect.Parameters["vLightDirection"].SetValue(lightDirection);

                        ShieldsEffect.Parameters["ColorMap"].SetValue(HS1);
                        ShieldsEffect.Parameters["AlphaMap"].SetValue(HS2);
                        ShieldsEffect.Parameters["blendlevel"].SetValue(0.6f);
                        pass.Apply();
                        GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                        GraphicsDevice.Indices = meshPart.IndexBuffer;

                        GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                }

            }


            World_ = Matrix.Identity * Matrix.CreateScale(43.0f);
            World_.Translation = (body.Position);
            World_ *= Matrix.CreateRotationX(Rx2) * Matrix.CreateRotationY(Ry2);

            // Set last for the same reason as in the shield: the rotation multiply above also
            // moves any translation written before it.
            World_.Translation = body.Position;
            // here draw the effect

            worldViewProj2 = World_ * Camera.View * Camera.Projection;
            // Draw model
            ShieldsEffect.CurrentTechnique = ShieldsEffect.Techniques["DiffuseShader"];
           


            foreach (EffectPass pass in ShieldsEffect.CurrentTechnique.Passes)
            {

                foreach (ModelMesh mesh in sun.Meshes)
                {
                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        Matrix world = transforms[mesh.ParentBone.Index] * World_;
                        Matrix worldInverseTranspose = Matrix.Invert(World_);
                        Vector4 lightDirection = new Vector4(1, 1, 1, 1);

                        ShieldsEffect.Parameters["matWorldViewProj"].SetValue(worldViewProj2);
                        ShieldsEffect.Parameters["matInverseWorld"].SetValue(worldInverseTranspose);
                        ShieldsEffect.Parameters["vLightDirection"].SetValue(lightDirection);

                        ShieldsEffect.Parameters["ColorMap"].SetValue(HS1);
                        ShieldsEffect.Parameters["AlphaMap"].SetValue(HS3);
                        ShieldsEffect.Parameters["blendlevel"].SetValue(0.4f);
                        pass.Apply();
                        GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                        GraphicsDevice.Indices = meshPart.IndexBuffer;

                        GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                }

            }

        }
        /// <summary>
        /// Takes a bare position rather than a ship, so size and strength are fixed: a 1400-scale
        /// layer at blend level 0.6 and an 810-scale layer at 0.4. It uses the same textures as the
        /// hyperspace effect and makes no blend state change.
        /// </summary>
        void DrawStationShield(Vector3 body, GameTime gameTime) //draws an effect around a body, based on conditions
        {
            Matrix World_;

            World_ = Matrix.Identity * Matrix.CreateScale(1400f);
            World_ *= Matrix.CreateRotationX(Rx1) * Matrix.CreateRotationY(Ry1);
            World_.Translation = body;

            Matrix worldViewProj2;
            worldViewProj2 = World_ * Camera.View * Camera.Projection;
            // Draw model
            ShieldsEffect.CurrentTechnique = ShieldsEffect.Techniques["DiffuseShader"];

            // Copy any parent transforms.
            Matrix[] transforms = new Matrix[sun.Bones.Count];
            sun.CopyAbsoluteBoneTransformsTo(transforms);


            foreach (EffectPass pass in ShieldsEffect.CurrentTechnique.Passes)
            {

                foreach (ModelMesh mesh in sun.Meshes)
                {
                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        Matrix world = transforms[mesh.ParentBone.Index] * World_;
                        Matrix worldInverseTranspose = Matrix.Invert(World_);
                        Vector4 lightDirection = new Vector4(1, 1, 1, 1);

                        ShieldsEffect.Parameters["matWorldViewProj"].SetValue(worldViewProj2);
                        ShieldsEffect.Parameters["matInverseWorld"].SetValue(worldInverseTranspose);
                        ShieldsEffect.Parameters["vLightDirection"].SetValue(lightDirection);

                        ShieldsEffect.Parameters["ColorMap"].SetValue(HS1);
                        ShieldsEffect.Parameters["AlphaMap"].SetValue(HS2);
                        ShieldsEffect.Parameters["blendlevel"].SetValue(0.6f);
                        pass.Apply();
                        GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                        GraphicsDevice.Indices = meshPart.IndexBuffer;

                        GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                }

            }

            // The second layer's scale of 810 is a little over half the first, so it lies well
            // inside it.
            World_ = Matrix.Identity * Matrix.CreateScale(810f);
            World_.Translation = body;
            World_ *= Matrix.CreateRotationX(Rx2) * Matrix.CreateRotationY(Ry2);

            World_.Translation = body;
            // here draw the effect

            worldViewProj2 = World_ * Camera.View * Camera.Projection;
            // Draw model
            ShieldsEffect.CurrentTechnique = ShieldsEffect.Techniques["DiffuseShader"];


            foreach (EffectPass pass in ShieldsEffect.CurrentTechnique.Passes)
            {

                foreach (ModelMesh mesh in sun.Meshes)
                {
                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        Matrix world = transforms[mesh.ParentBone.Index] * World_;
                        Matrix worldInverseTranspose = Matrix.Invert(World_);
                        Vector4 lightDirection = new Vector4(1, 1, 1, 1);

                        ShieldsEffect.Parameters["matWorldViewProj"].SetValue(worldViewProj2);
                        ShieldsEffect.Parameters["matInverseWorld"].SetValue(worldInverseTranspose);
                        ShieldsEffect.Parameters["vLightDirection"].SetValue(lightDirection);

                        ShieldsEffect.Parameters["ColorMap"].SetValue(HS1);
                        ShieldsEffect.Parameters["AlphaMap"].SetValue(HS3);
                        ShieldsEffect.Parameters["blendlevel"].SetValue(0.4f);
                        pass.Apply();
                        GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                        GraphicsDevice.Indices = meshPart.IndexBuffer;

                        GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                }

            }


        }

        /// <summary>
        /// Each term's magnitude t is applied along the unit vector from the body to the ship.
        /// Because the summed vector is later subtracted from the position, a positive t pulls the
        /// ship toward the body and a negative t pushes it away. A term whose magnitude is 0.1 or
        /// less is dropped before summing. DoStation switches the station term on or off.
        /// </summary>
        void DoGravity(GameTime gameTime, Ship Ship, bool DoStation)
        {
            Vector3 finalForceVector = Vector3.Zero;

            //calculate player forces
            foreach (asteroid P in CurrentSolarSystem.Asteroids)
            {
                Vector3 d = Ship.Position - P.Position;
                // An asteroid at exactly the origin is skipped.
                if (P.Position != Vector3.Zero)
                {
                    float t = 0;

                    {

                        // Asteroids only repel. t starts at zero and becomes negative within
                        // 50,000 units, growing with the square of the asteroid's mass and falling
                        // with distance squared.
                        if (d.Length() < 50000)
                        {
                            // Example: an asteroid of mass 10 and a ship of mass 1 at 100 units
                            // give t = -1200/10000 = -0.12, just past the cutoff. At 1,000 units t
                            // is -0.0012 and is dropped.
                            t -= (P.Mass * Ship.Mass * P.Mass * 12.0f) / d.LengthSquared();
                        }

                    }
                    if (Math.Abs(t) > 0.1f)
                    {
                        Vector3 vec = Vector3.Normalize(Ship.Position - P.Position) * t;
                        finalForceVector += vec;
                    }
                }
            }

            foreach (Planet P in CurrentSolarSystem.Planets)
            {
                Vector3 e = Ship.Position - P.Position;
                if (P.Position != Vector3.Zero)
                {
                    // Planets attract at every distance with 0.667*M*m/e^2. Within ten radii a
                    // repulsive 5*M^2*m/e^4 term is subtracted, which wins close in. Ship mass
                    // cancels from the crossover at e^2 = 5M/0.667, about 7.5M: for M = 1000 that
                    // is about 86.6 units, and it only takes effect if it lies inside the
                    // ten-radius zone.
                    float t = (P.Mass * Ship.Mass * 0.667f) / e.LengthSquared();
                    if (e.Length() < P.Radius * 10)
                    {
                        t -= (P.Mass * Ship.Mass * P.Mass * 5f) / (e.LengthSquared() * e.LengthSquared());
                    }
                    if (Math.Abs(t) > 0.1f)
                    {
                        Vector3 vec = Vector3.Normalize(Ship.Position - P.Position) * t;
                        finalForceVector += vec;
                    }
                }
            }

            {
                float BigStarMass = 5000000000.0f; //large star mass at the origin
                {
                    // The star sits at the origin, so the ship's own position is the offset.
                    // Attraction 3.335e9*m/r^2 equals the near term 2.5e19*m/r^4 at r^2 of about
                    // 7.5e9, so within about 86,600 units the net push turns outward. The near
                    // term only applies within 1,200,000 units.
                    float t = (BigStarMass * Ship.Mass * 0.667f) / Ship.Position.LengthSquared();
                    if (Ship.Position.Length() < 2000 * 600)
                    {
                        t -= (BigStarMass * Ship.Mass * BigStarMass) / (Ship.Position.LengthSquared() * Ship.Position.LengthSquared());
                    }
                    if (Math.Abs(t) > 0.1f)
                    {
                        // Normalizing the position gives the unit direction from the origin to the
                        // ship.
                        Vector3 vec = Vector3.Normalize(Ship.Position) * t;
                        finalForceVector += vec;
                    }


                    { // Apply force of the gate machine (space station)
                        if (DoStation)
                        {
                            // The mass variable is reused for the station, and t is overwritten
                            // after the star's term has already been added.
                            BigStarMass = 100000.0f; //space station
                            Vector3 g = Ship.Position - CurrentSolarSystem.Station.Position;
                            t = (BigStarMass * Ship.Mass * 0.667f) / g.LengthSquared();
                            if (g.Length() < 12000)
                            {
                                // As in the other near terms, Ship.Mass appears once, so the
                                // crossover does not depend on ship mass. Attraction
                                // 66,700*m/g^2 equals 1e10*m/g^4 at g^2 of about 150,000, which is
                                // about 387 units.
                                t -= (BigStarMass * Ship.Mass * BigStarMass) / (g.LengthSquared() * g.LengthSquared());
                            }
                            if (Math.Abs(t) > 0.1f)
                            {
                                Vector3 vec = Vector3.Normalize(g) * t;
                                finalForceVector += vec;
                            }
                        }
                    }

                    // The ship being moved may appear in this list. The reference comparison keeps
                    // it from pushing on itself.
                    foreach (aiRacer P in Racers)
                    {
                        if (P != Ship)
                        {
                            Vector3 d = Ship.Position - P.Position;
                            t = 0;
                            // Only neighbours between 100 and 25,000 units push. Closer than 100
                            // the term is skipped, which keeps the inverse square from growing
                            // without limit. Example: two ships of mass 100 at 1,000 units give t
                            // = 50*10,000/1,000,000 = 0.5.
                            if (d.Length() < 25000 && d.Length() > 100)
                            {
                                t = (P.Mass * Ship.Mass * 50f) / d.LengthSquared();
                            }
                            // Magnitudes of 100,000 or more are dropped entirely rather than
                            // capped.
                            if (Math.Abs(t) > 0.1f && Math.Abs(t) < 100000)
                            {
                                Vector3 vec = Vector3.Normalize(Ship.Position - P.Position);
                                vec *= t;
                                finalForceVector -= vec;// subtract from final vector, so we are moved away from the other ship
                            }
                        }
                    }

                    foreach (aiPlayer P in Enemies)
                    {
                        if (P != Ship)
                        {
                            Vector3 d = Ship.Position - P.Position;
                            t = 0;
                            // Enemies use a shorter range, 60 to 2,500 units, and twice the
                            // racers' factor.
                            if (d.Length() < 2500 && d.Length() > 60)
                            {
                                t = (P.Mass * Ship.Mass * 100f) / d.LengthSquared();
                            }
                            if (Math.Abs(t) > 0.1f && Math.Abs(t) < 100000)
                            {
                                Vector3 vec = Vector3.Normalize(Ship.Position - P.Position);
                                vec *= t;
                                finalForceVector -= vec;// subtract from final vector, so we are moved away from the other ship
                            }
                        }
                    }

                    // Scaling by elapsed seconds makes movement per second independent of frame
                    // rate. A net attraction of 600 moves the ship 10 units per frame at 60 frames
                    // per second.
                    finalForceVector *= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // Subtracting applies the sign convention above. The position is changed
                    // directly, and no velocity is kept between calls.
                    Ship.Position -= finalForceVector;
                }
            }

        }
    }
}
