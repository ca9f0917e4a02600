/*
 * Renders one frame of whichever screen the game is on, using flags set elsewhere. Until
 * DoneSplashScreen is set it draws a retro boot screen: a full-screen border that fades between
 * random colours, flickering stripes, banner text, a blinking cursor and a logo revealed one row
 * per frame. After that, separate if blocks (checked in order, not an else chain) draw the main
 * menu, a feedback-style loading animation while generation threads run, the handbook slide, or
 * the 3D scene. The 3D scene draws the sky sphere, base.Draw, planets and sun, then each nearby
 * object, the navigation arrow, tutorial slide and HUD. basicEffect's three directional lights are
 * shared state that each object sets just before its DrawBasicEffectModel call, so the order of
 * assignment and draw matters.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SpacePirates
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {

           
            // The back buffer starts black every frame, whichever of the blocks below ends up
            // drawing.
            GraphicsDevice.Clear(Color.Black);

            // Splash path. A single sprite batch covers everything here until the End at the close
            // of this block.
            if (!DoneSplashScreen )
            {
                // Working channel values for the border fade. They hold the stepped colour before
                // it is packed back into bytes.
                float red;
                float green;
                float blue;
                float alpha;
                // Immediate mode draws each sprite in call order, so the border, stripes, screen
                // box, text, cursor and logo stack up in the order they are drawn below.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                


                // Before the graphics phase both border colours are pinned to CBMBorder. The
                // random target and the fade below are then skipped, giving a plain border.
                if (!ShowingSplashGFX)
                {
                    Nova1 = CBMBorder;
                    Nova2 = CBMBorder;
                }


                
                // ColourChange works as a timer. Once the wall clock passes it, a new random
                // target colour is picked and the next pick is scheduled two seconds later.
                // Rnd.Next(255) yields 0 to 254 per channel, and this Color constructor sets alpha
                // to 255.
                if ( ShowingSplashGFX && ColourChange < DateTime.Now)
                {
                    Nova1 = new Color((byte)Rnd.Next(255), (byte)Rnd.Next(255), (byte)Rnd.Next(255));
                    ColourChange = DateTime.Now + new TimeSpan(0, 0, 2);
                  
                }

                // Nova2 is the colour actually drawn. Each frame it moves a fortieth of the
                // remaining gap toward Nova1, using integer division on the byte channels.
                // Example: R going from 0 toward 200 becomes 0 + 200/40 = 5, then 5 + 195/40 = 9
                // on the next frame. Going from 100 toward 20 gives 100 + (-80/40) = 98.
                if ( ShowingSplashGFX && Nova2 != Nova1)
                {//lerp(x, y, s) = x + s(y - x).
                    red = Nova2.R + ((Nova1.R - Nova2.R) / 40);
                    green = Nova2.G + ((Nova1.G - Nova2.G) / 40);
                    blue = Nova2.B + ((Nova1.B - Nova2.B) / 40);
                    alpha = Nova2.A + ((Nova1.A - Nova2.A) / 40);

                    // Each channel steps toward a byte target and never past it, so the byte casts
                    // stay within 0 to 255.
                    Nova2 = new Color((byte)red, (byte)green, (byte)blue, (byte)alpha);

                   
                   
                   
                }



                // The border is the Boxes texture stretched over the whole viewport and tinted
                // with the current fade colour. The screen box drawn later covers its middle.
                Rectangle rect = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
                spriteBatch.Draw(Boxes, rect, Nova2);

                if ( ShowingSplashGFX)
                {
                    // Rnd.Next(40) + 20 gives 20 to 59 stripes per frame. Each is full width, as
                    // tall as NovaLoadBorder and placed at a random row, so the pattern changes
                    // every frame.
                    int sections = Rnd.Next(40) + 20;
                    for ( int t = 0; t < sections; t++)
                    {

                        int y = Rnd.Next(GraphicsDevice.Viewport.Height);
                        Rectangle ry = new Rectangle(0, y, GraphicsDevice.Viewport.Width, NovaLoadBorder.Height);
                        spriteBatch.Draw(NovaLoadBorder, ry, Nova2);

                    }
                }

                // The screen box is the title-safe area shrunk by 50 pixels on every side. For
                // example, a 1280x720 safe area at (0,0) becomes 1180x620 at (50,50).
                Rectangle destR = GraphicsDevice.Viewport.TitleSafeArea;
                destR.Inflate(-50, -50);
                spriteBatch.Draw(Boxes, destR, CBMScreen);


                // Centres the first banner line. It starts at the box's horizontal middle, 8
                // pixels below its top, then moves left by half the string's measured width.
                Vector2 textPos = new Vector2(destR.X + (destR.Width / 2), destR.Y +8 );
                textPos.X = textPos.X - commodoreFont.MeasureString("** VELTERO BASIC V3.5 (C) 2009 **").X / 2;
                spriteBatch.DrawString(commodoreFont, "** VELTERO BASIC V3.5 (C) 2009 **", textPos, CBMBorder);
                // Second banner line: the same centre point, moved down by the measured height of
                // "TEST", which serves as one line height of this font.
                textPos = new Vector2(destR.X + (destR.Width / 2), destR.Y + 8);
                textPos.Y = textPos.Y + commodoreFont.MeasureString("TEST").Y;
                textPos.X = textPos.X - commodoreFont.MeasureString("64K SYSTEM   60671 BYTES FREE").X / 2;
                spriteBatch.DrawString(commodoreFont, "64K SYSTEM   60671 BYTES FREE", textPos, CBMBorder);
                // The prompt sits at the box's left edge, 160 pixels below its top. The next text
                // line starts one line height below the prompt.
                Vector2 promptPos = new Vector2(destR.X, destR.Y + 160);
                spriteBatch.DrawString(commodoreFont, "READY.", promptPos, CBMBorder);
                promptPos.Y = promptPos.Y + commodoreFont.MeasureString("TEST").Y;
                if (SplashText != "")
                    spriteBatch.DrawString(commodoreFont, SplashText, promptPos, CBMBorder);

                // The cursor follows the wall-clock second. It shows during even seconds and hides
                // during odd ones, so it blinks one second on and one second off regardless of
                // frame rate.
                if (DateTime.Now.Second%2 == 0)
                {
                   
                    // A 30x30 block placed at the prompt's X position, directly below SplashText
                    // by that text's measured height.
                    Rectangle rCur = new Rectangle(0, 0, 30, 30);
                    rCur.Offset((int)promptPos.X, (int)(promptPos.Y + commodoreFont.MeasureString(SplashText).Y));
                    spriteBatch.Draw(Boxes, rCur, CBMBorder);

                   

                }


                // Logo reveal. SplashGFXRect is the source rectangle into VelteRoLogo and also
                // gives the destination size. Its height grows by one pixel per frame, so the logo
                // is uncovered from the top down at one row per frame without stretching.
                if (ShowingSplashGFX)
                {
                    SplashGFXRect.Height = SplashGFXRect.Height + 1;


                    // Centres the logo horizontally: the box's middle minus half the logo's width.
                    Rectangle logoRect = SplashGFXRect;
                    logoRect.X = destR.X + (destR.Width / 2);
                    logoRect.X = logoRect.X - (VelteRoLogo.Width / 2);
                    logoRect.Y = destR.X;
                    spriteBatch.Draw(VelteRoLogo, logoRect, SplashGFXRect, Color.White);

                    // Once the height passes the logo's height, the reveal is flagged as done and
                    // the height is stepped back. With a 200-row logo, a frame that reaches 201
                    // sets SplashGFXDone and returns the height to 200. Every later frame goes 201
                    // and back to 200, so the full logo stays visible and the source never runs
                    // past the texture.
                    if (SplashGFXRect.Height > VelteRoLogo.Height )
                    {
                        SplashGFXDone = true;
                        SplashGFXRect.Height = SplashGFXRect.Height - 1;
                    }
                }

                // Flushes the splash batch. Nothing else is drawn while the splash is showing.
                spriteBatch.End();

            }

            // Every block below needs the splash to be finished. Each block tests its own flags.
            if (DoneSplashScreen)
            {

                // While the menu is open, all nine particle systems have Visible cleared so they
                // stay out of the menu. The same nine assignments recur in the loading, handbook
                // and onboard paths.
                if (!MainMenu.Closed)
                {
                    explosionParticles.Visible = false;
                    explosionSmokeParticles.Visible = false;
                    projectileTrailParticles.Visible = false;
                    smokePlumeParticles.Visible = false;
                    fireParticles.Visible = false;
                    plasmaParticles.Visible = false;
                    railGunParticles.Visible = false;
                    teleportParticles.Visible = false;
                    starFieldParts.Visible = false;
                    // The menu draws with the shared spriteBatch.
                    MainMenu.Draw(spriteBatch);

                }
                // The loading animation runs only while no game is running and a solar system is
                // being created. Because && binds tighter than ||, the inner test means: the
                // system thread has started and not completed, or the planet thread has started
                // and not ended.
                if (!MainGameRunning && CreatingSolarSystem)
                {
                    if (SysGenThreadStarted && !SysGenThreadCompleted || PlanetGenThreadStarted && !PlanetGenThreadEnded)
                    {

                        explosionParticles.Visible = false;
                        explosionSmokeParticles.Visible = false;
                        projectileTrailParticles.Visible = false;
                        smokePlumeParticles.Visible = false;
                        fireParticles.Visible = false;
                        plasmaParticles.Visible = false;
                        railGunParticles.Visible = false;
                        teleportParticles.Visible = false;
                        starFieldParts.Visible = false;
                        // The whole loading pass runs while holding syncLock. Any other code that
                        // locks the same object waits until this frame's offscreen render and
                        // presentation are done.
                        lock (syncLock)
                        {


                            // Depth state is set to the default before switching to the offscreen
                            // target.
                            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                            // This pass renders into an offscreen target with its own depth
                            // buffer.
                            graphics.GraphicsDevice.SetRenderTarget(HyperSpaceRenderTarget);
                            // This clear applies to HyperSpaceRenderTarget, not the back buffer,
                            // because the target was bound just above.
                            GraphicsDevice.Clear(Color.Black);
                            Rectangle zoomRect;
                            // The back-buffer size is the reference for every position and size in
                            // this pass.
                            zoomRect = new Rectangle(0, 0,
                           GraphicsDevice.PresentationParameters.BackBufferWidth,
                           GraphicsDevice.PresentationParameters.BackBufferHeight);

                            // screenRect is the full back-buffer rectangle. It serves as the source
                            // rectangle and supplies the rotation centre.
                            Rectangle screenRect = zoomRect;
                            // Grows the destination by 160x100 and shifts it by half of that, so
                            // it stays centred. For 1280x720 it becomes 1440x820 at (-80,-50). A
                            // second identical step below makes it 1600x920 at (-160,-100) before
                            // it is used.
                            zoomRect.Width = zoomRect.Width + 160;
                            zoomRect.Height = zoomRect.Height + 100;

                            zoomRect.X = zoomRect.X - 80;
                            zoomRect.Y = zoomRect.Y - 50;

                            // Additive feedback. The previous frame's image (HyperspaceBuffer) is
                            // added back twice, rotated by +0.005 and -0.005 radians at 0.19
                            // brightness, and once enlarged at 0.6 brightness. Fresh blobs are
                            // then added on top, so older content spins, drifts outward and dims
                            // as it is copied frame after frame.
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                            // Setting both the position and the origin to the screen centre makes
                            // the copy rotate about the middle of the screen without moving.
                            spriteBatch.Draw(HyperspaceBuffer, new Vector2(screenRect.Width / 2, screenRect.Height / 2), screenRect, new Color(0.19f, 0.19f, 0.19f), 0.005f, new Vector2(screenRect.Width / 2, screenRect.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
                            zoomRect.Width = zoomRect.Width + 160;
                            zoomRect.Height = zoomRect.Height + 100;

                            zoomRect.X = zoomRect.X - 80;
                            zoomRect.Y = zoomRect.Y - 50;
                            spriteBatch.Draw(HyperspaceBuffer, new Vector2(screenRect.Width / 2, screenRect.Height / 2), screenRect, new Color(0.19f, 0.19f, 0.19f), -0.005f, new Vector2(screenRect.Width / 2, screenRect.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
                            // The enlarged copy maps the full screen onto the 1600x920 rectangle.
                            // With a 1280x720 buffer this scales by 1.25 horizontally and about
                            // 1.28 vertically, pushing every pixel away from the centre.
                            spriteBatch.Draw(HyperspaceBuffer, zoomRect, screenRect, new Color(0.6f, 0.6f, 0.6f));

                            // Reused for each blob's top-left position.
                            int ttx;
                            int tty;
                            

                            // Twelve blobs, cycling through six dark colours twice. Each is placed
                            // at the screen centre plus a random offset from -50 to 49 on each
                            // axis, since Rnd.Next(100) returns 0 to 99. With a Vector2 position,
                            // the texture's top-left corner lands on that point.
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkOrange);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkCyan);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkMagenta);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkGreen);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkBlue);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkRed);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkOrange);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkCyan);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkMagenta);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkGreen);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkBlue);
                            ttx = screenRect.Width / 2;
                            ttx = ttx + (Rnd.Next(100) - 50);
                            tty = screenRect.Height / 2;
                            tty = tty + (Rnd.Next(100) - 50);
                            spriteBatch.Draw(HyperBlob, new Vector2(ttx, tty), Color.DarkRed);

                            // Ending the batch flushes all the deferred draws into the offscreen
                            // target before it is unbound.
                            spriteBatch.End();



                            // Unbinding the target has to come before the swap: the image rendered
                            // in this pass becomes HyperspaceBuffer, drawn back in next frame, and
                            // the old buffer becomes the target the next pass renders into.
                            graphics.GraphicsDevice.SetRenderTarget(null);

                            RenderTarget2D HypSwap = HyperspaceBuffer; HyperspaceBuffer = HyperSpaceRenderTarget; HyperSpaceRenderTarget = HypSwap;


                            // Any exception while drawing the result to the back buffer is
                            // swallowed and the batch ended. That frame then simply lacks the
                            // loading image.
                            try
                            {
                                // The back buffer is bound again here. It is cleared and then
                                // shows the newly rendered frame at full brightness.
                                GraphicsDevice.Clear(Color.Black);

                                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                                spriteBatch.Draw(HyperspaceBuffer, Vector2.Zero, Color.White);
                                // "LOADING" is centred by subtracting half its measured width and
                                // height from the screen centre.
                                spriteBatch.DrawString(spriteFont2, "LOADING", new Vector2(screenRect.Width / 2 - spriteFont2.MeasureString("LOADING").X / 2, screenRect.Height / 2 - spriteFont2.MeasureString("LOADING").Y / 2), Color.White);


                                spriteBatch.End();
                            }
                            catch
                            { spriteBatch.End(); }


                           
                        }


                    }
                }
                // The handbook slide shows only when neither game generation nor solar-system
                // creation is in progress.
                if (ShowingHandBook && !GeneratingGame && !CreatingSolarSystem)
                {
                    explosionParticles.Visible = false;
                    explosionSmokeParticles.Visible = false;
                    projectileTrailParticles.Visible = false;
                    smokePlumeParticles.Visible = false;
                    fireParticles.Visible = false;
                    plasmaParticles.Visible = false;
                    railGunParticles.Visible = false;
                    teleportParticles.Visible = false;
                    starFieldParts.Visible = false;
                    // This second clear wipes anything drawn earlier in the frame, so the slide
                    // fills a black screen.
                    GraphicsDevice.Clear(Color.Black);
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                    // The slide is stretched to fill the title-safe area.
                    spriteBatch.Draw(HandBookSlide, graphics.GraphicsDevice.Viewport.TitleSafeArea, Color.White);

                    spriteBatch.End();

                }
                
                // The 3D scene needs all five conditions: no creation or generation, no handbook,
                // the game running and the menu closed.
                if (!CreatingSolarSystem  && !GeneratingGame && !ShowingHandBook && MainGameRunning && MainMenu.Closed)
                {

                    // Onboard view: the particle systems are hidden.
                    if (LocalPlayer.OnBoardInUse)
                    {
                        explosionParticles.Visible = false;
                        explosionSmokeParticles.Visible = false;
                        projectileTrailParticles.Visible = false;
                        smokePlumeParticles.Visible = false;
                        fireParticles.Visible = false;
                        plasmaParticles.Visible = false;
                        railGunParticles.Visible = false;
                        teleportParticles.Visible = false;
                        starFieldParts.Visible = false;
                    }

                    // Exterior view: particles are shown and given the camera's current view and
                    // projection every frame, so they stay aligned with the camera. The two tests
                    // on OnBoardInUse act as an if/else because nothing between them changes it.
                    if (!LocalPlayer.OnBoardInUse)
                    {
                        explosionParticles.Visible = true;
                        explosionSmokeParticles.Visible = true;
                        projectileTrailParticles.Visible = true;
                        smokePlumeParticles.Visible = true;
                        fireParticles.Visible = true;
                        plasmaParticles.Visible = true;
                        railGunParticles.Visible = true;
                        teleportParticles.Visible = true;
                        starFieldParts.Visible = true;
                        explosionParticles.SetCamera(Camera.View, Camera.Projection);
                        explosionSmokeParticles.SetCamera(Camera.View, Camera.Projection);
                        projectileTrailParticles.SetCamera(Camera.View, Camera.Projection);
                        smokePlumeParticles.SetCamera(Camera.View, Camera.Projection);
                        fireParticles.SetCamera(Camera.View, Camera.Projection);
                        plasmaParticles.SetCamera(Camera.View, Camera.Projection);
                        railGunParticles.SetCamera(Camera.View, Camera.Projection);
                        teleportParticles.SetCamera(Camera.View, Camera.Projection);

                        starFieldParts.SetCamera(Camera.View, Camera.Projection);

                    }

                    // The sky sphere is drawn first, so everything drawn after it lies on top.
                    // SpriteBatch.End leaves depth off and counter-clockwise culling, so the 3D
                    // states the last world pass left (depth on, no culling) are set again here.
                    GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                    // Cull-none stays in effect through base.Draw. The exterior branch below
                    // switches to clockwise culling only for the planets and the sun.
                    GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                    // Only the view and projection are set here. Any other SkySphereEffect
                    // parameters keep whatever values were set elsewhere.
                    SkySphereEffect.Parameters["ViewMatrix"].SetValue(Camera.View);
                    SkySphereEffect.Parameters["ProjectionMatrix"].SetValue(Camera.Projection);

                    foreach (ModelMesh mesh in SkySphere.Meshes)
                    {
                        mesh.Draw();
                    }


                    // Game.Draw draws the game's drawable components. Called after the sky sphere,
                    // they appear over it.
                    base.Draw(gameTime);
                    // In the onboard view the HUD is the only thing drawn after the components.
                    // The exterior branch draws it at its own end instead, so it is drawn once per
                    // frame either way.
                    if (LocalPlayer.OnBoardInUse)
                    {
                        PlayerHUD.Draw();
                    }

                    if (!LocalPlayer.OnBoardInUse)
                    {
                        // Planets and the sun draw with clockwise-wound faces culled. Culling is
                        // turned off again before the asteroids and everything after them.
                        GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                        GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;

                        
                        // Reused by each object's laser loop to hold the distance of the nearest
                        // laser found so far.
                        float minDist;
                        // Planets and the sun have no distance limit, unlike every object drawn
                        // after them.
                        foreach (Planet plan in CurrentSolarSystem.Planets)
                            plan.Draw(Camera.View, Camera.Projection);

                        CurrentSolarSystem.Sun.Draw(Camera.View, Camera.Projection, gameTime);

                        GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                        // Asteroids within 100000 of the player are drawn. Light0 is a grey key
                        // light aimed along the asteroid's normalised position. Light1 starts
                        // disabled and is switched on only if a laser comes close.
                        foreach (asteroid asty in CurrentSolarSystem.Asteroids)
                        {

                            if (Vector3.Distance(asty.Position, LocalPlayer.Position) < 100000)
                            {
                                basicEffect.DirectionalLight0.Direction = Vector3.Normalize(asty.Position);
                                basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                                basicEffect.DirectionalLight1.Enabled = false;
                                // Nearest-laser glow, repeated for each object type. The threshold
                                // starts at 1800, and each laser closer than the current minimum
                                // becomes the new minimum and sets Light1. The last update
                                // therefore comes from the nearest laser under 1800. The colour
                                // depends on Damage: 1 red, 3 green, 5 light blue, 500
                                // green-yellow. Brightness is divided by distance/1000, so red is
                                // doubled at 500 units and about 0.56 at 1800. For damage 500 the
                                // divisor is distance/500, giving half brightness at 1000.
                                minDist = 1800;
                                foreach (laser ls in Lasers)
                                {
                                    if (Vector3.Distance(ls.Position, asty.Position) < minDist)
                                    {
                                        minDist = Vector3.Distance(ls.Position, asty.Position);
                                        Vector3 v3 = -Vector3.Normalize(ls.Position - asty.Position);
                                        if (ls.Damage == 1)
                                            basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (minDist / 1000f);

                                        if (ls.Damage == 3)
                                            basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (minDist / 1000f);

                                        if (ls.Damage == 5)
                                            basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (minDist / 1000f);

                                        if (ls.Damage == 500)
                                            basicEffect.DirectionalLight1.DiffuseColor = Color.GreenYellow.ToVector3() / (minDist / 500f);

                                        // For a Damage value outside the four handled ones, the
                                        // direction is still set and the light enabled, keeping
                                        // whatever diffuse colour Light1 last had.
                                        basicEffect.DirectionalLight1.Direction = v3;
                                        basicEffect.DirectionalLight1.Enabled = true;
                                    }

                                }
                                // Asteroids index AsteroidZoo, while ships, station, crates and
                                // missiles index ModelZoo.
                                DrawBasicEffectModel(AsteroidZoo[asty.Model],
                                    asty.World, Camera, true);
                            }
                        }


                        
                        // Lasers and every object type from here to the race point are drawn only
                        // while undocked.
                        if (!LocalPlayer.Docked && !LocalPlayer.OnBoardInUse)
                        {
                            foreach (laser ls in Lasers)
                            {
                                // Lasers within 50000 are drawn, except any sitting exactly at
                                // Vector3.Zero.
                                if (Vector3.Distance(ls.Position, LocalPlayer.Position) < 50000 && ls.Position != Vector3.Zero)
                                    DrawBasicEffectModel(ls.BodyModel,
                                        ls.World, Camera, true);
                            }

                            // The station uses the same lighting pattern, with two differences.
                            // Light0 points along its negated position, toward the origin. The
                            // laser glow threshold is 800 instead of 1800. Its shield is drawn
                            // after the model.
                            if (Vector3.Distance(CurrentSolarSystem.Station.Position, LocalPlayer.Position) < 100000)
                            {

                                basicEffect.DirectionalLight0.Direction = Vector3.Normalize(-CurrentSolarSystem.Station.Position);
                                basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                                basicEffect.DirectionalLight1.Enabled = false;
                                minDist = 800;
                                foreach (laser ls in Lasers)
                                {
                                    if (Vector3.Distance(ls.Position, CurrentSolarSystem.Station.Position) < minDist)
                                    {
                                        minDist = Vector3.Distance(ls.Position, CurrentSolarSystem.Station.Position);
                                        Vector3 v3 = -Vector3.Normalize(ls.Position - CurrentSolarSystem.Station.Position);
                                        if (ls.Damage == 1)
                                            basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (minDist / 1000f);

                                        if (ls.Damage == 3)
                                            basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (minDist / 1000f);

                                        if (ls.Damage == 5)
                                            basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (minDist / 1000f);

                                        if (ls.Damage == 500)
                                            basicEffect.DirectionalLight1.DiffuseColor = Color.GreenYellow.ToVector3() / (minDist / 500f);

                                        basicEffect.DirectionalLight1.Direction = v3;
                                        basicEffect.DirectionalLight1.Enabled = true;
                                    }

                                }
                                DrawBasicEffectModel(ModelZoo[CurrentSolarSystem.Station.Model],
                                    CurrentSolarSystem.Station.World, Camera, true);

                                DrawStationShield(CurrentSolarSystem.Station.Position, gameTime);
                            }

                            // Police ships within 80000. After the laser glow, Damage selects
                            // Light2. At 1, Light2 is blue scaled by ShieldStatus, so 0.5 gives
                            // (0, 0, 0.5), and the shield effect is drawn. At -1 it is plain
                            // green. At 0 it is off. Any other value leaves Light2 as the previous
                            // object set it.
                            foreach (policeShip pShip in Police)
                            {
                                if (Vector3.Distance(pShip.Position, LocalPlayer.Position) < 80000)
                                {
                                    basicEffect.DirectionalLight0.Direction = Vector3.Normalize(-pShip.Position);
                                    basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                                    basicEffect.DirectionalLight1.Enabled = false;
                                    minDist = 1800;
                                    foreach (laser ls in Lasers)
                                    {
                                        if (Vector3.Distance(ls.Position, pShip.Position) < minDist)
                                        {
                                            minDist = Vector3.Distance(ls.Position, pShip.Position);
                                            Vector3 v3 = -Vector3.Normalize(ls.Position - pShip.Position);
                                            if (ls.Damage == 1)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (minDist / 1000f);

                                            if (ls.Damage == 3)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (minDist / 1000f);

                                            if (ls.Damage == 5)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (minDist / 1000f);

                                            if (ls.Damage == 500)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.GreenYellow.ToVector3() / (minDist / 500f);

                                            basicEffect.DirectionalLight1.Direction = v3;
                                            basicEffect.DirectionalLight1.Enabled = true;
                                        }
                                    }

                                    if (pShip.Damage == 1)
                                    {
                                        basicEffect.DirectionalLight2.Enabled = true;
                                        basicEffect.DirectionalLight2.Direction = Vector3.Down;
                                        basicEffect.DirectionalLight2.DiffuseColor = Color.Blue.ToVector3() * pShip.ShieldStatus;
                                        // For police ships the shield effect is drawn before the
                                        // ship model.
                                        DrawShieldEffect(pShip, gameTime);

                                    }

                                    if (pShip.Damage == -1)
                                    {
                                        basicEffect.DirectionalLight2.Enabled = true;
                                        basicEffect.DirectionalLight2.Direction = Vector3.Down;
                                        basicEffect.DirectionalLight2.DiffuseColor = Color.Green.ToVector3();
                                    }

                                    if (pShip.Damage == 0)
                                    {
                                        basicEffect.DirectionalLight2.Enabled = false;
                                    }




                                    DrawBasicEffectModel(ModelZoo[pShip.Model],
                                        pShip.World, Camera, true);

                                }
                            }




                            // Mining droids within 100000 are drawn, except while Mining is set.
                            // The laser distance is taken from the offset vector's length, which
                            // equals Vector3.Distance.
                            foreach (miningDroid mDroid in MiningDroids)
                            {
                                if (Vector3.Distance(mDroid.Position, LocalPlayer.Position) < 100000 && !mDroid.Mining)
                                {

                                    basicEffect.DirectionalLight0.Direction = Vector3.Normalize(-mDroid.Position);
                                    basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                                    basicEffect.DirectionalLight1.Enabled = false;
                                    minDist = 1800;
                                    foreach (laser ls in Lasers)
                                    {
                                        Vector3 tv3 = ls.Position - mDroid.Position;
                                        if (tv3.Length() < minDist)
                                        {
                                            minDist = tv3.Length();
                                            if (ls.Damage == 1)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (tv3.Length() / 1000f);

                                            if (ls.Damage == 3)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (tv3.Length() / 1000f);

                                            if (ls.Damage == 5)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (tv3.Length() / 1000f);

                                            if (ls.Damage == 500)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.GreenYellow.ToVector3() / (tv3.Length() / 500f);

                                            basicEffect.DirectionalLight1.Direction = -Vector3.Normalize(tv3);
                                            basicEffect.DirectionalLight1.Enabled = true;
                                        }

                                    }
                                    DrawBasicEffectModel(ModelZoo[mDroid.Model],
                                        mDroid.World, Camera, true);
                                }
                            }


                            // Enemies within 100000 are drawn unless docked. They use the same
                            // Damage-to-Light2 rule as police, but the shield effect is drawn
                            // after the model.
                            foreach (aiPlayer ap in Enemies)
                            {
                                if (Vector3.Distance(ap.Position, LocalPlayer.Position) < 100000 && !ap.Docked)
                                {
                                    basicEffect.DirectionalLight0.Direction = Vector3.Normalize(-ap.Position);
                                    basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                                    basicEffect.DirectionalLight1.Enabled = false;
                                    minDist = 1800;
                                    foreach (laser ls in Lasers)
                                    {
                                        if (Vector3.Distance(ls.Position, ap.Position) < minDist)
                                        {
                                            minDist = Vector3.Distance(ls.Position, ap.Position);
                                            Vector3 v3 = -Vector3.Normalize(ls.Position - ap.Position);
                                            if (ls.Damage == 1)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (minDist / 1000f);

                                            if (ls.Damage == 3)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (minDist / 1000f);

                                            if (ls.Damage == 5)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (minDist / 1000f);

                                            if (ls.Damage == 500)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.GreenYellow.ToVector3() / (minDist / 500f);

                                            basicEffect.DirectionalLight1.Direction = v3;
                                            basicEffect.DirectionalLight1.Enabled = true;
                                        }
                                    }


                                
                                    if (ap.Damage == 1)
                                    {
                                        basicEffect.DirectionalLight2.Enabled = true;
                                        basicEffect.DirectionalLight2.Direction = Vector3.Down;
                                        basicEffect.DirectionalLight2.DiffuseColor = Color.Blue.ToVector3() * ap.ShieldStatus;

                                    }

                                    if (ap.Damage == -1)
                                    {
                                        basicEffect.DirectionalLight2.Enabled = true;
                                        basicEffect.DirectionalLight2.Direction = Vector3.Down;
                                        basicEffect.DirectionalLight2.DiffuseColor = Color.Green.ToVector3();
                                    }

                                    if (ap.Damage == 0)
                                    {
                                        basicEffect.DirectionalLight2.Enabled = false;
                                    }





                                    // The hyperspace effect is drawn before the enemy's model.
                                    if (ap.HyperSpaceInProgress)
                                        DrawHyperSpaceEffect(ap, gameTime);


                                    DrawBasicEffectModel(ModelZoo[ap.Model],
                                        ap.World, Camera, true);

                                    if (ap.Damage == 1)
                                        DrawShieldEffect(ap, gameTime);

                                  
                                }
                            }


                           
                            // Racers within 100000 use the same lighting and Light2 rule. Their
                            // shield effect is drawn before the model.
                            foreach (aiRacer ar in Racers)
                            {
                                Vector3 toRacer = ar.Position - LocalPlayer.Position;
                                if (toRacer.Length() < 100000)
                                {
                                    basicEffect.DirectionalLight0.Direction = Vector3.Normalize(-ar.Position);
                                    basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                                 
                                    basicEffect.DirectionalLight1.Enabled = false;
                                    minDist = 1800;
                                    foreach (laser ls in Lasers)
                                    {
                                        Vector3 tv3 = ls.Position - ar.Position;
                                        if (tv3.Length() < minDist)
                                        {
                                            minDist = tv3.Length();
                                            Vector3 v3 = -Vector3.Normalize(tv3);
                                            if (ls.Damage == 1)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (tv3.Length() / 1000f);

                                            if (ls.Damage == 3)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (tv3.Length() / 1000f);

                                            if (ls.Damage == 5)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (tv3.Length() / 1000f);

                                            if (ls.Damage == 500)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.GreenYellow.ToVector3() / (tv3.Length() / 500f);

                                            basicEffect.DirectionalLight1.Direction = v3;
                                            basicEffect.DirectionalLight1.Enabled = true;
                                        }

                                    }

                                    

                                    if (ar.Damage == 1)
                                    {
                                      
                                        basicEffect.DirectionalLight2.Enabled = true;
                                        basicEffect.DirectionalLight2.Direction = Vector3.Down;
                                        basicEffect.DirectionalLight2.DiffuseColor = Color.Blue.ToVector3()*ar.ShieldStatus;
                                        DrawShieldEffect(ar, gameTime);
                                    }

                                    if (ar.Damage == -1)
                                    {
                                        basicEffect.DirectionalLight2.Enabled = true;
                                        basicEffect.DirectionalLight2.Direction = Vector3.Down;
                                        basicEffect.DirectionalLight2.DiffuseColor = Color.Green.ToVector3();
                                    }

                                    if (ar.Damage == 0)
                                    {
                                        basicEffect.DirectionalLight2.Enabled = false;
                                    }

                                    DrawBasicEffectModel(ModelZoo[ar.Model],
                                        ar.World, Camera, true);
                                }
                            }


                            // Crates within 100000 are drawn. Their lights come from the crate's
                            // own axes rather than its position.
                            foreach (Crate crate in FloatingCargo)
                            {
                                Vector3 cP = crate.Position - LocalPlayer.Position;
                                if (cP.Length() < 100000)
                                {
                                    // Ordinary cargo gets a single red Light0: the crate's
                                    // Direction rotated about X by this frame's elapsed seconds
                                    // times 8. Elapsed time is per frame, not total, so the angle
                                    // does not build up. At 1/60 s it is about 0.13 radians.
                                    // Light1 and Light2 are not touched for these crates.
                                    if (crate.CargoType != 13)
                                    {
                                        Matrix rote = Matrix.CreateRotationX(
                                                              (float)gameTime.ElapsedGameTime.TotalSeconds * 8.0f);
                                        basicEffect.DirectionalLight0.Direction =
                                            Vector3.Transform(crate.Direction,
                                            rote);
                                        basicEffect.DirectionalLight0.DiffuseColor = Color.Red.ToVector3();

                                        basicEffect.DirectionalLight0.Enabled = true;
                                    }


                                    // Cargo type 13 gets three lights: gold from Direction rotated
                                    // about X, papaya-whip from Right rotated about Z, and hot
                                    // pink from Up rotated about Y. Each angle is the frame's
                                    // elapsed seconds times 16, about 0.27 radians at 60 frames
                                    // per second.
                                    if (crate.CargoType == 13)
                                    {

                                        Matrix rote = Matrix.CreateRotationX(
                                                              (float)gameTime.ElapsedGameTime.TotalSeconds * 16.0f);
                                        Matrix roteY = Matrix.CreateRotationY(
                                                              (float)gameTime.ElapsedGameTime.TotalSeconds * 16.0f);
                                        Matrix roteZ = Matrix.CreateRotationZ(
                                                              (float)gameTime.ElapsedGameTime.TotalSeconds * 16.0f);
                                        basicEffect.DirectionalLight0.Direction =
                                            Vector3.Transform(crate.Direction,
                                            rote);
                                        basicEffect.DirectionalLight0.DiffuseColor = Color.Gold.ToVector3();
                                        basicEffect.DirectionalLight0.Enabled = true;

                                        basicEffect.DirectionalLight1.Direction =
                                            Vector3.Transform(crate.Right,
                                            roteZ);
                                        basicEffect.DirectionalLight1.DiffuseColor = Color.PapayaWhip.ToVector3();
                                        basicEffect.DirectionalLight1.Enabled = true;

                                        basicEffect.DirectionalLight2.Direction =
                                           Vector3.Transform(crate.Up,
                                           roteY);
                                        basicEffect.DirectionalLight2.DiffuseColor = Color.HotPink.ToVector3();
                                        basicEffect.DirectionalLight2.Enabled = true;
                                    }
                                    DrawBasicEffectModel(ModelZoo[crate.Model],
                                        crate.World, Camera, true);
                                }
                            }




                            // Wreckage within 30000 is drawn, skipping pieces at exactly
                            // Vector3.Zero. Light0 is enabled and Light1 and Light2 disabled up
                            // front, so no shield or crate lighting carries over. The laser
                            // colours here form an else-if chain.
                            foreach (ShipBits Bits in Wreckage)
                            {
                                if (Bits.Position != Vector3.Zero && Vector3.Distance(Bits.Position, LocalPlayer.Position) < 30000)
                                {
                                    basicEffect.DirectionalLight0.Direction = Vector3.Normalize(-Bits.Position);
                                    basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                                    basicEffect.DirectionalLight0.Enabled = true;
                                    basicEffect.DirectionalLight1.Enabled = false;
                                    basicEffect.DirectionalLight2.Enabled = false;
                                    minDist = 1800;
                                    foreach (laser ls in Lasers)
                                    {
                                        Vector3 tv3 = ls.Position - Bits.Position;
                                        if (Vector3.Distance(ls.Position, Bits.Position) < minDist)
                                        {
                                            minDist = tv3.Length();
                                            Vector3 v3 = -Vector3.Normalize(tv3);
                                            if (ls.Damage == 1)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (tv3.Length() / 1000f);
                                            else

                                                if (ls.Damage == 3)
                                                    basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (tv3.Length() / 1000f);
                                                else
                                                    if (ls.Damage == 5)
                                                        basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (tv3.Length() / 1000f);
                                                    else
                                                        if (ls.Damage == 500)
                                                            basicEffect.DirectionalLight1.DiffuseColor = Color.GreenYellow.ToVector3() / (tv3.Length() / 500f);

                                            basicEffect.DirectionalLight1.Direction = v3;
                                            basicEffect.DirectionalLight1.Enabled = true;
                                        }

                                    }

                                    DrawBasicEffectModel(WreckageZoo[Bits.Model],
                                        Bits.World, Camera, true);
                                }
                            }





                            // Four missile slots are checked, so LocalPlayer.Missiles must have at
                            // least four entries. Empty slots, unlaunched missiles and missiles
                            // 100000 or more away are skipped.
                            for (int X = 0; X < 4; X++)
                            {
                                if (LocalPlayer.Missiles[X] != null)
                                {
                                    Vector3 mv3 = LocalPlayer.Missiles[X].Position - LocalPlayer.Position;

                                    if (LocalPlayer.Missiles[X].Launched && mv3.Length() < 100000)
                                    {
                                        basicEffect.DirectionalLight0.Direction = Vector3.Normalize(-LocalPlayer.Missiles[X].Position);
                                        basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                                        basicEffect.DirectionalLight1.Enabled = false;
                                        minDist = 1800;
                                        foreach (laser ls in Lasers)
                                        {
                                            Vector3 tv3 = ls.Position - LocalPlayer.Missiles[X].Position;
                                            if (tv3.Length() < minDist)
                                            {
                                                minDist = tv3.Length();
                                                Vector3 v3 = -Vector3.Normalize(tv3);
                                                if (ls.Damage == 1)
                                                    basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (tv3.Length() / 1000f);

                                                if (ls.Damage == 3)
                                                    basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (tv3.Length() / 1000f);

                                                if (ls.Damage == 5)
                                                    basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (tv3.Length() / 1000f);

                                                if (ls.Damage == 500)
                                                    basicEffect.DirectionalLight1.DiffuseColor = Color.GreenYellow.ToVector3() / (tv3.Length() / 500f);

                                                basicEffect.DirectionalLight1.Direction = v3;
                                                basicEffect.DirectionalLight1.Enabled = true;
                                            }
                                        }

                                        DrawBasicEffectModel(ModelZoo[LocalPlayer.Missiles[X].Model],
                                            LocalPlayer.Missiles[X].World, Camera, true);
                                    }
                                }
                            }


                            // Proximity mines within 100000, and not at Vector3.Zero, all use
                            // ModelZoo[8] rather than a per-mine model index.
                            foreach (proximityMine pm in ProxMines)
                            {
                                Vector3 vm = pm.Position - LocalPlayer.Position;
                                if (vm.Length() < 100000 && pm.Position != Vector3.Zero)
                                {
                                    basicEffect.DirectionalLight0.Direction = Vector3.Normalize(-pm.Position);
                                    basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                                    basicEffect.DirectionalLight1.Enabled = false;
                                    minDist = 1800;
                                    foreach (laser ls in Lasers)
                                    {
                                        Vector3 tv3 = ls.Position - pm.Position;
                                        if (tv3.Length() < minDist)
                                        {
                                            minDist = tv3.Length();
                                            Vector3 v3 = -Vector3.Normalize(tv3);
                                            if (ls.Damage == 1)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (tv3.Length() / 1000f);

                                            if (ls.Damage == 3)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (tv3.Length() / 1000f);

                                            if (ls.Damage == 5)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (tv3.Length() / 1000f);

                                            if (ls.Damage == 500)
                                                basicEffect.DirectionalLight1.DiffuseColor = Color.GreenYellow.ToVector3() / (tv3.Length() / 500f);

                                            basicEffect.DirectionalLight1.Direction = v3;
                                            basicEffect.DirectionalLight1.Enabled = true;
                                        }
                                    }
                                    DrawBasicEffectModel(ModelZoo[8],
                                        pm.World, Camera, true);

                                }
                            }


                            // The race point gets the player's race-mode flag.
                            CurrentSolarSystem.Race.DrawPoint(gameTime, LocalPlayer.InRaceMode);


                        }

                        // The tutorial checkpoint is drawn even while docked, because it sits
                        // outside the undocked block.
                        DrawTutorialCheckPoint();
                        // The player's ship is drawn only when gameOptions[0] is set to 1 and the
                        // player is not dying. Its laser glow handles damages 1, 3 and 5. Any
                        // other nearby laser, including damage 500, sets the direction while
                        // keeping Light1's previous colour.
                        if (gameOptions[0].currentSetting == 1 && !LocalPlayer.Dying)
                        {
                            basicEffect.DirectionalLight0.Direction = Vector3.Normalize(-LocalPlayer.Position);
                            basicEffect.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3();
                            basicEffect.DirectionalLight1.Enabled = false;
                            minDist = 1800;
                            foreach (laser ls in Lasers)
                            {
                                Vector3 tv3 = ls.Position - LocalPlayer.Position;
                                if (tv3.Length() < minDist)
                                {
                                    minDist = tv3.Length();

                                    Vector3 v3 = -Vector3.Normalize(tv3);
                                    if (ls.Damage == 1)
                                        basicEffect.DirectionalLight1.DiffuseColor = Color.Red.ToVector3() / (tv3.Length() / 1000f);

                                    if (ls.Damage == 3)
                                        basicEffect.DirectionalLight1.DiffuseColor = Color.Green.ToVector3() / (tv3.Length() / 1000f);

                                    if (ls.Damage == 5)
                                        basicEffect.DirectionalLight1.DiffuseColor = Color.LightBlue.ToVector3() / (tv3.Length() / 1000f);

                                    basicEffect.DirectionalLight1.Direction = v3;
                                    basicEffect.DirectionalLight1.Enabled = true;

                                }

                            }

                            // At Damage 1 the player's shield light is dark red, scaled by
                            // ShieldStatus.
                            if (LocalPlayer.Damage == 1)
                            {
                                basicEffect.DirectionalLight2.Enabled = true;
                                basicEffect.DirectionalLight2.Direction = Vector3.Down;
                                basicEffect.DirectionalLight2.DiffuseColor = Color.DarkRed.ToVector3() * LocalPlayer.ShieldStatus;
                            }

                            // The ship's world matrix comes from the chase camera's position and
                            // direction, so the model sits exactly where the camera tracks it.
                            // Right is Forward crossed with Up. Facing (0,0,-1) with up (0,1,0)
                            // gives right = (1,0,0).
                            Matrix shipMatrix = Matrix.Identity;
                            shipMatrix.Translation = Camera.ChasePosition;
                            shipMatrix.Forward = Camera.ChaseDirection;
                            shipMatrix.Up = Camera.Up;
                            shipMatrix.Right = Vector3.Cross(Camera.ChaseDirection, Camera.Up);

                            // ModelZoo[0] is the model drawn for the player's own ship.
                            DrawBasicEffectModel(ModelZoo[0],
                                shipMatrix, Camera, true);


                            // The player's shield effect is drawn after the ship model.
                            if (LocalPlayer.Damage == 1)
                            {
                               
                                DrawShieldEffect(LocalPlayer, gameTime);



                            }
                        }


                        // Nav-arrow target. Later assignments override earlier ones, so the
                        // priority from lowest to highest is: closest hostile, next race
                        // checkpoint, locked enemy, tutorial checkpoint. A locked enemy counts
                        // only if TargetIndex is within Enemies.
                        if (LocalPlayer.ShowArrow || LocalPlayer.InRaceMode || TutorialCheckPointActive)
                        {
                            Vector3 dpos = Vector3.Zero;
                            if (AttackingLocalPlayer > 0)
                                dpos = ClosestHostile;

                            if (LocalPlayer.InRaceMode)
                                dpos = CurrentSolarSystem.Race.CheckPoints[CurrentSolarSystem.Race.NextCheckPoint].Position;


                            if (LocalPlayer.LockAcquired && LocalPlayer.TargetIndex > -1 && LocalPlayer.TargetIndex < Enemies.Count)
                                dpos = Enemies[LocalPlayer.TargetIndex].Position;

                            if ( TutorialCheckPointActive)
                                dpos = TutorialCheckPoint.Position;

                            // A dpos of Vector3.Zero means no target was chosen, and no arrow is
                            // drawn.
                            if (dpos != Vector3.Zero)
                            {
                                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                                // Projects the target into screen space with the camera matrices.
                                // The result gives pixel X and Y plus a depth Z used below.
                                Vector3 v3 = GraphicsDevice.Viewport.Project(dpos,
                                Camera.Projection,
                                Camera.View,
                                Matrix.Identity);

                                // The screen centre, taken from the back-buffer size.
                                Vector2 scrnSpace = new Vector2(GraphicsDevice.PresentationParameters.BackBufferWidth / 2, GraphicsDevice.PresentationParameters.BackBufferHeight / 2);
                                Vector2 v2 = new Vector2(v3.X, v3.Y);
                                Vector2 dif = scrnSpace - v2;
                                // The target's pixel distance from the centre, divided by 400 and
                                // capped at 1. It later sets the arrow's alpha: a target 200
                                // pixels off-centre gives 0.5 and alpha 127, and 400 pixels or
                                // more gives 255. The arrow fades as the target nears the centre.
                                float distance = dif.Length() / 400.0f;
                                if (distance > 1.0f)
                                    distance = 1f;


                                // The heading is taken before v2 is changed below, so it uses the
                                // projected screen point.
                                float Heading = Vec2Ang(v2, scrnSpace);
                                // The arrow sits 80 pixels from the centre toward the target.
                                // Centre (640,360) and target (940,760) give an offset of
                                // (300,400) with length 500. The unit vector is (0.6,0.8), placing
                                // the arrow at (688,424).
                                v2 = v2 - scrnSpace;
                                v2.Normalize();
                                v2 = scrnSpace + (v2 * 80.0f);
                                Rectangle location = new Rectangle(0, 0, NavArrow.Width, NavArrow.Height);
                                Color tint = Color.LightGreen;
                                // With a projected depth under 1 the arrow is light green with
                                // distance-based alpha. At 1 or more it is solid red.
                                if (v3.Z < 1)
                                    tint.A = (byte)(distance * 255.0f);

                                if (v3.Z >= 1)
                                    tint = Color.Red;

                                // The origin at the texture's centre makes the arrow rotate about
                                // its middle and centres it on v2.
                                Vector2 v = new Vector2(NavArrow.Width, NavArrow.Height) / 2;
                                spriteBatch.Draw(NavArrow, v2, location, tint, Heading, v, 1.0f, SpriteEffects.None, 0.0f);

                                spriteBatch.End();
                            }
                        }

                        // A tutorial slide is drawn only for stages from 1 up to the last index of
                        // FlightTutorial, and only when that step's Action is Slide. It is drawn
                        // unscaled at the step's SlideScreenPos.
                        if (LocalPlayer.FlightTutorialInProgress && LocalPlayer.FlightTutorialStage > 0 && LocalPlayer.FlightTutorialStage < FlightTutorial.Count )
                            if (FlightTutorial[LocalPlayer.FlightTutorialStage].Action == TutStepMode.Slide)
                            {
                                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                                spriteBatch.Draw(FlightTutorial[LocalPlayer.FlightTutorialStage].Slide, FlightTutorial[LocalPlayer.FlightTutorialStage].SlideScreenPos, Color.White);

                                spriteBatch.End();
                            }





                        // In the exterior view the HUD is drawn last, so it lies over the scene,
                        // arrow and tutorial slide.
                        PlayerHUD.Draw();
                    }
                }
            }
        }
    }
}
