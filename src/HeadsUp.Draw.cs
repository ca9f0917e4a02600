#region File Description
//-----------------------------------------------------------------------------
// Heads Up Display drawing
//
// Draws what Initialize loads and Update, PlayerUpdate, UpdateSector and
// UpdateShipyard prepare: the flight HUD, the on-board computer screens 0-7,
// pop-ups and the pause menu.
//-----------------------------------------------------------------------------
#endregion
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SpacePirates
{
    public partial class HeadsUp
    {
        // Filled in Initialize: four missile slots on the missile panel, coloured by missile
        // status (0 idle, 1 locked, 2 launched, 3 no missile), four info icons on the shield panel
        // (0 status, 1 messages, 2 deployables, 3 navigation, as LocalPlayer.PanelIcon) and the
        // three power-up kinds (0 missile restock, 1 laser boost, 2 cargo teleport).
        Vector2[] MissileIconPlotPosition = new Vector2[4];
        /// <summary>
        /// Indexed by missile status 0 to 3, not by slot; DrawMissilePanel copies the matching
        /// entry into a slot's current colour.
        /// </summary>
        Color[] MissileBaseColours = new Color[4];
        /// <summary>
        /// The colour each slot was last drawn in. DrawMissilePanel overwrites it only when the
        /// slot's status is 0 to 3, so any other status keeps the previous colour. That is
        /// transparent black (the default Color) until a valid status arrives.
        /// </summary>
        Color[] MissileCurrentColours = new Color[4];
        /// <summary>
        /// DrawShieldPanel centres every icon's highlight ring by the size of InfoIcons[0], so all
        /// four icons are treated as the same size.
        /// </summary>
        Texture2D[] InfoIcons = new Texture2D[4];
        Vector2[] InfoIconPlotPosition = new Vector2[4];
        /// <summary>
        /// Indexed by power-up type; DrawFlightHUD draws an icon only for a type within this
        /// array's bounds.
        /// </summary>
        Texture2D[] PowerUpIcons = new Texture2D[3];

        /// <summary>
        /// A 1x1 white texture for plain rectangles and lines. It is made on the first Draw, on
        /// the drawing thread, since Initialize runs on the HUD loading thread.
        /// </summary>
        Texture2D Pixel;
        /// <summary>
        /// Cleared at the start of every UpdateNavTarget, so DrawNavScreen only sees a system when
        /// the navigation map chose one in the latest update.
        /// </summary>
        SystemStub NavClosest;  // the system nearest the nav map reticle, chosen in UpdateNavTarget

        /// <summary>
        /// A shared palette: TextColour for values, DimTextColour for inactive tabs, read items and
        /// empty states, HeadingColour for titles and modal frames, PanelColour as the see-through
        /// backing (alpha 200 of 255) and FrameColour for borders, often faded through Fade.
        /// </summary>
        Color TextColour = Color.LightGreen;
        Color DimTextColour = new Color(90, 130, 90);
        Color HeadingColour = Color.Gold;
        Color PanelColour = new Color(0, 20, 0, 200);
        Color FrameColour = new Color(60, 200, 60);

        /// <summary>
        /// Draws the HUD. It opens and closes its own sprite batch, after the 3D scene (flight) or
        /// over the sky (on board). Alpha fades use a non-premultiplied blend.
        /// </summary>
        public void Draw()
        {
            // Nothing to show before the first PlayerUpdate hands over the player.
            if (LocalPlayer == null) return;
            // Only the first call creates it. DrawRect, DrawFrame, DrawLine and DrawArc all paint
            // with Pixel, so it has to exist before anything below is drawn.
            if (Pixel == null)
            {
                Pixel = new Texture2D(GfxManager.GraphicsDevice, 1, 1);
                // A single opaque white texel; tinting it in SpriteBatch.Draw gives a solid block
                // of the tint colour.
                Pixel.SetData(new Color[] { Color.White });
            }
            // The selected icon's ring turns 0.02 radians per drawn frame, so its speed follows
            // the frame rate. A full turn takes about 314 frames, some 5.2 seconds at 60 frames a
            // second. Wrapping at two pi keeps the angle from growing without bound.
            HighlightRot += 0.02f;
            if (HighlightRot > MathHelper.TwoPi) HighlightRot -= MathHelper.TwoPi;

            // The walkthrough slide for the current screen is up until its time runs out, unless
            // it has been seen; while it is up the computer's controls are locked (Game1 copies
            // this flag to LocalPlayer.HUDTutorialInProgress). It is set here, a frame after a
            // screen change, so the computer's input takes the new screen as seen before locking.
            TutorialMessageActive = LocalPlayer.OnBoardInUse && TutorialStage == 1
                                    && ShowTutorialScreenUntil > DateTime.Now
                                    && CurrentTutorialSlide < SkipOnboardTutorialScreen.Length
                                    && !SkipOnboardTutorialScreen[CurrentTutorialSlide];

            // Deferred sorting draws sprites in call order, so later calls paint over earlier
            // ones, and the pop-up and pause menu drawn last sit on top. NonPremultiplied blending
            // lets Fade change only the alpha of a plain colour.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // On board, the computer screens replace the flight HUD entirely.
            if (LocalPlayer.OnBoardInUse)
            {
                DrawOnBoard();
                // Drawn after the screen so the slide covers it.
                if (TutorialMessageActive) DrawTutorialSlide();
            }
            else
            {
                DrawFlightHUD();
            }

            // Pop-ups and the pause menu show in both modes, above everything else.
            DrawPopUp();
            if (LocalPlayer.Paused) DrawPauseMenu();

            spriteBatch.End();

            // Hand the device back in the state the 3D passes expect, as the XNA 3.1 sprite
            // batches did with SaveStateMode.SaveState.
            GraphicsDevice device = GfxManager.GraphicsDevice;
            // SpriteBatch leaves its own states on the device, including no depth testing. These
            // three lines restore opaque blending, depth read and write, and counter-clockwise
            // culling for the 3D passes.
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        /// <summary>
        /// The end of Update: the nav map's choice, which Game1 reads in the same frame whether or
        /// not a frame is drawn in between.
        /// </summary>
        void UpdateNavTarget()
        {
            // Only the navigation map may set the hyperspace target.
            OKToSetHyperSpaceTarget = LocalPlayer.OnBoardInUse && LocalPlayer.OnBoardCurrentScreen == 3
                                      && (LocalPlayer.NavScreenMode == 0 || LocalPlayer.NavScreenMode == 2);

            // The system nearest the map reticle becomes the target if it is within jump range.
            NavClosest = null;
            // Returns with NavClosest null and the target untouched unless the map is showing and
            // the current system index is valid. NavMapPoint indexes Sector with that index, so it
            // must be in range.
            if (!OKToSetHyperSpaceTarget || LocalPlayer.CurrentSolarSystem < 0 || LocalPlayer.CurrentSolarSystem >= Sector.Count) return;
            // Mode 2 is the full-screen map. This must be the same rectangle DrawNavScreen draws
            // in, or the chosen system would not be the one under the reticle.
            Rectangle map = LocalPlayer.NavScreenMode == 2 ? FullScreenRect : MapDisplayRectangle;
            float closestDist = float.MaxValue;
            // A linear scan for the nearest plotted point. Because the test is strictly less, a
            // tie keeps the system found first. An empty LocalSector leaves NavClosest null.
            foreach (SystemStub s in LocalSector)
            {
                // Measured in screen pixels, since both the plotted point and the reticle are map
                // positions after zoom.
                float d = Vector2.Distance(NavMapPoint(s, map), LocalPlayer.NavMapRetPosition);
                if (d < closestDist)
                {
                    closestDist = d;
                    NavClosest = s;
                }
            }
            if (NavClosest != null)
            {
                // The nearest system is recorded even when it is out of range; only the target
                // depends on fuel.
                ClosestSystemIndex = NavClosest.SectorIndex;
                // The jump range is four times the fuel. With 2.5 fuel, a system 9 away becomes
                // the target (9 is within 10), while one 11 away sets the target back to the
                // current system.
                TargetSolarSystem = NavClosest.DistFromCurrentSystem <= LocalPlayer.Fuel * 4 ? NavClosest.SectorIndex : LocalPlayer.CurrentSolarSystem;
            }
        }

        /// <summary>Where a system lies on the nav map, centred on the current system.</summary>
        Vector2 NavMapPoint(SystemStub s, Rectangle map)
        {
            // Indexing Sector here requires a valid CurrentSolarSystem, which UpdateNavTarget and
            // DrawNavScreen check before calling.
            SystemStub here = Sector[LocalPlayer.CurrentSolarSystem];
            // Uses the X and Z of the 3D position relative to the current system, times NavMapZoom
            // pixels per unit. At zoom 4, a system at dX 3 and dZ -2 plots 12 px right of and 8 px
            // above the map centre.
            return new Vector2(map.Center.X, map.Center.Y) + new Vector2(s.Position.X - here.Position.X, s.Position.Z - here.Position.Z) * LocalPlayer.NavMapZoom;
        }

        #region Helpers

        /// <summary>
        /// Keeps the RGB values and sets alpha to the clamped fraction times 255, truncated.
        /// Fade(c, 0.5f) gives alpha 127; values below 0 give 0 and values above 1 give 255.
        /// </summary>
        static Color Fade(Color c, float alpha)
        {
            return new Color(c.R, c.G, c.B, (byte)(MathHelper.Clamp(alpha, 0, 1) * 255));
        }

        void DrawRect(Rectangle r, Color c)
        {
            // Stretches the 1x1 Pixel over the rectangle, filling it solid in the given colour.
            spriteBatch.Draw(Pixel, r, c);
        }

        /// <summary>
        /// Four 2-pixel strips laid just inside the edges, so the border stays within r. The
        /// corners are covered twice, so a see-through colour shows them a little stronger.
        /// </summary>
        void DrawFrame(Rectangle r, Color c)
        {
            DrawRect(new Rectangle(r.X, r.Y, r.Width, 2), c);
            DrawRect(new Rectangle(r.X, r.Bottom - 2, r.Width, 2), c);
            DrawRect(new Rectangle(r.X, r.Y, 2, r.Height), c);
            DrawRect(new Rectangle(r.Right - 2, r.Y, 2, r.Height), c);
        }

        void DrawLine(Vector2 a, Vector2 b, Color c, float width)
        {
            // The pixel is stretched to the segment's length along X and to the width along Y,
            // then rotated by the segment's angle. The origin (0, 0.5) is the middle of the
            // texel's left edge, which centres the line on a to b. For a=(0,0) and b=(3,4), the
            // length is 5 and the angle is atan2(4,3), about 0.93 rad.
            Vector2 d = b - a;
            float angle = (float)Math.Atan2(d.Y, d.X);
            spriteBatch.Draw(Pixel, a, null, c, angle, new Vector2(0, 0.5f), new Vector2(d.Length(), width), SpriteEffects.None, 0);
        }

        void DrawCircle(Vector2 centre, float radius, Color c, Rectangle clip)
        {
            // The circle is made of 48 chords of 7.5 degrees each.
            const int segments = 48;
            for (int i = 0; i < segments; i++)
            {
                float a1 = MathHelper.TwoPi * i / segments;
                float a2 = MathHelper.TwoPi * (i + 1) / segments;
                Vector2 p1 = centre + radius * new Vector2((float)Math.Cos(a1), (float)Math.Sin(a1));
                Vector2 p2 = centre + radius * new Vector2((float)Math.Cos(a2), (float)Math.Sin(a2));
                // A chord is drawn only when both its ends lie inside clip, so the circle stops at
                // the map's edge instead of running over the frame.
                if (clip.Contains((int)p1.X, (int)p1.Y) && clip.Contains((int)p2.X, (int)p2.Y)) DrawLine(p1, p2, c, 2);
            }
        }

        /// <summary>
        /// Draws a texture centred on a point, if it is loaded.
        /// </summary>
        void DrawCentred(Texture2D tex, Vector2 centre, Color c, float scale)
        {
            if (tex == null) return;
            // Setting the origin to half the texture size puts its middle on the point, and
            // scaling about that origin keeps it there. The halves use integer division, so a
            // texture 33 px wide uses origin 16.
            spriteBatch.Draw(tex, centre, null, c, 0, new Vector2(tex.Width / 2, tex.Height / 2), scale, SpriteEffects.None, 0);
        }

        void DrawCentredText(SpriteFont font, string text, Vector2 centre, Color c)
        {
            // The top-left corner goes half the measured size up and to the left of the point.
            Vector2 size = font.MeasureString(text);
            spriteBatch.DrawString(font, text, centre - size / 2, c);
        }

        /// <summary>
        /// Wraps text to the width of an area (with FormatText) and draws as many lines as fit.
        /// </summary>
        void DrawWrapped(SpriteFont font, string text, Rectangle area, Color c)
        {
            if (string.IsNullOrEmpty(text)) return;
            // The average width of a lowercase letter turns the area's pixel width into a
            // character count for FormatText. If the alphabet measures 260 px, each letter counts
            // as 10 px, and a 400 px area allows 40 characters per line.
            float charWidth = font.MeasureString("abcdefghijklmnopqrstuvwxyz").X / 26;
            // At least 1, so a pane narrower than one letter still passes a positive width.
            int width = Math.Max(1, (int)(area.Width / charWidth));
            // Each paragraph is wrapped on its own: FormatText counts line length across a "\n".
            List<string> lines = new List<string>();
            foreach (string paragraph in text.Split('\n'))
                lines.AddRange(FormatText(width, paragraph).Split('\n'));
            float y = area.Y;
            foreach (string line in lines)
            {
                // Stops at the first line whose bottom would pass the area's bottom. Extra text is
                // dropped whole, never cut through a line.
                if (y + font.LineSpacing > area.Bottom) break;
                // Trim removes leading and trailing spaces, so every line starts flush at area.X.
                spriteBatch.DrawString(font, line.Trim(), new Vector2(area.X, y), c);
                y += font.LineSpacing;
            }
        }

        /// <summary>
        /// An index outside the sector, such as -1, gives "Unknown" instead of throwing.
        /// </summary>
        string SystemName(int index)
        {
            if (index >= 0 && index < Sector.Count) return Sector[index].Name;
            return "Unknown";
        }

        /// <summary>
        /// Colour of a scanner body by class: planet/sun, ship, racer/cargo, checkpoint/missile,
        /// tracked or mission ship/power-up, station, police, asteroid.
        /// </summary>
        static Color BodyColour(int bodyClass)
        {
            switch (bodyClass)
            {
                case 0: return Color.Orange;
                case 1: return Color.Red;
                case 2: return Color.Yellow;
                case 3: return Color.White;
                case 4: return Color.Magenta;
                case 5: return Color.DeepSkyBlue;
                case 6: return Color.Cyan;
                // Class 7 and any value outside 0 to 6 are drawn grey.
                default: return Color.Gray;
            }
        }

        static bool BlinkOn()
        {
            // True during milliseconds 0 to 249 and 500 to 749 of each second, so blinking items
            // flash twice a second with equal on and off times. It reads the wall clock, so all
            // blinking items stay in step.
            return (DateTime.Now.Millisecond / 250) % 2 == 0;
        }

        #endregion

        #region Flight HUD

        void DrawFlightHUD()
        {
            // Drawn first so the reticle, dials and panels drawn after it cover the markers.
            DrawScreenMarkers();

            // Reticle, laser temperature (left arc) and speed (right arc).
            spriteBatch.Draw(ReticleSprite, ReticlePosition, ReticleColour);
            // Shows laser temperature as a fraction of 20 on a left-hand arc from 120 to 240
            // degrees (screen Y points down), shading from green to red. LaserTemp 15 gives 0.75,
            // which lights 12 of the 16 segments in a colour three quarters of the way to red.
            DrawArc(LaserTempDialCenter, LaserTempDialRadius, MathHelper.ToRadians(120), MathHelper.ToRadians(240),
                    MathHelper.Clamp(LaserTemp / 20f, 0, 1), Color.Lerp(Color.LimeGreen, Color.Red, MathHelper.Clamp(LaserTemp / 20f, 0, 1)));
            // The speed arc runs on the right from 60 degrees down to -60, so it fills from its
            // lower end upward. CurrentThrust is used as a 0 to 1 fraction.
            DrawArc(VelocityDialCenter, VelocityDialRadius, MathHelper.ToRadians(60), MathHelper.ToRadians(-60),
                    MathHelper.Clamp(CurrentThrust, 0, 1), Color.Cyan);

            // Thrust bar, filling downwards from its plot position (55 is the manual maximum).
            float thrust = MathHelper.Clamp(LocalPlayer.thrustAmount / 55f, 0, 1);
            Rectangle thrustBack = new Rectangle((int)ThrustIndicatorPlotPosition.X, (int)ThrustIndicatorPlotPosition.Y, 16, 200);
            DrawRect(thrustBack, Fade(Color.Black, 0.5f));
            // A thrustAmount of 27.5 is half of 55 and fills 100 of the 200 pixels.
            Rectangle thrustFill = new Rectangle(thrustBack.X, thrustBack.Y, 16, (int)(200 * thrust));
            spriteBatch.Draw(ThrustBar, thrustFill, Color.White);
            DrawRect(thrustFill, Fade(Color.Orange, 0.8f));
            DrawFrame(thrustBack, FrameColour);

            DrawRadar();
            DrawMissilePanel();
            DrawShieldPanel();
            DrawTargetInfo();

            // Event lines, newest last, fading out.
            for (int i = 0; i < HUDLines.Count; i++)
            {
                // Row i sits i line spacings below HUDPlotPos and 40 px in, in that line's own
                // colour. A null text draws as empty, so later rows keep their places.
                spriteBatch.DrawString(SmallFont, HUDLines[i].Text ?? "", HUDPlotPos + new Vector2(40, i * SmallFont.LineSpacing), HUDLines[i].DrawColour);
            }

            // Power-ups carried, with a frame on the active one.
            for (int i = 0; i < PowerUps.Count; i++)
            {
                // The tiles are 40 px squares placed 44 px apart in a row from PowerUpPlotPos.
                Rectangle tile = new Rectangle((int)PowerUpPlotPos.X + i * 44, (int)PowerUpPlotPos.Y + 8, 40, 40);
                DrawRect(tile, Fade(Color.Black, 0.5f));
                spriteBatch.Draw(PowerUpTile, tile, Color.White);
                // Only types within PowerUpIcons get an icon; others show just the tile and the
                // short name.
                if (PowerUps[i] >= 0 && PowerUps[i] < PowerUpIcons.Length) spriteBatch.Draw(PowerUpIcons[PowerUps[i]], tile, Color.White);
                // The short name is drawn over the icon, so a type with no icon still reads, as
                // "?" if it is unknown.
                DrawCentredText(SmallFont, PowerUpName(PowerUps[i]), new Vector2(tile.Center.X, tile.Center.Y), TextColour);
                // ActivePowerUp is an index into PowerUps, not a type.
                if (i == ActivePowerUp)
                {
                    spriteBatch.Draw(ActivePowerUpFrame, tile, Color.White);
                    DrawFrame(tile, Color.Yellow);
                }
            }

            // Docking prompt near the station.
            if (LocalPlayer.DockAvailable)
            {
                // The checks run in order: a missing licence wins over excess speed, and the dock
                // prompt appears only when both checks pass.
                if (!LocalPlayer.HasStationLicence)
                    spriteBatch.DrawString(spriteFont, "No docking licence", DockButtonTextPlotPos, Color.Red);
                else if (LocalPlayer.TooFastToDock)
                    spriteBatch.DrawString(spriteFont, "Too fast to dock!", DockButtonTextPlotPos, Color.Red);
                else
                {
                    spriteBatch.DrawString(spriteFont, "Press ", DockButtonTextPlotPos, TextColour);
                    spriteBatch.Draw(DockButton, DockButtonIconPlotPos, Color.White);
                    // The second piece starts after the width of "Press " plus the button icon, so
                    // the prompt reads as one line.
                    spriteBatch.DrawString(spriteFont, " Y to dock", DockButtonTextPlotPos + new Vector2(spriteFont.MeasureString("Press ").X + DockButton.Width, 0), TextColour);
                }
            }

            // Teleport mode choice.
            if (LocalPlayer.SelectingTeleportMode)
            {
                // A 400 px box centred across the screen, 90 px below its centre, tall enough for
                // four lines plus 8 px of padding top and bottom.
                Rectangle box = new Rectangle((int)ScreenCenter.X - 200, (int)ScreenCenter.Y + 90, 400, 4 * MediumFont.LineSpacing + 16);
                DrawRect(box, PanelColour);
                DrawFrame(box, FrameColour);
                // buttons and modes are parallel arrays: entry i pairs a face button icon with its
                // label.
                Texture2D[] buttons = { ButtonA, ButtonB, ButtonX, ButtonY };
                string[] modes = { "A  Grab cargo", "B  Kidnap passenger", "X  Mission cargo", "Y  Passengers" };
                for (int i = 0; i < 4; i++)
                {
                    Vector2 at = new Vector2(box.X + 8, box.Y + 8 + i * MediumFont.LineSpacing);
                    // The button icon is scaled to a square one line high so it lines up with its
                    // label.
                    spriteBatch.Draw(buttons[i], new Rectangle((int)at.X, (int)at.Y, MediumFont.LineSpacing, MediumFont.LineSpacing), Color.White);
                    spriteBatch.DrawString(MediumFont, modes[i], at + new Vector2(MediumFont.LineSpacing + 8, 0), TextColour);
                }
            }
        }

        /// <summary>
        /// Short labels for the three power-up kinds; any other type gives "?".
        /// </summary>
        static string PowerUpName(int type)
        {
            if (type == 0) return "MSL";
            if (type == 1) return "LSR";
            if (type == 2) return "TEL";
            return "?";
        }

        /// <summary>
        /// A gauge of RadialBar segments around a dial, from one angle to another, lit up to the
        /// given fraction.
        /// </summary>
        void DrawArc(Vector2 centre, int radius, float from, float to, float fraction, Color lit)
        {
            // Each of the 16 segments sits at its midpoint angle, i + 0.5 sixteenths along the
            // arc. A segment is lit when its start fraction i/16 is below fraction, so 0 lights
            // none and any value above 15/16 lights all.
            const int segments = 16;
            for (int i = 0; i < segments; i++)
            {
                float a = from + (to - from) * (i + 0.5f) / segments;
                Vector2 p = centre + radius * new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
                Color c = ((float)i / segments < fraction) ? lit : Fade(Color.Gray, 0.4f);
                // Both sprites are rotated to the segment's angle about their own centres, so each
                // points out from the dial's centre. First the RadialBar texture at quarter scale,
                // then an 8 by 4 pixel block in the same colour.
                spriteBatch.Draw(RadialBar, p, null, c, a, new Vector2(RadialBar.Width / 2, RadialBar.Height / 2), 0.25f, SpriteEffects.None, 0);
                spriteBatch.Draw(Pixel, p, null, c, a, new Vector2(0.5f, 0.5f), new Vector2(8, 4), SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Bodies in front of the flight camera: names of planets, the sun and the station, and a
        /// shield indicator on ships within radar range.
        /// </summary>
        void DrawScreenMarkers()
        {
            foreach (ScannerBody body in PlayerScanner.Bodies)
            {
                // Only bodies flagged OnScreen get a marker, and ScreenPosition is used as given.
                if (!body.OnScreen) continue;
                // Planets or the sun (class 0) and stations (class 5) get a dot and a label.
                if (body.Class == 0 || body.Class == 5)
                {
                    // Option 7 shows planet markers green or blue (planets are not listed when off).
                    Color c = body.Class == 5 ? BodyColour(5) : LocalPlayer.GameOptions[7].currentSetting == 2 ? Color.DodgerBlue : Color.LimeGreen;
                    DrawRect(new Rectangle((int)body.ScreenPosition.X - 2, (int)body.ScreenPosition.Y - 2, 4, 4), c);
                    // The range is shown in thousands, rounded by F0, so 12600 reads "13k".
                    string label = (body.Name ?? "") + "  " + (body.Range / 1000).ToString("F0") + "k";
                    DrawCentredText(SmallFont, label, body.ScreenPosition - new Vector2(0, 14), c);
                }
                // Ship classes 1, 4 and 6 get the shield indicator, and only inside radar range.
                if ((body.Class == 1 || body.Class == 4 || body.Class == 6) && body.InRange)
                {
                    // During BlinkOn's off phase a flashing body is skipped entirely, so its
                    // marker blinks twice a second.
                    if (body.Flashing && !BlinkOn()) continue;
                    DrawCentred(EnemyShieldIndicator, body.ScreenPosition, BodyColour(body.Class), 1.0f);
                    // With MaxShields at 0 the ratio would divide by zero, so no bar is drawn.
                    if (body.MaxShields > 0)
                    {
                        float shields = MathHelper.Clamp(body.Shields / body.MaxShields, 0, 1);
                        Rectangle bar = new Rectangle((int)body.ScreenPosition.X - 20, (int)body.ScreenPosition.Y + 18, 40, 4);
                        DrawRect(bar, Fade(Color.Gray, 0.5f));
                        // The width is 40 px times the shield fraction and the colour runs from
                        // red to green. Half shields draw 20 px in the colour midway between them.
                        DrawRect(new Rectangle(bar.X, bar.Y, (int)(40 * shields), 4), Color.Lerp(Color.Red, Color.LimeGreen, shields));
                    }
                }
            }
        }

        /// <summary>
        /// The radar: the bodies within range, placed by Scanner.Update on the grid around the
        /// player at its centre.
        /// </summary>
        void DrawRadar()
        {
            // A fixed 320 by 128 grid at RadarBackdropPlotPosition; the two faint crosshair lines
            // cross at RadarHomePosition.
            Rectangle grid = new Rectangle((int)RadarBackdropPlotPosition.X, (int)RadarBackdropPlotPosition.Y, 320, 128);
            DrawRect(grid, Fade(Color.Black, 0.4f));
            spriteBatch.Draw(RadarBackdrop, grid, Color.White);
            DrawFrame(grid, Fade(FrameColour, 0.7f));
            DrawLine(new Vector2(grid.X, RadarHomePosition.Y), new Vector2(grid.Right, RadarHomePosition.Y), Fade(FrameColour, 0.3f), 1);
            DrawLine(new Vector2(RadarHomePosition.X, grid.Y), new Vector2(RadarHomePosition.X, grid.Bottom), Fade(FrameColour, 0.3f), 1);

            Vector2 half = new Vector2(grid.Width / 2, grid.Height / 2);
            foreach (ScannerBody body in PlayerScanner.Bodies)
            {
                if (!body.InRange) continue;
                if (body.Flashing && !BlinkOn()) continue;
                // RadarPosition is scaled by half the grid size, so ±1 on an axis reaches half the
                // grid away from RadarHomePosition. (0.5, -0.25) plots 80 px right and 16 px up.
                Vector2 at = RadarHomePosition + body.RadarPosition * half;
                // Planets, suns and stations are 8 px and everything else is 5 px. The blob
                // texture is scaled to that width, and a solid square of the same size is drawn
                // over it.
                float size = (body.Class == 5 || body.Class == 0) ? 8 : 5;
                DrawCentred(ScannerBlob, at, BodyColour(body.Class), size / ScannerBlob.Width);
                DrawRect(new Rectangle((int)(at.X - size / 2), (int)(at.Y - size / 2), (int)size, (int)size), BodyColour(body.Class));
            }
            // The player.
            DrawRect(new Rectangle((int)RadarHomePosition.X - 2, (int)RadarHomePosition.Y - 2, 4, 4), Color.White);

            // N0 prints the range with group separators and no decimals.
            string rangeText = (LocalPlayer.LongRangeScanner ? "LONG RANGE " : "RANGE ") + PlayerScanner.RadarRange.ToString("N0");
            spriteBatch.DrawString(SmallFont, rangeText, new Vector2(grid.X, grid.Bottom + 2), TextColour);
        }

        void DrawMissilePanel()
        {
            spriteBatch.Draw(MissilePanel, MissilePanelPlotPosition, Color.White);
            for (int i = 0; i < 4; i++)
            {
                int status = LocalPlayer.MissileStatus[i];
                if (status >= 0 && status < 4) MissileCurrentColours[i] = MissileBaseColours[status];
                spriteBatch.Draw(MissileIcon, MissileIconPlotPosition[i], MissileCurrentColours[i]);
                // A solid 8 by 16 bar centred on the icon (half its width less 4, half its height
                // less 8), in the slot's colour.
                DrawRect(new Rectangle((int)MissileIconPlotPosition[i].X + MissileIcon.Width / 2 - 4, (int)MissileIconPlotPosition[i].Y + MissileIcon.Height / 2 - 8, 8, 16), MissileCurrentColours[i]);
            }
            // The stock count is centred across the panel, 105 px below its top.
            DrawCentredText(SmallFont, LocalPlayer.MissileStock.ToString() + " MISSILES", MissilePanelPlotPosition + new Vector2(MissilePanel.Width / 2, 105), TextColour);
            // LockButtonFade both gates the prompt and sets its alpha. The label reads B LAUNCH
            // once a lock is held, and X LOCK otherwise.
            if (LockButtonFade > 0)
            {
                spriteBatch.Draw(LockButton, LockButtonPlotPos, Fade(Color.White, LockButtonFade));
                string lockText = LocalPlayer.LockAcquired ? "B  LAUNCH" : "X  LOCK";
                DrawCentredText(SmallFont, lockText, LockButtonPlotPos + new Vector2(LockButton.Width / 2, LockButton.Height + 8), Fade(ReticleColour, LockButtonFade));
            }
        }

        void DrawShieldPanel()
        {
            spriteBatch.Draw(ShieldPanel, ShieldPanelPlotPos, Color.White);
            // ShieldPlotColour tints both the ship map and the strength bar.
            spriteBatch.Draw(ShieldMap, ShieldMapPlotPos, ShieldPlotColour);

            // Shield strength, 0 to 10.
            float shields = MathHelper.Clamp(LocalPlayer.Shields / 10f, 0, 1);
            Rectangle barBack = new Rectangle((int)ShieldPanelPlotPos.X + 100, (int)ShieldPanelPlotPos.Y + 160, 200, 8);
            DrawRect(barBack, Fade(Color.Gray, 0.4f));
            // Shields of 7.5 give 0.75, a 150 px bar on the 200 px track.
            Rectangle bar = new Rectangle(barBack.X, barBack.Y, (int)(200 * shields), 8);
            spriteBatch.Draw(ShieldBar, bar, ShieldPlotColour);
            DrawRect(bar, ShieldPlotColour);

            // The cash string is measured and moved left by half its width, which centres it on
            // CashTextPlotPos.
            spriteBatch.DrawString(MediumFont, LocalPlayer.Cash.ToString("N2") + " CR", CashTextPlotPos - new Vector2(MediumFont.MeasureString(LocalPlayer.Cash.ToString("N2") + " CR").X / 2, 0), TextColour);

            // The four info icons; the selected one has a turning ring and its panel text fades in.
            for (int i = 0; i < 4; i++)
            {
                Color tint = Color.White;
                // Each icon index has its own tint rule. Messages flash yellow during BlinkOn's
                // off phase while NewMessages is set, and navigation turns green when a jump is
                // ready.
                if (i == 1 && NewMessages && !BlinkOn()) tint = Color.Yellow;
                if (i == 3 && LocalPlayer.HyperSpaceAvailable) tint = Color.LimeGreen;
                Vector2 centre = InfoIconPlotPosition[i] + new Vector2(InfoIcons[0].Width / 2, InfoIcons[0].Height / 2);
                // PanelSelectAlpha fades per icon, so an old selection can still be fading out
                // while the new one fades in; both show a ring and frame in the meantime.
                if (PanelSelectAlpha[i] > 0)
                {
                    spriteBatch.Draw(IconHighlight, centre, null, Fade(Color.White, PanelSelectAlpha[i]), HighlightRot,
                                     new Vector2(IconHighlight.Width / 2, IconHighlight.Height / 2), 1.25f, SpriteEffects.None, 0);
                    DrawFrame(new Rectangle((int)centre.X - 20, (int)centre.Y - 20, 40, 40), Fade(Color.Yellow, PanelSelectAlpha[i]));
                }
                spriteBatch.Draw(InfoIcons[i], InfoIconPlotPosition[i], tint);
                // Called for all four icons each frame. DrawPanelInfo returns at once when the
                // alpha is 0, so only icons still visible write text, all on the same line under
                // the cash.
                DrawPanelInfo(i, Fade(TextColour, PanelSelectAlpha[i]));
            }
        }

        /// <summary>
        /// The line under the cash for the selected info icon: status, messages, deployables or
        /// navigation.
        /// </summary>
        void DrawPanelInfo(int mode, Color colour)
        {
            // A fully faded colour has nothing to show; this early return keeps the text of
            // unselected icons off the screen.
            if (colour.A == 0) return;
            Vector2 at = CashTextPlotPos + new Vector2(0, MediumFont.LineSpacing + 2);
            // A mode outside 0 to 3 leaves the text empty, so nothing visible is drawn.
            string text = "";
            if (mode == 0)
                text = SystemName(LocalPlayer.CurrentSolarSystem) + "  Hold " + LocalPlayer.Hold.Count + "/" + LocalPlayer.HoldCapacity;
            if (mode == 1)
                text = Unread + " unread message" + (Unread == 1 ? "" : "s");
            if (mode == 2)
            {
                // Deployables 0 to 3 have their own line, and any other value reads "No
                // deployables". The icon is drawn only for an index within DeployableIcons whose
                // texture is loaded.
                int d = LocalPlayer.CurrentDeployable;
                if (d == 0) text = "Mining droids: " + LocalPlayer.MiningDroidCount;
                else if (d == 1) text = "Short range teleport";
                else if (d == 2) text = "Cloaking device";
                else if (d == 3) text = "Proximity mines: " + LocalPlayer.ProxMineCount;
                else text = "No deployables";
                if (d >= 0 && d < DeployableIcons.Length && DeployableIcons[d] != null)
                    spriteBatch.Draw(DeployableIcons[d], at + new Vector2(-16, SmallFont.LineSpacing), colour);
            }
            if (mode == 3)
            {
                text = "Target: " + SystemName(LocalPlayer.TargetSolarSystem);
                // HyperSpaceAvailable adds the ready flag, matching the green tint on the
                // navigation icon.
                if (LocalPlayer.HyperSpaceAvailable) text += "  JUMP READY";
            }
            DrawCentredText(SmallFont, text, at, colour);
        }

        void DrawTargetInfo()
        {
            // The target block shows only while a name is set and the fade level is above zero;
            // the same level is used as the text alpha.
            if (TargetName == null || TargetDisplayFadeLevel <= 0) return;
            Color c = Fade(new Color(255, 51, 51), TargetDisplayFadeLevel);
            spriteBatch.DrawString(SmallFont, TargetName, TargetNamePlotPos, c);
            spriteBatch.DrawString(SmallFont, TargetRange ?? "", TargetRangePlotPos, c);
            spriteBatch.DrawString(SmallFont, TargetValue ?? "", TargetValuePlotPos, c);
            spriteBatch.DrawString(SmallFont, TargetDescription ?? "", TargetInfoPlotPos, c);
            // The cargo status line sits a fixed 25 px below the description.
            spriteBatch.DrawString(SmallFont, TargetCargoStatus ?? "", TargetInfoPlotPos + new Vector2(0, 25), c);
        }

        #endregion

        #region Pop-ups, tutorial and pause

        /// <summary>
        /// The first queued pop-up, as Update animates it: the bar and icon grow in, hold while the
        /// text flashes, and shrink away.
        /// </summary>
        void DrawPopUp()
        {
            // Only the head of the queue is drawn; later pop-ups wait until it is removed.
            if (PopUps.Count == 0) return;
            FlashMessage pop = PopUps[0];
            float alpha = pop.Opacity;
            // A box with no area, or an opacity of zero or less, draws nothing. This covers the
            // very start of the grow-in and the end of the shrink-away.
            if (alpha <= 0 || pop.PopUpPlotBox.Width <= 0 || pop.PopUpPlotBox.Height <= 0) return;
            Rectangle box = pop.PopUpPlotBox;
            DrawRect(box, Fade(Color.Black, 0.7f * alpha));
            if (pop.PopUpBar != null) spriteBatch.Draw(pop.PopUpBar, box, Fade(Color.White, alpha));
            DrawFrame(box, Fade(FrameColour, alpha));
            if (pop.Icon != null)
            {
                // The icon is scaled down to fit the bar's height but never scaled up. A 64 px
                // icon in a 32 px box is drawn at 0.5 and centred vertically by subtracting half
                // its scaled height.
                float scale = Math.Min(1.0f, (float)box.Height / pop.Icon.Height);
                spriteBatch.Draw(pop.Icon, new Vector2(box.X + 8, box.Center.Y - pop.Icon.Height * scale / 2), null,
                                 Fade(Color.White, alpha), 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
            // TextVisible gives the flashing on or off state for the current time.
            if (pop.TextVisible(DateTime.Now))
            {
                int iconWidth = pop.Icon != null ? pop.Icon.Width : 0;
                // The text starts 32 px plus the icon's unscaled width from the box's left edge.
                spriteBatch.DrawString(MediumFont, pop.Message ?? "", new Vector2(box.X + 32 + iconWidth, box.Y + 7), Color.White);
            }
        }

        void DrawTutorialSlide()
        {
            // A fixed 720 by 340 box centred on ScreenCenter.
            Rectangle box = new Rectangle((int)ScreenCenter.X - 360, (int)ScreenCenter.Y - 170, 720, 340);
            DrawRect(box, new Color(0, 0, 0, 230));
            spriteBatch.Draw(TutBackdrop, box, Color.White);
            DrawFrame(box, HeadingColour);
            spriteBatch.DrawString(MediumFont, "Onboard Systems walk-through", new Vector2(box.X + 16, box.Y + 10), HeadingColour);
            // The text area starts below the heading line and keeps room at the bottom for the
            // Continue line.
            Rectangle textArea = new Rectangle(box.X + 16, box.Y + 16 + MediumFont.LineSpacing, box.Width - 32, box.Height - 40 - 2 * MediumFont.LineSpacing);
            // Draw calls this only while CurrentTutorialSlide is below
            // SkipOnboardTutorialScreen.Length.
            DrawWrapped(SmallFont, OnboardTutorialScreentext[CurrentTutorialSlide], textArea, Color.White);
            spriteBatch.Draw(ButtonA, new Vector2(box.X + 16, box.Bottom - 12 - MediumFont.LineSpacing), Color.White);
            spriteBatch.DrawString(MediumFont, "A  Continue", new Vector2(box.X + 24 + ButtonA.Width, box.Bottom - 12 - MediumFont.LineSpacing), TextColour);
        }

        void DrawPauseMenu()
        {
            DrawRect(PauseBox, new Color(0, 0, 0, 220));
            DrawFrame(PauseBox, HeadingColour);
            DrawCentredText(LargeFont, "PAUSED", new Vector2(PauseBox.Center.X, PauseBox.Y + 40), HeadingColour);
            Vector2 at = new Vector2(PauseBox.X + 60, PauseBox.Y + 100);
            // While a choice waits for confirmation, the question replaces the menu, and QuitGame
            // selects which action is asked about.
            if (LocalPlayer.WaitingForConfirmation)
            {
                string what = LocalPlayer.QuitGame ? "quit the game" : "return to the main menu";
                DrawWrapped(MediumFont, "Are you sure you want to " + what + "?", new Rectangle((int)at.X, (int)at.Y, PauseBox.Width - 120, 3 * MediumFont.LineSpacing), Color.White);
                PauseLine(ButtonA, "A  Yes", at + new Vector2(0, 110));
                PauseLine(ButtonB, "B  No", at + new Vector2(0, 160));
            }
            else
            {
                PauseLine(ButtonB, "B  Resume game", at);
                PauseLine(ButtonY, "Y  Return to main menu", at + new Vector2(0, 60));
                PauseLine(ButtonX, "X  Quit game", at + new Vector2(0, 120));
            }
        }

        /// <summary>
        /// A button icon, then its label 12 px after the icon and 4 px lower. The message reply
        /// choices use it too.
        /// </summary>
        void PauseLine(Texture2D button, string text, Vector2 at)
        {
            spriteBatch.Draw(button, at, Color.White);
            spriteBatch.DrawString(MediumFont, text, at + new Vector2(button.Width + 12, 4), Color.White);
        }

        #endregion

        #region On-board computer

        void DrawOnBoard()
        {
            int screen = LocalPlayer.OnBoardCurrentScreen;
            // Each screen keeps its own mode in LocalPlayer. ScreenMode maps the tab index to that
            // mode, which then picks both the control hints and the layout.
            int mode = ScreenMode(screen);

            // Frame: the MenuPalette pieces over a plain panel.
            DrawRect(MDisplay, PanelColour);
            // MSBkgnd, MSTop and the others are source rectangles within the MenuPalette sheet,
            // drawn into the backdrop, the four edges and the four corners.
            spriteBatch.Draw(MenuPalette, BackDropPlotPos, MSBkgnd, Color.White);
            spriteBatch.Draw(MenuPalette, TopEdge1, MSTop, Color.White);
            spriteBatch.Draw(MenuPalette, BotEdge, MSBot, Color.White);
            spriteBatch.Draw(MenuPalette, LeftEdge, MSLeft, Color.White);
            spriteBatch.Draw(MenuPalette, RightEdge, MSRight, Color.White);
            spriteBatch.Draw(MenuPalette, TLPlotPos, MSTopLeft, Color.White);
            spriteBatch.Draw(MenuPalette, TRPlotPos, MSTopRight, Color.White);
            spriteBatch.Draw(MenuPalette, BLPlotPos, MSBotLeft, Color.White);
            spriteBatch.Draw(MenuPalette, BRPlotPos, MSBotRight, Color.White);
            DrawFrame(MDisplay, FrameColour);

            // Tabs, with the triggers' icons at either end.
            int tabLeft = TLPlotPos.X + 48;
            // Eight tabs share the width between the corner pieces less 48 px at each end for the
            // trigger icons, and integer division drops the remainder. Corners 1000 px apart give
            // (1000 - 96) / 8 = 113 px per tab.
            int tabWidth = (TRPlotPos.X - TLPlotPos.X - 96) / 8;
            Rectangle tabRow = new Rectangle(tabLeft, TLPlotPos.Y + 16, tabWidth * 8, 40);
            spriteBatch.Draw(LTNav, new Vector2(TLPlotPos.X + 12, tabRow.Y + 4), Color.White);
            spriteBatch.Draw(RTNav, new Vector2(tabRow.Right + 4, tabRow.Y + 4), Color.White);
            spriteBatch.DrawString(SmallFont, "LT", new Vector2(TLPlotPos.X + 16, tabRow.Bottom), DimTextColour);
            spriteBatch.DrawString(SmallFont, "RT", new Vector2(tabRow.Right + 8, tabRow.Bottom), DimTextColour);
            for (int i = 0; i < 8; i++)
            {
                // Each tab is 4 px narrower than its slot, which leaves a gap between tabs.
                Rectangle tab = new Rectangle(tabLeft + i * tabWidth, tabRow.Y, tabWidth - 4, tabRow.Height);
                string title = MenuTitles[i];
                // Tab 1 gets the unread count added in brackets.
                if (i == 1 && Unread > 0) title += " (" + Unread + ")";
                if (i == screen)
                {
                    spriteBatch.Draw(MenuPalette, tab, MSTab, Color.White);
                    DrawRect(tab, Fade(FrameColour, 0.5f));
                    DrawCentredText(MediumFont, title, new Vector2(tab.Center.X, tab.Center.Y), Color.White);
                }
                else
                {
                    DrawFrame(tab, Fade(FrameColour, 0.5f));
                    DrawCentredText(MediumFont, title, new Vector2(tab.Center.X, tab.Center.Y), DimTextColour);
                }
            }

            // Control hints along the bottom: A, B, X, Y, left stick, right stick. Set 0 applies
            // while docked, set 1 in flight.
            Texture2D[] controls = { ButtonA, ButtonB, ButtonX, ButtonY, StickLEFT, StickRIGHT };
            int set = LocalPlayer.Docked ? 0 : 1;
            // A mode outside 0 to 3 shows no control hints.
            if (mode >= 0 && mode < 4)
            {
                for (int i = 0; i < 6; i++)
                {
                    string hint = ControlText[screen, mode, i];
                    // A blank hint means the control is unused on this screen and mode, so neither
                    // its icon nor its text is drawn.
                    if (hint == null || hint.Trim().Length == 0) continue;
                    // Controls that exist but are unavailable in the current docked or flying
                    // state are drawn grey.
                    Color c = ControlActive[set, screen, mode, i] ? Color.White : Color.DimGray;
                    spriteBatch.Draw(controls[i], MenuControls[i], c);
                    // The hint is centred vertically against the icon, offset by half the
                    // difference between icon height and line spacing, using integer division.
                    spriteBatch.DrawString(SmallFont, hint, MenuControls[i] + new Vector2(controls[i].Width + 4, (controls[i].Height - SmallFont.LineSpacing) / 2), c);
                }
            }

            // A screen index outside 0 to 7 draws only the frame, tabs and hints.
            switch (screen)
            {
                case 0: DrawStatusScreen(mode); break;
                case 1: DrawMessageScreen(mode); break;
                case 2: DrawMarketScreen(); break;
                case 3: DrawNavScreen(mode); break;
                case 4: DrawShipyardScreen(mode); break;
                case 5: DrawJobScreen(mode); break;
                case 6: DrawRosterScreen(mode); break;
                case 7: DrawGameScreen(mode); break;
            }
        }

        /// <summary>
        /// An unknown screen gives mode 0.
        /// </summary>
        int ScreenMode(int screen)
        {
            switch (screen)
            {
                case 0: return LocalPlayer.StatusScreenMode;
                case 1: return LocalPlayer.MessageScreenMode;
                case 2: return LocalPlayer.TradingScreenMode;
                case 3: return LocalPlayer.NavScreenMode;
                case 4: return LocalPlayer.ShipyardScreenMode;
                case 5: return LocalPlayer.JobScreenMode;
                case 6: return LocalPlayer.EnrolledScreenMode;
                case 7: return LocalPlayer.OptionsScreenMode;
            }
            return 0;
        }

        /// <summary>
        /// Backs a list pane and returns the height of one of its rows.
        /// </summary>
        int DrawListPane(Rectangle list, int rows)
        {
            DrawRect(list, Fade(Color.Black, 0.4f));
            DrawFrame(list, Fade(FrameColour, 0.6f));
            // Rows get the integer share of the height. A 300 px pane with 7 rows gives 42 px
            // rows, and the 6 px left over stays at the bottom.
            return list.Height / rows;
        }

        Rectangle ListRow(Rectangle list, int rowHeight, int row)
        {
            // A row is inset 4 px at each side and starts 2 px below the pane's top, with 2 px
            // taken off its height as spacing. Row 2 of 42 px rows spans y+86 to y+126.
            return new Rectangle(list.X + 4, list.Y + 2 + row * rowHeight, list.Width - 8, rowHeight - 2);
        }

        void HighlightListRow(Rectangle row)
        {
            spriteBatch.Draw(RowHighlight, row, Color.White);
            DrawRect(row, Fade(FrameColour, 0.35f));
        }

        void DrawTextPane(Rectangle pane)
        {
            DrawRect(pane, Fade(Color.Black, 0.4f));
            DrawFrame(pane, Fade(FrameColour, 0.6f));
        }

        static Rectangle Inset(Rectangle r, int by)
        {
            // Rectangle is a struct, so r is a copy. Inflate with a negative amount shrinks it by
            // that amount on every side, so 16 makes it 32 px narrower and 32 px shorter.
            r.Inflate(-by, -by);
            return r;
        }

        // ---- 0 Status: status, log, handbook, sector map ----

        void DrawStatusScreen(int mode)
        {
            if (mode == 0)
            {
                DrawTextPane(FullScreenRect);
                Rectangle area = Inset(FullScreenRect, 16);
                // A non-empty Tag is shown in place of Name.
                string name = string.IsNullOrEmpty(LocalPlayer.Tag) ? LocalPlayer.Name : LocalPlayer.Tag;
                spriteBatch.DrawString(LargeFont, "Commander " + name, new Vector2(area.X, area.Y), HeadingColour);
                // Rating and status are clamped into their description arrays, so values past
                // either end show the first or last entry.
                int rank = (int)MathHelper.Clamp(PlayerRating, 0, RankingDescr.Length - 1);
                int legal = (int)MathHelper.Clamp(PlayerStatus, 0, LegalStatusDescr.Length - 1);
                string[] left = {
                    "Location: " + SystemName(LocalPlayer.CurrentSolarSystem) + (LocalPlayer.Docked ? " (docked)" : ""),
                    "Hyperspace target: " + SystemName(LocalPlayer.TargetSolarSystem),
                    "Rank: " + RankingDescr[rank],
                    "Legal status: " + LegalStatusDescr[legal],
                    "Cash: " + LocalPlayer.Cash.ToString("N2") + " CR",
                    "Fuel: " + LocalPlayer.Fuel.ToString("F1") + " / " + LocalPlayer.FuelCapacity.ToString("F1"),
                    "Cargo: " + LocalPlayer.Hold.Count + " / " + LocalPlayer.HoldCapacity + " t",
                    "Shields: " + LocalPlayer.Shields.ToString("F1"),
                    "Missiles: " + LocalPlayer.MissileStock,
                    "Licences: " + (LocalPlayer.HasStationLicence ? "Docking " : "") + (LocalPlayer.HasHyperSpaceLicence ? "Hyperspace " : "") + (LocalPlayer.HasArmsTradingLicence ? "Arms trading" : "")
                };
                string[] right = {
                    "Kills: " + LocalPlayer.Kills,
                    "Legal kills: " + LocalPlayer.LegalKills,
                    "Murders: " + LocalPlayer.Murders,
                    "Shots fired: " + LocalPlayer.ShotsFired,
                    "Hits: " + LocalPlayer.Hits,
                    "Missions completed: " + LocalPlayer.CompletedMissions,
                    "Cargo collected: " + LocalPlayer.CollectedCargo,
                    "Races entered: " + LocalPlayer.RacesEntered,
                    "Races won: " + LocalPlayer.RacesWon,
                    "Systems visited: " + (LocalPlayer.VisitedSystems != null ? LocalPlayer.VisitedSystems.Count : 0)
                };
                // Both columns start one large line plus 10 px below the heading, and the right
                // column starts at the area's horizontal middle.
                float y = area.Y + LargeFont.LineSpacing + 10;
                for (int i = 0; i < left.Length; i++)
                    spriteBatch.DrawString(MediumFont, left[i], new Vector2(area.X, y + i * MediumFont.LineSpacing), TextColour);
                for (int i = 0; i < right.Length; i++)
                    spriteBatch.DrawString(MediumFont, right[i], new Vector2(area.X + area.Width / 2, y + i * MediumFont.LineSpacing), TextColour);

                Texture2D[] medals = { LocalPlayer.MissionsMedal, LocalPlayer.SystemsMedal, LocalPlayer.CargoMedal, LocalPlayer.KillsMedal, LocalPlayer.RacesMedal };
                float x = area.X;
                foreach (Texture2D medal in medals)
                {
                    // Null medals are skipped, so the others pack together from the left, 72 px
                    // apart (64 plus 8).
                    if (medal == null) continue;
                    spriteBatch.Draw(medal, new Rectangle((int)x, area.Bottom - 64, 64, 64), Color.White);
                    x += 72;
                }
            }
            if (mode == 1)
            {
                int rowHeight = DrawListPane(LogList, 7);
                List<LogEntry> log = LocalPlayer.ShipLog;
                // Seven rows starting at LogWindow, the index of the first visible entry; rows
                // past the end of the log stay blank.
                for (int row = 0; row < 7; row++)
                {
                    int index = LocalPlayer.LogWindow + row;
                    if (index < 0 || index >= log.Count) continue;
                    Rectangle r = ListRow(LogList, rowHeight, row);
                    if (index == LocalPlayer.SelectedLogEntry) HighlightListRow(r);
                    LogEntry entry = log[index];
                    // An icon is drawn only for a Type within LogIcons.
                    if (entry.Type >= 0 && entry.Type < LogIcons.Length)
                        spriteBatch.Draw(LogIcons[entry.Type], new Rectangle(r.X + 2, r.Y + 2, r.Height - 4, r.Height - 4), Color.White);
                    spriteBatch.DrawString(SmallFont, entry.EntryTime.ToString("g"), new Vector2(r.X + r.Height + 4, r.Y + 4), DimTextColour);
                    string text = entry.Descriptor ?? "";
                    // The list cuts long entries to 70 characters plus "..."; the text pane below
                    // wraps the full text.
                    if (text.Length > 70) text = text.Substring(0, 70) + "...";
                    spriteBatch.DrawString(SmallFont, text, new Vector2(r.X + r.Height + 4, r.Y + 4 + SmallFont.LineSpacing), TextColour);
                }
                DrawTextPane(LogText);
                // An out-of-range selection shows the empty-log notice even when the log has
                // entries.
                if (LocalPlayer.SelectedLogEntry >= 0 && LocalPlayer.SelectedLogEntry < log.Count)
                {
                    LogEntry sel = log[LocalPlayer.SelectedLogEntry];
                    Rectangle area = Inset(LogText, 10);
                    spriteBatch.DrawString(MediumFont, sel.EntryTime.ToString("g") + "  " + SystemName(sel.InSystem), new Vector2(area.X, area.Y), HeadingColour);
                    DrawWrapped(SmallFont, sel.Descriptor, new Rectangle(area.X, area.Y + MediumFont.LineSpacing + 4, area.Width, area.Height - MediumFont.LineSpacing - 4), TextColour);
                }
                else
                    spriteBatch.DrawString(MediumFont, "The log is empty.", new Vector2(LogText.X + 10, LogText.Y + 10), DimTextColour);
            }
            if (mode == 2)
            {
                DrawTextPane(FullScreenRect);
                if (CurrentHandbookPage != null)
                {
                    Rectangle area = Inset(FullScreenRect, 8);
                    // One small line is kept free at the bottom for the page caption.
                    area.Height -= SmallFont.LineSpacing;
                    // The page is scaled evenly by the smaller ratio so it fits both ways, then
                    // centred across. A 1000 by 800 page in a 500 by 600 area gets 0.5 and is
                    // drawn at 500 by 400.
                    float scale = Math.Min((float)area.Width / CurrentHandbookPage.Width, (float)area.Height / CurrentHandbookPage.Height);
                    Vector2 size = new Vector2(CurrentHandbookPage.Width, CurrentHandbookPage.Height) * scale;
                    spriteBatch.Draw(CurrentHandbookPage, new Rectangle((int)(area.Center.X - size.X / 2), area.Y, (int)size.X, (int)size.Y), Color.White);
                }
                // Pages are shown counting from 1 and HandbookPages is used as the last index, so
                // page 0 with HandbookPages 9 reads "Handbook page 1 of 10".
                DrawCentredText(SmallFont, "Handbook page " + (LocalPlayer.CurrentHandbookPage + 1) + " of " + (LocalPlayer.HandbookPages + 1) + "   (left stick to turn)",
                                new Vector2(FullScreenRect.Center.X, FullScreenRect.Bottom - SmallFont.LineSpacing), TextColour);
            }
            if (mode == 3)
            {
                // Passing -1 for both mission ends draws only the current system and the target.
                DrawSectorMap(FullScreenRect, -1, -1);
            }
        }

        // ---- 1 Messages: inbox and reply ----

        void DrawMessageScreen(int mode)
        {
            List<PlayerMessage> inbox = LocalPlayer.Inbox;
            int rowHeight = DrawListPane(MsgList, 4);
            for (int row = 0; row < 4; row++)
            {
                int index = LocalPlayer.MessageWindow + row;
                if (index < 0 || index >= inbox.Count) continue;
                Rectangle r = ListRow(MsgList, rowHeight, row);
                PlayerMessage msg = inbox[index];
                if (index == LocalPlayer.SelectedMessage) HighlightListRow(r);
                Color c = msg.Read ? DimTextColour : Color.White;
                // Unread messages get LogIcons[4] as their marker.
                if (!msg.Read) spriteBatch.Draw(LogIcons[4], new Rectangle(r.X + 2, r.Y + 2, r.Height - 4, r.Height - 4), Color.White);
                spriteBatch.DrawString(SmallFont, (msg.Read ? "" : "NEW  ") + "From: " + msg.From + "    " + msg.Recieved.ToString("g"), new Vector2(r.X + r.Height + 4, r.Y + 4), c);
                spriteBatch.DrawString(MediumFont, msg.Title ?? "", new Vector2(r.X + r.Height + 4, r.Y + 4 + SmallFont.LineSpacing), c);
            }
            DrawTextPane(MsgText);
            if (inbox.Count == 0)
            {
                spriteBatch.DrawString(MediumFont, "No messages.", new Vector2(MsgText.X + 10, MsgText.Y + 10), DimTextColour);
                return;
            }
            // The selection is clamped into the inbox, so the preview always shows an existing
            // message.
            int selected = MathHelper.Clamp(LocalPlayer.SelectedMessage, 0, inbox.Count - 1);
            PlayerMessage sel = inbox[selected];
            Rectangle area = Inset(MsgText, 10);

            // The sender's face, put together from the alien character parts picked by name.
            Rectangle face = new Rectangle(area.X, area.Y, 128, 128);
            // The face is picked from the sender's name: the sum of its character codes modulo 30.
            // The same sender always gets the same face; "Abe" sums 65 + 98 + 101 = 264, which
            // gives face 24.
            int who = 0;
            foreach (char ch in sel.From ?? "") who += ch;
            who %= 30;
            // Four layers are drawn in order into the same 128 px square to build the face, with
            // the frame on top.
            for (int layer = 0; layer < 4; layer++)
                spriteBatch.Draw(AlienCharacters[who, layer], face, Color.White);
            spriteBatch.Draw(CharFrame, face, Color.White);
            DrawFrame(face, Fade(FrameColour, 0.6f));

            Rectangle textArea = new Rectangle(face.Right + 12, area.Y, area.Right - face.Right - 12, area.Height);
            spriteBatch.DrawString(MediumFont, sel.Title ?? "", new Vector2(textArea.X, textArea.Y), HeadingColour);
            // Mode 1 is the reply choice, shown instead of the message body.
            if (mode == 1)
            {
                spriteBatch.DrawString(MediumFont, "Reply to " + sel.From + ":", new Vector2(textArea.X, textArea.Y + MediumFont.LineSpacing + 8), Color.White);
                PauseLine(ButtonA, "A  Accept", new Vector2(textArea.X, textArea.Y + 2 * MediumFont.LineSpacing + 24));
                PauseLine(ButtonB, "B  Decline", new Vector2(textArea.X, textArea.Y + 2 * MediumFont.LineSpacing + 64));
                PauseLine(ButtonX, "X  Back to inbox", new Vector2(textArea.X, textArea.Y + 2 * MediumFont.LineSpacing + 104));
                return;
            }
            // The footer offers a reply only when one is allowed and none has been sent, shows
            // "Replied" after a reply, and is otherwise empty.
            string footer = sel.CanReply && !sel.Replied ? "B  Reply" : (sel.Replied ? "Replied" : "");
            // The body area leaves room above for the title and below for the footer.
            DrawWrapped(SmallFont, sel.Body, new Rectangle(textArea.X, textArea.Y + MediumFont.LineSpacing + 4, textArea.Width, textArea.Height - MediumFont.LineSpacing - SmallFont.LineSpacing - 8), TextColour);
            spriteBatch.DrawString(SmallFont, footer, new Vector2(textArea.X, textArea.Bottom - SmallFont.LineSpacing), HeadingColour);
        }

        // ---- 2 Market ----

        void DrawMarketScreen()
        {
            int rowHeight = DrawListPane(MarketList, 7);
            // The column starts are fractions of the list width and are shared by headings and
            // rows. The headings sit one small line above the pane.
            float[] columns = { 0.08f, 0.40f, 0.56f, 0.70f, 0.84f };
            string[] headings = { "Commodity", "Price", "Stock", "Held", "Value" };
            for (int c = 0; c < headings.Length; c++)
                spriteBatch.DrawString(SmallFont, headings[c], new Vector2(MarketList.X + MarketList.Width * columns[c], MarketList.Y - SmallFont.LineSpacing - 2), HeadingColour);
            for (int row = 0; row < 7; row++)
            {
                int index = LocalPlayer.MarketWindow + row;
                if (index < 0 || index >= MarketScreen.Count) continue;
                Rectangle r = ListRow(MarketList, rowHeight, row);
                if (index == LocalPlayer.SelectedMarketRow) HighlightListRow(r);
                MarketScreenRow line = MarketScreen[index];
                // The row index also selects the cargo category for the icon and the legality
                // colour. The null and length checks let rows with no category draw plain.
                if (CargoCatagories != null && index < CargoCatagories.Length && CargoCatagories[index].Icon != null)
                    spriteBatch.Draw(CargoCatagories[index].Icon, new Rectangle(r.X + 2, r.Y + 2, r.Height - 4, r.Height - 4), Color.White);
                // Commodities that are illegal here are drawn orange-red.
                Color c = (CargoCatagories != null && index < CargoCatagories.Length && !CargoCatagories[index].LegalHere) ? Color.OrangeRed : TextColour;
                // The text is centred vertically within the row.
                float y = r.Y + (r.Height - MediumFont.LineSpacing) / 2;
                spriteBatch.DrawString(MediumFont, line.CommodName ?? "", new Vector2(MarketList.X + MarketList.Width * columns[0], y), c);
                spriteBatch.DrawString(MediumFont, line.MarketPrice.ToString("F2"), new Vector2(MarketList.X + MarketList.Width * columns[1], y), c);
                spriteBatch.DrawString(MediumFont, line.InStock.ToString(), new Vector2(MarketList.X + MarketList.Width * columns[2], y), c);
                spriteBatch.DrawString(MediumFont, line.PlayerHas.ToString(), new Vector2(MarketList.X + MarketList.Width * columns[3], y), c);
                spriteBatch.DrawString(MediumFont, line.CargoValue.ToString("F2"), new Vector2(MarketList.X + MarketList.Width * columns[4], y), c);
            }

            DrawTextPane(MarketText);
            Rectangle area = Inset(MarketText, 10);
            string status = "Hold: " + LocalPlayer.Hold.Count + " / " + LocalPlayer.HoldCapacity + " t     Cash: " + LocalPlayer.Cash.ToString("N2") + " CR";
            // Away from the station a reminder is added and the line turns orange.
            if (!LocalPlayer.Docked) status += "     Dock at the station to trade.";
            spriteBatch.DrawString(MediumFont, status, new Vector2(area.X, area.Y), LocalPlayer.Docked ? Color.White : Color.Orange);
            int selected = LocalPlayer.SelectedMarketRow;
            if (CargoCatagories != null && selected >= 0 && selected < CargoCatagories.Length)
            {
                cargoCats cat = CargoCatagories[selected];
                float y = area.Y + MediumFont.LineSpacing + 4;
                spriteBatch.DrawString(MediumFont, cat.Name + (cat.LegalHere ? "" : "  (ILLEGAL here)"), new Vector2(area.X, y), cat.LegalHere ? HeadingColour : Color.OrangeRed);
                y += MediumFont.LineSpacing;
                // Three parts joined by newlines, each wrapped as its own paragraph by
                // DrawWrapped.
                string text = (cat.Description ?? "") + "\nExporters: " + (cat.ExporterInfo ?? "") + "\nImporters: " + (cat.ImporterInfo ?? "");
                DrawWrapped(SmallFont, text, new Rectangle(area.X, (int)y, area.Width, area.Bottom - (int)y), TextColour);
            }
        }

        // ---- 3 Navigation ----

        void DrawNavScreen(int mode)
        {
            // This must be the same rectangle UpdateNavTarget measured against.
            Rectangle map = mode == 2 ? FullScreenRect : MapDisplayRectangle;
            DrawTextPane(map);
            spriteBatch.Draw(NavScreenBackDrop, map, Color.White);
            // Stops after the backdrop when the sector is empty or the current system index is
            // invalid, since NavMapPoint needs a valid index.
            if (Sector.Count == 0 || LocalPlayer.CurrentSolarSystem < 0 || LocalPlayer.CurrentSolarSystem >= Sector.Count) return;

            Vector2 centre = new Vector2(map.Center.X, map.Center.Y);
            float zoom = LocalPlayer.NavMapZoom;
            // Fuel costs a quarter of the distance, so the jump range is four times the fuel.
            float jumpRange = LocalPlayer.Fuel * 4;
            // The jump range is drawn in pixels by multiplying by zoom: fuel 2.5 at zoom 4 gives
            // 10 units, a radius of 40 px.
            DrawCircle(centre, jumpRange * zoom, Color.Yellow, map);
            // Taken from the last UpdateNavTarget instead of being worked out again, so the system
            // described is the one the targeting used.
            SystemStub closest = NavClosest;

            // The target line is drawn only for a valid target other than the current system, and
            // only when the target's point is on the map.
            if (LocalPlayer.TargetSolarSystem != LocalPlayer.CurrentSolarSystem && LocalPlayer.TargetSolarSystem >= 0 && LocalPlayer.TargetSolarSystem < Sector.Count)
            {
                SystemStub t = Sector[LocalPlayer.TargetSolarSystem];
                Vector2 tp = NavMapPoint(t, map);
                if (map.Contains((int)tp.X, (int)tp.Y)) DrawLine(centre, tp, Color.Red, 2);
            }

            foreach (SystemStub s in LocalSector)
            {
                Vector2 p = NavMapPoint(s, map);
                if (!map.Contains((int)p.X, (int)p.Y)) continue;
                // Later assignments win: current system white over target red over visited light
                // blue over grey.
                Color c = s.Visited ? Color.LightBlue : Color.Gray;
                if (s.SectorIndex == LocalPlayer.TargetSolarSystem) c = Color.Red;
                if (s.SectorIndex == LocalPlayer.CurrentSolarSystem) c = Color.White;
                DrawCentred(ChartStarIcon, p, c, 0.5f);
                DrawRect(new Rectangle((int)p.X - 3, (int)p.Y - 3, 6, 6), c);
                // At zoom 4 or more every system is named; otherwise only the system nearest the
                // reticle and the current system are.
                if (zoom >= 4 || s == closest || s.SectorIndex == LocalPlayer.CurrentSolarSystem)
                    spriteBatch.DrawString(SmallFont, s.Name ?? "", p + new Vector2(6, -SmallFont.LineSpacing), c);
            }

            // Reticle.
            Vector2 ret = LocalPlayer.NavMapRetPosition;
            DrawCentred(MapReticle, ret, Color.White, 1.0f);
            DrawLine(ret - new Vector2(12, 0), ret + new Vector2(12, 0), Color.White, 1);
            DrawLine(ret - new Vector2(0, 12), ret + new Vector2(0, 12), Color.White, 1);

            // Full-screen mode has no info pane, and without a nearest system there is nothing to
            // describe.
            if (mode == 2 || closest == null) return;
            DrawTextPane(NavText);
            Rectangle area = Inset(NavText, 10);
            float dist = closest.DistFromCurrentSystem;
            // GovType is clamped into GovTypes, so an out-of-range value shows the first or last
            // name.
            string gov = GovTypes[(int)MathHelper.Clamp(closest.GovType, 0, GovTypes.Length - 1)];
            spriteBatch.DrawString(MediumFont, closest.Name + (closest.Visited ? "  (visited)" : ""), new Vector2(area.X, area.Y), HeadingColour);
            // The in-range test uses the same fuel-times-four rule as UpdateNavTarget, so it
            // agrees with whether the target would be taken.
            spriteBatch.DrawString(SmallFont, "Distance: " + dist.ToString("F1") + (dist <= jumpRange ? "  (in range)" : "  (out of range)") +
                                   "     Tech level: " + closest.TechLevel + "     Government: " + gov,
                                   new Vector2(area.X, area.Y + MediumFont.LineSpacing + 2), TextColour);
            spriteBatch.DrawString(SmallFont, "Planets: " + closest.NumberOfPlanets + "     Shipping: " + closest.ShippingLevel.ToString("F0") + "     Law: " + closest.LawStrength.ToString("F0"),
                                   new Vector2(area.X, area.Y + MediumFont.LineSpacing + 2 + SmallFont.LineSpacing), TextColour);
            spriteBatch.DrawString(SmallFont, "Current target: " + SystemName(LocalPlayer.TargetSolarSystem) + "     Fuel: " + LocalPlayer.Fuel.ToString("F1"),
                                   new Vector2(area.X, area.Y + MediumFont.LineSpacing + 2 + 2 * SmallFont.LineSpacing), Color.White);
        }

        /// <summary>
        /// The whole sector fitted into an area: the current system, the hyperspace target and,
        /// when given, a mission's start and end systems joined by a line.
        /// </summary>
        void DrawSectorMap(Rectangle area, int start, int end)
        {
            DrawTextPane(area);
            spriteBatch.Draw(NavScreenBackDrop, area, Color.White);
            if (Sector.Count == 0) return;
            float minX = Sector.Min(s => s.Position.X), maxX = Sector.Max(s => s.Position.X);
            float minZ = Sector.Min(s => s.Position.Z), maxZ = Sector.Max(s => s.Position.Z);
            Rectangle inner = Inset(area, 24);
            // One scale for both axes keeps the layout's proportions, and flooring each span to 1
            // avoids dividing by zero when all systems share an X or Z. A 200 by 100 unit span in
            // a 600 by 600 area gives min(3, 6) = 3.
            float scale = Math.Min(inner.Width / Math.Max(1, maxX - minX), inner.Height / Math.Max(1, maxZ - minZ));
            // Maps X and Z into the inner area with the minimum corner at its top left; unlike
            // NavMapPoint, it is not centred on the current system.
            Func<SystemStub, Vector2> at = s => new Vector2(inner.X + (s.Position.X - minX) * scale, inner.Y + (s.Position.Z - minZ) * scale);

            // Every system gets a 3 px dot, light blue once visited.
            foreach (SystemStub s in Sector)
                DrawRect(new Rectangle((int)at(s).X - 1, (int)at(s).Y - 1, 3, 3), s.Visited ? Color.LightBlue : Color.Gray);
            // The mission line needs both ends valid; each mark below checks its own index.
            if (start >= 0 && start < Sector.Count && end >= 0 && end < Sector.Count)
                DrawLine(at(Sector[start]), at(Sector[end]), Color.Magenta, 2);
            // Marks are drawn in order, so where systems coincide the current system's white mark
            // covers the target's, which covers the mission ends.
            MapMark(start, at, Color.Magenta, "A: ");
            MapMark(end, at, Color.Magenta, "B: ");
            MapMark(LocalPlayer.TargetSolarSystem, at, Color.Red, "");
            MapMark(LocalPlayer.CurrentSolarSystem, at, Color.White, "");
        }

        void MapMark(int index, Func<SystemStub, Vector2> at, Color c, string prefix)
        {
            // An index outside the sector, such as -1 for "none", draws nothing.
            if (index < 0 || index >= Sector.Count) return;
            Vector2 p = at(Sector[index]);
            DrawRect(new Rectangle((int)p.X - 4, (int)p.Y - 4, 8, 8), c);
            spriteBatch.DrawString(SmallFont, prefix + Sector[index].Name, p + new Vector2(6, -SmallFont.LineSpacing), c);
        }

        // ---- 4 Shipyard ----

        void DrawShipyardScreen(int mode)
        {
            // Mode 1 is the ship status page; other modes show the upgrade list.
            if (mode == 1)
            {
                DrawTextPane(FullScreenRect);
                Rectangle area = Inset(FullScreenRect, 16);
                spriteBatch.DrawString(LargeFont, "Ship status", new Vector2(area.X, area.Y), HeadingColour);
                string[] lines = {
                    "Front laser: " + LocalPlayer.FrontLaser + "     Rear laser: " + LocalPlayer.RearLaser,
                    "Missiles: " + LocalPlayer.MissileStock + " / 4",
                    "Fuel: " + LocalPlayer.Fuel.ToString("F1") + " / " + LocalPlayer.FuelCapacity.ToString("F1"),
                    "Cargo hold: " + LocalPlayer.Hold.Count + " / " + LocalPlayer.HoldCapacity + " t",
                    "Shields: " + LocalPlayer.Shields.ToString("F1"),
                    "Mining droids: " + LocalPlayer.MiningDroidCount,
                    "Short range teleport: " + (LocalPlayer.HasTeleport ? "fitted" : "none"),
                    "Cloaking device: " + (LocalPlayer.HasCloak ? "fitted" : "none"),
                    "Proximity mines: " + (LocalPlayer.HasProxMines ? LocalPlayer.ProxMineCount.ToString() : "none"),
                    "Rail gun: " + (LocalPlayer.HasRailGun ? "fitted" : "none")
                };
                for (int i = 0; i < lines.Length; i++)
                    spriteBatch.DrawString(MediumFont, lines[i], new Vector2(area.X, area.Y + LargeFont.LineSpacing + 10 + i * MediumFont.LineSpacing), TextColour);
                return;
            }
            int rowHeight = DrawListPane(UpgradeList, 7);
            for (int row = 0; row < 7; row++)
            {
                int index = LocalPlayer.ShipyardWindow + row;
                if (index < 0 || index >= CurrentShipYard.Count) continue;
                Rectangle r = ListRow(UpgradeList, rowHeight, row);
                if (index == LocalPlayer.SelectedShipyardRow) HighlightListRow(r);
                shipYardUpgrades item = CurrentShipYard[index];
                // Unavailable items, and their icons, are drawn in grey.
                Color c = item.IsAvailable ? TextColour : Color.DimGray;
                if (item.Icon != null) spriteBatch.Draw(item.Icon, new Rectangle(r.X + 2, r.Y + 2, r.Height - 4, r.Height - 4), c);
                float y = r.Y + (r.Height - MediumFont.LineSpacing) / 2;
                spriteBatch.DrawString(MediumFont, item.Name ?? "", new Vector2(r.X + r.Height + 8, y), c);
                // The price column starts 70 percent of the way across the row.
                spriteBatch.DrawString(MediumFont, item.Price.ToString("N2") + " CR", new Vector2(r.X + r.Width * 0.7f, y), c);
            }
            DrawTextPane(UpgradeText);
            Rectangle pane = Inset(UpgradeText, 10);
            int selected = LocalPlayer.SelectedShipyardRow;
            string status = "Cash: " + LocalPlayer.Cash.ToString("N2") + " CR" + (LocalPlayer.Docked ? "" : "     Dock at the station to buy.");
            spriteBatch.DrawString(MediumFont, status, new Vector2(pane.X, pane.Y), LocalPlayer.Docked ? Color.White : Color.Orange);
            // Details appear only for a selection within the current shipyard list.
            if (selected >= 0 && selected < CurrentShipYard.Count)
            {
                shipYardUpgrades item = CurrentShipYard[selected];
                int y = pane.Y + MediumFont.LineSpacing + 4;
                spriteBatch.DrawString(MediumFont, item.Name + (item.IsAvailable ? "" : "  (not available)"), new Vector2(pane.X, y), HeadingColour);
                y += MediumFont.LineSpacing;
                DrawWrapped(SmallFont, item.Description, new Rectangle(pane.X, y, pane.Width, pane.Bottom - y), TextColour);
            }
        }

        // ---- 5 Jobs and 6 Roster ----

        Texture2D MissionIcon(Mission m)
        {
            // Mission types are counted from 1 here, so type 1 uses MissionIcons[0]; type 0 or any
            // type past the array gets no icon.
            int i = (int)m.Type - 1;
            if (i >= 0 && i < MissionIcons.Length) return MissionIcons[i];
            return null;
        }

        /// <summary>
        /// Used by both the job board (time allowed) and the roster of accepted jobs (time left),
        /// with window as the first visible index.
        /// </summary>
        void DrawMissionList(Rectangle list, List<Mission> missions, int window, int selected, bool showTimeLeft)
        {
            int rowHeight = DrawListPane(list, 7);
            for (int row = 0; row < 7; row++)
            {
                int index = window + row;
                if (index < 0 || index >= missions.Count) continue;
                Rectangle r = ListRow(list, rowHeight, row);
                if (index == selected) HighlightListRow(r);
                Mission m = missions[index];
                Texture2D icon = MissionIcon(m);
                if (icon != null) spriteBatch.Draw(icon, new Rectangle(r.X + 2, r.Y + 2, r.Height - 4, r.Height - 4), Color.White);
                // A mission with no title shows its type name instead.
                spriteBatch.DrawString(MediumFont, m.MissionTitle ?? m.Type.ToString(), new Vector2(r.X + r.Height + 8, r.Y + 2), TextColour);
                string detail = m.Type + "     Reward: " + m.Reward.ToString("N2") + " CR";
                if (showTimeLeft)
                {
                    // The time left is the duration minus the time active, and zero or less reads
                    // OVERDUE. The format prints the TimeSpan's hours, minutes and seconds
                    // components, and any days component is not printed.
                    TimeSpan left = m.MissionDuration - m.TimeMissionActive;
                    detail += left > TimeSpan.Zero ? "     Time left: " + left.ToString(@"hh\:mm\:ss") : "     OVERDUE";
                }
                else
                    detail += "     Time allowed: " + m.MissionDuration.ToString(@"hh\:mm\:ss");
                spriteBatch.DrawString(SmallFont, detail, new Vector2(r.X + r.Height + 8, r.Y + 2 + MediumFont.LineSpacing), DimTextColour);
            }
        }

        void DrawMissionText(Rectangle pane, Mission m)
        {
            DrawTextPane(pane);
            Rectangle area = Inset(pane, 10);
            // The heading names the route from the start system to the end system, with "Unknown"
            // for an invalid index.
            spriteBatch.DrawString(MediumFont, (m.MissionTitle ?? m.Type.ToString()) + "   " + SystemName(m.StartSystem) + " to " + SystemName(m.EndSystem),
                                   new Vector2(area.X, area.Y), HeadingColour);
            DrawWrapped(SmallFont, m.MissionDescription, new Rectangle(area.X, area.Y + MediumFont.LineSpacing + 4, area.Width, area.Height - MediumFont.LineSpacing - 4), TextColour);
        }

        void DrawJobScreen(int mode)
        {
            List<Mission> missions = Game1.AvailableMissions;
            int selected = LocalPlayer.SelectedMission;
            // The empty case returns before the selection is used as an index.
            if (missions.Count == 0)
            {
                DrawTextPane(FullScreenRect);
                spriteBatch.DrawString(MediumFont, "No work is available here at the moment.", new Vector2(FullScreenRect.X + 16, FullScreenRect.Y + 16), DimTextColour);
                return;
            }
            // Clamped so that missions[selected] below is always a valid index once the list has
            // entries.
            selected = MathHelper.Clamp(selected, 0, missions.Count - 1);
            if (mode == 1)
            {
                // In mode 1 the selected job's route is drawn on the sector map in place of the
                // list.
                Rectangle map = new Rectangle(JobList.X, JobList.Y, JobList.Width, JobList.Height);
                DrawSectorMap(map, missions[selected].StartSystem, missions[selected].EndSystem);
            }
            else
                DrawMissionList(JobList, missions, LocalPlayer.MissionWindow, selected, false);
            DrawMissionText(JobText, missions[selected]);
        }

        void DrawRosterScreen(int mode)
        {
            List<Mission> missions = LocalPlayer.EnrolledMissions;
            if (missions.Count == 0)
            {
                DrawTextPane(FullScreenRect);
                spriteBatch.DrawString(MediumFont, "You have not accepted any jobs.", new Vector2(FullScreenRect.X + 16, FullScreenRect.Y + 16), DimTextColour);
                return;
            }
            // Clamped the same way as on the job board, with the same choice between map and list.
            int selected = MathHelper.Clamp(LocalPlayer.SelectedJob, 0, missions.Count - 1);
            if (mode == 1)
                DrawSectorMap(JobList, missions[selected].StartSystem, missions[selected].EndSystem);
            else
                DrawMissionList(JobList, missions, LocalPlayer.JobWindow, selected, true);
            DrawMissionText(JobText, missions[selected]);
        }

        // ---- 7 Game: save slots and options ----

        void DrawGameScreen(int mode)
        {
            if (mode == 1)
            {
                _globalOption[] options = LocalPlayer.GameOptions;
                int rowHeight = DrawListPane(LogList, 8);
                // At most eight option rows, and no more than the array holds; a null entry leaves
                // its row blank.
                for (int row = 0; row < 8 && row < options.Length; row++)
                {
                    if (options[row] == null) continue;
                    Rectangle r = ListRow(LogList, rowHeight, row);
                    if (row == LocalPlayer.SelectedOption) HighlightListRow(r);
                    _globalOption o = options[row];
                    float y = r.Y + (r.Height - MediumFont.LineSpacing) / 2;
                    spriteBatch.DrawString(MediumFont, o.optName ?? "", new Vector2(r.X + 8, y), TextColour);
                    // Shows the setting's name when the index falls within settings, otherwise the
                    // raw number.
                    string setting = (o.settings != null && o.currentSetting >= 0 && o.currentSetting < o.settings.Length) ? o.settings[o.currentSetting] : o.currentSetting.ToString();
                    spriteBatch.DrawString(MediumFont, "< " + setting + " >", new Vector2(r.X + r.Width * 0.6f, y), Color.White);
                }
                DrawTextPane(LogText);
                if (LocalPlayer.SelectedOption >= 0 && LocalPlayer.SelectedOption < options.Length && options[LocalPlayer.SelectedOption] != null)
                    DrawWrapped(SmallFont, options[LocalPlayer.SelectedOption].description, Inset(LogText, 10), TextColour);
                return;
            }
            // Five fixed save slots share the log list's rectangle.
            int slotHeight = DrawListPane(LogList, 5);
            for (int slot = 0; slot < 5; slot++)
            {
                Rectangle r = ListRow(LogList, slotHeight, slot);
                if (slot == LocalPlayer.SelectedSaveSlot) HighlightListRow(r);
                // A missing SaveGames array or slot counts as empty.
                GameSaveSlot save = (Game1.SaveGames != null && slot < Game1.SaveGames.Length) ? Game1.SaveGames[slot] : null;
                spriteBatch.DrawString(MediumFont, "Slot " + (slot + 1), new Vector2(r.X + 8, r.Y + 4), HeadingColour);
                // A slot that is missing, untitled or titled EMPTY shows "Empty" with no details.
                if (save == null || string.IsNullOrEmpty(save.SlotTitle) || save.SlotTitle == "EMPTY")
                {
                    spriteBatch.DrawString(MediumFont, "Empty", new Vector2(r.X + 120, r.Y + 4), DimTextColour);
                    continue;
                }
                spriteBatch.DrawString(MediumFont, save.SlotTitle, new Vector2(r.X + 120, r.Y + 4), TextColour);
                spriteBatch.DrawString(SmallFont, save.SaveTime.ToString("g") + "     " + SystemName(save.InSystem) + "     Cash: " + save.Cash.ToString("N2") + " CR",
                                       new Vector2(r.X + 120, r.Y + 4 + MediumFont.LineSpacing), DimTextColour);
            }
            DrawTextPane(LogText);
            Rectangle area = Inset(LogText, 10);
            // Fixed help lines for the slot actions; they are not drawn from ControlText.
            string[] help = { "A  Load the game in the selected slot", "B  Save the game in the selected slot", "X  Game options" };
            for (int i = 0; i < help.Length; i++)
                spriteBatch.DrawString(MediumFont, help[i], new Vector2(area.X, area.Y + i * MediumFont.LineSpacing), TextColour);
        }

        #endregion
    }
}
