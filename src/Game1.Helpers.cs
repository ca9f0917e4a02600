/*
 * Helpers for Game1 that recycle wreckage slots, draw models, draw the flight-tutorial checkpoint,
 * award stat medals and check purchase rights. Wreckage entries whose position is the origin are
 * treated as free slots, so WreckageAdd overwrites one of them before growing the list.
 * DrawBasicEffectModel copies the light setup from the shared basicEffect field onto each model
 * effect, while DrawTutorialCheckPoint uses the custom DrawEffect shader and draws the same
 * checkpoint model twice, at two scales with two alpha maps. ManageAwardMedals compares the
 * player's counters with the Prev snapshots it stored on its last call, so that each threshold
 * pop-up fires on the call where the count changes to that exact value. CanPlayerBuyGame is static
 * and reads only the signed-in gamer list.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace SpacePirates
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Puts a piece of debris into the Wreckage list, reusing the first slot that has been
        /// zeroed out rather than letting the list grow without bound.
        /// </summary>
        private void WreckageAdd(ShipBits debris)
        {
            // Stays -1 when no free slot is found, which sends the debris to the end of the list.
            int ResetLoc = -1;
            for (int i = 0; i < Wreckage.Count; ++i)
            {
                // A position exactly equal to Vector3.Zero marks a free slot, so a live piece
                // sitting exactly at the origin would also be overwritten here.
                if (Wreckage[i].Position == Vector3.Zero)
                {
                    ResetLoc = i;
                    break;
                }
            }
            // Only the first free slot is reused; for example, if slots 2 and 5 are both at the
            // origin, slot 2 takes the debris and slot 5 stays free for the next call.
            if (ResetLoc > -1) Wreckage[ResetLoc] = debris;
            else Wreckage.Add(debris);
        }

        /// <summary>
        /// Draws a model with its own BasicEffects, either lit by the scene lights or drawn at full
        /// brightness when Lighting is false. The effect settings written here stay on the model,
        /// so every call must set all of them again.
        /// </summary>
        void DrawBasicEffectModel(Model BodyModel, Matrix BodyMatrix, ChaseCamera camera, bool Lighting)
        {
            // Absolute bone transforms place each mesh relative to the model root, and BodyMatrix
            // then places the root in the world.
            Matrix[] transforms = new Matrix[BodyModel.Bones.Count];
            BodyModel.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh mesh in BodyModel.Meshes)
            {
                // This is where the mesh orientation is set, as well as our camera and projection.
                // Each effect is cast to BasicEffect by the foreach, so a model loaded with any
                // other effect type throws InvalidCastException.
                foreach (BasicEffect currenteffect in mesh.Effects)
                {

                    // The light directions and colours come from the basicEffect field, so the
                    // scene lights are set in one place and every model drawn here follows them.
                    // Light 0 is switched on in every case, while lights 1 and 2 are on or off to
                    // match basicEffect.
                    if (Lighting)
                    {
                        currenteffect.LightingEnabled = true;
                        currenteffect.DiffuseColor = new Vector3(1.0f);
                        currenteffect.AmbientLightColor = new Vector3(0.3f);
                        currenteffect.PreferPerPixelLighting = true;
                        currenteffect.DirectionalLight0.Enabled = true;
                        currenteffect.DirectionalLight0.DiffuseColor = basicEffect.DirectionalLight0.DiffuseColor;
                        currenteffect.DirectionalLight0.Direction = basicEffect.DirectionalLight0.Direction;
                        currenteffect.DirectionalLight0.SpecularColor = new Vector3(0.1f);
                        currenteffect.DirectionalLight1.Enabled = basicEffect.DirectionalLight1.Enabled;
                        currenteffect.DirectionalLight1.DiffuseColor = basicEffect.DirectionalLight1.DiffuseColor;
                        currenteffect.DirectionalLight1.Direction = basicEffect.DirectionalLight1.Direction;
                        currenteffect.DirectionalLight1.SpecularColor = new Vector3(0.1f);
                        currenteffect.DirectionalLight2.Enabled = basicEffect.DirectionalLight2.Enabled;
                        currenteffect.DirectionalLight2.DiffuseColor = basicEffect.DirectionalLight2.DiffuseColor;
                        currenteffect.DirectionalLight2.Direction = basicEffect.DirectionalLight2.Direction;
                        currenteffect.DirectionalLight2.SpecularColor = new Vector3(1.0f);
                    }
                    // The unlit path keeps LightingEnabled true but sets the ambient colour to 1.0
                    // and turns off all three directional lights, which gives a flat, full-bright
                    // result. The lights must be disabled here, because an earlier lit draw of the
                    // same model would otherwise leave them on.
                    if (!Lighting)
                    {
                        currenteffect.LightingEnabled = true;
                        currenteffect.DiffuseColor = new Vector3(1.0f);
                        currenteffect.AmbientLightColor = new Vector3(1.0f);
                        currenteffect.PreferPerPixelLighting = true;
                        currenteffect.DirectionalLight0.Enabled = false;
                        currenteffect.DirectionalLight1.Enabled = false;
                        currenteffect.DirectionalLight2.Enabled = false;
                    }

                    // World is the mesh's bone transform followed by BodyMatrix, because XNA uses
                    // row-vector order, where the left matrix is applied first.
                    currenteffect.World = transforms[mesh.ParentBone.Index] * BodyMatrix;
                    currenteffect.View = camera.View;
                    currenteffect.Projection = camera.Projection;




                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws the tutorial checkpoint as two overlaid copies of CheckPointModel with the
        /// DiffuseShader technique. The first copy is at scale 750, turned by Rx1 and Ry1, with
        /// AlphaTexture. The second is at scale 1000, turned by Rx2 and Ry2, with AlphaTexture2.
        /// </summary>
        private void DrawTutorialCheckPoint()
        {

            // Nothing is drawn unless the flight tutorial is running, a checkpoint is active and
            // the camera is closer than 200000 units to it.
            if (LocalPlayer.FlightTutorialInProgress == true && TutorialCheckPointActive == true && Vector3.Distance(Camera.Position, TutorialCheckPoint.Position) < 200000)
            {
                // In row-vector order the model is scaled first, then turned about X, then about
                // Y, and finally moved to the checkpoint position. Multiplying by Identity first
                // changes nothing.
                Matrix WorldMatrix = Matrix.Identity *
                    Matrix.CreateScale(750.0f) *
                    Matrix.CreateRotationX(Rx1) *
                    Matrix.CreateRotationY(Ry1) *
                    Matrix.CreateTranslation(TutorialCheckPoint.Position);

                // This is set again before the second copy, though both copies use the same
                // technique name.
                DrawEffect.CurrentTechnique = DrawEffect.Techniques["DiffuseShader"];


                // Bone transforms are fetched once for each copy and reused by every pass and mesh
                // part below.
                Matrix[] transforms = new Matrix[CheckPointModel.Bones.Count];
                CheckPointModel.CopyAbsoluteBoneTransformsTo(transforms);


                // Each pass of the technique draws every mesh part, so a technique with two passes
                // draws the whole model twice.
                foreach (EffectPass pass in DrawEffect.CurrentTechnique.Passes)
                {

                    foreach (ModelMesh mesh in CheckPointModel.Meshes)
                    {
                        foreach (ModelMeshPart meshPart in mesh.MeshParts)
                        {

                            // The per-part world matrix combines the bone transform with
                            // WorldMatrix, and it is recomputed for each part because bones can
                            // differ between meshes.
                            Matrix XWORLD = transforms[mesh.ParentBone.Index] * WorldMatrix;
                            // The inverse world matrix is handed to the shader alongside the
                            // combined world-view-projection matrix.
                            Matrix XWORLD_INVERTED = Matrix.Invert(XWORLD);

                            // The light direction is a fixed vector and does not follow the scene
                            // lights used by DrawBasicEffectModel.
                            Vector4 LightDir = new Vector4(1, 1, 1, 1);

                            DrawEffect.Parameters["matWorldViewProj"].SetValue(XWORLD * Camera.View * Camera.Projection);
                            DrawEffect.Parameters["matInverseWorld"].SetValue(XWORLD_INVERTED);
                            DrawEffect.Parameters["vLightDirection"].SetValue(LightDir);
                            DrawEffect.Parameters["ColorMap"].SetValue(BaseTexture);
                            DrawEffect.Parameters["AlphaMap"].SetValue(AlphaTexture);
                            DrawEffect.Parameters["blendlevel"].SetValue(TutorialCheckPoint.Alpha);
                            // Parameters set inside an active pass only reach the device after
                            // pass.Apply(), so it must come before the draw call.
                            pass.Apply();


                            // The vertex offset is applied when the buffer is bound, which is why
                            // the base-vertex argument of the draw call below is 0.
                            GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                            GraphicsDevice.Indices = meshPart.IndexBuffer;
                            // The part's own start index and primitive count select its triangles
                            // within the shared index buffer.
                            GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                0,
                                 meshPart.StartIndex, meshPart.PrimitiveCount);
                        }
                    }
                }

                // The second copy is larger than the first (1000 against 750) and uses its own
                // rotation fields, so the two shells can turn independently.
                WorldMatrix = Matrix.Identity *
                    Matrix.CreateScale(1000.0f) *
                    Matrix.CreateRotationX(Rx2) *
                    Matrix.CreateRotationY(Ry2) *
                    Matrix.CreateTranslation(TutorialCheckPoint.Position);

                DrawEffect.CurrentTechnique = DrawEffect.Techniques["DiffuseShader"];


                // The bones are the same model's as before, so this fetch gives the same
                // transforms as the first one.
                transforms = new Matrix[CheckPointModel.Bones.Count];
                CheckPointModel.CopyAbsoluteBoneTransformsTo(transforms);


                foreach (EffectPass pass in DrawEffect.CurrentTechnique.Passes)
                {

                    foreach (ModelMesh mesh in CheckPointModel.Meshes)
                    {
                        foreach (ModelMeshPart meshPart in mesh.MeshParts)
                        {

                            Matrix XWORLD = transforms[mesh.ParentBone.Index] * WorldMatrix;
                            Matrix XWORLD_INVERTED = Matrix.Invert(XWORLD);

                            Vector4 LightDir = new Vector4(1, 1, 1, 1);

                            DrawEffect.Parameters["matWorldViewProj"].SetValue(XWORLD * Camera.View * Camera.Projection);
                            DrawEffect.Parameters["matInverseWorld"].SetValue(XWORLD_INVERTED);
                            DrawEffect.Parameters["vLightDirection"].SetValue(LightDir);
                            DrawEffect.Parameters["ColorMap"].SetValue(BaseTexture);
                            // The only shader input that differs from the first copy is this alpha
                            // map, while the base texture and the blend level from
                            // TutorialCheckPoint.Alpha are shared.
                            DrawEffect.Parameters["AlphaMap"].SetValue(AlphaTexture2);
                            DrawEffect.Parameters["blendlevel"].SetValue(TutorialCheckPoint.Alpha);
                            pass.Apply();


                            GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                            GraphicsDevice.Indices = meshPart.IndexBuffer;
                            GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                0,
                                 meshPart.StartIndex, meshPart.PrimitiveCount);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Keeps the player's medal for each stat in step with its count, and shows a HUD pop-up
        /// with a sound when a count reaches exactly 50, 100, 250 or 500. The first index of Medals
        /// picks the pop-up image (0) or the stored medal (1), the second picks the stat, and the
        /// third picks the tier.
        /// </summary>
        private void ManageAwardMedals()
        {

            //Kill medals
            if (LocalPlayer.Kills >= 50 && LocalPlayer.Kills <= 99)
            {
                // Counts map to tiers 0 to 3 in the bands 50–99, 100–249, 250–499 and 500 and
                // above. Below 50 the medal field is not touched, so an earlier medal stays in
                // place.
                LocalPlayer.KillsMedal = Medals[1, 0, 0];
            }
            if (LocalPlayer.Kills >= 100 && LocalPlayer.Kills <= 249)
            {
                LocalPlayer.KillsMedal = Medals[1, 0, 1];
            }
            if (LocalPlayer.Kills >= 250 && LocalPlayer.Kills <= 499)
            {
                LocalPlayer.KillsMedal = Medals[1, 0, 2];
            }
            if (LocalPlayer.Kills >= 500)
            {
                LocalPlayer.KillsMedal = Medals[1, 0, 3];
            }
            // The pop-up needs both a change since the last call and an exact match. If Kills
            // jumps from 49 to 51 between calls, the tier 0 medal is stored but no pop-up appears.
            if (LocalPlayer.PrevKills != LocalPlayer.Kills)
            {
                if (LocalPlayer.Kills == 50)
                {
                    PlayerHUD.AddPopUp("50 Kills - Congratulations!", Medals[0, 0, 0], WarningBar);
                    // A new cue is fetched for each pop-up and played once.
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.Kills == 100)
                {
                    PlayerHUD.AddPopUp("100 Kills - Excellent!", Medals[0, 0, 1], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.Kills == 250)
                {
                    PlayerHUD.AddPopUp("250 Kills - Outstanding!", Medals[0, 0, 2], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.Kills == 500)
                {
                    PlayerHUD.AddPopUp("500 Kills - Supreme!", Medals[0, 0, 3], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
            }

            //missions medals
            if (LocalPlayer.CompletedMissions >= 50 && LocalPlayer.CompletedMissions <= 99)
            {
                LocalPlayer.MissionsMedal = Medals[1, 1, 0];
            }
            if (LocalPlayer.CompletedMissions >= 100 && LocalPlayer.CompletedMissions <= 249)
            {
                LocalPlayer.MissionsMedal = Medals[1, 1, 1];
            }
            if (LocalPlayer.CompletedMissions >= 250 && LocalPlayer.CompletedMissions <= 499)
            {
                LocalPlayer.MissionsMedal = Medals[1, 1, 2];
            }
            if (LocalPlayer.CompletedMissions >= 500)
            {
                LocalPlayer.MissionsMedal = Medals[1, 1, 3];
            }
            // Mission pop-ups follow the same change-and-exact-value rule, using the stat index 1
            // images.
            if (LocalPlayer.CompletedMissions != LocalPlayer.PrevCompletedMissions)
            {
                if (LocalPlayer.CompletedMissions == 50)
                {
                    PlayerHUD.AddPopUp("50 missions completed!", Medals[0, 1, 0], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.CompletedMissions == 100)
                {
                    PlayerHUD.AddPopUp("100 missions completed!", Medals[0, 1, 1], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.CompletedMissions == 250)
                {
                    PlayerHUD.AddPopUp("250 missions completed!", Medals[0, 1, 2], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.CompletedMissions == 500)
                {
                    PlayerHUD.AddPopUp("500 missions completed!", Medals[0, 1, 3], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
            }

            //collected cargo medals
            if (LocalPlayer.CollectedCargo >= 50 && LocalPlayer.CollectedCargo <= 99)
            {
                LocalPlayer.CargoMedal = Medals[1, 2, 0];
            }
            if (LocalPlayer.CollectedCargo >= 100 && LocalPlayer.CollectedCargo <= 249)
            {
                LocalPlayer.CargoMedal = Medals[1, 2, 1];
            }
            if (LocalPlayer.CollectedCargo >= 250 && LocalPlayer.CollectedCargo <= 499)
            {
                LocalPlayer.CargoMedal = Medals[1, 2, 2];
            }
            if (LocalPlayer.CollectedCargo >= 500)
            {
                LocalPlayer.CargoMedal = Medals[1, 2, 3];
            }
            // Cargo pop-ups follow the same rule, using the stat index 2 images.
            if (LocalPlayer.CollectedCargo != LocalPlayer.PrevCollectedCargo)
            {
                if (LocalPlayer.CollectedCargo == 50)
                {
                    PlayerHUD.AddPopUp("50 cargo crates captured!", Medals[0, 2, 0], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.CollectedCargo == 100)
                {
                    PlayerHUD.AddPopUp("100 cargo crates captured!", Medals[0, 2, 1], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.CollectedCargo == 250)
                {
                    PlayerHUD.AddPopUp("250 cargo crates captured!", Medals[0, 2, 2], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.CollectedCargo == 500)
                {
                    PlayerHUD.AddPopUp("500 cargo crates captured!", Medals[0, 2, 3], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
            }

            //visited systems medals
            if (LocalPlayer.VisitedSystems.Count >= 50 && LocalPlayer.VisitedSystems.Count <= 99)
            {
                // Visited systems only set the stored medal. They have no pop-up and no Prev
                // snapshot, and they count the entries of VisitedSystems.
                LocalPlayer.SystemsMedal = Medals[1, 3, 0];
            }
            if (LocalPlayer.VisitedSystems.Count >= 100 && LocalPlayer.VisitedSystems.Count <= 249)
            {
                LocalPlayer.SystemsMedal = Medals[1, 3, 1];
            }
            if (LocalPlayer.VisitedSystems.Count >= 250 && LocalPlayer.VisitedSystems.Count <= 499)
            {
                LocalPlayer.SystemsMedal = Medals[1, 3, 2];
            }
            if (LocalPlayer.VisitedSystems.Count >= 500)
            {
                LocalPlayer.SystemsMedal = Medals[1, 3, 3];
            }

            //races won medals
            if (LocalPlayer.RacesWon >= 50 && LocalPlayer.RacesWon <= 99)
            {
                // Races use stat index 4, the last one handled here.
                LocalPlayer.RacesMedal = Medals[1, 4, 0];
            }
            if (LocalPlayer.RacesWon >= 100 && LocalPlayer.RacesWon <= 249)
            {
                LocalPlayer.RacesMedal = Medals[1, 4, 1];
            }
            if (LocalPlayer.RacesWon >= 250 && LocalPlayer.RacesWon <= 499)
            {
                LocalPlayer.RacesMedal = Medals[1, 4, 2];
            }
            if (LocalPlayer.RacesWon >= 500)
            {
                LocalPlayer.RacesMedal = Medals[1, 4, 3];
            }
            // Race pop-ups use the PrevRacesWon snapshot that is refreshed at the end of this
            // method.
            if (LocalPlayer.RacesWon != LocalPlayer.PrevRacesWon)
            {
                if (LocalPlayer.RacesWon == 50)
                {
                    PlayerHUD.AddPopUp("50 races won!", Medals[0, 4, 0], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.RacesWon == 100)
                {
                    PlayerHUD.AddPopUp("100 races won!", Medals[0, 4, 1], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.RacesWon == 250)
                {
                    PlayerHUD.AddPopUp("250 races won!", Medals[0, 4, 2], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
                if (LocalPlayer.RacesWon == 500)
                {
                    PlayerHUD.AddPopUp("500 races won!", Medals[0, 4, 3], WarningBar);
                    Cue medalCue = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    medalCue.Play();
                }
            }

            // The snapshots are refreshed only after all the checks, so a change is seen by
            // exactly one call. Moving this above the checks would stop every pop-up from firing.
            LocalPlayer.PrevRacesWon = LocalPlayer.RacesWon;
            LocalPlayer.PrevKills = LocalPlayer.Kills;
            LocalPlayer.PrevCollectedCargo = LocalPlayer.CollectedCargo;
            LocalPlayer.PrevCompletedMissions = LocalPlayer.CompletedMissions;

        }

        /// <summary>
        /// Reports whether the gamer signed in at the given controller index may buy content. This
        /// needs a gamer at that index who is signed in to Live and has the purchase privilege.
        /// </summary>
        public static bool CanPlayerBuyGame (PlayerIndex player)
        {
            // The indexer gives null when no gamer is signed in on that controller, which the next
            // check turns into false.
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            // Each failed condition returns false, and only a signed-in Live gamer reaches the
            // privilege check.
            if (gamer == null)
                return false;
            else if (!gamer.IsSignedInToLive)
                return false;
            else return gamer.Privileges.AllowPurchaseContent;
        }
        
    }
}
