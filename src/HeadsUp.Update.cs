#region File Description
//-----------------------------------------------------------------------------
// Heads Up Display Control View
//
// The console and its many parts
//-----------------------------------------------------------------------------
#endregion
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace SpacePirates
{
    /// <summary>
    /// contains all the info for the HUD processing
    /// </summary>
    public partial class HeadsUp
    {
        /// <summary>
        /// Adds a new pop up to be shown the next update/draw (the first one in the queue)
        /// </summary>
        /// <param name="title">The Title of the popup</param>
        /// <param name="Icon">The PopUp Icon to be animated </param>
        /// <param name="Bar">the PopUp Bar to be animated</param>
        public void AddPopUp(string title, Texture2D Icon, Texture2D Bar)
        {
            // The new popup goes to the back of the PopUps queue, and Update animates only
            // PopUps[0], so it waits until every earlier popup has finished. A phase of -1 marks
            // it as not yet started. Icon must not be null, because Update reads Icon.Width when
            // it sizes the popup's box.
            var NewPopUp = new FlashMessage();
            NewPopUp.AnimCoEff = 0;
            NewPopUp.Birth = DateTime.Now;
            NewPopUp.Icon = Icon;
            NewPopUp.Message = title;
            NewPopUp.phase = -1;
            NewPopUp.PopUpBar = Bar;
            NewPopUp.PopUpPlotBox = new Rectangle();
            PopUps.Add(NewPopUp);
        }
        /// <summary>
        /// The current Sector (area) that the UI is connecting to - updates all list and references
        /// </summary>
        /// <param name="Local">the new local sector</param>

        public void UpdateSector(List<SystemStub> Local)
        {
            // Only the reference is stored, so later changes the caller makes to the same list are
            // visible here.
            LocalSector = Local;
        }
        /// <summary>
        /// The current Player to use for the HeadsUp Screen - usually just the once - but in the browser menu mode is different
        /// </summary>
        /// <param name="player">the new Player State</param>
        /// <param name="CargoInfo">The new Buletin boards (player/ocupied system station)</param>
        public void PlayerUpdate(localPlayer player, cargoCats[] CargoInfo)
        {
            // Update dereferences LocalPlayer on its first line, so this must be called at least
            // once before Update. CargoCatagories is read only while the player is on board, where
            // it builds one market row per entry.
            LocalPlayer = player;
            CargoCatagories = CargoInfo;
        }
        /// <summary>
        /// Every new frame rate take stock of the HUD space and see what we can move around
        /// </summary>
        public void Update()
        {
            // Holding both licences switches the tutorial off (-1). A stage of 0 without a station
            // licence starts the onboard tutorial (1). Holding only the station licence moves a
            // stage below 1 to 100. These checks run every frame, so the stage follows the
            // licences.
            if ((LocalPlayer.HasHyperSpaceLicence) && (LocalPlayer.HasStationLicence)) TutorialStage = -1;
            if ((!LocalPlayer.HasStationLicence) && (TutorialStage == 0))
            {
                TutorialStage = 1;
            }
            if ((!LocalPlayer.HasHyperSpaceLicence) && (LocalPlayer.HasStationLicence) && (TutorialStage < 1))
                TutorialStage = 100;
            // The fixed time compared here marks a slide timer that has never been started; the
            // first slide then gets 1 minute 50 seconds.
            if ((TutorialStage == 1) && (ShowTutorialScreenUntil == new DateTime(2000, 1, 1)))
            {
                ShowTutorialScreenUntil = DateTime.Now + new TimeSpan(0, 1, 50);
            }
            // A dismiss cuts the remaining time to 250 ms and clears the flag. The
            // more-than-250-ms test stops a held or repeated dismiss from pushing the deadline
            // forward on every frame. For example, with 60 s left a dismiss leaves 0.25 s, and on
            // later frames this branch no longer matches.
            if ((TutorialStage == 1) && (ShowTutorialScreenUntil - DateTime.Now > new TimeSpan(0, 0, 0, 0, 250)) && (LocalPlayer.DismissCurrentSlide))
            {
                ShowTutorialScreenUntil = DateTime.Now + new TimeSpan(0, 0, 0, 0, 250);
                LocalPlayer.DismissCurrentSlide = false;
            }
            // When a slide's time runs out, it is marked as seen. Only slide 0 moves on by itself,
            // to slide 1 with a fresh 1:50 timer. Other slides change when the on-board screen
            // changes.
            if ((TutorialStage == 1) && (ShowTutorialScreenUntil < DateTime.Now))
            {
                SkipOnboardTutorialScreen[CurrentTutorialSlide] = true;
                LocalPlayer.DismissCurrentSlide = false;
                if (CurrentTutorialSlide == 0)
                {
                    CurrentTutorialSlide = 1;
                    ShowTutorialScreenUntil = DateTime.Now + new TimeSpan(0, 1, 50);
                }
            }
            // The long-range scanner widens radar range tenfold (50000 to 500000). It also pulls
            // the radar camera offset back by the same factor. Exactly one of the two branches
            // runs each frame.
            PlayerScanner.Update();
            PlayerScanner.PlayerPosition = LocalPlayer.Position;
            if (LocalPlayer.LongRangeScanner)
            {
                Game1.RadarC.DesiredPositionOffset = new Vector3(0, 1000000, 4000000);
                PlayerScanner.RadarRange = 500000;
            }
            if (!LocalPlayer.LongRangeScanner)
            {
                Game1.RadarC.DesiredPositionOffset = new Vector3(0, 100000, 400000);
                PlayerScanner.RadarRange = 50000;
            }

            // The unread count is rebuilt from the inbox every frame, so NewMessages is true only
            // while at least one message is unread.
            Unread = 0;
            foreach (PlayerMessage message in LocalPlayer.Inbox)
            {
                if (!message.Read) Unread++;
            }
            NewMessages = false;
            if (Unread > 0) NewMessages = true;
            // Tutorial slides are offset by one from on-board screen indexes: screen 2 shows slide
            // 3, for one minute.
            if (LocalPlayer.OldOnBoardScreen != LocalPlayer.OnBoardCurrentScreen)
            {
                CurrentTutorialSlide = LocalPlayer.OnBoardCurrentScreen + 1;
                ShowTutorialScreenUntil = DateTime.Now + new TimeSpan(0, 1, 0);
            }
            // Only slides 1 to 8 decide completion; slides 0 and 9 are not checked.
            // SkipOnboardTutorialScreen therefore needs at least 9 entries here, and index 9 can
            // be written when the current slide is 9.
            bool TutorialScreensAllDone = true;
            for (int x = 1; x < 9; x++)
            {
                if (!SkipOnboardTutorialScreen[x]) TutorialScreensAllDone = false;
            }
            // Once slides 1 to 8 are all seen, slide 9 is shown for 45 seconds. The inequality
            // test makes this start only once.
            if ((TutorialScreensAllDone) && (TutorialStage == 1) && (CurrentTutorialSlide != 9))
            {
                AwardDockingLicence = true;
                CurrentTutorialSlide = 9;
                ShowTutorialScreenUntil = DateTime.Now + new TimeSpan(0, 0, 45);
            }
            // After slide 9 expires, the stage returns to 0 and the station licence is granted. On
            // the next frame, a player without a hyperspace licence moves to stage 100, and one
            // with it moves to -1.
            if ((TutorialScreensAllDone) && (TutorialStage == 1) && (CurrentTutorialSlide == 9) && (ShowTutorialScreenUntil < DateTime.Now))
            {
                TutorialStage = 0;
                AwardDockingLicence = true;
                LocalPlayer.HasStationLicence = true;
            }
            // Only the 10 newest HUD lines are kept, by dropping from the front. Each frame lowers
            // every Fade by 0.001, so a line starting at 1.0 reaches 0 after about 1000 updates.
            // Fades below zero are clamped to exactly 0 and counted.
            int NumberOfFadedLines = 0;
            while (HUDLines.Count > 10) HUDLines.RemoveAt(0);
            if (HUDLines.Count > 0)
            {
                foreach (HLine line in HUDLines)
                {
                    line.Fade -= 0.001f;
                    if (line.Fade < 0)
                    {
                        line.Fade = 0;
                        NumberOfFadedLines++;
                    }
                }
                // Each pass removes the first line at 0 and then breaks. Removing inside the for
                // loop shifts later indexes, so the scan restarts after every removal until the
                // counted number is gone.
                while (NumberOfFadedLines > 0)
                {
                    for (int LineNumber = 0; LineNumber < HUDLines.Count; LineNumber++)
                    {
                        if (HUDLines[LineNumber].Fade == 0)
                        {
                            HUDLines.RemoveAt(LineNumber);
                            NumberOfFadedLines--;
                            break;
                        }

                    }
                }
            }
            // Later checks override earlier ones: a lock of type 1 shows red, and a lock of type 2
            // shows blue. An available lock shows yellow, and otherwise the reticle is lime green.
            // An acquired lock of any other type keeps yellow or green.
            ReticleColour = Color.LimeGreen;
            if (LocalPlayer.LockAvailable) ReticleColour = Color.Yellow;
            if ((LocalPlayer.LockAcquired) && (LocalPlayer.LockType == 1)) ReticleColour = Color.Red;
            if ((LocalPlayer.LockAcquired) && (LocalPlayer.LockType == 2)) ReticleColour = Color.Blue;
            // Thrust is speed divided by 280, with no clamp; a speed of 140 gives 0.5. Camera
            // numbers other than 0 and 1 keep last frame's LaserTemp.
            CurrentThrust = (LocalPlayer.Velocity.Length() / 280);
            if (LocalPlayer.CameraNumber == 0) LaserTemp = LocalPlayer.FrontLaserTemp;
            if (LocalPlayer.CameraNumber == 1) LaserTemp = LocalPlayer.RearLaserTemp;

            // The target strings are refreshed only while a lock is held. A target without a lock
            // keeps the previous name and details, and no target clears only the name.
            if (LocalPlayer.Target == null) TargetName = null;
            if ((LocalPlayer.LockAcquired) && (LocalPlayer.Target != null))
            {
                TargetName = "Callsign #" + LocalPlayer.Target.Name;
                Vector3 TargetVector = LocalPlayer.Target.Position - LocalPlayer.Position;
                TargetRange = "Range : ";
                TargetRange = TargetRange + TargetVector.Length().ToString("F1");
                TargetValue = "Bounty: ";
                TargetValue = TargetValue + LocalPlayer.Target.Bounty.ToString("F2");
                TargetCargoStatus = " ";
                bool unlaw = false;
                // Cargo types 11 and 12 count as contraband. The status is reset to a single space
                // each frame, so it clears when the contraband is gone.
                foreach (Crate cargo in LocalPlayer.Target.Hold)
                {
                    if (cargo.CargoType == 11) unlaw = true;
                    if (cargo.CargoType == 12) unlaw = true;
                }
                if (unlaw) TargetCargoStatus = "Carrying contraband!";
                // A ShipBehaviour not listed here leaves last frame's description in place.
                if (LocalPlayer.Target.ShipBehaviour == ShipMode.FreeRange) TargetDescription = "On Cargo Run";
                if (LocalPlayer.Target.ShipBehaviour == ShipMode.ToStation) TargetDescription = "Headed for Station";
                if (LocalPlayer.Target.ShipBehaviour == ShipMode.AttackOtherAI) TargetDescription = "Following a ship";
                if (LocalPlayer.Target.ShipBehaviour == ShipMode.AttackPlayer) TargetDescription = "Following you";
                if (LocalPlayer.Target.ShipBehaviour == ShipMode.GrabCrate) TargetDescription = "Chasing cargo";
                if (LocalPlayer.Target.ShipBehaviour == ShipMode.ToHyperspace) TargetDescription = "Going to HyperSpace";
                if (LocalPlayer.Target.ShipBehaviour == ShipMode.Trading) TargetDescription = "Trading";
                if (LocalPlayer.Target.ShipBehaviour == ShipMode.EscortShip) TargetDescription = "Escort";
            }
            // When lock state changes, the step's sign flips and the level is nudged by a tenth of
            // a step. The nudge moves it off exactly 0 or 1, so the block below starts running.
            if (LocalPlayer.LockAcquired != lastTargetDisplayMode)
            {
                TargetDisplayFadeStep = -TargetDisplayFadeStep;
                TargetDisplayFadeLevel = TargetDisplayFadeLevel + TargetDisplayFadeStep / 10;
            }
            // While the level is strictly between 0 and 1, it moves one step per frame. It is then
            // clamped to exactly 0 or 1, and that stops the fade until the next lock change.
            if (TargetDisplayFadeLevel != 0f && TargetDisplayFadeLevel != 1.0f)
            {
                TargetDisplayFadeLevel += TargetDisplayFadeStep;
                InfoFadeColour = new Color(1, 0.2f, 0.2f, TargetDisplayFadeLevel);
                if (TargetDisplayFadeLevel > 1.0f) TargetDisplayFadeLevel = 1.0f;
                if (TargetDisplayFadeLevel < 0) TargetDisplayFadeLevel = 0;
            }
            // The lock state is stored only after the comparison, so each change is seen on
            // exactly one frame.
            lastTargetDisplayMode = LocalPlayer.LockAcquired;
            // With a lock acquired, the fade ramps from 0 toward 1 twice a second (milliseconds
            // mod 500, over 500). With a lock available but not acquired, it ramps once a second.
            // With neither, it is hidden, but LockButton keeps its last texture.
            if (LocalPlayer.LockAcquired)
            {
                LockButton = ButtonB;
                LockButtonFade = (float)(DateTime.Now.Millisecond % 500) / 500;
            }
            if ((LocalPlayer.LockAvailable) && (!LocalPlayer.LockAcquired))
            {
                LockButton = ButtonX;
                LockButtonFade = (float)(DateTime.Now.Millisecond) / 1000;
            }
            if (!(LocalPlayer.LockAvailable) && (!LocalPlayer.LockAcquired))
            {
                LockButtonFade = 0.0f;
            }

            // A handbook texture is loaded only when the page index changes. Indexes 0 to 16 map
            // to Handbook-01 to Handbook-17, and any other index keeps the previous page. LastHBP
            // is updated afterwards so the load is not repeated.
            CurrHBP = LocalPlayer.CurrentHandbookPage;
            if (CurrHBP != LastHBP)
            {
                if (CurrHBP == 0) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-01");
                if (CurrHBP == 1) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-02");
                if (CurrHBP == 2) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-03");
                if (CurrHBP == 3) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-04");
                if (CurrHBP == 4) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-05");
                if (CurrHBP == 5) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-06");
                if (CurrHBP == 6) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-07");
                if (CurrHBP == 7) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-08");
                if (CurrHBP == 8) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-09");
                if (CurrHBP == 9) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-10");
                if (CurrHBP == 10) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-11");
                if (CurrHBP == 11) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-12");
                if (CurrHBP == 12) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-13");
                if (CurrHBP == 13) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-14");
                if (CurrHBP == 14) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-15");
                if (CurrHBP == 15) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-16");
                if (CurrHBP == 16) CurrentHandbookPage = Content.Load<Texture2D>("Handbook\\Handbook-17");
            }
            LastHBP = CurrHBP;
            // Green follows shields over ten: 5 shields gives 0.5 green. Blue is fixed at 0.25.
            ShieldPlotColour = new Color((10 - LocalPlayer.Shields) / 10, LocalPlayer.Shields / 10f, (float)0.25);
            // The panel follows PanelIcon only while ShieldStatus is 0; otherwise the previous
            // selection stays.
            OldPanelMode = NewPanelMode;
            if (LocalPlayer.ShieldStatus == 0) NewPanelMode = LocalPlayer.PanelIcon;
            // The selected panel's alpha rises by 0.1 per frame and the other three fall by 0.1,
            // so a full cross-fade takes 10 frames. A mode outside 0 to 3 fades all four out.
            for (int i = 0; i < 4; i++)
            {
                if (i == NewPanelMode)
                {
                    PanelSelectAlpha[i] += 0.1f;
                    if (PanelSelectAlpha[i] > 1)
                    {
                        PanelSelectAlpha[i] = 1;
                    }
                }
                else
                {
                    PanelSelectAlpha[i] -= 0.1f;
                    if (PanelSelectAlpha[i] < 0)
                    {
                        PanelSelectAlpha[i] = 0;
                    }
                }
            }
            // This is written back onto the player. Hyperspace is offered only with a licence and
            // a target system different from the current one.
            LocalPlayer.HyperSpaceAvailable = false;
            if ((LocalPlayer.HasHyperSpaceLicence) && (LocalPlayer.CurrentSolarSystem != LocalPlayer.TargetSolarSystem))
                LocalPlayer.HyperSpaceAvailable = true;
            // Rating and status default to 1 and are replaced only while on board. Status is
            // LegalStatus plus 4, clamped to 0..10: -6 gives 0, and 3 gives 7.
            PlayerRating = 1;
            PlayerStatus = 1;
            // The power-up list is rebuilt every frame. ActivePowerUp keeps its old value when
            // none are available.
            PowerUps.Clear();
            if (LocalPlayer.PowerUpsAvailable)
            {
                foreach (powerUp ups in LocalPlayer.PowerUps)
                {
                    PowerUps.Add(ups.Type);
                }
                ActivePowerUp = LocalPlayer.ActivePowerUp;
            }

            if (LocalPlayer.OnBoardInUse)
            {
                PlayerStatus = MathHelper.Clamp(LocalPlayer.LegalStatus + 4, 0, 10);
                PlayerRating = MathHelper.Clamp(LocalPlayer.Ranking, 0, 10);
                // The market table is rebuilt every frame from CargoCatagories. A category's index
                // is compared with each crate's CargoType, so the category order must match the
                // cargo type numbering. With 3 crates of category 2 priced 20, PlayerHas is 3 and
                // CargoValue is 60.
                MarketScreen.Clear();
                MarketScreenRow NewCargoRow;
                for (int Catagory = 0; Catagory < CargoCatagories.Length; Catagory++)
                {
                    NewCargoRow = new MarketScreenRow();
                    NewCargoRow.CommodName = CargoCatagories[Catagory].Name;
                    foreach (Crate Cargo in LocalPlayer.Hold)
                    {
                        if (Cargo.CargoType == Catagory) NewCargoRow.PlayerHas++;
                    }
                    NewCargoRow.MarketPrice = CargoCatagories[Catagory].Price;
                    NewCargoRow.InStock = CargoCatagories[Catagory].Stock;
                    NewCargoRow.CargoValue = NewCargoRow.PlayerHas * NewCargoRow.MarketPrice;
                    MarketScreen.Add(NewCargoRow);
                }

            }
            // The chosen target keeps the last system that differed from the current one. It is
            // not cleared on arrival.
            if (LocalPlayer.TargetSolarSystem != LocalPlayer.CurrentSolarSystem) ChosenTargetSolarSystem = LocalPlayer.TargetSolarSystem;
            // The phases are plain if statements, so a popup can pass through several in one
            // frame. Phase -1 becomes 1, and its zero-scale box is replaced at once by the phase 1
            // box. A phase 3 popup that reaches 4 is removed in the same update.
            if (PopUps.Count > 0)
            {
                if (PopUps[0].phase == -1)
                {
                    PopUps[0].phase = 1;
                    PopUps[0].PopUpPlotBox = new Rectangle((int)(ScreenCenter.X - (MediumFont.MeasureString(PopUps[0].Message).X / 2 + PopUps[0].Icon.Width / 2) * PopUps[0].AnimCoEff),
                                                           (int)(ScreenCenter.Y - (MediumFont.MeasureString(PopUps[0].Message).Y / 2) * PopUps[0].AnimCoEff),
                                                           (int)(16 + (MediumFont.MeasureString(PopUps[0].Message).X + PopUps[0].Icon.Width + 32) * PopUps[0].AnimCoEff),
                                                           (int)((MediumFont.MeasureString(PopUps[0].Message).Y + 15) * PopUps[0].AnimCoEff));
                }
                // Phase 1 grows the box about the screen centre by 0.05 per frame, taking about 20
                // frames. With text width 200, icon width 32 and a coefficient of 0.5: X is centre
                // minus (100+16+22)*0.5 = centre minus 69, and the width is 16 + 280*0.5 = 156.
                if (PopUps[0].phase == 1)
                {
                    PopUps[0].AnimCoEff = PopUps[0].AnimCoEff + 0.05f;
                    if (PopUps[0].AnimCoEff > 1.0f)
                    {
                        PopUps[0].phase = 2;
                        PopUps[0].AnimCoEff = 0;
                    }
                    PopUps[0].PopUpPlotBox = new Rectangle((int)(ScreenCenter.X - (MediumFont.MeasureString(PopUps[0].Message).X / 2 + PopUps[0].Icon.Width / 2 + 22) * PopUps[0].AnimCoEff),
                                               (int)(ScreenCenter.Y - (MediumFont.MeasureString(PopUps[0].Message).Y / 2) * PopUps[0].AnimCoEff),
                                               (int)(16 + (MediumFont.MeasureString(PopUps[0].Message).X + PopUps[0].Icon.Width + 48) * PopUps[0].AnimCoEff),
                                               (int)((MediumFont.MeasureString(PopUps[0].Message).Y + 15) * PopUps[0].AnimCoEff));
                }
                // Phase 2 holds the box at full size while the coefficient creeps up by 0.005,
                // about 200 frames. The box here does not depend on the coefficient.
                if (PopUps[0].phase == 2)
                {
                    PopUps[0].AnimCoEff += 0.005f;
                    if (PopUps[0].AnimCoEff > 1.0f)
                    {
                        PopUps[0].phase = 3;
                        PopUps[0].AnimCoEff = 0;
                    }
                    PopUps[0].PopUpPlotBox = new Rectangle((int)(ScreenCenter.X - (MediumFont.MeasureString(PopUps[0].Message).X / 2 + PopUps[0].Icon.Width / 2 + 22)),
                                               (int)(ScreenCenter.Y - (MediumFont.MeasureString(PopUps[0].Message).Y / 2 + 3)),
                                               (int)(16 + (MediumFont.MeasureString(PopUps[0].Message).X + PopUps[0].Icon.Width + 48)),
                                               (int)(MediumFont.MeasureString(PopUps[0].Message).Y + 15));
                }
                // Phase 3 shrinks the box by scaling it with one minus the coefficient, over about
                // 20 frames. It then sets phase 4, which removes the popup so the next in the
                // queue starts on the following update.
                if (PopUps[0].phase == 3)
                {
                    PopUps[0].AnimCoEff = PopUps[0].AnimCoEff + 0.05f;
                    if (PopUps[0].AnimCoEff > 1.0f)
                    {
                        PopUps[0].phase = 4;
                        PopUps[0].AnimCoEff = 0;
                    }
                    PopUps[0].PopUpPlotBox = new Rectangle((int)(ScreenCenter.X - (MediumFont.MeasureString(PopUps[0].Message).X / 2 + PopUps[0].Icon.Width / 2 + 22) * (1 - PopUps[0].AnimCoEff)),
                                               (int)(ScreenCenter.Y - (MediumFont.MeasureString(PopUps[0].Message).Y / 2) * (1 - PopUps[0].AnimCoEff)),
                                               (int)((MediumFont.MeasureString(PopUps[0].Message).X + PopUps[0].Icon.Width + 48) * (1 - PopUps[0].AnimCoEff)),
                                               (int)((MediumFont.MeasureString(PopUps[0].Message).Y + 15) * (1 - PopUps[0].AnimCoEff)));
                }
                if (PopUps[0].phase == 4)
                {
                    PopUps.RemoveAt(0);
                }
            }
            // The nav target is updated last, after the player, lock and solar system state above
            // has been refreshed.
            UpdateNavTarget();
        }

        /// <summary>
        /// The player argument gives the fuel, missile and equipment state, but the cash checked
        /// for fuel and missiles is the HUD's LocalPlayer's. If player is null, nothing changes.
        /// </summary>
        public void UpdateShipyard(shipYardUpgrades[] DefaultMarket, int SystemTechLevel, localPlayer player)
        {
            //Shipyard
            // Using the default market with tech level, filter down to what you can buy

            if (player != null)
            {
                CurrentShipYard.Clear();
                // ToList copies the array's references, not the upgrade objects. The Price and
                // IsAvailable writes below therefore change the same objects held in
                // DefaultMarket.
                CurrentShipYard = DefaultMarket.ToList();
                // player.UpgradeAvailable is indexed in step with the market, so it needs at least
                // as many entries as DefaultMarket. The chained assignments set both flags to the
                // same value.
                for (int ThisOne = 0; ThisOne < CurrentShipYard.Count; ThisOne++)
                {
                    // An item whose minimum tech level is above the system's level is not
                    // offered. Neither is an item the player cannot afford.
                    if ((CurrentShipYard[ThisOne].MinimumTechLevel > SystemTechLevel) || (player.Cash < CurrentShipYard[ThisOne].Price))
                    {
                        CurrentShipYard[ThisOne].IsAvailable = player.UpgradeAvailable[ThisOne] = false;
                    }
                    else
                    {
                        CurrentShipYard[ThisOne].IsAvailable = player.UpgradeAvailable[ThisOne] = true;
                    }
                }
                // adjust fuel price for cost per litre
                CurrentShipYard[0].Price = 50 * (player.FuelCapacity - player.Fuel);
                // The fuel price is 50 per missing unit: capacity 10 with 7.5 fuel costs 125. This
                // overrides the loop's result for item 0. Fuel is offered when no LocalPlayer is
                // set; otherwise the tank must be short and the cash must cover the price.
                if ((LocalPlayer == null) || ((CurrentShipYard[0].Price != 0) && (player.Fuel != player.FuelCapacity) && (LocalPlayer.Cash >= CurrentShipYard[0].Price)))
                {
                    player.UpgradeAvailable[0] = true;
                    CurrentShipYard[0].IsAvailable = true;
                }
                else
                {
                    player.UpgradeAvailable[0] = false;
                    CurrentShipYard[0].IsAvailable = false;
                }
                // Missiles are offered while fewer than 4 are stocked and the cash covers the
                // price. Unlike fuel, a missing LocalPlayer withholds them.
                if ((player.MissileStock < 4) && (LocalPlayer != null) && (LocalPlayer.Cash >= CurrentShipYard[1].Price))
                {
                    player.UpgradeAvailable[1] = true;
                    CurrentShipYard[1].IsAvailable = true;
                }
                else
                {
                    player.UpgradeAvailable[1] = false;
                    CurrentShipYard[1].IsAvailable = false;
                }

                //player can only upgrade one step at a time
                int FrontDefensiveLaser = 6;
                int RearDefensiveLaser = 7;
                int FrontCombatLaser = 8;
                int RearCombatLaser = 9;
                int MilitaryLaser = 10;
                int HoldUpgradeOnce = 4;
                int FuelTankExtension = 5;
                int ProximityMines = 11;
                int MiningDroids = 12;
                int ShortRangeTeleport = 13;
                int CloakingDevice = 14;

                // Each laser tier is hidden only when the fitted level equals the one checked
                // here: front level 1 hides the defensive laser, 3 the combat laser and 5 the
                // military laser. Other levels keep the tech and cash result from the loop, and
                // rear lasers are checked only at levels 1 and 3.
                if (player.FrontLaser == 1)
                {
                    player.UpgradeAvailable[FrontDefensiveLaser] = false;
                    CurrentShipYard[FrontDefensiveLaser].IsAvailable = false;
                }
                if (player.RearLaser == 1)
                {
                    player.UpgradeAvailable[RearDefensiveLaser] = false;
                    CurrentShipYard[RearDefensiveLaser].IsAvailable = false;
                }
                if (player.FrontLaser == 3)
                {
                    player.UpgradeAvailable[FrontCombatLaser] = false;
                    CurrentShipYard[FrontCombatLaser].IsAvailable = false;
                }
                if (player.RearLaser == 3)
                {
                    player.UpgradeAvailable[RearCombatLaser] = false;
                    CurrentShipYard[RearCombatLaser].IsAvailable = false;
                }
                if (player.FrontLaser == 5)
                {
                    player.UpgradeAvailable[MilitaryLaser] = false;
                    CurrentShipYard[MilitaryLaser].IsAvailable = false;
                }
                // The hold and fuel tank upgrades are one-offs here: a hold above 50 or a fuel
                // capacity above 10 hides them.
                if (player.HoldCapacity > 50)
                {
                    player.UpgradeAvailable[HoldUpgradeOnce] = false;
                    CurrentShipYard[HoldUpgradeOnce].IsAvailable = false;
                }
                if (player.FuelCapacity > 10f)
                {
                    player.UpgradeAvailable[FuelTankExtension] = false;
                    CurrentShipYard[FuelTankExtension].IsAvailable = false;
                }
                // Mining droids, the teleport and the cloak are hidden once owned. Proximity mines
                // are also hidden while any remain in stock.
                if (player.MiningDroidCount > 0)
                {
                    player.UpgradeAvailable[MiningDroids] = false;
                    CurrentShipYard[MiningDroids].IsAvailable = false;
                }
                if (player.HasTeleport)
                {
                    player.UpgradeAvailable[ShortRangeTeleport] = false;
                    CurrentShipYard[ShortRangeTeleport].IsAvailable = false;
                }
                if (player.HasCloak)
                {
                    player.UpgradeAvailable[CloakingDevice] = false;
                    CurrentShipYard[CloakingDevice].IsAvailable = false;
                }
                if ((player.HasProxMines) || (player.ProxMineCount > 0))
                {
                    player.UpgradeAvailable[ProximityMines] = false;
                    CurrentShipYard[ProximityMines].IsAvailable = false;
                }
            }
        }
    }
}
