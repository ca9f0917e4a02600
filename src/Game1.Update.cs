/*
 * Advances the whole game by one frame, moving through phases kept in Game1 fields. First comes a
 * splash typed out from SplashSource while worker threads build the galaxy, then the main menu and
 * handbook, then generation of the current solar system, and then flight, docking, trading,
 * missions, races and the flight tutorial. Phases hand over only through flags such as
 * DoneSplashScreen, MainMenu.Running and Closed, CreatingSolarSystem, GeneratingGame and the
 * thread started and completed pairs, so the order in which they are set matters. Station and
 * onboard screens ask for actions through LocalPlayer.ComputerFeedback codes, and each handler
 * clears its code once it acts. Edges such as the menu closing, docking, leaving trial mode or
 * entering a race area are found by comparing a value with the copy kept from the previous frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Microsoft.Xna.Framework.Storage;

namespace SpacePirates
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Runs once per frame. Several branches return early: menu choice, death, hyperspace jump,
        /// game load, teleport-mode timeout and tutorial abort. Those frames skip every later step,
        /// including base.Update, so game components are not updated on them.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {

            // Trial state is compared with last frame's value, so only the switch from trial to
            // full mode reacts. That switch, during a running game, sends the player back to the
            // menu.
            lastTrialState = currentTrialState;
            // The Guide is read once here for the edge test. Later trial checks in this frame read
            // Guide.IsTrialMode directly, so they see the same value unless it changes during the
            // frame.
            currentTrialState = Guide.IsTrialMode;
            // MainGameRunning is set true only when a generated system hands over to play. An
            // unlock seen while the menu is open or a system is being built therefore changes
            // nothing here, and the player stays where they are.
            if (lastTrialState != currentTrialState && currentTrialState == false && MainGameRunning == true)
            {
                // The music switches to the menu track before BackToMenu runs. The frame is not
                // ended here, so the menu code below already works on the state BackToMenu leaves.
                MediaControl.ChangeMode(SongMode.MainMenu);
                BackToMenu(gameTime);
            }

            // Called before any phase test or early return, so the sound engine keeps updating on
            // splash, menu, handbook, death and jump frames alike.
            SoundEngine.Update();
            // Captured before MainMenu.Update, so a change in Closed during this frame can be seen
            // as an edge further down.
            OldMenuClosed = MainMenu.Closed;
            
            // Starts the background game-generation and HUD-setup threads exactly once.
            // GameGenThreadStarted prevents a second start, and nothing starts while the Guide
            // overlay is up. The splash below waits for GameGenThreadCompleted before it lets the
            // menu appear.
            if (GeneratingGame && (!Guide.IsVisible) && (!GameGenThreadStarted))
            {
                // The game-start music begins with the worker threads, so it plays over the splash
                // while the galaxy is being built.
                MediaControl.ChangeMode(SongMode.GameStart);
                // The worker runs ThreadedGameGenerationAsync alongside the splash. Update never
                // waits on or joins the thread. It only reads GameGenThreadStarted and
                // GameGenThreadCompleted at the '^' gate, so the splash keeps animating while
                // generation runs.
                GameGenThread = new ThreadStart(ThreadedGameGenerationAsync);
                GameGenWorker = new Thread(GameGenThread);
                GameGenWorker.Start();
                GameGenThreadStarted = true;

                // The HUD setup runs on a second thread at the same time. The splash gate below
                // tests only the game-generation flags, so the menu can appear while this thread
                // is still at work.
                PlayerHUDThread = new ThreadStart(PlayerHUDInit);
                PlayerHUDWorker = new Thread(PlayerHUDThread);
                PlayerHUDWorker.Start();
                PlayerHUDThreadStarted = true;
                PlayerHUDThreadCompleted = false;
            }
          
            #region splashstuff
            // Each tick reads at most one character of SplashSource, except for a '#' run, which
            // copies a whole line. Ticks stop for good once the '^' gate sets DoneSplashScreen.
            if (!DoneSplashScreen)
            {
                
                // Millisecond / 250 gives 0 to 3 within each second: 0 to 249 gives 0, and 500 to
                // 749 gives 2. Stepping only when the value newly becomes 0 or 2 advances the
                // splash twice a second, whatever the frame rate.
                TimerStep = DateTime.Now.Millisecond / 250;

                if (TimerStep == 0 || TimerStep == 2)
                {
                    // PrevTimerStep alternates between 0 and 2. A frame that lands in the same
                    // quarter-second window as the last step sees no change and waits, so the next
                    // step comes about half a second later.
                    if (PrevTimerStep != TimerStep)
                    {
                        PrevTimerStep = TimerStep;
                        SplashStep += 1;
                        // SplashStep is increased before it is read, so character 0 of
                        // SplashSource is never shown. The markers '.', '^', '#' and '£' steer the
                        // sequence and are never printed. Every other character is appended one
                        // per tick.
                        string NextChar = SplashSource.Substring(SplashStep, 1);
                        if (NextChar != "." && NextChar != "^" && NextChar != "#" && NextChar != "£")
                        {
                            SplashText += NextChar;
                        }

                        // '£' starts the splash graphic. It also sets a five-second minimum before
                        // the closing '^' may end the splash.
                        if (NextChar == "£")
                        {
                            // The '^' gate requires ShowingSplashGFX, so a '£' must appear before
                            // the '^' in SplashSource. Without one, the gate keeps stepping back
                            // and the splash never finishes.
                            ShowingSplashGFX = true;
                            // The five seconds count from the moment '£' is read, not from the
                            // start of the splash. Text that follows the '£' is still typed out
                            // during those seconds, until the '^' is reached.
                            SplashDelay = DateTime.Now + new TimeSpan(0, 0, 5);
                        }

                        // '#' starts a new line and copies everything up to the next '.' in one
                        // step, instead of one character per tick. A '.' must follow every '#'.
                        // Otherwise IndexOf returns -1 and Substring is given a negative length.
                        if (NextChar == "#")
                        {
                            //read until '.' character, add it to SplashText.
                            SplashText += "\n";
                            int nextstop = SplashSource.IndexOf(".", SplashStep);
                            // Example: '#' at index 10 with the next '.' at 14 gives numchars 4.
                            // That copies the three characters at 11 to 13 and leaves SplashStep
                            // on the '.', which the next tick steps over.
                            int numchars = nextstop - SplashStep;
                            SplashText += SplashSource.Substring(SplashStep + 1, numchars - 1);
                            SplashStep += numchars;

                        }

                        if (NextChar == "^")
                        {
                            // '^' is a gate. The splash ends only when the graphic has been shown
                            // and finished, its five seconds have passed, and the generation
                            // thread has completed. Until then SplashStep is stepped back, so the
                            // same '^' is read again on the next tick and the text holds still.
                            if (ShowingSplashGFX == true && SplashGFXDone == true && SplashDelay < DateTime.Now && GameGenThreadStarted == true && GameGenThreadCompleted == true)
                            {
                                // Nothing in this method sets DoneSplashScreen back to false, so
                                // the splash runs once per launch. Every later frame skips
                                // straight to the menu and game phases.
                                DoneSplashScreen = true;
                                // The system-generation block requires GeneratingGame to be false,
                                // and so does the generation start at the top of Update. Clearing
                                // it here stops the game threads from being started a second time
                                // and lets the later phases proceed.
                                GeneratingGame = false;
                            }
                            else
                            {
                                //wait for splashgfx to display, stop increasing splashstep
                                SplashStep -= 1;
                            }
                        }
                    }
                }


            }

            #endregion

            #region menu
            // Nothing below runs until the splash has finished.
            if (DoneSplashScreen)
            {

                #region newmenu

                // Menu phase. MainGameRunning is held false on every frame the menu is open.
                if (MainMenu.Running == true)
                {
                    // Closed false means the menu is on screen. The save device and the slot list
                    // are prepared inside this test, so storage is ready by the time the player
                    // picks Continue.
                    if (MainMenu.Closed == false)
                    {
                        // The save device is created once, only for a player the menu has found,
                        // and only outside trial mode. It is added to Components so it is updated
                        // with the game, and the player is prompted to choose storage.
                        if (playerDevice == null & (MainMenu.PlayerFound && Guide.IsTrialMode == false))
                        {
                            PlayerSaveDevice psd = new PlayerSaveDevice("SpacePirates", MainMenu.ActivePlayer);
                            this.Components.Add(psd = new PlayerSaveDevice("SpacePirates", MainMenu.ActivePlayer));
                            // Both handlers answer Force. Cancelling the storage selector or
                            // losing the device therefore has the save device ask the player to
                            // choose storage again, rather than carrying on without any.
                            psd.DeviceSelectorCanceled += new EventHandler<SaveDeviceEventArgs>
                                (delegate(object s, SaveDeviceEventArgs e)
                            {
                                e.Response = SaveDeviceEventResponse.Force;
                            });
                            psd.DeviceDisconnected += new EventHandler<SaveDeviceEventArgs>
                                (delegate(object s, SaveDeviceEventArgs e)
                            {
                                e.Response = SaveDeviceEventResponse.Force;
                            });

                            // The storage choice completes later, not within this call. That is
                            // why the slot-loading block below tests HasValidStorageDevice again
                            // on each frame before it touches any file.
                            psd.PromptForDevice();
                            // Once playerDevice is set, the null test above fails on every later
                            // frame. The device is therefore created and prompted for only once
                            // while this reference stays set.
                            playerDevice = psd;
                        }

                        // Runs while SaveGames[0] is still null. The loop below fills all five
                        // slots, so this block does not run again unless slot 0 is cleared.
                        // Options are applied as soon as they load: setting 2 drives music volume
                        // and setting 1 effects volume, each divided by 10, so a setting of 7
                        // gives 0.7.
                        if (playerDevice != null && playerDevice.HasValidStorageDevice && MainMenu.PlayerFound && SaveGames[0] == null)
                        {

                            // With no save index on the device, as on a first run, nothing is
                            // read. Every slot then becomes an "EMPTY" placeholder in the loop
                            // below, and the Continue tile stays as the menu set it.
                            if (playerDevice.HasValidStorageDevice && playerDevice.FileExists("NewSaveGames"))
                            {
                                // LoadSaveGames and LoadGameOptions are the callbacks that read
                                // each file. The next lines use gameOptions straight away to set
                                // the volumes, so both loads must finish before those lines run.
                                playerDevice.Load("NewSaveGames", LoadSaveGames);
                                playerDevice.Load("NewGameOptions", LoadGameOptions);
                                // LocalPlayer.GameOptions is given the same collection as
                                // gameOptions, not a copy. A setting changed through one reference
                                // is therefore seen through the other.
                                LocalPlayer.GameOptions = gameOptions;
                                MediaPlayer.Volume = gameOptions[2].currentSetting / 10.0f;
                                WeaponsFX.SetVolume(gameOptions[1].currentSetting / 10.0f);
                            }
                            // Null slots and slots with no title become "EMPTY" placeholders.
                            // Every slot is then non-null, so the newest-save search can read
                            // SaveTime without null checks. Five slots are assumed throughout.
                            for (int i = 0; i < 5; i++)
                            {
                                if (SaveGames[i] == null || SaveGames[i].SlotTitle == "")
                                {
                                    SaveGames[i] = new GameSaveSlot();
                                    SaveGames[i].SlotTitle = "EMPTY";
                                }
                            }

                            // A slot whose SaveTime is not later than this cut-off never counts as
                            // a save. If no slot passes, mostrecentindex stays -1.
                            DateTime mostrecent = new DateTime(2000, 1, 1);
                            int mostrecentindex = -1;
                            for (int i = 0; i < 5; i++)
                            {
                                // The comparison is strictly greater, so of two slots with exactly
                                // the same SaveTime the lower index wins. A placeholder slot keeps
                                // the default SaveTime of a new GameSaveSlot and cannot pass the
                                // cut-off.
                                if (SaveGames[i].SaveTime > mostrecent)
                                {
                                    mostrecent = SaveGames[i].SaveTime;
                                    mostrecentindex = i;
                                }
                            }

                            // The menu tile at index 1 loads the newest save (CurrentItem 1
                            // below). It is enabled only when at least one real save exists.
                            if (mostrecentindex > -1)
                            {
                                // The tile is only switched on here, never off. When no real save
                                // is found, it keeps whatever state MainMenu gave it.
                                MainMenu.Tiles[1].Enabled = true;
                            }
                            
                        }
                        



                        // Menu input is processed only while the menu is open.
                        MainMenu.Update(gameTime.ElapsedGameTime);

                        MainGameRunning = false;
                    }

                    // The menu closed during this frame. CurrentItem picks the action: 3 exits, 2
                    // opens the handbook, 1 continues from the newest save, and 0 starts a new
                    // game.
                    if (OldMenuClosed != MainMenu.Closed)
                    {

                        // Exit only asks the game loop to stop. The rest of this frame still runs,
                        // including the CurrentItem tests below, although none of them match item
                        // 3.
                        if (MainMenu.CurrentItem == 3)
                        {
                            this.Exit();
                        }
                        // Opening the handbook stops the menu but leaves it Closed. That is
                        // exactly the state the handbook and gameplay phase waits for, and it sees
                        // it on the next frame, once OldMenuClosed has caught up.
                        if (MainMenu.CurrentItem == 2)
                        {
                            
                            ShowingHandBook = true;
                            MainMenu.Running = false;
                            // MenuUser records which controller opened the handbook, so only that
                            // pad can turn the slides or close it.
                            MenuUser = MainMenu.ActivePlayer;
                            MainGameRunning = false;

                        }

                        // Cleared for every menu choice, including Exit and Handbook. The
                        // generation start at the top of Update therefore cannot fire again after
                        // the menu has closed once.
                        GeneratingGame = false;
                        
                            
                            // Continue. The newest save is read later, when the system-generation
                            // block sees LoadNewestGame. Setting CreatingSolarSystem starts that
                            // block on a following frame. The thread flags are reset so it waits
                            // for a fresh generation.
                            if (MainMenu.CurrentItem == 1)
                            {
                                MainGameRunning = false;
                                MainMenu.Running = false;
                                LoadNewestGame = true;
                                CreatingSolarSystem = true;
                                GameGenThreadCompleted = false;
                                GameGenThreadStarted = false;
                                // A fresh localPlayer replaces the previous one before any save is
                                // read. Nothing from an earlier session in this launch carries
                                // over unless the load puts it back.
                                LocalPlayer = new localPlayer();

                                // The player's stat display is centred on the back buffer.
                                Vector2 PlayerStatDisplayPos = new Vector2(GraphicsDevice.PresentationParameters.BackBufferWidth / 2, GraphicsDevice.PresentationParameters.BackBufferHeight / 2);
                                // Initialize is given the controller the menu recorded as
                                // ActivePlayer, so gameplay input comes from the same pad that
                                // used the menu.
                                LocalPlayer.Initialize(MainMenu.ActivePlayer, PlayerStatDisplayPos);
                                LocalPlayer.GameOptions = gameOptions;
                                LocalPlayer.Dying = false;
                                MediaControl.ChangeMode(SongMode.FreeSpace);
                                // Blocks the autosave on the first arrival after starting or
                                // continuing. It is cleared again when the player enters
                                // hyperspace, so only arrivals by jump autosave.
                                dontSaveGame = true;
                                // Returning skips base.Update and all later blocks for this frame.
                                // System generation begins on a following frame, once the handbook
                                // and gameplay phase sees the menu Closed on two frames in a row.
                                return;
                            }

                            // New game. The setup matches Continue, except that LoadNewestGame
                            // stays false and no save is read.
                            if (MainMenu.CurrentItem == 0)
                            {
                                MainGameRunning = false;
                                MainMenu.Running = false;
                                LoadNewestGame = false;
                                CreatingSolarSystem = true;
                                GameGenThreadCompleted = false;
                                GameGenThreadStarted = false;
                                LocalPlayer = new localPlayer();

                                Vector2 PlayerStatDisplayPos = new Vector2(GraphicsDevice.PresentationParameters.BackBufferWidth / 2, GraphicsDevice.PresentationParameters.BackBufferHeight / 2);
                                LocalPlayer.Initialize(MainMenu.ActivePlayer, PlayerStatDisplayPos);
                                LocalPlayer.GameOptions = gameOptions;
                                LocalPlayer.Dying = false;
                                MediaControl.ChangeMode(SongMode.FreeSpace);
                                dontSaveGame = true;
                                return;
                            }
                        

                    }
                }

                // Handbook and gameplay phase: the menu is closed, was already closed last frame,
                // and is not running.
                if (MainMenu.Closed && OldMenuClosed && !MainMenu.Running)
                {

                    // Handbook input comes from the controller of the player who opened it
                    // (MenuUser). Buttons act on release, comparing this frame with the last, so
                    // one press moves exactly one slide.
                    if (ShowingHandBook)
                    {
                        lastGamePadState = currentGamePadState;
                        // GetState with a PlayerIndex reads that one controller. Other pads are
                        // ignored for as long as the handbook is open.
                        currentGamePadState = GamePad.GetState(MenuUser);

                        // B returns to the menu. Every menu state flag is reset so the menu opens
                        // again from the start.
                        if (currentGamePadState.IsButtonUp(Buttons.B) && lastGamePadState.IsButtonDown(Buttons.B))
                        {
                            ShowingHandBook = false;
                            MainMenu.Closed = false;
                            MainMenu.Closing = false;
                            MainMenu.Open = true;
                            MainMenu.Running = true;
                            MainMenu.ResetButtons();
                            // The early return skips the slide code and base.Update for this
                            // frame. Running is now true, so the menu phase takes over on the next
                            // frame.
                            return;
                        }

                        // In XNA the thumbstick directions count as buttons once the stick passes
                        // its threshold. A flick of the stick and its release therefore turns
                        // exactly one slide, like a button press.
                        if (currentGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft) && lastGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft))
                        {
                            // The slide number stays within 0 to NumSlides - 1 (the 17 slides are 0
                            // to 16). A move past either end is undone.
                            CurrentSlide -= 1;
                            if (CurrentSlide < 0)
                            {
                                CurrentSlide += 1;
                            }
                        }

                        if (currentGamePadState.IsButtonUp(Buttons.LeftThumbstickRight) && lastGamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
                        {
                            CurrentSlide += 1;
                            if (CurrentSlide >= NumSlides)
                            {
                                CurrentSlide -= 1;
                            }
                        }

                        // A slide texture is loaded only when the slide number changes or nothing
                        // has been loaded yet. Textures exist for slides 0 to 16.
                        if (CurrentSlide != PrevSlide || HandBookSlide == null)
                        {
                            // The slide number maps to the asset Handbook-NN, which is numbered
                            // from 01. Slide n loads Handbook-(n+1): slide 0 gives Handbook-01 and
                            // slide 16 gives Handbook-17.
                            if (CurrentSlide == 0)
                            {
                                // ContentManager keeps what it has loaded, so turning back to a
                                // slide returns the cached texture rather than reading the file
                                // again.
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-01");
                            }
                            if (CurrentSlide == 1)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-02");
                            }
                            if (CurrentSlide == 2)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-03");
                            }
                            if (CurrentSlide == 3)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-04");
                            }
                            if (CurrentSlide == 4)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-05");
                            }
                            if (CurrentSlide == 5)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-06");
                            }
                            if (CurrentSlide == 6)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-07");
                            }
                            if (CurrentSlide == 7)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-08");
                            }
                            if (CurrentSlide == 8)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-09");
                            }
                            if (CurrentSlide == 9)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-10");
                            }
                            if (CurrentSlide == 10)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-11");
                            }
                            if (CurrentSlide == 11)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-12");
                            }
                            if (CurrentSlide == 12)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-13");
                            }
                            if (CurrentSlide == 13)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-14");
                            }
                            if (CurrentSlide == 14)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-15");
                            }
                            if (CurrentSlide == 15)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-16");
                            }
                            if (CurrentSlide == 16)
                            {
                                HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-17");
                            }
                            // PrevSlide is updated only after a load. The next frame sees no
                            // change and skips all the tests above until the slide number moves
                            // again.
                            PrevSlide = CurrentSlide;
                        }
                    }

                    // Starts system generation once per arrival. It needs the Guide closed and
                    // game generation finished, and SysGenThreadStarted stops a second start while
                    // the thread is still running.
                    if (CreatingSolarSystem && !Guide.IsVisible && !GeneratingGame && !SysGenThreadStarted)
                    {
                        // This block runs on every new game, continue, load and hyperspace
                        // arrival, and reloads the slot list and options each time. Having a save
                        // index on disk makes the flight tutorial skippable.
                        if (playerDevice != null && Guide.IsTrialMode == false & playerDevice.HasValidStorageDevice && playerDevice.FileExists("NewSaveGames"))
                        {
                            // These are the same files the menu reads. Reading them again here
                            // makes slot metadata and options written by an autosave or a station
                            // save count on the next arrival.
                            playerDevice.Load("NewSaveGames", LoadSaveGames);
                            playerDevice.Load("NewGameOptions", LoadGameOptions);
                            LocalPlayer.GameOptions = gameOptions;
                            LocalPlayer.tutorialSkipAvailable = true;
                            MediaPlayer.Volume = gameOptions[2].currentSetting / 10.0f;
                            WeaponsFX.SetVolume(gameOptions[1].currentSetting / 10.0f);
                        }
                        // In trial mode no save device exists and the menu never fills the slots.
                        // This loop is then what makes all five slots non-null before the
                        // newest-save search reads their SaveTime.
                        for (int i = 0; i < 5; i++)
                        {
                            if (SaveGames[i] == null || SaveGames[i].SlotTitle == "")
                            {
                                SaveGames[i] = new GameSaveSlot();
                                SaveGames[i].SlotTitle = "EMPTY";
                            }
                        }
                        // Same newest-save search as in the menu. A slot counts only if it was
                        // saved after the cut-off date.
                        DateTime mostrecent = new DateTime(2000, 1, 1);
                        int mostrecentindex = -1;
                        for (int i = 0; i < 5; i++)
                        {
                            if (SaveGames[i].SaveTime > mostrecent)
                            {
                                mostrecent = SaveGames[i].SaveTime;
                                mostrecentindex = i;
                            }
                        }

                        // Continue only: load slot file "N<index>" for the newest save. If the
                        // load fails, a popup is shown and play carries on with the freshly
                        // initialised player. LoadNewestGame is cleared so later arrivals do not
                        // load again.
                        if (LoadNewestGame)
                        {
                            // With no slot newer than the cut-off, nothing is loaded. Continue
                            // then goes on exactly like a new game, with the player the menu has
                            // just built.
                            if (mostrecentindex > -1)
                            {
                                // The slot file name is "N" followed by the slot index, so slot 3
                                // is "N3". The station load and save codes 40 and 41 and the
                                // autosave all use the same naming.
                                if (playerDevice.HasValidStorageDevice && playerDevice.FileExists("N"+mostrecentindex.ToString()))
                                {
                                    try
                                    {
                                        // QuickLoad is the callback that reads the slot file. The
                                        // catch below turns any exception from it into a popup,
                                        // and the game does not stop.
                                        playerDevice.Load("N" + mostrecentindex.ToString(), QuickLoad);
                                    }
                                    catch
                                    {
                                        PlayerHUD.AddPopUp("Loading failed!\nCheck your hard disk or\nmemory unit", Medals[0,4,0], WarningBar);
                                    }
                                }
                            }
                            LoadNewestGame = false;
                        }

                        // Generation runs on a worker thread. The completion block below polls its
                        // flags each frame instead of waiting.
                        SysGenThread = new ThreadStart(ThreadedSystemGenerationAsync);
                        SysGenWorker = new Thread(SysGenThread);
                       
                            SysGenWorker.Start();
                            SysGenThreadStarted = true;
                       
                        // The camera tables hold two entries per camera setting (option 0), and
                        // CameraNumber picks between them. Example: setting 1 with camera 1 reads
                        // entry 2*1+1 = 3.
                        Camera.LookAtOffset = CameraLookAtOffsets[2 * gameOptions[0].currentSetting + LocalPlayer.CameraNumber];
                        // The offsets are set as soon as generation starts, so the first frames
                        // drawn in the new system already use the player's chosen camera. They are
                        // set again when generation completes.
                        Camera.DesiredPositionOffset = CameraPositionOffsets[2 * gameOptions[0].currentSetting + LocalPlayer.CameraNumber];
                        

                    }

                    // Both the system thread and the planet thread must be done. The flags are
                    // reset inside, so this runs once per generated system and then hands over to
                    // the gameplay block.
                    if (SysGenThreadStarted && SysGenThreadCompleted && PlanetGenThreadStarted && PlanetGenThreadEnded)
                    {
                        // This is set on the main thread, and only after both worker threads
                        // report that they are done, so nothing here reads the system before its
                        // planets exist.
                        CurrentSolarSystem.PlanetsGenerated = true;
                        // TieUpSystem receives CargoCatagory, the cargo table that is indexed by
                        // CargoType. The pickup messages later in this method read that same
                        // table.
                        CurrentSolarSystem.TieUpSystem(CargoCatagory);
                        // The shipyard list is rebuilt for the new system. Casting TechLevel to
                        // int drops any fractional part, so a tech level of 4.7 is treated as 4.
                        PlayerHUD.UpdateShipyard(CurrentSolarSystem.Shipyard, (int)CurrentSolarSystem.TechLevel, LocalPlayer);
                        PlayerHUD.LocalSector = LocalSector;
                        PlayerHUD.Sector = Sector;
                        SysGenThreadStarted = false;
                        SysGenThreadCompleted = false;
                        // Clearing CreatingSolarSystem here lets the gameplay block, which comes
                        // right after this one, run in this same frame.
                        CreatingSolarSystem = false;
                        GeneratingGame = false;
                        MainGameRunning = true;

                        // Cleared so that the next hyperspace run-up plays its sound and resets
                        // dontSaveGame again.
                        HyperSpaceFXPlayed = false;

                        #region awards

                        // Visit milestones are checked once per arrival against the exact count,
                        // so each one fires on the arrival that reaches it.
                        if (LocalPlayer.VisitedSystems.Count == 50)
                        {
                            // The medal icon index rises with the milestone, from Medals[0,4,0]
                            // for 50 systems to Medals[0,4,3] for 500.
                            PlayerHUD.AddPopUp("50 systems visited!", Medals[0, 4, 0], WarningBar);
                            Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                            droidChat1.Play();
                        }

                        if (LocalPlayer.VisitedSystems.Count == 100)
                        {
                            PlayerHUD.AddPopUp("100 systems visited!", Medals[0, 4, 1], WarningBar);
                            Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                            droidChat1.Play();
                        }

                        if (LocalPlayer.VisitedSystems.Count == 250)
                        {
                            PlayerHUD.AddPopUp("250 systems visited!", Medals[0, 4, 2], WarningBar);
                            Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                            droidChat1.Play();
                        }

                        if (LocalPlayer.VisitedSystems.Count == 500)
                        {
                            PlayerHUD.AddPopUp("500 systems visited!", Medals[0, 4, 3], WarningBar);
                            Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                            droidChat1.Play();
                        }

                        #endregion

                        // Presence follows the game state across this method: ScenarioMode on
                        // arrival, TimeAttack during a jump run-up, PlayingMinigame under lock or
                        // fire, Paused after a pickup, SurvivalMode while docked, EditingLevel in
                        // a Harry system and Winning in a race.
                        LocalPlayer.Presence = GamerPresenceMode.ScenarioMode;

                        // CameraChange is raised so that the undocked block applies the camera
                        // offsets again on the first frame of flight.
                        LocalPlayer.CameraChange = true;
                        Camera.LookAtOffset = CameraLookAtOffsets[2 * gameOptions[0].currentSetting + LocalPlayer.CameraNumber];
                        Camera.DesiredPositionOffset = CameraPositionOffsets[2 * gameOptions[0].currentSetting + LocalPlayer.CameraNumber];
                        // The HUD gets the new system's Market at once, so local prices show on
                        // arrival instead of those of the system just left.
                        PlayerHUD.PlayerUpdate(LocalPlayer, CurrentSolarSystem.Market);
                        // Autosave. Option 3 is 0 for off, or a slot number plus one: setting 2
                        // writes file "N1" and updates SaveGames[1]. It is skipped in trial mode
                        // and while dontSaveGame is set. Any failure sets option 3 back to 0, so
                        // autosave is switched off rather than retried on every jump.
                        if ((!Guide.IsTrialMode) & LocalPlayer.GameOptions[3].currentSetting > 0 & dontSaveGame == false)
                        {
                            try
                            {
                                playerDevice.Save("N" + Convert.ToString(LocalPlayer.GameOptions[3].currentSetting - 1), QuickSave);
                                // These lines run only if Save above did not throw. A failed slot
                                // write therefore never stamps the slot as saved in the metadata.
                                SaveGames[LocalPlayer.GameOptions[3].currentSetting - 1].Cash = LocalPlayer.Cash;
                                SaveGames[LocalPlayer.GameOptions[3].currentSetting - 1].InSystem = LocalPlayer.CurrentSolarSystem;
                                SaveGames[LocalPlayer.GameOptions[3].currentSetting - 1].SaveTime = DateTime.Now;
                                // The title becomes the save time as text, which also replaces an
                                // "EMPTY" placeholder. The menu's newest-save search, however,
                                // relies on SaveTime, not on this title.
                                SaveGames[LocalPlayer.GameOptions[3].currentSetting - 1].SlotTitle = DateTime.Now.ToString();
                                // The slot list and options are rewritten after every autosave, so
                                // the next menu load sees the new SaveTime and offers this slot to
                                // Continue.
                                playerDevice.Save("NewSaveGames", SaveSaveGames);
                                playerDevice.Save("NewGameOptions", SaveGameOptions);
                                PlayerHUD.AddPopUp("Game saved.", PopUpIcon, PopUpBar);
                            }
                            catch
                            {
                                PlayerHUD.AddPopUp("Autosave Failed!", WarningIcon, WarningBar);
                                LocalPlayer.GameOptions[3].currentSetting = 0;
                            }
                        }

                        // Trial players get these four instructions on every arrival.
                        if (Guide.IsTrialMode)
                        {
                            PlayerHUD.AddPopUp("Follow the arrow and kill\nas many ships as you can!", WarningIcon, WarningBar);
                            PlayerHUD.AddPopUp("Collect cargo to sell at\nthe station.", WarningIcon, WarningBar); 
                            PlayerHUD.AddPopUp("Use A to fire lasers\nTriggers for thrust.", PopUpIcon, PopUpBar);
                            PlayerHUD.AddPopUp("X to lock missile\nB to launch.", PopUpIcon, PopUpBar);

                        }
                    }
                    // Gameplay frame. It runs once no system is being built, the game is not
                    // generating and the handbook is closed.
                    if (!CreatingSolarSystem && !GeneratingGame & !ShowingHandBook)
                    {

                        #region rotatestuff
                        // Four rotation angles, each moved by a fixed step per frame. Each is
                        // reset to 0 after a full turn, so the floats stay small.
                        Rx1 += 0.01f;
                        // At 0.01 per frame Rx1 completes a turn in about 629 frames, around 10.5
                        // seconds at 60 updates a second. It restarts at exactly 0 rather than
                        // wrapping the remainder.
                        if (Rx1 > MathHelper.TwoPi)
                        {
                            Rx1 = 0;
                        }

                        // 0.003 per frame takes about 2094 frames for a full negative turn,
                        // roughly 35 seconds at 60 updates a second.
                        Rx2 -= 0.003f;
                        if (Rx2 < -MathHelper.TwoPi)
                        {
                            Rx2 = 0;
                        }

                        // 0.07 per frame makes a full turn in about 90 frames, around 1.5 seconds.
                        Ry1 -= 0.07f;
                        if (Ry1 < -MathHelper.TwoPi)
                        {
                            Ry1 = 0;
                        }

                        // 0.08 per frame makes a full turn in about 79 frames, around 1.3 seconds
                        // at 60 updates a second.
                        Ry2 += 0.08f;
                        if (Ry2 > MathHelper.TwoPi)
                        {
                            Ry2 = 0;
                        }
                        #endregion

                        // The light sits 4 units from the origin, on the side opposite the
                        // player's position. The sun is shown at the origin on the scanner.
                        LightPosition = Vector3.Normalize(LocalPlayer.Position) * -4;

                        #region pause
                        // Pauses when the Guide opens, or on the frame the controller disconnects
                        // (connected last frame, not now).
                        if (Guide.IsVisible || (!LocalPlayer.currentGamePadState.IsConnected && LocalPlayer.lastGamePadState.IsConnected))
                        {
                            // Once set, Paused stays true until something clears it. Within this
                            // method it is cleared only after a death, so resuming from the pause
                            // screen is left to the player code.
                            LocalPlayer.Paused = true;
                        }

                        if (LocalPlayer.Paused)
                        {
                            // Briefing cues pause with the game and are resumed in the unpaused
                            // branch below.
                            if (LocalPlayer.FlightTutorialInProgress)
                            {
                                // Only cues that are still playing are paused. Finished or
                                // unstarted cues are left alone, so the resume loop below finds
                                // nothing to resume for them.
                                foreach (TutStep ts in FlightTutorial)
                                {
                                    if (ts.Action == TutStepMode.Sound)
                                    {
                                        if (ts.Sound.IsPlaying)
                                        {
                                            ts.Sound.Pause();
                                        }
                                    }
                                }
                            }
                            
                            // Quit and return-to-menu act only after the pause screen has
                            // confirmed them.
                            if (LocalPlayer.QuitGame && LocalPlayer.PauseActionConfirmed)
                            {
                                this.Exit();
                            }

                            // Back to the menu from the pause screen. The menu is forced open at
                            // item 0, and OldMenuClosed is cleared so the next close is seen as an
                            // edge. The briefing at the step before the current stage is stopped.
                            // The whole tutorial is then rebuilt with fresh cues, since an XACT
                            // cue that has been played cannot be played again.
                            if (LocalPlayer.ReturnToMenu && LocalPlayer.PauseActionConfirmed)
                            {
                                MediaControl.ChangeMode(SongMode.MainMenu);
                                BackToMenu(gameTime);
                                MainMenu.Open = true;
                                MainMenu.Closed = false;
                                MainMenu.CurrentItem = 0;
                                MainMenu.Closing = false;
                                OldMenuClosed = false;
                                Vector2 PlayerStatDisplayPos = new Vector2(GraphicsDevice.PresentationParameters.BackBufferWidth / 2, GraphicsDevice.PresentationParameters.BackBufferHeight / 2);
                                // The existing player is reinitialised in place, not replaced. The
                                // menu's Continue and New Game branches build a new localPlayer
                                // instead.
                                LocalPlayer.Initialize(MainMenu.ActivePlayer, PlayerStatDisplayPos);
                                LocalPlayer.GameOptions = gameOptions;
                                // A sound step advances the stage as soon as it starts playing, so
                                // the briefing on air sits one step behind the current stage. That
                                // is the one stopped here.
                                if (LocalPlayer.FlightTutorialInProgress && LocalPlayer.FlightTutorialStage>0)
                                {
                                    if (FlightTutorial[LocalPlayer.FlightTutorialStage - 1].Sound != null)
                                    {
                                        if (FlightTutorial[LocalPlayer.FlightTutorialStage - 1].Sound.IsPlaying)
                                        {
                                            // Immediate cuts the cue off at once instead of
                                            // letting it play out.
                                            FlightTutorial[LocalPlayer.FlightTutorialStage - 1].Sound.Stop(AudioStopOptions.Immediate);
                                        }
                                    }
                                }
                                FlightTutorial = new List<TutStep>();
                                // Tutorial steps run in list order. Each Start is measured from
                                // FlightTutorialStarted, which is reset when a checkpoint is
                                // reached, a lock is made or the cargo is grabbed, but not when a
                                // sound step advances.
                                TutStep Tutorial = new TutStep();

                                #region manage tutorial setup start update 1

                                // The intro step is added twice, at index 0 and index 1. Stage 0
                                // is only the waiting state that the tutorial start further down
                                // turns into stage 1, so index 0 is never run as a step and index
                                // 1 is the first one played.
                                FlightTutorial.Add(Tutorial);
                                Tutorial.Action = TutStepMode.Sound;
                                Tutorial.Sound = WeaponsSoundBank.GetCue("BriefingIntro");
                                Tutorial.Start = new TimeSpan(0, 0, 1);
                                Tutorial.Duration = new TimeSpan(0, 0, 28);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.Sound;
                                Tutorial.Sound = WeaponsSoundBank.GetCue("BriefingBasicFlight");
                                // 0:29 is the intro's 0:01 start plus its 28 seconds. Both count
                                // from the same reset, so this briefing lines up with the end of
                                // the intro.
                                Tutorial.Start = new TimeSpan(0, 0, 29);
                                Tutorial.Duration = new TimeSpan(0, 0, 53);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.CreateCheckPoint;
                                Tutorial.CheckPointPosition = Vector3.Zero;
                                // Timed from the same reset as the two briefings before it. It
                                // appears 1:15 after the tutorial begins, while the basic flight
                                // briefing (from 0:29) is still running.
                                Tutorial.Start = new TimeSpan(0, 1, 15);
                                Tutorial.Duration = new TimeSpan(0, 0, 0);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.Sound;
                                Tutorial.Sound = WeaponsSoundBank.GetCue("BriefingInstrumentation");
                                // The first checkpoint resets the step timer when it is reached.
                                // This briefing therefore plays one second after the player flies
                                // through it, not one second into the tutorial.
                                Tutorial.Start = new TimeSpan(0, 0, 1);
                                Tutorial.Duration = new TimeSpan(0, 1, 11);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.CreateCheckPoint;
                                Tutorial.CheckPointPosition = Vector3.Zero;
                                // Counted from the first checkpoint being reached. The
                                // instrumentation briefing runs from 0:01 for 1:11, to about 1:12,
                                // so this checkpoint appears seven seconds before the briefing
                                // ends.
                                Tutorial.Start = new TimeSpan(0, 1, 5);
                                Tutorial.Duration = new TimeSpan(0, 0, 0);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.Sound;
                                Tutorial.Sound = WeaponsSoundBank.GetCue("BriefingBasicCombat1");
                                // The second checkpoint resets the timer, so the first combat
                                // briefing begins one second after it is reached.
                                Tutorial.Start = new TimeSpan(0, 0, 1);
                                Tutorial.Duration = new TimeSpan(0, 0, 42);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.CreateEnemy;
                                // Appears at 0:16 while the 42-second combat briefing, which
                                // started at 0:01, is still playing. The step after it is a sound,
                                // so creating this ship does not move the stage on.
                                Tutorial.Start = new TimeSpan(0, 0, 16);
                                Tutorial.Duration = new TimeSpan(0, 0, 26);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.Sound;
                                Tutorial.Sound = WeaponsSoundBank.GetCue("BriefingCargoCollect");
                                Tutorial.Start = new TimeSpan(0, 0, 1);
                                Tutorial.Duration = new TimeSpan(0, 0, 41);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.CargoGrab;
                                // Counted from the same reset as the cargo briefing before it.
                                // Once active, the step checks the hold on every frame until two
                                // crates are aboard.
                                Tutorial.Start = new TimeSpan(0, 0, 3);
                                Tutorial.Duration = new TimeSpan(0, 0, 39);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.Sound;
                                Tutorial.Sound = WeaponsSoundBank.GetCue("BriefingMissileLock");
                                Tutorial.Start = new TimeSpan(0, 0, 1);
                                Tutorial.Duration = new TimeSpan(0, 0, 42);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                // The step after this one is WaitForLock, so creating the ship
                                // moves the stage straight on to the lock step in the same frame.
                                Tutorial.Action = TutStepMode.CreateEnemy;
                                Tutorial.Start = new TimeSpan(0, 0, 15);
                                Tutorial.Duration = new TimeSpan(0, 0, 27);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.WaitForLock;
                                // The cargo grab resets the timer when two crates are held. The
                                // missile briefing then starts at 0:01, the ship at 0:15 and this
                                // lock step at 0:16, all from that reset.
                                Tutorial.Start = new TimeSpan(0, 0, 16);
                                Tutorial.Duration = new TimeSpan(0, 0, 26);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.Sound;
                                Tutorial.Sound = WeaponsSoundBank.GetCue("BriefingMissileLockPart2");
                                // A lock resets the timer, so this second missile briefing starts
                                // one second after the lock is made.
                                Tutorial.Start = new TimeSpan(0, 0, 1);
                                Tutorial.Duration = new TimeSpan(0, 0, 42);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.ChangeEnemyMode;
                                // Ten seconds after the lock, the target is sent toward a planet
                                // and the stage moves on at once, without waiting for the
                                // briefing.
                                Tutorial.Start = new TimeSpan(0, 0, 10);
                                Tutorial.Duration = new TimeSpan(0, 0, 32);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.WaitForKill;
                                // If the target is gone when this step comes due, a fresh one is
                                // placed. Only CreateEnemy ships are made idle, so this one keeps
                                // its normal behaviour.
                                Tutorial.Start = new TimeSpan(0, 0, 30);
                                Tutorial.Duration = new TimeSpan(0, 0, 12);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.Sound;
                                Tutorial.Sound = WeaponsSoundBank.GetCue("BriefingOnboardSystems");
                                Tutorial.Start = new TimeSpan(0, 0, 1);
                                Tutorial.Duration = new TimeSpan(0, 1, 55);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.CreateCheckPoint;
                                Tutorial.CheckPointPosition = Vector3.Zero;
                                Tutorial.Start = new TimeSpan(0, 1, 50);
                                Tutorial.Duration = new TimeSpan(0, 0, 0);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.Sound;
                                Tutorial.Sound = WeaponsSoundBank.GetCue("BriefingCompletion");
                                // Counted from the final checkpoint being reached, which resets
                                // the timer, so the completion briefing starts one second later.
                                Tutorial.Start = new TimeSpan(0, 0, 1);
                                Tutorial.Duration = new TimeSpan(0, 0, 42);
                                FlightTutorial.Add(Tutorial);

                                Tutorial = new TutStep();
                                Tutorial.Action = TutStepMode.OpenUpSystem;
                                // Due 25 seconds after that reset, while the 42-second completion
                                // briefing may still be playing. Ending the tutorial does not stop
                                // the briefing cue.
                                Tutorial.Start = new TimeSpan(0, 0, 25);
                                Tutorial.Duration = new TimeSpan(0, 0, 8);
                                FlightTutorial.Add(Tutorial);

                                #endregion

                                // These assets may already be loaded. In that case the
                                // ContentManager returns the cached copies instead of reading the
                                // files again.
                                DrawEffect = Content.Load<Effect>("Shaders\\StarShader");
                                BaseTexture = Content.Load<Texture2D>("Textures\\SkullTexture4");
                                AlphaTexture = Content.Load<Texture2D>("Textures\\SkullTexture2");
                                AlphaTexture2 = Content.Load<Texture2D>("Textures\\SkullTexture3");
                                CheckPointModel = Content.Load<Model>("sphere2");
                            }
                        }
                        #endregion

                        // The world advances only while not paused. The player and HUD updates
                        // further down still run while paused.
                        if (!LocalPlayer.Paused)
                        {
                            // IsPaused is true only for cues that the pause loop above stopped, so
                            // this resumes exactly those and leaves finished cues alone.
                            if (LocalPlayer.FlightTutorialInProgress)
                            {
                                foreach (TutStep ts in FlightTutorial)
                                {
                                    if (ts.Action == TutStepMode.Sound)
                                    {
                                        if (ts.Sound.IsPaused)
                                        {
                                            ts.Sound.Resume();
                                        }
                                    }
                                }
                            }
                            // ManageAwardMedals is also called on each cargo pickup below, so
                            // collection medals can be awarded on the same frame as the pickup.
                            ManageAwardMedals();
                            ManageCloakSounds();
                        
                            #region randomstuff

                            // Random spam message: 1 chance in 52000 per frame. It is skipped
                            // during the tutorial and when the inbox already holds 15 messages. At
                            // XNA's default 60 updates a second, that averages about one message
                            // every 14 to 15 minutes.
                            if (Rnd.Next(52000) == 2 && LocalPlayer.FlightTutorialInProgress == false && LocalPlayer.Inbox.Count < 15)
                            {
                                // Inserting at index 0 keeps the inbox newest-first. Every message
                                // built in this method is added the same way.
                                LocalPlayer.Inbox.Insert(0, MakeSpam());
                                PlayerHUD.AddPopUp("New message recieved!", PopUpIcon, PopUpBar);
                                Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                droidChat1.Play();
                            }

                            // Low-shield alarm below 4.5, repeated at most every five seconds. One
                            // alarm in five also throws out a random number of crates, up to about
                            // a third of the hold, taken from the front. A mission crate (type 14)
                            // at the front blocks any further removal.
                            if (LocalPlayer.Shields < 4.5f && NextShieldAlert < DateTime.Now)
                            {
                                Cue sirenshields = WeaponsSoundBank.GetCue("LowShieldSiren");
                                sirenshields.Play();
                                NextShieldAlert = DateTime.Now + new TimeSpan(0, 0, 5);
                                PlayerHUD.AddPopUp("LOW SHIELDS!", WarningIcon, WarningBar);
                                // The incoming-fire alert sets the same PanelIcon value, so either
                                // warning selects the same panel icon.
                                LocalPlayer.PanelIcon = 0;

                                int lossRoll = Rnd.Next(5);
                                if (lossRoll == 4)
                                {
                                    // Rnd.Next(n) returns 0 to n-1. A hold of 9 loses 0 to 2
                                    // crates, and a hold of fewer than 3 gives Next(0), which
                                    // returns 0, so nothing is lost.
                                    int lostCrates = Rnd.Next(LocalPlayer.Hold.Count / 3);
                                    for (int i = lostCrates; i > 0; i--)
                                    {
                                        if (LocalPlayer.Hold.Count > 0 && LocalPlayer.Hold[0].CargoType != 14)
                                        {
                                            LocalPlayer.Hold.RemoveAt(0);
                                        }
                                        else
                                        {
                                            // When the front crate stays, the count is lowered, so
                                            // the popup reports only crates actually removed. With
                                            // 3 to lose and a mission crate in front, all three
                                            // passes land here, the count reaches 0 and no popup
                                            // appears.
                                            lostCrates -= 1;
                                        }
                                    }
                                    if (lostCrates > 0)
                                    {
                                        PlayerHUD.AddPopUp(lostCrates.ToString() + " cargo crates\nwere lost!", WarningIcon, WarningBar);
                                    }
                                }
                            }
                            #endregion

                            #region marketandcontrols
                            // Code 888 from the player's screens returns to the main menu.
                            if (LocalPlayer.ComputerFeedback == 888)
                            {
                                // The code is cleared before BackToMenu, so it cannot trigger a
                                // second return on the next frame.
                                LocalPlayer.ComputerFeedback = 0;
                                MediaControl.ChangeMode(SongMode.MainMenu);
                                BackToMenu(gameTime);
                            }
                            #endregion
                            #region hitsandstuff



                            // Death begins once shields drop below zero. Shields are set back to
                            // 10 straight away so this does not fire again during the six-second
                            // death sequence. Every crate in the hold is thrown out at half the
                            // ship's velocity plus a random -99 to 100 per axis. Each goes back
                            // into FloatingCargo with Status 0, so it can be picked up again.
                            if (LocalPlayer.Shields < 0f && !LocalPlayer.Dying)
                            {
                                LocalPlayer.Dying = true;
                                LocalPlayer.Shields = 10f;
                                LocalPlayer.ShieldStatus = 0f;
                                LocalPlayer.Damage = 0;
                                // The look-at offset is taken from entry 0 during the death
                                // sequence, while the position offset keeps the player's camera
                                // setting.
                                Camera.LookAtOffset = CameraLookAtOffsets[0];
                                Camera.DesiredPositionOffset = CameraPositionOffsets[2 * gameOptions[0].currentSetting + LocalPlayer.CameraNumber];
                                
                                DeathTimer = DateTime.Now + new TimeSpan(0, 0, 6);
                                foreach (Crate crate in LocalPlayer.Hold)
                                {
                                    crate.Eject(LocalPlayer.Position, (LocalPlayer.Velocity/2) + new Vector3(100-Rnd.Next(200), 100-Rnd.Next(200), 100-Rnd.Next(200)));
                                    crate.Status = 0;
                                    // Each ejected crate gets a smoke plume and a fireball at its
                                    // new position, drifting with the crate's own velocity.
                                    smokePlumeParticles.AddParticle(crate.Position, crate.Velocity);
                                    explosionParticles.AddParticle(crate.Position, crate.Velocity);
                                    FloatingCargo.Add(crate);
                                }

                                // Vibration is stopped when the sequence begins and again when it
                                // ends.
                                GamePad.SetVibration(LocalPlayer.ActiveController, 0, 0);
                                // NextDouble is in [0,1), so 100 - r*100 falls in (0,100], 100 -
                                // r*200 in (-100,100] and 100 - r*20 in (80,100]. Most of the
                                // bursts therefore sit on the positive side of the ship on every
                                // axis.
                                fireParticles.AddParticle(LocalPlayer.Position + new Vector3(100 - ((float)Rnd.NextDouble() * 100), 100 - ((float)Rnd.NextDouble() * 100), 100 - ((float)Rnd.NextDouble() * 100)), Vector3.Zero);
                                fireParticles.AddParticle(LocalPlayer.Position + new Vector3(100 - ((float)Rnd.NextDouble() * 200), 100 - ((float)Rnd.NextDouble() * 200), 100 - ((float)Rnd.NextDouble() * 200)), Vector3.Zero);
                                explosionParticles.AddParticle(LocalPlayer.Position + new Vector3(100 - ((float)Rnd.NextDouble() * 20), 100 - ((float)Rnd.NextDouble() * 20), 100 - ((float)Rnd.NextDouble() * 20)), Vector3.Zero);
                                // Three Projectiles start from the ship's position and share the
                                // explosion, smoke and trail systems. UpdateProjectiles, called
                                // later in every gameplay frame, moves them.
                                projectiles.Add(new Projectile(explosionParticles, explosionSmokeParticles, projectileTrailParticles, LocalPlayer.Position));
                                projectiles.Add(new Projectile(explosionParticles, explosionSmokeParticles, projectileTrailParticles, LocalPlayer.Position));
                                projectiles.Add(new Projectile(explosionParticles, explosionSmokeParticles, projectileTrailParticles, LocalPlayer.Position));

                            }

                            // After the six seconds the player goes back to the menu, and the
                            // state left by the death sequence is cleared.
                            if (LocalPlayer.Dying && DeathTimer < DateTime.Now)
                            {
                                MediaControl.ChangeMode(SongMode.MainMenu);
                                BackToMenu(gameTime);
                                // Paused and Dying are reset together with the shields, so the
                                // next game does not start mid-death or on the pause screen.
                                LocalPlayer.Paused = false;
                                OldMenuClosed = false;
                                LocalPlayer.Dying = false;
                                LocalPlayer.Shields = 10;
                                LocalPlayer.ShieldStatus = 0;
                                GamePad.SetVibration(LocalPlayer.ActiveController, 0, 0);
                                // Returning skips the rest of the frame, including the player
                                // update and base.Update. The menu takes over on the next frame.
                                return;
                            }

                            #endregion

                            #region awardsandrankings

                            // Ranking changes are detected on the whole-number part. Reaching rank
                            // 10 pays 250000 each time the rank crosses into 10; ranks below 10
                            // only get a popup.
                            LocalPlayer.PrevRanking = LocalPlayer.CurrRanking;
                            // The cast keeps the whole-number part. A Ranking of 9.8 gives 9, and
                            // a rise to 10.1 gives 10, which is a change to rank 10 and pays the
                            // reward.
                            LocalPlayer.CurrRanking = (int)(LocalPlayer.Ranking);

                            // Any change counts, including a drop, so a rank lost to an overdue
                            // mission also shows the popup.
                            if (LocalPlayer.PrevRanking != LocalPlayer.CurrRanking)
                            {
                                if (LocalPlayer.CurrRanking < 10)
                                {
                                    PlayerHUD.AddPopUp("Your ranking has changed!", PopUpIcon, PopUpBar);
                                    Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                    droidChat1.Play();
                                }

                                if (LocalPlayer.CurrRanking == 10)
                                {
                                    PlayerHUD.AddPopUp("You've reached the rank of\nArch-Privateer!", PopUpIcon, PopUpBar);
                                    PlayerHUD.AddPopUp("250,000CR added to your\naccount!",PopUpIcon, PopUpBar);
                                    // The music switches to the award track together with the
                                    // payout.
                                    MediaControl.ChangeMode(SongMode.BigAward);
                                    LocalPlayer.Cash += 250000;
                                }
                            }
                            #endregion

                            #region Missions

                            // Overdue missions are collected first and removed afterwards in
                            // reverse index order. That way, removing one never shifts the index
                            // of another still waiting to be removed. Harry missions are never
                            // treated as overdue here.
                            List<int> overduemissions = new List<int>();

                            for (int i = 0; i < LocalPlayer.EnrolledMissions.Count; i++)
                            {
                                // Overdue means the remaining time is below zero. A late taxi
                                // frees its berth. Late escort, heist and pickup missions turn up
                                // to MissionCargo mission crates (type 14) into ordinary cargo of
                                // type 1 to 5. Those crates stay in the hold but are no longer
                                // treated as mission cargo.
                                if (LocalPlayer.EnrolledMissions[i].MissionDuration - LocalPlayer.EnrolledMissions[i].TimeMissionActive < TimeSpan.Zero && LocalPlayer.EnrolledMissions[i].Type != MissionType.Harry)
                                {
                                    overduemissions.Add(i);
                                    if (LocalPlayer.EnrolledMissions[i].Type == MissionType.Taxi)
                                    {
                                        // One berth is freed per overdue taxi, matching the single
                                        // berth taken when the taxi mission was accepted.
                                        LocalPlayer.Passengers -=1;
                                    }
                                    if (LocalPlayer.EnrolledMissions[i].Type == MissionType.Escort || LocalPlayer.EnrolledMissions[i].Type == MissionType.Heist || LocalPlayer.EnrolledMissions[i].Type == MissionType.Pickup)
                                    {
                                        foreach (Crate cre in LocalPlayer.Hold)
                                        {
                                            // Crates are matched here by type alone, not by
                                            // BelongsTo. The first type 14 crates in hold order
                                            // are the ones converted, up to MissionCargo of them.
                                            if (cre.CargoType == 14 && LocalPlayer.EnrolledMissions[i].MissionCargo>0)
                                            {
                                                cre.CargoType = Rnd.Next(5)+1;
                                                LocalPlayer.EnrolledMissions[i].MissionCargo -=1;
                                            }
                                        }
                                    }
                                }
                            }

                            for (int i = (overduemissions.Count() - 1); i > -1; i--)
                            {
                                // The penalty is Reward / 20000 rank points, so a 40000 reward
                                // costs 2.
                                LocalPlayer.Ranking -= LocalPlayer.EnrolledMissions[overduemissions[i]].Reward / 20000;
                                // One popup is shown for each overdue mission, so two missions
                                // expiring on the same frame give two warnings.
                                PlayerHUD.AddPopUp("MISSION OVERDUE!\nYou ranking is reduced!", WarningIcon, WarningBar);
                                // The contact who gave the mission sends an angry reply and is
                                // then dropped from the contact list.
                                if (LocalPlayer.EnrolledMissions[overduemissions[i]].MissionContact != null)
                                {
                                    // indexf stays -1 when the contact list is empty. In that case
                                    // no message is sent and nothing is removed.
                                    int indexf = -1;
                                    if (LocalPlayer.Contacts.Count > 0)
                                    {
                                        // The angry message goes out whenever the list is
                                        // non-empty, even if this contact is not in it. Only the
                                        // removal below depends on the index that IndexOf finds.
                                        indexf = LocalPlayer.Contacts.IndexOf(LocalPlayer.EnrolledMissions[overduemissions[i]].MissionContact);
                                        PlayerMessage replymessage = new PlayerMessage();
                                        replymessage.From = LocalPlayer.EnrolledMissions[overduemissions[i]].MissionContact.Name;
                                        // false is the flag used for this angry reply; the
                                        // thank-you note further down passes true.
                                        replymessage.Title = replymessage.CreateMissionSubject(false);
                                        replymessage.CanReply = false;
                                        // Rnd.Next(4) gives 0 to 3, one body for each value.
                                        int variant = Rnd.Next(4);
                                        if (variant == 0)
                                        {
                                            replymessage.Body = "Man you really let me down there.  I won't sending you any more work and you better stay out of my way, you fool! ";
                                        }
                                        if (variant == 1)
                                        {
                                            replymessage.Body = "Argh you JERK!  I got a lot of people to explain this to now, and they ain't gonna be happy with you!  Forget any more jobs from me, chump! ";
                                        }
                                        if (variant == 2)
                                        {
                                            replymessage.Body = "If I see you again I will kill you.  You screwing that job up is gonna cost me a lot of money my friend.  Steer clear of me if you know what's good for ya. ";
                                        }
                                        if (variant == 3)
                                        {
                                            replymessage.Body = "Sorry to see you're an ass.  No way am I trusting you with any more work, and you better watch your back. ";
                                        }

                                        // Every message in this file is stamped with this same
                                        // fixed offset added to the current time.
                                        replymessage.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0);
                                        // Class 1 marks notes that need no reply. Reply code 50
                                        // treats class 2 as a contact's offer of more work and
                                        // class 3 as a message carrying a mission.
                                        replymessage.Class = 1;
                                        LocalPlayer.Inbox.Insert(0, replymessage);
                                        PlayerHUD.AddPopUp("New message recieved!", PopUpIcon, PopUpBar);
                                    }

                                    if (indexf != -1)
                                    {
                                        // Remove takes out the first entry equal to the contact,
                                        // the same one IndexOf found.
                                        LocalPlayer.Contacts.Remove(LocalPlayer.EnrolledMissions[overduemissions[i]].MissionContact);
                                    }
                                }
                                LocalPlayer.EnrolledMissions.RemoveAt(overduemissions[i]);
                            }

                            // Mission clocks. Hit missions never run a clock here. Harry missions
                            // count time only while the player is in their action system with
                            // HarryEnemiesDone and HarryInProgress both set, so the ten-minute
                            // bonus below covers only that time. The hour, minute and second
                            // copies are refreshed along with the clock.
                            foreach (Mission m in LocalPlayer.EnrolledMissions)
                            {
                                if (m.Type != MissionType.Hit && m.Type != MissionType.Harry)
                                {
                                    // This block sits inside the unpaused branch, so mission
                                    // clocks stand still while the pause screen is up. Because
                                    // they add ElapsedGameTime, they also slow down with game
                                    // time.
                                    m.TimeMissionActive += gameTime.ElapsedGameTime;
                                    m.ActH = m.TimeMissionActive.Hours;
                                    m.ActM = m.TimeMissionActive.Minutes;
                                    m.ActS = m.TimeMissionActive.Seconds;
                                }

                                if (m.Type == MissionType.Harry)
                                {
                                    if (LocalPlayer.CurrentSolarSystem == m.ActionSystem && HarryEnemiesDone && HarryInProgress)
                                    {
                                        m.TimeMissionActive += gameTime.ElapsedGameTime;
                                        m.ActH = m.TimeMissionActive.Hours;
                                        m.ActM = m.TimeMissionActive.Minutes;
                                        m.ActS = m.TimeMissionActive.Seconds;

                                        // While the Harry clock runs, all enemies choose new
                                        // targets whenever the seconds value is a multiple of 25.
                                        if (m.ActS % 25 == 0)
                                        {
                                            // ActS stays on a multiple of 25 for a whole second,
                                            // at 0, 25 and 50. Retargeting therefore repeats on
                                            // every frame of that second, about 60 times at the
                                            // default rate.
                                            foreach (aiPlayer ai in Enemies)
                                            {
                                                ChooseNewAITarget(ai, ai.RndGen);
                                            }
                                        }
                                    }

                                }
                            }

                            #endregion

                            #region messagefordockingnoweaps
                            // The no-weapons warning near the station is shown only once, until
                            // its flag is reset.
                            if (LocalPlayer.showSafeAreaWeaponWarning && !LocalPlayer.safeAreaWeaponWarningShown)
                            {
                                PlayerHUD.AddPopUp("You can't fire weapons this\nclose to the station.", PopUpIcon, PopUpBar);
                                LocalPlayer.safeAreaWeaponWarningShown = true;
                            }
                            #endregion
                            #region checkfirstdock
                            // Docking is edge-triggered: the block below runs only on the frame
                            // the docked state turns on.
                            lastFirstDocked = currentFirstDocked;
                            lastDocked = currentDocked;

                            currentFirstDocked = LocalPlayer.FirstDock;
                            currentDocked = LocalPlayer.Docked;

                            if (lastDocked != currentDocked)
                            {
                                // Only the change to docked is handled here. Undocking runs
                                // nothing in this block.
                                if (currentDocked)
                                {
                                    //stop enemies firing missiles at the player whilst docked
                                    foreach (aiPlayer EnemyVal in Enemies)
                                    {
                                        // Each enemy has four missile slots. Only missiles aimed
                                        // at the player are removed, and enemies targeting the
                                        // player choose someone else.
                                        for (int i = 0; i < 4; i++)
                                        {
                                            if (EnemyVal.Missiles[i] != null)
                                            {
                                                if (EnemyVal.Missiles[i].TargetClass == TargetType.LocalPlayer)
                                                {
                                                    // The missile slot is simply emptied, with no
                                                    // explosion, so the shot disappears from play and
                                                    // from the scanner.
                                                    EnemyVal.Missiles[i] = null;
                                                }
                                            }
                                        }
                                        if (EnemyVal.TargetClass == TargetType.LocalPlayer)
                                        {
                                            // Each enemy passes its own RndGen, so retargeting
                                            // draws from that enemy's generator and not from the
                                            // shared Rnd.
                                            ChooseNewAITarget(EnemyVal, EnemyVal.RndGen);
                                        }
                                    }

                                    if (LocalPlayer.EnrolledMissions.Count > 0)
                                    {
                                        // Finished missions are gathered in MissionsComplete and
                                        // removed after the loop, because the list cannot change
                                        // while the foreach walks it.
                                        List<Mission> MissionsComplete = new List<Mission>();
                                        foreach (Mission miss in LocalPlayer.EnrolledMissions)
                                        {

                                            // Pickup missions. Docking at the action system loads
                                            // the cargo only if the hold has room for all of it at
                                            // once. Otherwise the mission is parked in
                                            // WaitingToStockMission and loaded later while docked,
                                            // once room is freed. Only one mission can wait this
                                            // way; a later one replaces it.
                                            if (miss.ActionSystem == LocalPlayer.CurrentSolarSystem && miss.Type == MissionType.Pickup && !miss.FinishedPart1)
                                            {
                                                // Free room is HoldCapacity minus the crates held. A
                                                // capacity 20 hold holding 17 crates takes a 3-crate
                                                // mission but parks a 4-crate one.
                                                if (LocalPlayer.HoldCapacity - LocalPlayer.Hold.Count >= miss.MissionCargo)
                                                {
                                                    miss.FinishedPart1 = true;
                                                    // A contact is created when the mission has none, so
                                                    // MissionContact.Name can be read here and in the
                                                    // delivery checks.
                                                    if (miss.MissionContact == null)
                                                    {
                                                        miss.MissionContact = new Contact();
                                                        miss.MissionContact.Name = "";
                                                    }

                                                    // Each mission crate is type 14, costs nothing and
                                                    // is tagged with the contact's name. Delivery and
                                                    // expiry find the crates by that type and name.
                                                    for (int i = 0; i < miss.MissionCargo; i++)
                                                    {

                                                        Crate cr = new Crate();
                                                        cr.CargoType = 14;
                                                        cr.PurchasedInSystem = LocalPlayer.CurrentSolarSystem;
                                                        cr.PurchasedValue = 0.00f;
                                                        cr.Capture();
                                                        cr.BelongsTo = miss.MissionContact.Name;
                                                        LocalPlayer.Hold.Add(cr);
                                                        PlayerHUD.AddPopUp("The cargo for " + miss.MissionContact.Name + "\nhas been loaded!", PopUpIcon, PopUpBar);
                                                        PlayerHUD.AddPopUp("Dock at " + Sector[miss.EndSystem].Name + "\nto deliver the cargo.", PopUpIcon, PopUpBar);
                                                        LocalPlayer.AddToLog(4, LocalPlayer.CurrentSolarSystem, "The first stage of a mission was completed. ");
                                                        Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                        droidChat1.Play();
                                                    }

                                                }
                                                else
                                                {
                                                    PlayerHUD.AddPopUp("You don't have enough space for your mission cargo.", PopUpIcon, PopUpBar);
                                                    PlayerHUD.AddPopUp("It will be added when you free up " + miss.MissionCargo.ToString() + "T of room.", PopUpIcon, PopUpBar);
                                                    WaitingToStockMission = miss;
                                                    Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                    droidChat1.Play();
                                                }
                                            }

                                            // Delivery. Docking at EndSystem completes escort and
                                            // taxi missions outright. Heist, kidnap and pickup
                                            // missions complete only once their first part is
                                            // done.
                                            if (miss.EndSystem == LocalPlayer.CurrentSolarSystem)
                                            {
                                                if (miss.Type == MissionType.Escort || miss.Type == MissionType.Taxi || (miss.Type == MissionType.Heist && miss.FinishedPart1) || (miss.Type == MissionType.Kidnap && miss.FinishedPart1) || (miss.Type == MissionType.Pickup && miss.FinishedPart1))
                                                {
                                                    // On time: pay Reward and add Reward / 60000 rank,
                                                    // so 60000 earns one point. Late: no pay, and Reward
                                                    // / 40000 rank is lost, so 40000 costs one point.
                                                    // Either way the mission is finished and removed.
                                                    if (miss.MissionDuration - miss.TimeMissionActive > TimeSpan.Zero)
                                                    {
                                                        LocalPlayer.Cash += miss.Reward;
                                                        PlayerHUD.AddPopUp("Mission Completed!\n" + miss.Reward.ToString("F02") + " awarded!", PopUpIcon, PopUpBar);
                                                        Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                        droidChat1.Play();
                                                        LocalPlayer.Ranking += miss.Reward/60000.00f;
                                                        
                                                        // Kidnap missions are paid by this branch too, but
                                                        // they never get FinishedPart2 here. The thank-you
                                                        // note and contact reactivation further down, which
                                                        // need both parts, therefore skip them.
                                                        if (miss.Type == MissionType.Pickup || miss.Type == MissionType.Heist)
                                                        {
                                                            if (miss.FinishedPart1)
                                                            {
                                                                miss.FinishedPart2 = true;

                                                                // Removes the delivered crates. Each pass rescans
                                                                // the hold from the start and removes the first type
                                                                // 14 crate owned by this contact, until MissionCargo
                                                                // crates are gone.
                                                                int numcargo = miss.MissionCargo;
                                                                while (numcargo > 0) //empties the plunder bay.
                                                                {

                                                                    int ctr;
                                                                    bool OK = false;
                                                                    for (ctr = 0; ctr < LocalPlayer.Hold.Count && OK == false; ctr++)
                                                                    {
                                                                        if (LocalPlayer.Hold[ctr].CargoType == 14 && LocalPlayer.Hold[ctr].BelongsTo == miss.MissionContact.Name)
                                                                        {
                                                                            LocalPlayer.Hold.RemoveAt(ctr);
                                                                            OK = true;
                                                                            numcargo -= 1;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // A contact that leads on sends a thank-you the
                                                        // player can answer. It starts inactive with a 2:20
                                                        // timer and is added to the contact list.
                                                        if (miss.LeadsToContact && miss.Type!=MissionType.Hit)
                                                        {
                                                            // Class 2 with CanReply lets reply code 50
                                                            // reactivate this contact when the player answers
                                                            // the note.
                                                            PlayerMessage pm = new PlayerMessage();
                                                            pm.From = miss.MissionContact.Name;
                                                            pm.Title = pm.CreateMissionSubject(true);
                                                            pm.CanReply = true;
                                                            pm.Body = "Hey, great work completing that mission for me.  I have loads more work going on, so if you want some more just shoot a reply my way and I'll send you a job.  Play your cards right and I might have some bigger jobs for you! ";
                                                            pm.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0);
                                                            pm.Class = 2;
                                                            LocalPlayer.Inbox.Insert(0, pm);
                                                            miss.MissionContact.IsActivated = false;
                                                            // TimeSpan(0, 2, 20) is two minutes and twenty
                                                            // seconds. The contact is added inactive with this
                                                            // countdown.
                                                            miss.MissionContact.TimeToNext = new TimeSpan(0, 2, 20);
                                                            LocalPlayer.Contacts.Add(miss.MissionContact);
                                                            PlayerHUD.AddPopUp("New message recieved!", PopUpIcon, PopUpBar);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        PlayerHUD.AddPopUp("You didn't complete the mission\nin time!", PopUpIcon, PopUpBar);
                                                        Cue droidChat9 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                        droidChat9.Play();
                                                        LocalPlayer.Ranking -= miss.Reward / 40000.00f;
                                                        // A late delivery also strips mission crates. Escort
                                                        // crates are the type 14 crates with no owner name;
                                                        // pickup and heist crates are those owned by the
                                                        // contact.
                                                        int numcargo = miss.MissionCargo;
                                                        while (numcargo > 0) //empties the plunder bay and kasino.
                                                        {

                                                            int ctr;
                                                            bool OK = false;
                                                            for (ctr = 0; ctr < LocalPlayer.Hold.Count && OK == false; ctr++)
                                                            {
                                                                if (miss.Type == MissionType.Escort && LocalPlayer.Hold[ctr].CargoType == 14 && string.IsNullOrEmpty(LocalPlayer.Hold[ctr].BelongsTo))
                                                                {
                                                                    LocalPlayer.Hold.RemoveAt(ctr);
                                                                    OK = true;
                                                                    numcargo -= 1;
                                                                }

                                                                // This test does not check CargoType. Any crate
                                                                // whose BelongsTo matches the contact's name is
                                                                // removed, and only mission crates get a BelongsTo
                                                                // in this method.
                                                                if ((miss.Type == MissionType.Pickup || miss.Type == MissionType.Heist) && LocalPlayer.Hold[ctr].BelongsTo == miss.MissionContact.Name)
                                                                {
                                                                    LocalPlayer.Hold.RemoveAt(ctr);
                                                                    OK = true;
                                                                    numcargo -= 1;
                                                                }

                                                            }
                                                        }
                                                    }
                                                    // The mission is marked finished whether or not it
                                                    // was on time.
                                                    MissionsComplete.Add(miss);

                                                    // A taxi passenger leaves at the destination, on
                                                    // time or late.
                                                    if (miss.Type == MissionType.Taxi)
                                                    {
                                                        LocalPlayer.Passengers -= 1;
                                                    }

                                                    // On time, escort crates are matched by type 14 alone;
                                                    // a late delivery has removed them above.
                                                    if (miss.Type == MissionType.Escort && miss.MissionDuration - miss.TimeMissionActive > TimeSpan.Zero)
                                                    {
                                                        int numcargo = miss.MissionCargo;
                                                        while (numcargo > 0) //empties the plunder bay.
                                                        {

                                                            int ctr;
                                                            bool OK = false;
                                                            for (ctr = 0; ctr < LocalPlayer.Hold.Count && OK == false; ctr++)
                                                            {
                                                                if (LocalPlayer.Hold[ctr].CargoType == 14)
                                                                {
                                                                    LocalPlayer.Hold.RemoveAt(ctr);
                                                                    OK = true;
                                                                    numcargo -= 1;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // The thank-you note and contact reactivation go
                                                    // only to two-part missions with both parts done. A
                                                    // reactivated contact waits 8 to 22 minutes, plus 0
                                                    // to 59 seconds, before its next offer.
                                                    if (miss.Type == MissionType.Pickup || miss.Type == MissionType.Kidnap || miss.Type == MissionType.Heist)
                                                    {
                                                        if (miss.FinishedPart1 && miss.FinishedPart2)
                                                        {
                                                            PlayerMessage pm = new PlayerMessage();
                                                            pm.From = miss.MissionContact.Name;
                                                            pm.CanReply = false;
                                                            int variant = Rnd.Next(4);
                                                            pm.Title = "Nice job!";
                                                            pm.Body = "Good work.  The cash should be in your account now.  I'll be in touch with something else for you soon - busy busy busy! ";
                                                            if (variant == 0)
                                                            {
                                                                pm.Title = "Nice job!";
                                                                pm.Body = "Good work.  The cash should be in your account now.  I'll be in touch with something else for you soon - busy busy busy! ";
                                                            }
                                                            if (variant == 1)
                                                            {
                                                                pm.Title = "Well done";
                                                                pm.Body = "That's a nice bit of work chief, there's more coming if you want it.  Just wired the cash over to you.  Laters! ";
                                                            }
                                                            if (variant == 2)
                                                            {
                                                                pm.Title = "Good work.";
                                                                pm.Body = "Job done eh? Very nice, I'm likeing your style.  Don't wander too far if you want more work.  I've sent the cash to you already. ";
                                                            }
                                                            if (variant == 3)
                                                            {
                                                                pm.Title = "Good shot!";
                                                                pm.Body = "YOu got that done nice and sharp, well done.  The cash is with you now, and I'll be in touch with more work soon.  Don't forget to upgrade your ship systems for higher-paid work. ";
                                                            }
                                                            if (variant == 4)
                                                            {
                                                                pm.Title = "Nice";
                                                                pm.Body = "Excellent job, I'm happy to pay you for your efforts.  I'll be throwing you some more jobs shortly, make sure you're upgraing your ship if you want some more lucrative work. ";
                                                            }

                                                            pm.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0);
                                                            pm.Class = 1;
                                                            LocalPlayer.Inbox.Insert(0, pm);

                                                            foreach (Contact c in LocalPlayer.Contacts)
                                                            {
                                                                // Contacts are matched by name, not by reference, so
                                                                // every list entry with that name is reactivated.
                                                                if (c.Name == miss.MissionContact.Name)
                                                                {
                                                                    c.IsActivated = true;
                                                                    c.TimeToNext = new TimeSpan(0, 8 + Rnd.Next(15), Rnd.Next(60));
                                                                    c.CompletedMissions += 1;
                                                                }
                                                            }

                                                            PlayerHUD.AddPopUp("New message recieved!", PopUpIcon, PopUpBar);

                                                            Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                            droidChat1.Play();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (MissionsComplete.Count > 0)
                                        {
                                            foreach (Mission miss in MissionsComplete)
                                            {
                                                // Remove works by reference, so each finished
                                                // mission leaves the list once, and one completion
                                                // is counted for each.
                                                LocalPlayer.EnrolledMissions.Remove(miss);
                                                LocalPlayer.CompletedMissions++;
                                                // Log category 4 is used for mission events
                                                // throughout this method.
                                                LocalPlayer.AddToLog(4, LocalPlayer.CurrentSolarSystem, "A mission was sucessfuly completed. ");
                                            }
                                        }
                                    }


                                }
                            }

                            #endregion

                            #region Intohypercode

                            // Hyperspace. The effects start once per jump, and clearing
                            // dontSaveGame lets the arrival autosave.
                            if (LocalPlayer.IntoHyperSpace)
                            {
                                if (!HyperSpaceFXPlayed)
                                {
                                    HyperSpaceFX = WeaponsSoundBank.GetCue("HyperspaceFX");
                                    HyperSpaceFX.Play();
                                    HyperSpaceFXPlayed = true;
                                    LocalPlayer.Presence = GamerPresenceMode.TimeAttack;
                                    dontSaveGame = false;
                                }

                                // The player keeps accelerating until speed reaches 150000. The
                                // jump happens on the first frame at or above that speed.
                                if (LocalPlayer.Velocity.Length() < 150000)
                                {
                                    // LocalPlayer.Update also runs later in this frame, so during
                                    // the run-up it is called twice per frame.
                                    LocalPlayer.Update(gameTime, CurrentSolarSystem.Station.Position);
                                }
                                else
                                {
                                    Vector2 jumpdist1 = new Vector2(Sector[LocalPlayer.CurrentSolarSystem].Position.X, Sector[LocalPlayer.CurrentSolarSystem].Position.Z);
                                    Vector2 jumpdist2 = new Vector2(Sector[LocalPlayer.TargetSolarSystem].Position.X, Sector[LocalPlayer.TargetSolarSystem].Position.Z);

                                    // Fuel cost is a quarter of the distance on the X–Z plane,
                                    // ignoring Y. Systems 40 apart cost 10 fuel.
                                    LocalPlayer.Fuel -= Vector2.Distance(jumpdist1, jumpdist2) / 4;
                                    // The star field particles get a one-second life and are
                                    // reinitialised, so the stars from the old system clear
                                    // quickly after the jump.
                                    starFieldParts.settings.Duration = TimeSpan.FromSeconds(1);
                                    starFieldParts.Initialize();
                                    // Every per-system list is emptied and the new system is
                                    // seeded from its sector entry. CreatingSolarSystem makes the
                                    // generation block run from the next frame. The player arrives
                                    // at a random point within about ±100000 on X and Z and ±40000
                                    // on Y.
                                    LocalPlayer.CurrentSolarSystem = LocalPlayer.TargetSolarSystem;
                                    Enemies.Clear();
                                    Lasers.Clear();
                                    Police.Clear();
                                    MiningDroids.Clear();
                                    FloatingCargo.Clear();

                                    CurrentSolarSystem = new solarSystem();
                                    CurrentSolarSystem.SeedSolarSystem(Sector[LocalPlayer.CurrentSolarSystem].Position, Sector[LocalPlayer.CurrentSolarSystem].Seed1, Sector[LocalPlayer.CurrentSolarSystem].Seed2, Sector[LocalPlayer.CurrentSolarSystem].Seed3, Sector[LocalPlayer.CurrentSolarSystem].Seed4);
                                    CreatingSolarSystem = true;
                                    CurrentPlanet = 0;
                                    LocalPlayer.Position = new Vector3(Rnd.Next(200000) - 100000, Rnd.Next(80000) - 40000, Rnd.Next(200000) - 100000);
                                    LocalPlayer.AddToLog(5, 0, "Hyperspace jump to " + Sector[LocalPlayer.CurrentSolarSystem].Name + " completed.");
                                    // VisitedSystems holds each system once, so its count is the
                                    // number of distinct systems visited.
                                    if (LocalPlayer.VisitedSystems.IndexOf(LocalPlayer.CurrentSolarSystem) == -1)
                                    {
                                        LocalPlayer.VisitedSystems.Add(LocalPlayer.CurrentSolarSystem);
                                    }
                                    // Visited on the sector entry is set on every arrival by jump,
                                    // separately from the VisitedSystems list.
                                    Sector[LocalPlayer.CurrentSolarSystem].Visited = true;
                                    // MainGameRunning stays false until the completion block sets
                                    // it again. Returning skips the rest of this frame and
                                    // base.Update.
                                    MainGameRunning = false;
                                    return;
                                }
                            }
                        
                            #endregion

                            // Everything below needs normal space. During the jump run-up, only
                            // the hyperspace code above works on the player.
                            if (!LocalPlayer.IntoHyperSpace)
                            {
                                #region apply gravity
                                // DoGravity is called with true for the player and with false for
                                // racers further down.
                                DoGravity(gameTime, LocalPlayer, true);
                                #endregion

                                #region firemissiles

                                // Firing needs a lock on an AI ship that still exists by name. A
                                // missile launches only if the target is closer than 70000;
                                // otherwise a warning is shown and the request dropped.
                                // LoadedMissile must be below 4, the number of slots.
                                if (LocalPlayer.FiringMissile && LocalPlayer.LockTargetClass == TargetType.AI)
                                {
                                    if((EnemyNamed(LocalPlayer.TargetName))>-1)
                                    {
                                        if (LocalPlayer.LoadedMissile < 4 && LocalPlayer.Missiles[LocalPlayer.LoadedMissile] != null && Vector3.Distance(LocalPlayer.Position, LocalPlayer.Target.Position) < 70000)
                                        {
                                            LocalPlayer.Missiles[LocalPlayer.LoadedMissile].Fire(LocalPlayer.Position, LocalPlayer.Direction, 12, LocalPlayer.Up, LocalPlayer.Right, LocalPlayer.Velocity);
                                            LocalPlayer.Missiles[LocalPlayer.LoadedMissile].TargetName = Enemies[LocalPlayer.Missiles[LocalPlayer.LoadedMissile].TargetIndex].Name;
                                            LocalPlayer.Missiles[LocalPlayer.LoadedMissile].FiredBy = -10;
                                            LocalPlayer.Missiles[LocalPlayer.LoadedMissile].ChasePosition = Enemies[EnemyNamed(LocalPlayer.TargetName)].Position;
                                            // An immediate Update moves the missile on the frame
                                            // it is launched, so it starts travelling without
                                            // waiting a frame.
                                            LocalPlayer.Missiles[LocalPlayer.LoadedMissile].Update(gameTime);
                                            Cue missileLaunch = WeaponsSoundBank.GetCue("MissileLaunched");
                                            missileLaunch.Play();
                                            LocalPlayer.FiringMissile = false;
                                            LocalPlayer.LockAcquired = false;
                                            // The lock and target are released as soon as the
                                            // missile leaves.
                                            LocalPlayer.Target = null;
                                        }

                                        // FiringMissile is tested again here because a successful
                                        // launch above has just cleared it. At most one of the two
                                        // blocks acts on any frame.
                                        if (LocalPlayer.LoadedMissile < 4 && LocalPlayer.FiringMissile && LocalPlayer.Missiles[LocalPlayer.LoadedMissile] != null && Vector3.Distance(LocalPlayer.Position, LocalPlayer.Target.Position) >= 70000)
                                        {
                                            PlayerHUD.AddPopUp("Enemy outside missile range!", WarningIcon, WarningBar);
                                            // When LoadedMissile is 4 or its slot is empty,
                                            // neither block runs and FiringMissile stays set for
                                            // later frames.
                                            LocalPlayer.FiringMissile = false;
                                        }

                                    }
                                }

                                // Launched missiles find their target again by name every frame,
                                // because indexes into Enemies do not stay valid as ships are
                                // added and removed. A missile whose target is gone gets zero
                                // velocity. The check below treats that as a detonation in the
                                // same frame.
                                for (int i = 0; i < 4; i++)
                                {
                                    if (LocalPlayer.Missiles[i] != null)
                                    {
                                        if (LocalPlayer.Missiles[i].Velocity != Vector3.Zero && LocalPlayer.Missiles[i].Launched)
                                        {
                                            LocalPlayer.Missiles[i].TargetIndex = EnemyNamed(LocalPlayer.Missiles[i].TargetName);
                                            
                                            if (LocalPlayer.Missiles[i].TargetIndex > -1)
                                            {
                                                LocalPlayer.Missiles[i].ChasePosition = Enemies[LocalPlayer.Missiles[i].TargetIndex].Position;
                                                LocalPlayer.Missiles[i].TargetIndex = EnemyNamed(LocalPlayer.Missiles[i].TargetName);
                                            }
                                            else
                                            {
                                                LocalPlayer.Missiles[i].Velocity = Vector3.Zero;
                                            }

                                            LocalPlayer.Missiles[i].Update(gameTime);
                                            // One smoke particle per frame at the missile's
                                            // position draws its trail.
                                            smokePlumeParticles.AddParticle(LocalPlayer.Missiles[i].Position, Vector3.Zero);
                                        }
                                        // Zero velocity on a launched missile means it has ended.
                                        // Explosion particles are spawned and the slot is emptied,
                                        // so it can be refilled by a purchase or a restock.
                                        if (LocalPlayer.Missiles[i].Velocity == Vector3.Zero && LocalPlayer.Missiles[i].Launched)
                                        {
                                            explosionParticles.AddParticle(LocalPlayer.Missiles[i].Position, Vector3.Zero);
                                            // The velocity is zero at this point, so the trail
                                            // particle added at detonation does not move.
                                            projectileTrailParticles.AddParticle(LocalPlayer.Missiles[i].Position, (LocalPlayer.Missiles[i].Velocity / 3));
                                            LocalPlayer.Missiles[i] = null;
                                        }
                                    }
                                }

                                // A laser request fires once and is then cleared.
                                if (LocalPlayer.FiringLaser)
                                {
                                    // LaserFire acts for the player, and ShotsFired counts every
                                    // fire request that reaches this point.
                                    LaserFire(LocalPlayer);
                                    LocalPlayer.ShotsFired++;

                                    LocalPlayer.FiringLaser = false;
                                }
                                #endregion
                               
                                // Open-space work runs only while undocked: locking, pickup, hits,
                                // power-ups and docking range.
                                if (!LocalPlayer.Docked)
                                    {
                                        #region lockon

                                        if (LocalPlayer.LockAcquired)
                                        {
                                            // During the tutorial, a lock completes a WaitForLock
                                            // step and restarts the step timer.
                                            LocalPlayer.TargetIndex = EnemyNamed(LocalPlayer.TargetName);
                                            
                                            if (LocalPlayer.FlightTutorialInProgress)
                                            {
                                                // FlightTutorialStage indexes FlightTutorial
                                                // directly, so the stage must stay within the list
                                                // while the tutorial is in progress.
                                                if (FlightTutorial[LocalPlayer.FlightTutorialStage].Action == TutStepMode.WaitForLock)
                                                {
                                                    FlightTutorialStarted = DateTime.Now;
                                                    LocalPlayer.FlightTutorialStage += 1;
                                                }
                                            }
                                        }
                                        
                                        

                                        // LockMade and LockCleared are one-frame signals: each
                                        // plays its sound here and is then cleared.
                                        if (LocalPlayer.LockMade)
                                        {
                                            Cue lockon = WeaponsSoundBank.GetCue("LockOn");
                                            lockon.Play();
                                            LocalPlayer.LockMade = false;
                                            LocalPlayer.Presence = GamerPresenceMode.PlayingMinigame;
                                        }

                                        if (LocalPlayer.LockCleared)
                                        {
                                            Cue lockcancel = WeaponsSoundBank.GetCue("LockCancel");
                                            lockcancel.Play();
                                            LocalPlayer.LockCleared = false;
                                            LocalPlayer.Presence = GamerPresenceMode.ScenarioMode;

                                            // Clearing a lock also unlocks any missile that was
                                            // locked but not yet launched.
                                            for (int i = 0; i < 4; i++)
                                            {
                                                // Launched missiles keep their Locked state. Only
                                                // missiles still waiting in their slots are
                                                // released.
                                                if (LocalPlayer.Missiles[i] != null && !LocalPlayer.Missiles[i].Launched && LocalPlayer.Missiles[i].Locked)
                                                {
                                                    LocalPlayer.Missiles[i].Locked = false;
                                                }
                                            }
                                        }

                                        // Lock candidates. A ray along the ship's heading is
                                        // tested against every mesh sphere of each undocked enemy,
                                        // with radii doubled to widen the hit area. A hit counts
                                        // when it lies more than 100 units along the ray and the
                                        // sphere's centre is within 700000.
                                        Ray LockRay = new Ray(LocalPlayer.Position, LocalPlayer.Direction);
                                        // LockAvailable is rebuilt each frame and becomes true
                                        // only if some mesh sphere is hit below.
                                        LocalPlayer.LockAvailable = false;
                                        foreach (aiPlayer Aijet in Enemies)
                                        {
                                            if (!Aijet.Docked)
                                            {
                                                // ModelZoo is indexed by the enemy's Model number,
                                                // and every mesh of that model is tested on its own.
                                                foreach (ModelMesh mesh in ModelZoo[Aijet.Model].Meshes)
                                                {
                                                    BoundingSphere modelSphere = mesh.BoundingSphere;
                                                    // Mesh spheres are in model space. Only the ship's
                                                    // position is added, and rotation and scale are not
                                                    // applied, so the doubled radius covers the
                                                    // difference.
                                                    modelSphere.Center = modelSphere.Center + Aijet.Position;
                                                    modelSphere.Radius = modelSphere.Radius * 2.0f;
                                                    float? result = LockRay.Intersects(modelSphere);
                                                    // A miss gives null, and a lifted comparison with
                                                    // null is false, so a miss fails the first test
                                                    // before HasValue is read. A hit at 50 units fails
                                                    // as too close, and one at 3000 passes.
                                                    if (result > 100 && result.HasValue && Vector3.Distance(modelSphere.Center, LocalPlayer.Position)<700000)
                                                    {
                                                        LocalPlayer.LockAvailable = true;
                                                        // The candidate changes only while no lock is held,
                                                        // so an existing lock never jumps to another ship.
                                                        if (!LocalPlayer.LockAcquired)
                                                        {
                                                            LocalPlayer.LockTargetClass = TargetType.AI;
                                                            // Several ships can be hit in one frame. With no
                                                            // lock held, the last hit in Enemies order becomes
                                                            // the candidate.
                                                            LocalPlayer.LockTargetIndex = EnemyNamed(Aijet.Name);
                                                            LocalPlayer.TargetName = Aijet.Name;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (LocalPlayer.LockAcquired)
                                        {
                                            
                                           LocalPlayer.TargetIndex = EnemyNamed(LocalPlayer.TargetName);

                                            // If the locked ship is gone, the lock is dropped and
                                            // LockCleared is raised, so the cancel sound plays on
                                            // the next frame.
                                            if (LocalPlayer.TargetIndex < 0)
                                            {
                                                LocalPlayer.LockAcquired = false;

                                                LocalPlayer.LockCleared = true;
                                            }
                                            else
                                            {
                                                // The target is looked up again by name, after
                                                // TargetIndex was checked just above.
                                                LocalPlayer.Target = Enemies[EnemyNamed(LocalPlayer.TargetName)];
                                            }
                                        }

                                        #endregion

                                        #region floatingcargocollisionhandling

                                        // Pickup works in two passes. The first marks crates
                                        // (Status 1) and moves them into the hold. The second
                                        // announces them and removes them from FloatingCargo. The
                                        // split is needed because FloatingCargo cannot change
                                        // inside the foreach.
                                        int CapturedCount = 0;

                                        foreach (Crate crate in FloatingCargo)
                                        {
                                            // Pickup range is 500, and the hold needs a free slot.
                                            // Power-up crates (type 13) are taken only while fewer
                                            // than four power-ups are held.
                                            if (Vector3.Distance(crate.Position, LocalPlayer.Position) < 500 && crate.Status == 0 && LocalPlayer.Hold.Count < LocalPlayer.HoldCapacity)
                                            {
                                                if (crate.CargoType != 13 || (crate.CargoType == 13 && LocalPlayer.PowerUps.Count < 4))
                                                {
                                                    crate.Status = 1;
                                                    crate.Capture();
                                                    LocalPlayer.CollectedCargo++;
                                                    // This runs right after CollectedCargo rises, so a
                                                    // collection medal can be awarded on the same frame
                                                    // as the pickup.
                                                    ManageAwardMedals();
                                                    LocalPlayer.Hold.Add(crate);
                                                    LocalPlayer.ShowLastCargo = 1.00f;
                                                    LocalPlayer.LastCargo = crate.CargoType;
                                                    CapturedCount += 1;
                                                    LocalPlayer.Presence = GamerPresenceMode.Paused;
                                                }
                                            }
                                            // Within 200 of a crate with a full hold, a "full"
                                            // line is added on every frame.
                                            if (Vector3.Distance(crate.Position, LocalPlayer.Position) < 200 && crate.Status == 0 && LocalPlayer.Hold.Count >= LocalPlayer.HoldCapacity)
                                            {
                                                HLine FullHold = new HLine();
                                                FullHold.BaseColour = Color.LightGreen.ToVector3();
                                                FullHold.Fade = 1.00f;
                                                FullHold.Text = "Cargo bay FULL!";
                                                PlayerHUD.HUDLines.Add(FullHold);
                                            }
                                        }

                                        // RemoveAt shifts later crates down one place, so the
                                        // crate right after a removed one is skipped in that pass.
                                        // The while loop repeats the scan until all CapturedCount
                                        // crates have been announced and removed.
                                        while (CapturedCount > 0)
                                        {
                                            for (int i = 0; i < FloatingCargo.Count; i++)
                                            {
                                                if (FloatingCargo[i].Status == 1)
                                                {
                                                    HLine HL = new HLine();
                                                    if (FloatingCargo[i].CargoType != 13)
                                                    {
                                                        HL.BaseColour = Color.LightGreen.ToVector3();
                                                        HL.Fade = 1.00f;
                                                        // CargoCatagory is indexed by CargoType, so every
                                                        // crate type that can float must be a valid index
                                                        // into it.
                                                        HL.Text = "1 crate of " + CargoCatagory[FloatingCargo[i].CargoType].Name + " captured!";
                                                        Cue cargocollect = WeaponsSoundBank.GetCue("CargoCollect");
                                                        cargocollect.Play();
                                                    }

                                                    if (FloatingCargo[i].CargoType == 13)
                                                    {
                                                        HL.BaseColour = Color.HotPink.ToVector3();
                                                        HL.Fade = 1.00f;
                                                        HL.Text = "** Power-Up crate captured! **";
                                                        Cue powerUpCollect = WeaponsSoundBank.GetCue("PowerUpCollect");
                                                        powerUpCollect.Play();
                                                        LocalPlayer.AddToLog(2, 0, "A powerup was captured in free space. ");
                                                    }


                                                    PlayerHUD.HUDLines.Add(HL);
                                                    CapturedCount--;
                                                    FloatingCargo.RemoveAt(i);
                                                    LocalPlayer.CargoStatus = 5f;

                                                }
                                            }
                                        }
                                        #endregion

                                        #region hitbylaser
                                        if (!LocalPlayer.Docked)
                                        {

                                            foreach (laser lz in Lasers)
                                            {


                                                // Hits count within 400 units, and lasers with
                                                // FiredBy -1 never hurt the player. A laser that
                                                // hits is spent by zeroing its velocity and
                                                // position.
                                                if (Vector3.Distance(lz.Position, LocalPlayer.Position) < 400 && lz.FiredBy != -1)
                                                {
                                                    LocalPlayer.TakeHit(lz.Damage);
                                                    // The siren and popup repeat at most every five
                                                    // seconds, but the damage applies on every hit.
                                                    if (NextLaserHit < DateTime.Now)
                                                    {
                                                        NextLaserHit = DateTime.Now + new TimeSpan(0, 0, 5);
                                                        Cue incomingfiresiren = WeaponsSoundBank.GetCue("IncomingFireSiren");
                                                        incomingfiresiren.Play();
                                                        PlayerHUD.AddPopUp("INCOMING FIRE!", WarningIcon, WarningBar);
                                                        LocalPlayer.PanelIcon = 0;
                                                    }

                                                    LocalPlayer.Presence = GamerPresenceMode.PlayingMinigame;

                                                    lz.Velocity = Vector3.Zero;
                                                    lz.Position = Vector3.Zero;

                                                    Cue explosion = WeaponsSoundBank.GetCue("FullExplosion");
                                                    Cue explosion2 = WeaponsSoundBank.GetCue("FullExplosion");
                                                    SoundEar.Position = Vector3.Zero;
                                                    SoundSource.Position = Vector3.Zero;
                                                    // XNA requires Apply3D before Play for a cue to be
                                                    // positioned in 3D. Here the ear and the source are
                                                    // both at the origin.
                                                    explosion.Apply3D(SoundEar, SoundSource);
                                                    SoundSource.Position = lz.Position;
                                                    SoundEar.Position = LocalPlayer.Position;
                                                    explosion2.Apply3D(SoundEar, SoundSource);
                                                    explosion2.Play();
                                                    explosion.Play();
                                                    // A hit sets ShieldStatus to 2. Death sets it to 0.
                                                    LocalPlayer.ShieldStatus = 2;
                                                }
                                            }
                                        }

                                        #endregion

                                        #region boostoff
                                        // Laser boost (mode 2) lasts one minute from
                                        // LaserBoostStart, then drops back to mode 1.
                                        if (LocalPlayer.LaserMode == 2 && DateTime.Now - LocalPlayer.LaserBoostStart > new TimeSpan(0, 1, 0))
                                        {
                                            LocalPlayer.LaserMode = 1;
                                            HLine HL = new HLine();
                                            HL.BaseColour = Color.HotPink.ToVector3();
                                            HL.Fade = 1.00f;
                                            HL.Text = "Laser Boost deactivated.";
                                            PlayerHUD.HUDLines.Add(HL);
                                        }
                                        #endregion
                                        #region powerup

                                        // Using a power-up removes its crate from the hold, by the
                                        // index stored on the power-up. Type 0 refills every empty
                                        // missile slot. Type 1 starts the one-minute laser boost.
                                        // Type 2 pulls loose crates within 50000 to the player.
                                        if (LocalPlayer.UsingActivePowerUp)
                                        {
                                            Cue powerup = WeaponsSoundBank.GetCue("PowerUpUsePRE");
                                            powerup.Play();
                                            // Each branch removes the crate at the power-up's
                                            // CargoIndex, which shifts every later crate in the
                                            // hold down one place.
                                            if (LocalPlayer.PowerUps[LocalPlayer.ActivePowerUp].Type == 0)
                                            {
                                                for (int i = 0; i < 4; i++)
                                                {
                                                    if (LocalPlayer.Missiles[i] == null)
                                                    {
                                                        // Only empty slots are filled. Missiles already
                                                        // held, launched or not, are kept as they are.
                                                        LocalPlayer.Missiles[i] = new missile();
                                                    }
                                                }

                                                LocalPlayer.Hold.RemoveAt(LocalPlayer.PowerUps[LocalPlayer.ActivePowerUp].CargoIndex);
                                                HLine HL = new HLine();
                                                HL.BaseColour = Color.HotPink.ToVector3();
                                                HL.Fade = 1.00f;
                                                HL.Text = "Missiles re-stocked!";
                                                PlayerHUD.HUDLines.Add(HL);
                                            }

                                            if (LocalPlayer.PowerUps[LocalPlayer.ActivePowerUp].Type == 1)
                                            {
                                                LocalPlayer.Hold.RemoveAt(LocalPlayer.PowerUps[LocalPlayer.ActivePowerUp].CargoIndex);
                                                LocalPlayer.LaserMode = 2;
                                                LocalPlayer.LaserBoostStart = DateTime.Now;
                                                HLine HL = new HLine();
                                                HL.BaseColour = Color.HotPink.ToVector3();
                                                HL.Fade = 1.00f;
                                                HL.Text = "Laser Boost activated for 60 seconds!";
                                                PlayerHUD.HUDLines.Add(HL);
                                            }

                                            if (LocalPlayer.PowerUps[LocalPlayer.ActivePowerUp].Type == 2)
                                            {
                                                LocalPlayer.Hold.RemoveAt(LocalPlayer.PowerUps[LocalPlayer.ActivePowerUp].CargoIndex);
                                                foreach (Crate crate in FloatingCargo)
                                                {
                                                    // The test Hold.Count - 1 < HoldCapacity passes up
                                                    // to a hold of exactly HoldCapacity crates. For
                                                    // capacity 20 it passes at 20 and fails at 21.
                                                    if (Vector3.Distance(LocalPlayer.Position, crate.Position) < 50000 && LocalPlayer.Hold.Count - 1 < LocalPlayer.HoldCapacity)
                                                    {
                                                        teleportParticles.AddParticle(crate.Position, crate.Velocity);
                                                        teleportParticles.AddParticle(crate.Position, crate.Velocity);
                                                        teleportParticles.AddParticle(crate.Position, crate.Velocity);
                                                        teleportParticles.AddParticle(crate.Position, crate.Velocity);
                                                        // Teleported crates are only moved onto the player.
                                                        // The 500-unit pickup check collects them on the
                                                        // next frame if there is room.
                                                        crate.Position = LocalPlayer.Position;
                                                    }
                                                }

                                                HLine HL = new HLine();
                                                HL.BaseColour = Color.HotPink.ToVector3();
                                                HL.Fade = 1.00f;
                                                HL.Text = "Cargo Capture Teleport Completed!";
                                                PlayerHUD.HUDLines.Add(HL);
                                            }

                                            // Cleared whatever the type. An unknown Type therefore
                                            // still plays the sound and uses up the request, but
                                            // removes no crate.
                                            LocalPlayer.UsingActivePowerUp = false;
                                        }

                                        #endregion

                                        #region endofmissioncheck

                                        // HarryInProgress is rebuilt every frame from the enrolled
                                        // missions. While it holds, enemies attacking the player
                                        // are sent after other targets.
                                        HarryInProgress = false;
                                        int EndMissionIndex = -1;
                                        foreach (Mission m in LocalPlayer.EnrolledMissions)
                                        {
                                            if(m.Type == MissionType.Harry && m.ActionSystem == LocalPlayer.CurrentSolarSystem)
                                            {
                                                HarryInProgress = true;
                                                // The loop keeps overwriting EndMissionIndex, so it
                                                // ends on the last Harry mission for this system.
                                                EndMissionIndex = LocalPlayer.EnrolledMissions.IndexOf(m);
                                                LocalPlayer.Presence = GamerPresenceMode.EditingLevel;

                                                // This runs on every frame while a Harry mission is
                                                // active here, so no enemy can keep attacking the
                                                // player.
                                                foreach (aiPlayer ai in Enemies)
                                                {
                                                    if (ai.ShipBehaviour == ShipMode.AttackPlayer)
                                                    {
                                                        ChooseNewAITarget(ai, ai.RndGen);
                                                    }
                                                }
                                            }
                                        }

                                        // The Harry mission finishes when no enemies are left
                                        // after HarryEnemiesDone, which sets FinishedPart1. Under
                                        // ten minutes of mission time also sets FinishedPart2, which
                                        // the payout code further down pays the reward for.
                                        if (HarryInProgress && Enemies.Count == 0  && EndMissionIndex != -1 && HarryEnemiesDone )
                                        {

                                            PlayerHUD.AddPopUp("All targets destroyed!", WarningIcon, WarningBar);
                                            // With FinishedPart1 set, the payout loop further down
                                            // pays the mission in this same frame.
                                            LocalPlayer.EnrolledMissions[EndMissionIndex].FinishedPart1 = true;
                                            Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                            droidChat1.Play();
                                            LocalPlayer.Presence = GamerPresenceMode.ScenarioMode;

                                            Mission m = LocalPlayer.EnrolledMissions[EndMissionIndex];
                                            if (m.TimeMissionActive < new TimeSpan(0, 10, 0))
                                            {
                                                PlayerHUD.AddPopUp("Bonus!  Mission completed in\n"+m.TimeMissionActive.ToString(), WarningIcon, WarningBar);
                                                LocalPlayer.EnrolledMissions[EndMissionIndex].FinishedPart2 = true;
                                            }
                                            else
                                            {
                                                PlayerHUD.AddPopUp("No bonus - you took too long to\ncomplete the mission!", WarningIcon, WarningBar);
                                                LocalPlayer.EnrolledMissions[EndMissionIndex].FinishedPart2 = false;
                                                LocalPlayer.Presence = GamerPresenceMode.ScenarioMode;
                                            }
                                        }

                                        #endregion

                                        // A camera change is applied once and the flag is cleared.
                                        // It uses the same two-per-setting index as above.
                                        if (LocalPlayer.CameraChange)
                                        {
                                            Camera.LookAtOffset = CameraLookAtOffsets[2 * gameOptions[0].currentSetting + LocalPlayer.CameraNumber];
                                            Camera.DesiredPositionOffset = CameraPositionOffsets[2 * gameOptions[0].currentSetting + LocalPlayer.CameraNumber];
                                            LocalPlayer.CameraChange = false;
                                        }

                                        // Docking is offered within 5000 units of the station.
                                        LocalPlayer.DockAvailable = false;

                                        if (Vector3.Distance(LocalPlayer.Position, CurrentSolarSystem.Station.Position) < 5000)
                                        {
                                            LocalPlayer.DockAvailable = true;
                                        }

                                    }

                                

                                    // Station and onboard-computer screens. Screen actions arrive
                                    // as ComputerFeedback codes, and a handler resets the code to
                                    // 0 once it has dealt with it.
                                    if (LocalPlayer.Docked || LocalPlayer.OnBoardInUse)
                                    {
                                        // While docked, the player is pinned next to the station.
                                        if (LocalPlayer.Docked)
                                        {
                                            // This is reset every frame while docked, to 100 units
                                            // along each axis from the station, before the player
                                            // update runs later in the frame.
                                            LocalPlayer.Position = CurrentSolarSystem.Station.Position + new Vector3(100, 100, 100);
                                        }

                                        LocalPlayer.Presence = GamerPresenceMode.SurvivalMode;
                                        // Code 100: undocking is refused until the tutorial is
                                        // done.
                                        if (LocalPlayer.ComputerFeedback == 100)
                                        {
                                            PlayerHUD.AddPopUp("You can't undock until you've completed\nthe tutorial!", PopUpIcon, PopUpBar);
                                            LocalPlayer.ComputerFeedback = 0;
                                            Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                            droidChat1.Play();
                                        }

                                        #region 28-05-08code

                                        // Loads a pickup mission's cargo that did not fit at
                                        // docking time, once the hold has room for all of it.
                                        if (WaitingToStockMission != null)
                                        {
                                            if (LocalPlayer.HoldCapacity - LocalPlayer.Hold.Count >= WaitingToStockMission.MissionCargo)
                                            {
                                                // FinishedPart1 is checked so that a mission already
                                                // loaded another way is not stocked twice.
                                                if (!WaitingToStockMission.FinishedPart1)
                                                {
                                                    for (int i = 0; i < WaitingToStockMission.MissionCargo; i++)
                                                    {
                                                        Crate cr = new Crate();
                                                        cr.CargoType = 14;
                                                        cr.PurchasedInSystem = LocalPlayer.CurrentSolarSystem;
                                                        cr.PurchasedValue = 0.00f;
                                                        cr.Capture();
                                                        cr.BelongsTo = WaitingToStockMission.MissionContact.Name;
                                                        LocalPlayer.Hold.Add(cr);
                                                        PlayerHUD.AddPopUp("The cargo for " + WaitingToStockMission.MissionContact.Name + "\nhas been loaded!", PopUpIcon, PopUpBar);
                                                        PlayerHUD.AddPopUp("Dock at " + Sector[WaitingToStockMission.EndSystem].Name + "\nto deliver the cargo.", PopUpIcon, PopUpBar);
                                                    }


                                                    int waitingIndex;

                                                    // The waiting mission is looked up by reference. If
                                                    // it is no longer in the list, a mission with the
                                                    // same Reward is used instead, and when several
                                                    // match, the last one in the list wins.
                                                    waitingIndex = LocalPlayer.EnrolledMissions.IndexOf(WaitingToStockMission);
                                                    if (waitingIndex == -1)
                                                    {
                                                        foreach (Mission mss in LocalPlayer.EnrolledMissions)
                                                        {
                                                            if (mss.Reward == WaitingToStockMission.Reward)
                                                            {
                                                                waitingIndex = LocalPlayer.EnrolledMissions.IndexOf(mss);
                                                            }
                                                        }
                                                    }
                                                    if (waitingIndex != -1)
                                                    {
                                                        LocalPlayer.EnrolledMissions[waitingIndex].FinishedPart1 = true;
                                                    }
                                                    // Cleared whether or not a matching mission was
                                                    // found, so the waiting cargo is loaded only once.
                                                    WaitingToStockMission = null;
                                                }
                                            }
                                        }

                                            #endregion

                                        #region gamefeedback

                                        // Code 50: reply to the selected message. A class 2
                                        // message reactivates the sender's contact. A class 3
                                        // message carries an offered mission, which is enrolled on
                                        // reply. A message can be replied to only once.
                                        if (LocalPlayer.ComputerFeedback == 50)
                                        {
                                            // The code is cleared first, so the reply is handled
                                            // only once, even though the message fields are read
                                            // afterwards.
                                            LocalPlayer.ComputerFeedback = 0;
                                            // SelectedMessage indexes the inbox directly, so it
                                            // must point at the message the screen is showing.
                                            LocalPlayer.Inbox[LocalPlayer.SelectedMessage].Replied = true;
                                            LocalPlayer.MessageScreenMode = 0;
                                            if (LocalPlayer.Inbox[LocalPlayer.SelectedMessage].Class == 2)
                                            {
                                                int indexf = -1;
                                                // If names repeat, the last contact with the
                                                // sender's name is the one reactivated.
                                                foreach (Contact c in LocalPlayer.Contacts)
                                                {
                                                    if (c.Name == LocalPlayer.Inbox[LocalPlayer.SelectedMessage].From)
                                                    {
                                                        indexf = LocalPlayer.Contacts.IndexOf(c);
                                                    }
                                                }
                                                if (indexf != -1)
                                                {
                                                    LocalPlayer.Contacts[indexf].IsActivated = true;
                                                }
                                            }

                                            if (LocalPlayer.Inbox[LocalPlayer.SelectedMessage].Class == 3)
                                            {
                                                if (LocalPlayer.Inbox[LocalPlayer.SelectedMessage].OfferedMission != null)
                                                {
                                                    // The mission object held by the message is enrolled
                                                    // as it is, so the message and the roster share the
                                                    // same instance.
                                                    LocalPlayer.EnrolledMissions.Add(LocalPlayer.Inbox[LocalPlayer.SelectedMessage].OfferedMission);
                                                    PlayerHUD.AddPopUp("Mission accepted!  Check your\nroster for details. ", PopUpIcon, PopUpBar);


                                                    // FindAndKill. The target ship is created now, with
                                                    // the mission's target name and one to three
                                                    // escorts, and placed in ExternalEnemies for its
                                                    // action system.
                                                    if (LocalPlayer.Inbox[LocalPlayer.SelectedMessage].OfferedMission.Type == MissionType.FindAndKill)
                                                    {
                                                        Mission m = LocalPlayer.Inbox[LocalPlayer.SelectedMessage].OfferedMission;
                                                        aiPlayer killship = new aiPlayer();
                                                        // Rnd.Next(7) is remapped to the value passed to
                                                        // Initialize. 0 and 3 both give 0, and the rest give
                                                        // 9, 11, 10, 13 and 14, so 0 comes up twice as often
                                                        // as any other value.
                                                        int modelIndex = Rnd.Next(7);
                                                        if (modelIndex == 1)
                                                        {
                                                            modelIndex = 9;
                                                        }
                                                        if (modelIndex == 2)
                                                        {
                                                            modelIndex = 11;
                                                        }
                                                        if (modelIndex == 3)
                                                        {
                                                            modelIndex = 0;
                                                        }
                                                        if (modelIndex == 4)
                                                        {
                                                            modelIndex = 10;
                                                        }
                                                        if (modelIndex == 5)
                                                        {
                                                            modelIndex = 13;
                                                        }
                                                        if (modelIndex == 6)
                                                        {
                                                            modelIndex = 14;
                                                        }
                                                        // The ship is built near the player's current
                                                        // position with the planet target and ToPlanet mode,
                                                        // then assigned to the mission's action system,
                                                        // which can be a different system.
                                                        killship.Initialize(gameTime, TargetType.Planet, 3, ShipMode.ToPlanet, modelIndex, LocalPlayer.Position, 23);
                                                        killship.CurrentSolarSystem = m.ActionSystem;
                                                        killship.Name = m.MainTargetName;
                                                        killship.IsMissionEnemy = true;
                                                        killship.IsBeingEscorted = true;
                                                        killship.Escorts = 1+Rnd.Next(3);
                                                        // The target carries no bounty of its own.
                                                        killship.Bounty = 0.00f;

                                                        // It goes into ExternalEnemies, not Enemies. The
                                                        // scanner and the lock ray in this method never see
                                                        // it there.
                                                        ExternalEnemies.Add(killship);

                                                    }
                                                    // Accepting a contact's mission silences that
                                                    // contact for 45 minutes plus 0 to 59 seconds.
                                                    foreach (Contact c in LocalPlayer.Contacts)
                                                    {
                                                        // Matched by the offered mission's contact name, so
                                                        // an offered mission must carry a MissionContact.
                                                        if (c.Name == LocalPlayer.Inbox[LocalPlayer.SelectedMessage].OfferedMission.MissionContact.Name)
                                                        {
                                                            c.IsActivated = false;
                                                            c.TimeToNext = new TimeSpan(0, 45, Rnd.Next(60));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    PlayerHUD.AddPopUp("The attached mission was corrupted. ", PopUpIcon, PopUpBar);
                                                }
                                            }

                                            LocalPlayer.Inbox[LocalPlayer.SelectedMessage].CanReply = false;
                                        }

                                        // Code 51: decline. The message is marked as replied and
                                        // nothing else happens.
                                        if (LocalPlayer.ComputerFeedback == 51)
                                        {
                                            LocalPlayer.ComputerFeedback = 0;
                                            LocalPlayer.Inbox[LocalPlayer.SelectedMessage].Replied = true;
                                            LocalPlayer.MessageScreenMode = 0;
                                            LocalPlayer.Inbox[LocalPlayer.SelectedMessage].CanReply = false;
                                        }

                                        // Code 1: buy one crate if it is in stock, affordable, and
                                        // the hold has space. Stock and cash change together with
                                        // the crate.
                                        if (LocalPlayer.ComputerFeedback == 1)
                                        {
                                            // The selected market row is also used as the crate's
                                            // CargoType, so market rows and cargo types share one
                                            // numbering.
                                            int buyrow = LocalPlayer.SelectedMarketRow;
                                            float itemprice = CurrentSolarSystem.Market[buyrow].Price;
                                            int itemstock = CurrentSolarSystem.Market[buyrow].Stock;


                                            // Price may equal cash exactly. With 150 cash and a
                                            // price of 150 the crate is bought, leaving 0.
                                            if (itemstock > 0 && itemprice <= LocalPlayer.Cash && LocalPlayer.Hold.Count < LocalPlayer.HoldCapacity)
                                            {
                                                Crate crate = new Crate();
                                                crate.CargoType = buyrow;
                                                // 1, not the current system: for a bonus item
                                                // (row 13, in stock once one is sold here) this is
                                                // its power-up type, and 1 is the laser boost.
                                                crate.PurchasedInSystem = 1;
                                                crate.PurchasedValue = itemprice;
                                                crate.Model = 2;
                                                // Capture is called as on a pickup, so bought crates
                                                // end up in the same state as collected ones.
                                                crate.Capture();
                                                LocalPlayer.Hold.Add(crate);
                                                CurrentSolarSystem.Market[buyrow].Stock -= 1;
                                                LocalPlayer.Cash -= itemprice;
                                                Cue buy = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                buy.Play();
                                            }

                                            // Cleared whether or not the purchase went through.
                                            LocalPlayer.ComputerFeedback = 0;
                                        }

                                        if (LocalPlayer.ComputerFeedback == 2)
                                        {
                                            int buyrow = LocalPlayer.SelectedMarketRow;
                                            float itemprice = CurrentSolarSystem.Market[buyrow].Price;
                                            int itemstock = CurrentSolarSystem.Market[buyrow].Stock;


                                            if (itemstock > 0 && itemprice <= LocalPlayer.Cash && LocalPlayer.Hold.Count < LocalPlayer.HoldCapacity)
                                            {
                                                // Code 2: buy as many crates as cash, free hold
                                                // space and stock all allow. Example: cash 1000 at
                                                // price 150 allows 6, and with 4 free slots and
                                                // stock 10, 4 crates are bought.
                                                int maxbuy = (int)(LocalPlayer.Cash / itemprice);
                                                int max2 = LocalPlayer.HoldCapacity - LocalPlayer.Hold.Count;
                                                int max3 = Math.Min(maxbuy, max2);
                                                int max4 = Math.Min(max3, itemstock);
                                                for (int i = 0; i < max4; i++)
                                                {
                                                    Crate crate = new Crate();
                                                    crate.CargoType = buyrow;
                                                    // 1 is a bonus item's power-up type, as in code 1.
                                                    crate.PurchasedInSystem = 1;
                                                    crate.PurchasedValue = itemprice;
                                                    crate.Model = 2;
                                                    crate.Capture();
                                                    LocalPlayer.Hold.Add(crate);
                                                    CurrentSolarSystem.Market[buyrow].Stock -= 1;
                                                    LocalPlayer.Cash -= itemprice;

                                                }
                                                // One sound plays for the whole batch, even when
                                                // nothing could be bought because of stock, cash or
                                                // space.
                                                Cue buy = WeaponsSoundBank.GetCue("Droid Chatter-02");
                                                buy.Play();
                                            }

                                            LocalPlayer.ComputerFeedback = 0;
                                        }

                                        // Code 3: sell one crate of the selected type at the
                                        // station's current price, not the price paid. firstitem
                                        // ends at the last matching crate, so that one is sold.
                                        if (LocalPlayer.ComputerFeedback == 3)
                                        {
                                            int sellrow = LocalPlayer.SelectedMarketRow;

                                            int itemstock = 0;
                                            int firstitem = -1;

                                            foreach (Crate c in LocalPlayer.Hold)
                                            {
                                                if (c.CargoType == sellrow)
                                                {
                                                    itemstock += 1;
                                                    firstitem = LocalPlayer.Hold.IndexOf(c);
                                                }
                                            }


                                            if (itemstock > 0 && firstitem != -1)
                                            {

                                                // Selling raises the station's stock, so the same
                                                // crate type can be bought back here.
                                                CurrentSolarSystem.Market[sellrow].Stock += 1;
                                                LocalPlayer.Hold.RemoveAt(firstitem);
                                                LocalPlayer.Cash += CurrentSolarSystem.Market[sellrow].Price;
                                            }

                                            // The sell sound plays even when the hold had no crate
                                            // of that type.
                                            LocalPlayer.ComputerFeedback = 0;
                                            Cue sell = WeaponsSoundBank.GetCue("Droid Chatter-10");
                                            sell.Play();
                                        }

                                        // Code 4: sell every crate of the selected type, one at a
                                        // time. The last matching crate is found again before each
                                        // removal, because indexes shift.
                                        if (LocalPlayer.ComputerFeedback == 4)
                                        {
                                            int sellrow = LocalPlayer.SelectedMarketRow;

                                            int itemstock = 0;
                                            int firstitem = -1;

                                            foreach (Crate c in LocalPlayer.Hold)
                                            {
                                                if (c.CargoType == sellrow)
                                                {
                                                    itemstock += 1;
                                                    firstitem = LocalPlayer.Hold.IndexOf(c);
                                                }
                                            }

                                            // itemstock is counted once, before the loop, so
                                            // exactly that many crates are sold.
                                            for (int i = 0; i < itemstock; i++)
                                            {
                                                if (itemstock > 0 && firstitem != -1)
                                                {
                                                    foreach (Crate c in LocalPlayer.Hold)
                                                    {
                                                        if (c.CargoType == sellrow)
                                                        {
                                                            firstitem = LocalPlayer.Hold.IndexOf(c);
                                                        }
                                                    }
                                                    CurrentSolarSystem.Market[sellrow].Stock += 1;
                                                    LocalPlayer.Hold.RemoveAt(firstitem);
                                                    LocalPlayer.Cash += CurrentSolarSystem.Market[sellrow].Price;

                                                }
                                            }
                                            Cue sell = WeaponsSoundBank.GetCue("Droid Chatter-11");
                                            sell.Play();
                                            LocalPlayer.ComputerFeedback = 0;
                                        }
                                        #endregion

                                        #region buyfromshipyard

                                        // Code 10: shipyard purchase. The price is checked once,
                                        // up front. Items are matched by exact name against the
                                        // shipyard list, so an entry with a different name buys
                                        // nothing.
                                        if (LocalPlayer.ComputerFeedback == 10)
                                        {
                                            if ((PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price) <= LocalPlayer.Cash)
                                            {
                                                string ItemName = (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Name);

                                                if (ItemName == "Fuel")
                                                {
                                                    // Fuel is always filled to capacity, for the full
                                                    // listed price.
                                                    LocalPlayer.Fuel = LocalPlayer.FuelCapacity;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-05");
                                                    buyact.Play();
                                                }

                                                if (ItemName == "VX220 Homing Missile")
                                                {
                                                    // The missile goes into the first empty slot of the
                                                    // four. With all four full, the loop stops at slot 4
                                                    // without charging.
                                                    bool MissileSlotFound = false;
                                                    int MissileSlot = 0;
                                                    while (!MissileSlotFound)
                                                    {
                                                        // Slots are searched in order from 0, so the lowest
                                                        // empty slot receives the missile.
                                                        if (LocalPlayer.Missiles[MissileSlot] == null)
                                                        {
                                                            LocalPlayer.Missiles[MissileSlot] = new missile();
                                                            MissileSlotFound = true;
                                                            LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                            Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-06");
                                                            buyact.Play();
                                                        }
                                                        else
                                                        {
                                                            MissileSlot += 1;
                                                        }

                                                        // This test follows each step and ends the search
                                                        // once MissileSlot passes 3, before slot 4 would be
                                                        // read.
                                                        if (MissileSlot > 3)
                                                        {
                                                            MissileSlotFound = true;
                                                        }
                                                    }
                                                }

                                                // Laser purchases set a laser level and its cooling
                                                // rate: defensive 1 and 4, combat 3 and 10, military
                                                // 5 and 25 (front only).
                                                if (ItemName == "Front defensive laser")
                                                {
                                                    LocalPlayer.FrontLaser = 1;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-07");
                                                    LocalPlayer.FrontLaserCoolingRate = 4;
                                                    buyact.Play();
                                                }

                                                if (ItemName == "Rear defensive laser")
                                                {
                                                    LocalPlayer.RearLaser = 1;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-07");
                                                    LocalPlayer.RearLaserCoolingRate = 4;
                                                    buyact.Play();
                                                }

                                                if (ItemName == "Front combat laser")
                                                {
                                                    LocalPlayer.FrontLaser = 3;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-08");
                                                    LocalPlayer.FrontLaserCoolingRate = 10;
                                                    buyact.Play();
                                                }

                                                if (ItemName == "Rear combat laser")
                                                {
                                                    LocalPlayer.RearLaser = 3;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-08");
                                                    LocalPlayer.RearLaserCoolingRate = 10;
                                                    buyact.Play();
                                                }

                                                if (ItemName == "Military laser")
                                                {
                                                    LocalPlayer.FrontLaser = 5;
                                                    LocalPlayer.FrontLaserCoolingRate = 25;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                    buyact.Play();
                                                }

                                                // Boosters stack: each purchase adds 0.05 recharge
                                                // or 100 thrust, and a cargo extension adds 10
                                                // slots.
                                                if (ItemName == "Shield Booster")
                                                {
                                                    // Boosters stack with no cap: three of them add 0.15
                                                    // to the recharge rate.
                                                    LocalPlayer.ShieldRechargeRate += .05f;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-11");
                                                    buyact.Play();
                                                }

                                                if (ItemName == "Engine Booster")
                                                {
                                                    LocalPlayer.ThrustForce += 100;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-12");
                                                    buyact.Play();
                                                }

                                                if (ItemName == "Cargo bay extension")
                                                {
                                                    // Each extension adds 10 more slots, so two
                                                    // purchases raise the capacity by 20.
                                                    LocalPlayer.HoldCapacity += 10;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-13");
                                                    buyact.Play();
                                                }

                                                // The fuel tank extension sets capacity to 20 rather
                                                // than adding to it.
                                                if (ItemName == "Fueltank extension")
                                                {
                                                    LocalPlayer.FuelCapacity = 20;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-14");
                                                    buyact.Play();
                                                }

                                                // Mining droids, tracking limpets and the teleport
                                                // are sold only when none are held. Proximity mines
                                                // top up to 6 whenever fewer are held, at the full
                                                // price.
                                                if (ItemName == "4x Mining droid" && LocalPlayer.MiningDroidCount == 0)
                                                {
                                                    LocalPlayer.MiningDroidCount = 4;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-14");
                                                    buyact.Play();
                                                }

                                                if (ItemName == "Short-range teleport" && !LocalPlayer.HasTeleport)
                                                {
                                                    LocalPlayer.HasTeleport = true;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-14");
                                                    buyact.Play();
                                                }

                                                if (ItemName == "4x Tracking Limpet" && LocalPlayer.TrackingLimpetCount == 0)
                                                {
                                                    LocalPlayer.TrackingLimpetCount = 4;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-14");
                                                    buyact.Play();
                                                }

                                                if (ItemName == "Proximity Mines" && LocalPlayer.ProxMineCount < 6)
                                                {
                                                    LocalPlayer.ProxMineCount = 6;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-14");
                                                    buyact.Play();
                                                }

                                                if (ItemName == "Cloaking device")
                                                {
                                                    LocalPlayer.HasCloak = true;
                                                    LocalPlayer.Cash -= (PlayerHUD.CurrentShipYard[LocalPlayer.SelectedShipyardRow].Price);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-14");
                                                    buyact.Play();
                                                }
                                            }

                                            // Cleared even when the item was unaffordable or had
                                            // an unknown name.
                                            LocalPlayer.ComputerFeedback = 0;
                                            // Deployable equipment state is refreshed after every
                                            // shipyard action.
                                            LocalPlayer.RefreshDeployable();
                                        }

                                        #endregion 
                                    }

                                        // Code 11 is cleared here with no other action.
                                        if (LocalPlayer.ComputerFeedback == 11) //dock with station.
                                        {
                                            LocalPlayer.ComputerFeedback = 0;
                                        }




                                        #region seletdestination

                                        // Code 20: set the hyperspace target chosen on the HUD
                                        // map. It is refused in trial mode.
                                        if (LocalPlayer.ComputerFeedback == 20)
                                        {
                                            // When OKToSetHyperSpaceTarget is false outside trial
                                            // mode, the code stays set and is tried again on each
                                            // frame.
                                            if (!Guide.IsTrialMode && PlayerHUD.OKToSetHyperSpaceTarget)
                                            {
                                                // TargetSolarSystem is an index into Sector. The
                                                // jump code uses it for the fuel cost and to seed
                                                // the new system.
                                                LocalPlayer.TargetSolarSystem = PlayerHUD.TargetSolarSystem;
                                                LocalPlayer.ComputerFeedback = 0;
                                                Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-05");
                                                buyact.Play();
                                            }
                                            if (Guide.IsTrialMode)
                                            {
                                                PlayerHUD.AddPopUp("You can't make hyperspace jumps\nin trial mode!", PopUpIcon, PopUpBar);
                                                LocalPlayer.ComputerFeedback = 0;
                                                Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                droidChat1.Play();
                                            }
                                        }

                                        #endregion

                                        #region accepting mission

                                        // Code 30: accept the selected mission. This needs a
                                        // docked ship, the hyperspace licence and full mode. After
                                        // any acceptance, AvailableMissions is rebuilt from the
                                        // sector's list, keeping missions that have a description
                                        // and whose MinRanking the player meets.
                                        if (LocalPlayer.ComputerFeedback == 30)
                                        {
                                            if (LocalPlayer.HasHyperSpaceLicence && !Guide.IsTrialMode && LocalPlayer.Docked && AvailableMissions.Count > 0)
                                            {
                                                // SelectedMission indexes AvailableMissions, the
                                                // filtered list, not the sector's own Missions list.
                                                Mission TakeThis = AvailableMissions[LocalPlayer.SelectedMission];

                                                // A Hit mission needs no cargo space or berth, so it
                                                // is accepted without any check.
                                                if (TakeThis.Type == MissionType.Hit)
                                                {
                                                    PlayerHUD.AddPopUp("Mission accepted!", PopUpIcon, PopUpBar);
                                                    PlayerHUD.AddPopUp("The target will appear in YELLOW\non your HUD.", PopUpIcon, PopUpBar);
                                                    LocalPlayer.ComputerFeedback = 0;
                                                    LocalPlayer.EnrolledMissions.Add(TakeThis);
                                                    // The mission leaves both lists, so it cannot be
                                                    // accepted twice or offered again in this system.
                                                    AvailableMissions.Remove(TakeThis);
                                                    Sector[LocalPlayer.CurrentSolarSystem].Missions.Remove(TakeThis);

                                                    AvailableMissions.Clear();
                                                    foreach (Mission m in Sector[LocalPlayer.CurrentSolarSystem].Missions)
                                                    {
                                                        if (m.MinRanking <= LocalPlayer.Ranking && m.MissionDescription != null)
                                                        {
                                                            AvailableMissions.Add(m);
                                                        }
                                                    }
                                                    // AvailableMissionCount follows the rebuilt list,
                                                    // for use by the station screen.
                                                    LocalPlayer.AvailableMissionCount = AvailableMissions.Count();
                                                }

                                                // Escort cargo must fit in the hold all at once. The
                                                // crates are type 14 with no owner set.
                                                if (TakeThis.Type == MissionType.Escort)
                                                {
                                                    if (LocalPlayer.HoldCapacity - LocalPlayer.Hold.Count >= TakeThis.MissionCargo)
                                                    {
                                                        for (int i = 0; i < TakeThis.MissionCargo; i++)
                                                        {
                                                            Crate cr = new Crate();
                                                            cr.CargoType = 14;
                                                            cr.PurchasedInSystem = LocalPlayer.CurrentSolarSystem;
                                                            cr.PurchasedValue = 0.00f;
                                                            cr.Capture();
                                                            LocalPlayer.Hold.Add(cr);
                                                        }
                                                        PlayerHUD.AddPopUp("Mission cargo loaded!", PopUpIcon, PopUpBar);
                                                        PlayerHUD.AddPopUp("Dock at destination station\nfor reward.", PopUpIcon, PopUpBar);
                                                        LocalPlayer.ComputerFeedback = 0;
                                                        LocalPlayer.EnrolledMissions.Add(TakeThis);
                                                        AvailableMissions.Remove(TakeThis);
                                                        Sector[LocalPlayer.CurrentSolarSystem].Missions.Remove(TakeThis);

                                                        
                                                        
                                                        
                                                        AvailableMissions.Clear();
                                                        foreach (Mission m in Sector[LocalPlayer.CurrentSolarSystem].Missions)
                                                        {
                                                            if (m.MinRanking <= LocalPlayer.Ranking && m.MissionDescription != null)
                                                            {
                                                                AvailableMissions.Add(m);
                                                            }
                                                        }
                                                        LocalPlayer.AvailableMissionCount = AvailableMissions.Count();
                                                    }
                                                    else
                                                    {
                                                        PlayerHUD.AddPopUp("Your cargo bay does not\nhave enough free room!", PopUpIcon, PopUpBar);
                                                        // A refused mission stays on offer and can be
                                                        // accepted later, once space is freed.
                                                        LocalPlayer.ComputerFeedback = 0;
                                                    }
                                                }

                                                // A taxi mission needs one free berth.
                                                if (TakeThis.Type == MissionType.Taxi)
                                                {
                                                    // Berths minus Passengers is the free count. Two
                                                    // berths with two passengers aboard refuses the
                                                    // mission.
                                                    if (LocalPlayer.Berths - LocalPlayer.Passengers > 0)
                                                    {
                                                        LocalPlayer.Passengers += 1;
                                                        PlayerHUD.AddPopUp("Passenger boarded!", PopUpIcon, PopUpBar);
                                                        PlayerHUD.AddPopUp("Dock at destination station\nfor reward.", PopUpIcon, PopUpBar);
                                                        LocalPlayer.ComputerFeedback = 0;
                                                        LocalPlayer.EnrolledMissions.Add(TakeThis);
                                                        AvailableMissions.Remove(TakeThis);
                                                        Sector[LocalPlayer.CurrentSolarSystem].Missions.Remove(TakeThis);

                                                        Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-06");
                                                        buyact.Play();

                                                      
                                                        AvailableMissions.Clear();
                                                        foreach (Mission m in Sector[LocalPlayer.CurrentSolarSystem].Missions)
                                                        {
                                                            if (m.MinRanking <= LocalPlayer.Ranking && m.MissionDescription != null)
                                                            {
                                                                AvailableMissions.Add(m);
                                                            }
                                                        }
                                                        LocalPlayer.AvailableMissionCount = AvailableMissions.Count();
                                                    }
                                                    else
                                                    {
                                                        PlayerHUD.AddPopUp("You don't have enough\nroom on board.", PopUpIcon, PopUpBar);
                                                        LocalPlayer.ComputerFeedback = 0;
                                                        Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                        buyact.Play();
                                                    }
                                                }



                                            }

                                            

                                            // Without the licence, or in trial mode, acceptance is
                                            // refused with a popup. With no missions on offer, the
                                            // code is simply cleared.
                                            if (!LocalPlayer.HasHyperSpaceLicence && !Guide.IsTrialMode && AvailableMissions.Count > 0)
                                            {
                                                PlayerHUD.AddPopUp("You can not attempt missions until you have\nyour hyperspace licence!", PopUpIcon, PopUpBar);
                                                LocalPlayer.ComputerFeedback = 0;
                                                Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-07");
                                                buyact.Play();
                                            }

                                            if (Guide.IsTrialMode && AvailableMissions.Count > 0)
                                            {
                                                PlayerHUD.AddPopUp("You can not attempt this mission in\ntrial mode!", PopUpIcon, PopUpBar);
                                                LocalPlayer.ComputerFeedback = 0;
                                                Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-07");
                                                buyact.Play();
                                            }

                                            if (AvailableMissions.Count == 0)
                                            {
                                                LocalPlayer.ComputerFeedback = 0;
                                            }


                                        }

                                        // Codes 40 (load) and 41 (save) need a signed-in profile.
                                        if (LocalPlayer.ComputerFeedback == 40 || LocalPlayer.ComputerFeedback == 41)
                                        {
                                            // Without a signed-in profile the code is cleared
                                            // here, so the load and save blocks below see 0 and do
                                            // nothing.
                                            if (!LocalPlayer.ProfileFound)
                                            {
                                                PlayerHUD.AddPopUp("You must be signed\nin to load or save games.", PopUpIcon, PopUpBar);
                                                LocalPlayer.ComputerFeedback = 0;
                                            }
                                        }

                                        if (LocalPlayer.ComputerFeedback == 40 && LocalPlayer.ProfileFound && LocalPlayer.FlightTutorialInProgress)
                                        {
                                            PlayerHUD.AddPopUp("Loading games disabled\nduring flight tutorial!", PopUpIcon, PopUpBar);
                                            LocalPlayer.ComputerFeedback = 0;
                                            Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-08");
                                            buyact.Play();

                                        }

                                        // Loading is disabled during the tutorial and in trial
                                        // mode. A successful load clears the per-system lists,
                                        // seeds the saved system again and returns. Generation
                                        // then resumes on the next frame, as after a jump.
                                        if (LocalPlayer.ComputerFeedback == 40 && LocalPlayer.ProfileFound && !LocalPlayer.FlightTutorialInProgress)
                                        {

                                            if (!Guide.IsTrialMode)
                                            {
                                                // Uses the same file naming as the autosave: slot 2
                                                // reads "N2".
                                                if (playerDevice.HasValidStorageDevice && playerDevice.FileExists("N" + LocalPlayer.SelectedSaveSlot.ToString()))
                                                {
                                                    bool OKSave;
                                                    try
                                                    {
                                                        // The catch turns any exception from the load into
                                                        // OKSave false, so a bad file shows a popup instead
                                                        // of stopping the game.
                                                        playerDevice.Load("N" + LocalPlayer.SelectedSaveSlot.ToString(), QuickLoad);
                                                        OKSave = true;
                                                    }
                                                    catch
                                                    {
                                                        OKSave = false;
                                                    }

                                                    if (!OKSave)
                                                    {
                                                        PlayerHUD.AddPopUp("Game Load Failed!", PopUpIcon, PopUpBar);
                                                        LocalPlayer.ComputerFeedback = 0;
                                                    }

                                                    if (OKSave)
                                                    {
                                                        PlayerHUD.AddPopUp("Game Load Complete!", PopUpIcon, PopUpBar);
                                                        MainGameRunning = false;
                                                        // ActiveController is taken from the menu's player,
                                                        // so the pad in use stays the one that left the
                                                        // menu.
                                                        LocalPlayer.ActiveController = MainMenu.ActivePlayer;
                                                        LocalPlayer.ComputerFeedback = 0;
                                                        Enemies.Clear();
                                                        Lasers.Clear();
                                                        Police.Clear();
                                                        MiningDroids.Clear();
                                                        FloatingCargo.Clear();

                                                        // Unlike a jump, a load does not add the system to
                                                        // VisitedSystems or mark its sector entry as
                                                        // visited.
                                                        CurrentSolarSystem = new solarSystem();
                                                        CurrentSolarSystem.SeedSolarSystem(Sector[LocalPlayer.CurrentSolarSystem].Position, Sector[LocalPlayer.CurrentSolarSystem].Seed1, Sector[LocalPlayer.CurrentSolarSystem].Seed2, Sector[LocalPlayer.CurrentSolarSystem].Seed3, Sector[LocalPlayer.CurrentSolarSystem].Seed4);
                                                        CreatingSolarSystem = true;
                                                        CurrentPlanet = 0;
                                                        return;
                                                    }
                                                }

                                                // Also reached when the slot file is missing.
                                                LocalPlayer.ComputerFeedback = 0;
                                            }

                                            if (Guide.IsTrialMode)
                                            {
                                                PlayerHUD.AddPopUp("Loading and saving are DISABLED\nin trial mode!", PopUpIcon, PopUpBar);
                                                LocalPlayer.ComputerFeedback = 0;
                                                Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-08");
                                                buyact.Play();
                                            }
                                        }

                                        // Code 41: save the selected slot. Only after the save
                                        // succeeds is the slot's metadata updated (cash, system,
                                        // time and title) and the slot list and options written.
                                        if (LocalPlayer.ComputerFeedback == 41 && LocalPlayer.ProfileFound)
                                        {
                                            if (!Guide.IsTrialMode && playerDevice.HasValidStorageDevice)
                                            {
                                                bool OKSave;
                                                try
                                                {
                                                    // Save returns a bool, which becomes OKSave. The
                                                    // options file is written straight after, whatever
                                                    // the slot result was.
                                                    OKSave = playerDevice.Save("N" + LocalPlayer.SelectedSaveSlot.ToString(), QuickSave);
                                                    playerDevice.Save("NewGameOptions", SaveGameOptions);
                                                }
                                                catch
                                                {
                                                    OKSave = false;
                                                }

                                                if (OKSave)
                                                {
                                                    PlayerHUD.AddPopUp("Game Save Complete!", PopUpIcon, PopUpBar);
                                                    SaveGames[LocalPlayer.SelectedSaveSlot].Cash = LocalPlayer.Cash;
                                                    SaveGames[LocalPlayer.SelectedSaveSlot].InSystem = LocalPlayer.CurrentSolarSystem;
                                                    SaveGames[LocalPlayer.SelectedSaveSlot].SaveTime = DateTime.Now;
                                                    SaveGames[LocalPlayer.SelectedSaveSlot].SlotTitle = DateTime.Now.ToString();
                                                    playerDevice.Save("NewSaveGames", SaveSaveGames);
                                                    playerDevice.Save("NewGameOptions", SaveGameOptions);
                                                    Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                    buyact.Play();
                                                }
                                                else
                                                {
                                                    PlayerHUD.AddPopUp("Game Save FAILED!", PopUpIcon, PopUpBar);
                                                }

                                                LocalPlayer.ComputerFeedback = 0;
                                            }

                                            if (Guide.IsTrialMode)
                                            {
                                                PlayerHUD.AddPopUp("Loading and saving are DISABLED\nin trial mode!", PopUpIcon, PopUpBar);
                                                LocalPlayer.ComputerFeedback = 0;
                                                Cue buyact = WeaponsSoundBank.GetCue("Droid Chatter-08");
                                                buyact.Play();
                                            }
                                        }

                                        #endregion

                                        // Contacts tick every frame. When one asks for a new
                                        // mission, the offer goes to the top of the inbox and the
                                        // contact sleeps for 5 to 19 minutes plus 0 to 54 seconds.
                                        foreach (Contact c in LocalPlayer.Contacts)
                                        {
                                            c.Update(gameTime);
                                            if (c.InvokeNewMission)
                                            {
                                                LocalPlayer.Inbox.Insert(0, BuildNewMission(c));
                                                PlayerHUD.AddPopUp("New Message Recieved!", PopUpIcon, PopUpBar);
                                                Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                droidChat1.Play();

                                                c.TimeToNext = new TimeSpan(0, 5 + Rnd.Next(15), Rnd.Next(55));
                                                c.InvokeNewMission = false;
                                                // IsActivated is set true again by a reply to a
                                                // class 2 note or by a completed mission.
                                                c.IsActivated = false;
                                            }

                                        }

                                        // Paid FindAndKill and Harry missions are removed after
                                        // the loop, because the list cannot change during the
                                        // foreach.
                                        Mission paidMission = null;

                                        foreach (Mission missie in LocalPlayer.EnrolledMissions)
                                        {

                                            // FindAndKill pays once FinishedPart2 is set. If
                                            // FinishedPart1 is not also set, the reward is halved
                                            // before paying.
                                            if (missie.Type == MissionType.FindAndKill && missie.FinishedPart2 == true)
                                            {
                                                // paidMission keeps only the last qualifying
                                                // mission, so at most one mission leaves the list
                                                // per frame.
                                                paidMission = missie;

                                                if (missie.FinishedPart1 && missie.FinishedPart2)
                                                {

                                                    PlayerHUD.AddPopUp("All targets destroyed!  Mission Complete!", PopUpIcon, PopUpBar);
                                                }


                                                if (!missie.FinishedPart1 && missie.FinishedPart2)
                                                {
                                                    PlayerHUD.AddPopUp("The target still had some escorts left.\nYou only get half your fee.", PopUpIcon, PopUpBar);
                                                    // The halving changes Reward on the mission itself
                                                    // before payment, so a 50000 fee pays 25000.
                                                    missie.Reward = missie.Reward/2;
                                                }

                                                LocalPlayer.Cash += missie.Reward;
                                                // The rank gain follows the amount paid: 25000 adds
                                                // about 0.42.
                                                LocalPlayer.Ranking += missie.Reward / 60000.00f;

                                                PlayerMessage pm = new PlayerMessage();
                                                pm.From = missie.MissionContact.Name;
                                                pm.CanReply = false;
                                                int variant = Rnd.Next(4);
                                                pm.Title = "Nice job!";
                                                pm.Body = "Good work.  The cash should be in your account now.  I'll be in touch with something else for you soon - busy busy busy! ";
                                                if (variant == 0)
                                                {
                                                    pm.Title = "Nice job!";
                                                    pm.Body = "Good work.  The cash should be in your account now.  I'll be in touch with something else for you soon - busy busy busy! ";
                                                }
                                                if (variant == 1)
                                                {
                                                    pm.Title = "Well done";
                                                    pm.Body = "That's a nice bit of work chief, there's more coming if you want it.  Just wired the cash over to you.  Laters! ";
                                                }
                                                if (variant == 2)
                                                {
                                                    pm.Title = "Good work.";
                                                    pm.Body = "Job done eh? Very nice, I'm likeing your style.  Don't wander too far if you want more work.  I've sent the cash to you already. ";
                                                }
                                                if (variant == 3)
                                                {
                                                    pm.Title = "Good shot!";
                                                    pm.Body = "YOu got that done nice and sharp, well done.  The cash is with you now, and I'll be in touch with more work soon.  Don't forget to upgrade your ship systems for higher-paid work. ";
                                                }
                                                if (variant == 4)
                                                {
                                                    pm.Title = "Nice";
                                                    pm.Body = "Excellent job, I'm happy to pay you for your efforts.  I'll be throwing you some more jobs shortly, make sure you're upgraing your ship if you want some more lucrative work. ";
                                                }

                                                pm.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0);
                                                pm.Class = 1;
                                                LocalPlayer.Inbox.Insert(0, pm);

                                                foreach (Contact c in LocalPlayer.Contacts)
                                                {
                                                    if (c.Name == missie.MissionContact.Name)
                                                    {
                                                        c.IsActivated = true;
                                                        c.TimeToNext = new TimeSpan(0, 8+Rnd.Next(15), Rnd.Next(60));
                                                        c.CompletedMissions += 1;
                                                    }
                                                }

                                                PlayerHUD.AddPopUp("New message recieved!", PopUpIcon, PopUpBar);

                                            }

                                            // Harry missions pay once every ship is down and
                                            // FinishedPart1 is set; without the ten-minute bonus
                                            // (FinishedPart2) the reward is nothing.
                                            if (missie.Type == MissionType.Harry && missie.FinishedPart1 == true)
                                            {
                                                paidMission = missie;

                                                if (missie.FinishedPart1 == true && missie.FinishedPart2 == false)
                                                {
                                                    // With Reward set to 0, the popups and the thank-you
                                                    // note still appear, but no cash is paid and the
                                                    // rank does not rise.
                                                    missie.Reward = 0;
                                                }

                                                LocalPlayer.Cash += missie.Reward;
                                                LocalPlayer.Ranking += missie.Reward / 60000.00f;

                                                PlayerMessage pm = new PlayerMessage();
                                                pm.From = missie.MissionContact.Name;
                                                pm.Title = "Nice job!";
                                                pm.CanReply = false;
                                                pm.Body = "Good work.  The cash should be in your account now.  I'll be in touch with something else for you soon - busy busy busy! ";
                                                pm.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0);
                                                pm.Class = 1;
                                                LocalPlayer.Inbox.Insert(0, pm);

                                                foreach (Contact c in LocalPlayer.Contacts)
                                                {
                                                    if (c.Name == missie.MissionContact.Name)
                                                    {
                                                        c.IsActivated = true;
                                                        c.TimeToNext = new TimeSpan(0, 8+Rnd.Next(15), Rnd.Next(60));
                                                        c.CompletedMissions += 1;
                                                    }
                                                }

                                                PlayerHUD.AddPopUp("New message recieved!", PopUpIcon, PopUpBar);
                                            }
                                        }
                                        if (paidMission != null)
                                        {
                                            LocalPlayer.EnrolledMissions.Remove(paidMission);
                                            LocalPlayer.CompletedMissions++;
                                        }

                                        // Race area: within 2000 of the race's next checkpoint,
                                        // outside a race and outside the tutorial. The race must
                                        // have at least one checkpoint.
                                        if (!LocalPlayer.InRaceMode && !LocalPlayer.FlightTutorialInProgress)
                                        {
                                            LocalPlayer.prevInRaceArea = LocalPlayer.InRaceArea;
                                            // Both race-area flags are refreshed only outside a
                                            // race and the tutorial. Once racing, both stay true,
                                            // so the enter and leave tests below cannot fire
                                            // mid-race.
                                            LocalPlayer.InRaceArea = false;
                                            if (Vector3.Distance(LocalPlayer.Position, (CurrentSolarSystem.Race.CheckPoints[CurrentSolarSystem.Race.NextCheckPoint]).Position) < 2000)
                                            {
                                                LocalPlayer.InRaceArea = true;
                                            }
                                        }

                                        // Entering the area spawns ten idle racers at the start
                                        // point. Leaving it removes them and ends any race.
                                        if (LocalPlayer.InRaceArea && !LocalPlayer.prevInRaceArea)
                                        {
                                            // new TimeSpan() is zero, so the five-second wait
                                            // starts over on every entry into the area.
                                            LocalPlayer.RaceStartTimer = new TimeSpan();
                                            PlayerHUD.AddPopUp("Stay here for 5 seconds to start the race!", PopUpIcon, PopUpBar);
                                            Cue droidChat2 = WeaponsSoundBank.GetCue("Droid Chatter-02");
                                            // Each racer gets a random 0 to 99 and its loop index.
                                            // InRaceMode false keeps it out of the checkpoint
                                            // chase below until the race starts.
                                            for (int i = 0; i < 10; i++)
                                            {
                                                aiRacer ar = new aiRacer();
                                                ar.Initialize(gameTime, 0, CurrentSolarSystem.Race.StartPoint.Position, Rnd.Next(100), i);
                                                ar.InRaceMode = false;
                                                Racers.Add(ar);
                                            }

                                            
                                            droidChat2.Play();
                                        }

                                        if (!LocalPlayer.InRaceArea && LocalPlayer.prevInRaceArea)
                                        {
                                            Racers.Clear();
                                            LocalPlayer.InRaceMode = false;
                                        }

                                        // Staying five seconds in the area starts the race for the
                                        // player and for every racer.
                                        if (LocalPlayer.InRaceArea && LocalPlayer.prevInRaceArea && !LocalPlayer.InRaceMode)
                                        {
                                            // ElapsedGameTime is summed across frames. At 60
                                            // updates a second, about 300 frames reach five
                                            // seconds, and the strict test needs just over five
                                            // seconds.
                                            LocalPlayer.RaceStartTimer += gameTime.ElapsedGameTime;
                                            if (LocalPlayer.RaceStartTimer > new TimeSpan(0, 0, 5))
                                            {
                                                LocalPlayer.InRaceMode = true;
                                                foreach (aiRacer racers in Racers)
                                                {
                                                    racers.InRaceMode = true;
                                                }
                                                MediaControl.ChangeMode(SongMode.Racing);
                                                LocalPlayer.Presence = GamerPresenceMode.Winning;
                                                PlayerHUD.AddPopUp("Beat the enemy ships to\nthe last checkpoint!", PopUpIcon, PopUpBar);
                                                Cue droidChat2 = WeaponsSoundBank.GetCue("Droid Chatter-02");
                                                droidChat2.Play();
                                                LocalPlayer.RacesEntered++;
                                            }
                                        }

                                        #region raicers

                                        // Destroyed racers (Damage -1) are collected by name and
                                        // removed after the loop, because Racers cannot change
                                        // while it is being enumerated.
                                        List<string> DeadRacers = new List<string>();
                                        foreach (aiRacer ar in Racers)
                                        {
                                            // A racer marked -1 is still updated and hit-tested on
                                            // this frame. It is removed only after the loop ends.
                                            if (ar.Damage == -1)
                                            {
                                                DeadRacers.Add(ar.Name);
                                            }

                                            ar.Update(gameTime);
                                            DoGravity(gameTime, ar, false);

                                            foreach (laser lz in Lasers)
                                            {
                                                // The 2000-unit distance check filters out far
                                                // lasers before the per-mesh ray test.
                                                if (Vector3.Distance(lz.Position, ar.Position) < 2000)
                                                {
                                                    // The ray starts 600 units behind the laser and
                                                    // accepts hits up to 1200 along it. That covers 600
                                                    // units on either side of the laser's current
                                                    // position, so a laser that moved through the racer
                                                    // between two frames still counts.
                                                    Ray LaserRay = new Ray(lz.Position - lz.Direction * 600, lz.Direction);
                                                    foreach (ModelMesh mesh in ModelZoo[ar.Model].Meshes)
                                                    {
                                                        BoundingSphere modelSphere = mesh.BoundingSphere;
                                                        modelSphere.Center = modelSphere.Center + ar.Position;
                                                        // Radii are doubled as for the lock ray, which
                                                        // widens the hit area around each mesh.
                                                        modelSphere.Radius = modelSphere.Radius * 2.0f;
                                                        float? result = LaserRay.Intersects(modelSphere);
                                                        // The velocity test skips spent lasers. A hit zeroes
                                                        // the laser below, so the racer's other meshes
                                                        // cannot count it again.
                                                        if (result < 1200 && result.HasValue && lz.Velocity != Vector3.Zero)
                                                        {
                                                            Vector3 HitPosition = lz.Position;

                                                            // Each hit calls TakeLaserHit(1), whatever the
                                                            // laser's own Damage is.
                                                            ar.TakeLaserHit(1);

                                                            Cue explosion = WeaponsSoundBank.GetCue("FullExplosion");
                                                            // The listener and the emitter get position,
                                                            // velocity and orientation before Apply3D, which
                                                            // must come before Play for the sound to be placed.
                                                            SoundEar.Velocity = LocalPlayer.Velocity;
                                                            SoundEar.Position = LocalPlayer.Position;
                                                            SoundEar.Forward = Camera.ChaseDirection;
                                                            SoundEar.Up = Camera.Up;
                                                            SoundSource.Velocity = ar.Velocity;
                                                            SoundSource.Position = ar.Position;
                                                            explosion.Apply3D(SoundEar, SoundSource);
                                                            explosion.Play();
                                                            lz.Velocity = Vector3.Zero;
                                                            lz.Position = Vector3.Zero;
                                                            explosionParticles.AddParticle(ar.Position, ar.Velocity);
                                                            explosionSmokeParticles.AddParticle(ar.Position, ar.Velocity);
                                                            fireParticles.AddParticle(HitPosition, ar.Velocity);
                                                            
                                                            if (Vector3.Distance(ar.Position, LocalPlayer.Position)<50000)
                                                            {
                                                                fireParticles.AddParticle(HitPosition, ar.Velocity);
                                                            }

                                                            ar.LastHitBy = lz.FiredBy;
                                                        }
                                                    }

                                                }
                                            }


                                            // Each racer chases its own next checkpoint. Passing
                                            // the last one marks it finished and stops its race.
                                            if (ar.InRaceMode)
                                            {

                                                // Each racer chases its own next checkpoint, kept
                                                // apart from the player's NextCheckPoint on the
                                                // Race.
                                                ar.ChasePosition = CurrentSolarSystem.Race.CheckPoints[ar.NextCheckPoint].Position;

                                                if (Vector3.Distance(ar.Position, CurrentSolarSystem.Race.CheckPoints[ar.NextCheckPoint].Position) < 2000)
                                                {
                                                    ar.InRaceMode = true;
                                                    ar.NextCheckPoint += 1;

                                                    // Passing the last index resets the racer to 0 and
                                                    // marks it RaceFinished. When the player finishes,
                                                    // such a racer counts as ahead.
                                                    if (ar.NextCheckPoint > CurrentSolarSystem.Race.CheckPoints.Count - 1)
                                                    {
                                                        ar.InRaceMode = false;
                                                        ar.RaceFinished = true;
                                                        ar.NextCheckPoint = 0;
                                                    }
                                                }
                                            }
                                        }

                                        foreach (string dr in DeadRacers)
                                        {
                                            for (int i = 0; i < Racers.Count; i++)
                                            {
                                                // Every racer whose name matches is paid for and
                                                // removed.
                                                if (Racers[i].Name == dr)
                                                {
                                                    HLine HL = new HLine();
                                                    HL.Text = "You destroyed "+dr+"!";
                                                    PlayerHUD.HUDLines.Add(HL);
                                                    HL = new HLine();
                                                    HL.BaseColour = Color.Yellow.ToVector3();
                                                    HL.Fade = 1.00f;
                                                    HL.Text = "Bounty of " + Racers[i].Bounty.ToString("F2")+" awarded!";
                                                    PlayerHUD.HUDLines.Add(HL);
                                                    // Each destroyed racer pays its Bounty and adds 0.06
                                                    // rank and one legal kill.
                                                    LocalPlayer.Cash += Racers[i].Bounty;
                                                    LocalPlayer.Ranking += 0.06f;
                                                    LocalPlayer.LegalKills++;
                                                    LocalPlayer.AddToLog(3, 0, "A race opponent was lawfully destroyed, and a bounty of "+Racers[i].Bounty.ToString("F2") + " was paid. ");
                                                    fireParticles.AddParticle(Racers[i].Position + new Vector3(100 - ((float)Rnd.NextDouble() * 100), 100 - ((float)Rnd.NextDouble() * 100), 100 - ((float)Rnd.NextDouble() * 100)), Vector3.Zero);
                                                    fireParticles.AddParticle(Racers[i].Position + new Vector3(100 - ((float)Rnd.NextDouble() * 200), 100 - ((float)Rnd.NextDouble() * 200), 100 - ((float)Rnd.NextDouble() * 200)), Vector3.Zero);
                                                    explosionParticles.AddParticle(Racers[i].Position + new Vector3(100 - ((float)Rnd.NextDouble() * 20), 100 - ((float)Rnd.NextDouble() * 20), 100 - ((float)Rnd.NextDouble() * 20)), Vector3.Zero);
                                                    Racers.RemoveAt(i);
                                                }
                                            }
                                        }

                                        // Passing the next checkpoint within 2000 units advances
                                        // the race. Later checkpoints are faded by how far along
                                        // the sequence they are.
                                        if (LocalPlayer.InRaceMode && Vector3.Distance(LocalPlayer.Position, CurrentSolarSystem.Race.CheckPoints[CurrentSolarSystem.Race.NextCheckPoint].Position) < 2000)
                                        {
                                            LocalPlayer.InRaceMode = true;
                                            // The cleared checkpoint is hidden with Alpha 0, and
                                            // the next one is shown at full Alpha.
                                            CurrentSolarSystem.Race.CheckPoints[CurrentSolarSystem.Race.NextCheckPoint].Alpha = 0.0f;
                                            CurrentSolarSystem.Race.NextCheckPoint += 1;

                                            if (CurrentSolarSystem.Race.NextCheckPoint <= CurrentSolarSystem.Race.CheckPoints.Count - 1)
                                            {
                                                CurrentSolarSystem.Race.CheckPoints[CurrentSolarSystem.Race.NextCheckPoint].Alpha = 1;
                                                for (int i = CurrentSolarSystem.Race.NextCheckPoint + 1; i < CurrentSolarSystem.Race.CheckPoints.Count - 1; i++)
                                                {
                                                    // Alpha is 1 / (2n), where n counts from the next
                                                    // checkpoint: n = 2 gives 0.25 and n = 3 about 0.17.
                                                    // The final checkpoint is outside the loop.
                                                    CurrentSolarSystem.Race.CheckPoints[i].Alpha = 1f / ((i - CurrentSolarSystem.Race.NextCheckPoint + 1) * 2);
                                                }

                                                Cue powerUpCollect = WeaponsSoundBank.GetCue("PowerUpCollect");
                                                HLine HL = new HLine();
                                                HL.BaseColour = Color.White.ToVector3();
                                                HL.Fade = 1.00f;
                                                // NextCheckPoint has already been advanced, so
                                                // clearing checkpoint index 0 shows "Checkpoint 1".
                                                HL.Text = "Checkpoint " + CurrentSolarSystem.Race.NextCheckPoint.ToString("F0") + " cleared!";
                                                PlayerHUD.HUDLines.Add(HL);
                                                powerUpCollect.Play();
                                            }

                                            // The placing is the number of racers that finished
                                            // first. None pays 1000, one pays 500, two pay 200,
                                            // and more pay nothing. Only first place counts as a
                                            // race won.
                                            if (CurrentSolarSystem.Race.NextCheckPoint > CurrentSolarSystem.Race.CheckPoints.Count - 1)
                                            {
                                                // NextCheckPoint goes back to 0, so the race-area
                                                // test measures from the first checkpoint again.
                                                LocalPlayer.InRaceMode = false;
                                                MediaControl.ChangeMode(SongMode.FreeSpace);
                                                CurrentSolarSystem.Race.NextCheckPoint = 0;
                                                int RacersAhead = 0;
                                                foreach (aiRacer ar in Racers)
                                                {
                                                    if (ar.RaceFinished == true)
                                                    {
                                                        RacersAhead += 1;
                                                    }
                                                }


                                                if (RacersAhead == 0)
                                                {
                                                    PlayerHUD.AddPopUp("You came first! 1000CR prize awarded!", PopUpIcon, PopUpBar);
                                                    LocalPlayer.Cash += 1000;
                                                    LocalPlayer.RacesWon++;
                                                    Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                    droidChat1.Play();
                                                }
                                                if (RacersAhead == 1)
                                                {
                                                    PlayerHUD.AddPopUp("You came second! 500CR prize awarded!", PopUpIcon, PopUpBar);
                                                    LocalPlayer.Cash += 500;
                                                    Cue droidChat2 = WeaponsSoundBank.GetCue("Droid Chatter-07");
                                                    droidChat2.Play();
                                                }
                                                if (RacersAhead == 2)
                                                {
                                                    PlayerHUD.AddPopUp("You came third! 200CR prize awarded!", PopUpIcon, PopUpBar);
                                                    LocalPlayer.Cash += 200;
                                                    Cue droidChat2 = WeaponsSoundBank.GetCue("Droid Chatter-08");
                                                    droidChat2.Play();
                                                }
                                                if (RacersAhead > 2)
                                                {
                                                    PlayerHUD.AddPopUp("Hard lines.  Better luck next time!", PopUpIcon, PopUpBar);
                                                    Cue droidChat2 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                    droidChat2.Play();
                                                }
                                                // All racers are removed at the finish, including
                                                // those still racing.
                                                Racers.Clear();
                                            }
                                        }

                                        #endregion

                                        #region miningdroid
                                        // The droid goes to the nearest asteroid of scale 1. If
                                        // there is none, no droid is used up.
                                        if (LocalPlayer.DeployMiningDroid == true)
                                        {
                                            miningDroid md = new miningDroid();
                                            md.Initialise(LocalPlayer.Position, LocalPlayer.Direction, LocalPlayer.Up, LocalPlayer.Right, LocalPlayer.Velocity);

                                            
                                            float mindist = float.MaxValue;
                                            int minindex = -1;
                                            foreach (asteroid a in CurrentSolarSystem.Asteroids)
                                            {
                                                if (Vector3.Distance(LocalPlayer.Position, a.Position) < mindist && a.Scale == 1)
                                                {
                                                    minindex = CurrentSolarSystem.Asteroids.IndexOf(a);
                                                    mindist = Vector3.Distance(LocalPlayer.Position, a.Position);
                                                }
                                            }
                                            if (minindex != -1)
                                            {
                                                md.TargetIndex = minindex;
                                                md.ChasePosition = CurrentSolarSystem.Asteroids[minindex].Position;
                                                // MiningDroids is cleared on a jump and on a load,
                                                // so deployed droids are lost with the system.
                                                MiningDroids.Add(md);
                                                LocalPlayer.MiningDroidCount -= 1;
                                                PlayerHUD.AddPopUp("Mining droid deployed!", PopUpIcon, PopUpBar);
                                            }
                                            else
                                            {
                                                PlayerHUD.AddPopUp("No asteroids found!", PopUpIcon, PopUpBar);
                                            }

                                            LocalPlayer.DeployMiningDroid = false;
                                        }
                                        #endregion

                                        #region shorttele
                                        // Without a lock, the short-range teleport pulls loose
                                        // crates within 80000 onto the player, where normal pickup
                                        // takes them. With a lock on a target within 100000, it
                                        // opens a 12-second window to choose a teleport mode.
                                        if (LocalPlayer.DeployTeleport == true)
                                        {
                                            if (!LocalPlayer.LockAcquired)
                                            {
                                                HLine HL = new HLine();
                                                HL.BaseColour = Color.HotPink.ToVector3();
                                                HL.Fade = 1.00f;
                                                HL.Text = "Cargo Capture Teleport Completed!";
                                                PlayerHUD.HUDLines.Add(HL);
                                                PlayerHUD.AddPopUp("Teleport Activated!", PopUpIcon, PopUpBar);

                                                Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                droidChat1.Play();
                                                LocalPlayer.DeployTrackingLimpet = false;
                                                foreach (Crate crate in FloatingCargo)
                                                {
                                                    // This is the same hold test as the type 2 power-up,
                                                    // with a longer 80000 range.
                                                    if (Vector3.Distance(LocalPlayer.Position, crate.Position) < 80000 && LocalPlayer.Hold.Count - 1 < LocalPlayer.HoldCapacity)
                                                    {


                                                        teleportParticles.AddParticle(crate.Position, crate.Velocity);
                                                        teleportParticles.AddParticle(crate.Position, crate.Velocity);
                                                        teleportParticles.AddParticle(crate.Position, crate.Velocity);
                                                        teleportParticles.AddParticle(crate.Position, crate.Velocity);
                                                        crate.Position = LocalPlayer.Position;
                                                        
                                                    }
                                                }

                                                LocalPlayer.DeployTeleport = false;
                                            }

                                            if (LocalPlayer.LockAcquired)
                                            {
                                                if (Vector3.Distance(LocalPlayer.Position, Enemies[EnemyNamed(LocalPlayer.TargetName)].Position) > 100000)
                                                {
                                                    PlayerHUD.AddPopUp("Target is too far away!", PopUpIcon, PopUpBar);
                                                    LocalPlayer.DeployTrackingLimpet = false;
                                                    LocalPlayer.DeployTeleport = false;
                                                    Cue droidChat9 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                    droidChat9.Play();
                                                }
                                                else
                                                {
                                                    // TeleModeMessageShown stops the prompt and the
                                                    // 12-second window from restarting while
                                                    // DeployTeleport stays set.
                                                    if (!LocalPlayer.TeleModeMessageShown)
                                                    {
                                                        PlayerHUD.AddPopUp("Select Teleport mode", PopUpIcon, PopUpBar);
                                                        Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                        droidChat1.Play();
                                                        LocalPlayer.SelectingTeleportMode = true;
                                                        // TeleportModeHold is wall-clock time, so time spent
                                                        // paused counts toward the 12 seconds.
                                                        LocalPlayer.TeleportModeHold = DateTime.Now +new TimeSpan(0,0,12);
                                                        LocalPlayer.TeleModeMessageShown = true;
                                                    }
                                                }
                                            }
                                        }

                                        // If no mode is chosen in time, the window closes and the
                                        // frame ends here.
                                        if (LocalPlayer.SelectingTeleportMode && LocalPlayer.TeleportModeHold < DateTime.Now)
                                        {
                                            LocalPlayer.SelectingTeleportMode = false;
                                            LocalPlayer.TeleModeMessageShown = false;
                                            LocalPlayer.DeployTeleport = false;
                                            return;
                                        }

                                        // A Kidnap or Heist mission whose target name matches the
                                        // locked ship turns this into a mission teleport.
                                        if (LocalPlayer.TeleportModeSelected == true)
                                        {
                                            LocalPlayer.SelectingTeleportMode = false;
                                            LocalPlayer.InTeleportMission = false;
                                            LocalPlayer.TeleportMissionIndex = -1;
                                            foreach (Mission m in LocalPlayer.EnrolledMissions)
                                            {
                                                // Matching is by target name alone. If several
                                                // missions match, the last Kidnap or Heist one is
                                                // used.
                                                if (m.MainTargetName == LocalPlayer.TargetName)
                                                {
                                                    if (m.Type == MissionType.Kidnap || m.Type == MissionType.Heist)
                                                    {
                                                        LocalPlayer.InTeleportMission = true;
                                                        LocalPlayer.TeleportMissionIndex = LocalPlayer.EnrolledMissions.IndexOf(m);
                                                    }
                                                }
                                            }

                                            // On a heist target, mode 1 grabs the mission cargo,
                                            // but only if all of it fits. On any other target it
                                            // takes crates from the front of the ship's hold, as
                                            // many as there is room for: 3 free slots against 5
                                            // crates takes 3.
                                            if (LocalPlayer.TeleportMode == 1) //grab cargo
                                            {
                                                if (LocalPlayer.InTeleportMission && LocalPlayer.TeleportMissionIndex != -1)
                                                {
                                                    Mission miss = LocalPlayer.EnrolledMissions[LocalPlayer.TeleportMissionIndex];
                                                    // Outside the action system, or once part one is
                                                    // done, mode 1 on a mission target does nothing.
                                                    if (LocalPlayer.CurrentSolarSystem == miss.ActionSystem && !miss.FinishedPart1)
                                                    {
                                                        if (miss.Type == MissionType.Heist)
                                                        {
                                                            if (LocalPlayer.HoldCapacity - LocalPlayer.Hold.Count >= miss.MissionCargo && !miss.FinishedPart1)
                                                            {
                                                                miss.FinishedPart1 = true;
                                                                if (miss.MissionContact == null)
                                                                {
                                                                    miss.MissionContact = new Contact();
                                                                    miss.MissionContact.Name = "";
                                                                }

                                                                for (int i = 0; i < miss.MissionCargo; i++)
                                                                {
                                                                    Crate cr = new Crate();
                                                                    cr.CargoType = 14;
                                                                    cr.PurchasedInSystem = LocalPlayer.CurrentSolarSystem;
                                                                    cr.PurchasedValue = 0.00f;
                                                                    cr.Capture();
                                                                    cr.BelongsTo = miss.MissionContact.Name;
                                                                    LocalPlayer.Hold.Add(cr);
                                                                    PlayerHUD.AddPopUp("The cargo for " + miss.MissionContact.Name + "\nhas been captured!", PopUpIcon, PopUpBar);
                                                                    PlayerHUD.AddPopUp("Dock at " + Sector[miss.EndSystem].Name + "\nto deliver the cargo.", PopUpIcon, PopUpBar);
                                                                    Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                                    droidChat1.Play();
                                                                    LocalPlayer.AddToLog(4, LocalPlayer.CurrentSolarSystem, "The first stage of a mission was completed. ");
                                                                }

                                                            }
                                                            else
                                                            {
                                                                PlayerHUD.AddPopUp("You don't have enough space for your mission cargo.", PopUpIcon, PopUpBar);
                                                                PlayerHUD.AddPopUp("You need " + miss.MissionCargo.ToString() + "T of room to\ngrab the mission cargo.", PopUpIcon, PopUpBar);
                                                                Cue droidChat9 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                                droidChat9.Play();
                                                            }
                                                            LocalPlayer.TeleportModeSelected = false;
                                                        }
                                                    }
                                                }
                                                else //capture ship's cargo
                                                {
                                                    int captureCount = Math.Min(LocalPlayer.HoldCapacity - LocalPlayer.Hold.Count, Enemies[EnemyNamed(LocalPlayer.TargetName)].Hold.Count);
                                                    for (int i = 0; i < captureCount; i++)
                                                    {
                                                        // Crates move over as they are, keeping their type,
                                                        // value and owner.
                                                        LocalPlayer.Hold.Add(Enemies[EnemyNamed(LocalPlayer.TargetName)].Hold[0]);
                                                        Enemies[EnemyNamed(LocalPlayer.TargetName)].Hold.RemoveAt(0);
                                                    }
                                                    PlayerHUD.AddPopUp(captureCount.ToString() + " crates captured!", PopUpIcon, PopUpBar);
                                                    Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                    droidChat1.Play();
                                                    LocalPlayer.TeleportModeSelected = false;
                                                }
                                            }

                                            // Mode 2 takes the kidnap passenger when enough berths
                                            // are free.
                                            if (LocalPlayer.TeleportMode == 2)
                                            {
                                                if (LocalPlayer.InTeleportMission && LocalPlayer.TeleportMissionIndex != -1)
                                                {
                                                    Mission miss = LocalPlayer.EnrolledMissions[LocalPlayer.TeleportMissionIndex];
                                                    if (LocalPlayer.CurrentSolarSystem == miss.ActionSystem && !miss.FinishedPart1)
                                                    {
                                                        if (miss.Type == MissionType.Kidnap)
                                                        {
                                                            if (LocalPlayer.Berths - LocalPlayer.Passengers >= miss.MissionPassengers && !miss.FinishedPart1)
                                                            {
                                                                miss.FinishedPart1 = true;
                                                                if (miss.MissionContact == null)
                                                                {
                                                                    miss.MissionContact = new Contact();
                                                                    miss.MissionContact.Name = "";
                                                                }

                                                                    PlayerHUD.AddPopUp("The passenger for " + miss.MissionContact.Name + "\nhas been captured!", PopUpIcon, PopUpBar);
                                                                    PlayerHUD.AddPopUp("Dock at " + Sector[miss.EndSystem].Name + "\nfor the payoff.", PopUpIcon, PopUpBar);
                                                                    LocalPlayer.AddToLog(4, LocalPlayer.CurrentSolarSystem, "The first stage of a mission was completed. ");
                                                                    Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                                                    droidChat1.Play();
                                                                

                                                            }
                                                            else
                                                            {
                                                                PlayerHUD.AddPopUp("You don't have enough room for\nthe passenger.", PopUpIcon, PopUpBar);
                                                                PlayerHUD.AddPopUp("Your current passenger needs\nto disembark first.", PopUpIcon, PopUpBar);
                                                                Cue droidChat9 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                                droidChat9.Play();
                                                            }

                                                            LocalPlayer.TeleportModeSelected = false;
                                                        }
                                                    }
                                                }

                                                if (!LocalPlayer.InTeleportMission)
                                                {
                                                    PlayerHUD.AddPopUp("No passengers aboard target!", PopUpIcon, PopUpBar);
                                                    LocalPlayer.TeleportModeSelected = false;
                                                    Cue droidChat9 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                    droidChat9.Play();
                                                }

                                            }

                                            // Modes 3 and 4 only report when there is no mission.
                                            if (LocalPlayer.TeleportMode == 3)
                                            {
                                                if (!LocalPlayer.InTeleportMission)
                                                {
                                                    PlayerHUD.AddPopUp("No mission cargo to teleport!", PopUpIcon, PopUpBar);
                                                    LocalPlayer.TeleportModeSelected = false;
                                                    Cue droidChat9 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                    droidChat9.Play();
                                                }
                                            }

                                            if (LocalPlayer.TeleportMode == 4)
                                            {
                                                if (!LocalPlayer.InTeleportMission)
                                                {
                                                    PlayerHUD.AddPopUp("No passengers to teleport!", PopUpIcon, PopUpBar);
                                                    LocalPlayer.TeleportModeSelected = false;
                                                    Cue droidChat9 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                                    droidChat9.Play();
                                                }
                                            }

                                                       
                                        }

                                        #endregion

                                        #region cloak
                                        // The cloak lasts 30 seconds. Fresh cues are fetched each
                                        // time, because an XACT cue cannot be replayed once
                                        // played, and the sound-state flags start over. Enemies
                                        // aiming at the player get new targets when it starts.
                                        if (LocalPlayer.DeployCloak == true && !LocalPlayer.CloakDeployed)
                                        {
                                            CloakStart = WeaponsSoundBank.GetCue("Cloak START");
                                            CloakLoop = WeaponsSoundBank.GetCue("Cloak LOOP");
                                            CloakEnd = WeaponsSoundBank.GetCue("Cloak END");

                                            CloakStartPlayed = false;
                                            CloakLoopPlaying = false;
                                            CloakLoopWaitingToStop = false;
                                            CloakEndPlayed = false;
                                            
                                            LocalPlayer.CloakDeployed = true;
                                            foreach (aiPlayer ai in Enemies)
                                            {
                                                // Both AttackPlayer behaviour and a LocalPlayer
                                                // target class are checked, so enemies set up either
                                                // way lose the player.
                                                if (ai.ShipBehaviour == ShipMode.AttackPlayer || ai.TargetClass == TargetType.LocalPlayer)
                                                {
                                                    ChooseNewAITarget(ai, ai.RndGen);
                                                }
                                            }
                                            LocalPlayer.CloakDeployTime = DateTime.Now + new TimeSpan(0, 0, 30);
                                            PlayerHUD.AddPopUp("CLOAKING DEVICE ACTIVATED!", WarningIcon, WarningBar);
                                            Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                            droidChat1.Play();
                                            LocalPlayer.DeployCloak = false;
                                        }

                                        // CloakDeployTime is wall-clock time, so time spent paused
                                        // still uses up the cloak.
                                        if (LocalPlayer.CloakDeployed && LocalPlayer.CloakDeployTime < DateTime.Now)
                                        {
                                            LocalPlayer.CloakDeployed = false;
                                            PlayerHUD.AddPopUp("CLOAKING DEVICE DE-ACTIVATED!", WarningIcon, WarningBar);
                                            Cue droidChat9 = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                            droidChat9.Play();
                                        }
                                        #endregion
                                        #region railgun
                                        // The rail gun fires a laser from above and ahead of the
                                        // ship, reusing a free laser slot if there is one. Each
                                        // shot also calls TakeLaserHit(2) on the ship and raises
                                        // both laser temperatures by 25.
                                        if (LocalPlayer.DeployRailGun)
                                        {
                                            laser lsr = new laser();
                                            lsr.Fire(LocalPlayer.Position + (LocalPlayer.Up * 50) + (LocalPlayer.Direction * 200), LocalPlayer.Direction, 500, 3, ModelZoo[7], LocalPlayer.Up, LocalPlayer.Right);
                                            // FirstFreeLaser returns -1 when no slot can be
                                            // reused, and the list then grows by one.
                                            int slotnum = FirstFreeLaser();
                                            if (slotnum == -1)
                                            {
                                                Lasers.Add(lsr);
                                            }
                                            else
                                            {
                                                Lasers[slotnum] = lsr;
                                            }

                                            Cue laserShot1 = WeaponsSoundBank.GetCue("LaserShot1");
                                            laserShot1.Play();
                                            Cue explosion = WeaponsSoundBank.GetCue("FullExplosion");
                                            explosion.Play();
                                            LocalPlayer.TakeLaserHit(2);
                                            LocalPlayer.FrontLaserTemp += 25;
                                            LocalPlayer.RearLaserTemp += 25;
                                            LocalPlayer.DeployRailGun = false;
                                        }

                                        #region proxmine
                                        // Using the last mine clears HasProxMines.
                                        if (LocalPlayer.DeployProxMine)
                                        {
                                            proximityMine mine = new proximityMine();
                                            mine.Fire(LocalPlayer.Position, LocalPlayer.Direction, 15, LocalPlayer.Up, LocalPlayer.Right);
                                            ProxMines.Add(mine);
                                            LocalPlayer.ProxMineCount -= 1;
                                            if (LocalPlayer.ProxMineCount == 0)
                                            {
                                                LocalPlayer.HasProxMines = false;
                                            }
                                            LocalPlayer.DeployProxMine = false;
                                        }

                                        #endregion

                                        #endregion
                            }
                        }

                        #region Playerupdates
                        // Runs even while paused.
                        LocalPlayer.Update(gameTime, CurrentSolarSystem.Station.Position);
                        #endregion

                        #region gameoptions
                        // Options apply as soon as they change. Volume settings are divided by 10,
                        // so 4 gives 0.4.
                        if (LocalPlayer.GameOptionChanged)
                        {
                            // The flag is cleared first, so each change is applied only once.
                            LocalPlayer.GameOptionChanged = false;
                            // gameOptions now refers to the player's options. The camera, volume
                            // and save code read them from here on.
                            gameOptions = LocalPlayer.GameOptions;
                            MediaPlayer.Volume = gameOptions[2].currentSetting / 10.0f;
                            WeaponsFX.SetVolume(gameOptions[1].currentSetting / 10.0f);
                            // DefaultFX is set here as well, unlike at load time, where only
                            // WeaponsFX gets the effects volume.
                            DefaultFX.SetVolume(gameOptions[1].currentSetting / 10.0f);
                        }
                        #endregion

                        #region UpdateProjectiles
                        // Runs whether or not the game is paused.
                        UpdateProjectiles(gameTime);
                        #endregion

                        #region tutorialstuff
                        // The tutorial checkpoint counts as reached within 850 units. That
                        // advances the stage and restarts the step timer.
                        if (TutorialCheckPointActive)
                        {
                            if(Vector3.Distance(LocalPlayer.Position, TutorialCheckPoint.Position)<850)
                            {
                                TutorialCheckPointActive = false;
                                LocalPlayer.FlightTutorialStage += 1;
                                FlightTutorialStarted = DateTime.Now;
                                
                            }
                        }

                        // The skip hint is shown once, before the tutorial starts.
                        if (LocalPlayer.FlightTutorialStage == 0 && LocalPlayer.FlightTutorialInProgress && LocalPlayer.tutorialSkipAvailable && !LocalPlayer.tutskipmsgshown)
                        {
                            PlayerHUD.AddPopUp("Press Y to skip the\ntutorial.", PopUpIcon, PopUpBar);
                            LocalPlayer.tutskipmsgshown = true;
                        }
                        
                        // Stages run from 1 up to the last step; stage -1 means the tutorial is
                        // over.
                        if (LocalPlayer.FlightTutorialStage > 0 && LocalPlayer.FlightTutorialInProgress && LocalPlayer.FlightTutorialStage<FlightTutorial.Count)
                        {
                            // Aborting stops every briefing cue, ends the tutorial, restores the
                            // music volume and refills empty missile slots, then ends the frame.
                            if (LocalPlayer.tutorialAbort)
                            {
                                foreach (TutStep mt in FlightTutorial)
                                {
                                    if (mt.Action == TutStepMode.Sound)
                                    {
                                        if (mt.Sound.IsPlaying)
                                        {
                                            mt.Sound.Stop(AudioStopOptions.Immediate);
                                        }
                                    }
                                    LocalPlayer.FlightTutorialInProgress = false;
                                    LocalPlayer.FlightTutorialStage = -1;
                                    MediaPlayer.Volume = gameOptions[2].currentSetting / 10.0f;

                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (LocalPlayer.Missiles[i] == null)
                                        {
                                            LocalPlayer.Missiles[i] = new missile();
                                        }
                                    }
                                }
                                // The return also skips the world update, the scanner and
                                // base.Update for this frame.
                                return;
                            }

                            // The step is read before its Start time has passed, but nothing acts
                            // on it until then.
                            TutStep step = FlightTutorial[LocalPlayer.FlightTutorialStage];

                            // Start counts from FlightTutorialStarted. From the tutorial start,
                            // the intro plays at 0:01 and the basic flight briefing at 0:29 or
                            // once the intro ends, whichever is later.
                            if (System.DateTime.Now > (FlightTutorialStarted + step.Start))
                            {
                                if (step.Action == TutStepMode.Sound)
                                {
                                    //if queuing, check if finished.
                                    int prevSound = 0;
                                    // The backward search uses 0 to mean "not found yet" and 9999
                                    // to mean "no earlier sound step". Because 0 is the sentinel,
                                    // the sound at index 0 is never the one waited on. That step
                                    // never runs anyway: stage 0 is turned into stage 1 before any
                                    // step is read.
                                    int searchIndex = LocalPlayer.FlightTutorialStage - 1;
                                    while (prevSound == 0)
                                    {
                                        if (searchIndex > -1 && FlightTutorial[searchIndex].Action == TutStepMode.Sound)
                                        {
                                            // Example: at stage 4 the search finds a checkpoint at
                                            // index 3 and keeps going back to the sound at index
                                            // 2. The instrumentation briefing therefore waits for
                                            // the basic flight briefing to end.
                                            prevSound = searchIndex;
                                        }

                                        if (searchIndex < 0)
                                        {
                                            prevSound = 9999;
                                        }
                                        searchIndex--;
                                    }

                                    // A sound step plays only after the nearest earlier sound step
                                    // has finished, so briefings never overlap. Sound steps do not
                                    // reset FlightTutorialStarted. The Start of the step after a
                                    // sound therefore still counts from the last reset: checkpoint
                                    // reached, lock made or cargo grabbed.
                                    if (prevSound == 9999 || FlightTutorial[prevSound].Sound == null || (FlightTutorial[prevSound].Sound != null && FlightTutorial[prevSound].Sound.IsPlaying == false))
                                    {
                                        // Play is called once, and the stage moves on in the same
                                        // frame, so a sound step is never started twice.
                                        step.Sound.Play();


                                        LocalPlayer.FlightTutorialStage += 1;
                                    }
                                }

                                // Cargo grab: two crates in the hold complete the step. With no
                                // loose crates, too few crates held and no ship around, a ship is
                                // placed 12500 ahead and 855 to the right.
                                if (step.Action == TutStepMode.CargoGrab)
                                {
                                    if (LocalPlayer.Hold.Count >= 2)
                                    {
                                        LocalPlayer.FlightTutorialStage += 1;
                                        // Loose crates and the tutorial ship are cleared on
                                        // success, so the next steps start from an empty area.
                                        FloatingCargo.Clear();
                                        Enemies.Clear();
                                        FlightTutorialStarted = DateTime.Now;
                                    }

                                    if (FloatingCargo.Count == 0 && LocalPlayer.Hold.Count < 2 && Enemies.Count == 0)
                                    {
                                        aiPlayer tut = new aiPlayer();
                                        tut.Initialize(gameTime, TargetType.Planet, 1, ShipMode.ToPlanet, 12, Vector3.Zero, 123);
                                        tut.TargetClass = TargetType.NONE;
                                        tut.ShipBehaviour = ShipMode.NONE;
                                        tut.Position = LocalPlayer.Position + (LocalPlayer.Direction * 12500) + (LocalPlayer.Right * 855); ;
                                        tut.Model = 12;
                                        Enemies.Add(tut);
                                    }
                                }

                                // Target steps place a target 12500 ahead and 1023 above when none
                                // exists; ships made by CreateEnemy stay idle. If the next step is
                                // WaitForLock, the stage moves on to it at once. None of these
                                // steps may be last in the list, because the step after it is
                                // read.
                                if (step.Action == TutStepMode.CreateEnemy && Enemies.Count == 0 || (step.Action == TutStepMode.WaitForLock && Enemies.Count == 0) || (step.Action == TutStepMode.WaitForKill && Enemies.Count == 0))
                                {
                                    aiPlayer tut = new aiPlayer();
                                    tut.Initialize(gameTime, TargetType.Planet, 1, ShipMode.ToPlanet, 12, Vector3.Zero, 123);
                                    if (step.Action == TutStepMode.CreateEnemy)
                                    {
                                        tut.TargetClass = TargetType.NONE;
                                        tut.ShipBehaviour = ShipMode.NONE;
                                    }
                                    tut.Position = LocalPlayer.Position + (LocalPlayer.Direction * 12500) + (LocalPlayer.Up * 1023); ;
                                    tut.Model = 0;
                                    // Shields and MaxShields of 8 give the target a full shield
                                    // bar on the scanner, which reads both values.
                                    tut.Shields = 8;
                                    tut.MaxShields = 8;
                                    Enemies.Add(tut);
                                    // In the list, index 11 (CreateEnemy) is followed by index 12
                                    // (WaitForLock), so creating that ship takes the stage
                                    // straight to 12.
                                    if (FlightTutorial[LocalPlayer.FlightTutorialStage + 1].Action == TutStepMode.WaitForLock)
                                    {
                                        LocalPlayer.FlightTutorialStage += 1;
                                    }
                                }

                                // The target is sent toward a planet with an empty hold, and then
                                // the stage moves on.
                                if (step.Action == TutStepMode.ChangeEnemyMode)
                                {
                                    if (Enemies.Count < 1)
                                    {
                                        aiPlayer tut = new aiPlayer();
                                        tut.Initialize(gameTime, TargetType.Planet, 1, ShipMode.ToPlanet, 12, Vector3.Zero, 123);
                                        tut.Position = LocalPlayer.Position + (LocalPlayer.Direction * 12500) + (LocalPlayer.Right * 855) + (LocalPlayer.Up * 512);
                                        tut.Model = 0;
                                        tut.Hold.Clear();
                                        Enemies.Add(tut);
                                    }


                                    if (Enemies.Count > 0)
                                    {
                                        Enemies[0].ShipBehaviour = ShipMode.ToPlanet;
                                        Enemies[0].LockTargetClass = TargetType.Planet;
                                        Enemies[0].TargetIndex = 2;
                                        Enemies[0].Hold.Clear();
                                        LocalPlayer.FlightTutorialStage += 1;
                                    }
                                }

                                // The checkpoint is placed 28500 ahead and 8575 to the right. It
                                // is then pushed away from the origin until it is more than four
                                // radii from each planet, checked planet by planet. Each push
                                // divides the position by 0.95, about 5.3% further out: a point
                                // 10000 from the origin moves to about 10526.
                                if (step.Action == TutStepMode.CreateCheckPoint && !TutorialCheckPointActive)
                                {
                                    TutorialCheckPoint = new CheckPoint();
                                    TutorialCheckPoint.Position = LocalPlayer.Position + (LocalPlayer.Direction * 28500) + (LocalPlayer.Right * 8575);
                                    TutorialCheckPoint.Alpha = 1;
                                    TutorialCheckPointActive = true;
                                    foreach (Planet p in CurrentSolarSystem.Planets)
                                    {
                                        while (Vector3.Distance(TutorialCheckPoint.Position, p.Position)<p.Radius*4)
                                        {
                                            TutorialCheckPoint.Position /= 0.95f;
                                        }
                                    }
                                }

                                // Final step: the tutorial ends, the music volume is restored and
                                // empty missile slots are refilled.
                                if (step.Action == TutStepMode.OpenUpSystem)
                                {
                                    LocalPlayer.FlightTutorialInProgress = false;
                                    // Stage -1 with the tutorial ended also makes the stage 0
                                    // start test below fail, so the tutorial cannot restart.
                                    LocalPlayer.FlightTutorialStage = -1;
                                    MediaPlayer.Volume = gameOptions[2].currentSetting / 10.0f;

                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (LocalPlayer.Missiles[i] == null)
                                        {
                                            LocalPlayer.Missiles[i] = new missile();
                                        }
                                    }
                                }
                            }
                        }

                        // Stage 0 means the tutorial is waiting. Once the onboard computer is
                        // closed, the area is cleared, stage 1 begins and the music drops to 0.05.
                        if (LocalPlayer.FlightTutorialStage == 0 && LocalPlayer.FlightTutorialInProgress && LocalPlayer.OnBoardInUse == false)
                        {
                            Enemies.Clear();
                            Police.Clear();
                            FloatingCargo.Clear();
                            Lasers.Clear();
                            LocalPlayer.FlightTutorialStage = 1;
                            FlightTutorialStarted = DateTime.Now;
                            // The option volume comes back when the tutorial ends or is aborted.
                            MediaPlayer.Volume = 0.05f;
                        }
                        #endregion

                        // World updates stop while paused.
                        if (!LocalPlayer.Paused)
                        {
                            UpdateEverythingElse(gameTime);
                        }

                        #region scannerstuff
                        // The scanner list is rebuilt every frame. Classes used: 0 planets and
                        // sun, 1 enemies, 2 racers and cargo, 3 checkpoints and missiles, 4
                        // tracked or mission ships and power-ups, 5 station, 6 police, 7
                        // asteroids.
                        PlayerHUD.PlayerScanner.Bodies.Clear();
                        PlayerHUD.PlayerScanner.ScannerWorld = Matrix.CreateTranslation(Camera.Position);
                        PlayerHUD.PlayerScanner.ScannerView = Camera.View;
                        PlayerHUD.PlayerScanner.ScannerProjection = Camera.Projection;
                        PlayerHUD.PlayerScanner.RadarWorld = Matrix.CreateTranslation(Camera.Position);
                        PlayerHUD.PlayerScanner.RadarView = RadarC.View;
                        PlayerHUD.PlayerScanner.RadarProjection = RadarC.Projection;

                        // Option 7 set to 0 hides planets and asteroids.
                        if (LocalPlayer.GameOptions[7].currentSetting != 0)
                        {
                            foreach (Planet p in CurrentSolarSystem.Planets)
                            {
                                ScannerBody sb = new ScannerBody();
                                sb.RealPosition = p.Position;
                                sb.Class = 0;
                                sb.Name = p.Name;
                                PlayerHUD.PlayerScanner.Bodies.Add(sb);
                            }

                            foreach (asteroid p in CurrentSolarSystem.Asteroids)
                            {
                                ScannerBody sb = new ScannerBody();
                                sb.RealPosition = p.Position;
                                sb.Class = 7;
                                // A single space, not an empty string, is used where no label is
                                // wanted.
                                sb.Name = " ";
                                PlayerHUD.PlayerScanner.Bodies.Add(sb);
                            }

                        }
                        // Racers and race checkpoints are listed only during a race.
                        if (LocalPlayer.InRaceMode)
                        {
                            foreach (aiRacer a in Racers)
                            {
                                ScannerBody sb = new ScannerBody();
                                sb.RealPosition = a.Position;
                                sb.Class = 2;
                                sb.Name = a.Name;
                                PlayerHUD.PlayerScanner.Bodies.Add(sb);
                            }

                            foreach (CheckPoint cp in CurrentSolarSystem.Race.CheckPoints)
                            {
                                ScannerBody sb = new ScannerBody();
                                sb.RealPosition = cp.Position;
                                sb.Class = 3;
                                sb.Name = " ";
                                PlayerHUD.PlayerScanner.Bodies.Add(sb);
                            }
                        }

                        foreach (aiPlayer b in Enemies)
                        {
                            // Docked enemies are hidden, but their launched missiles are still
                            // shown.
                            if (!b.Docked)
                            {
                                ScannerBody sb = new ScannerBody();
                                sb.RealPosition = b.Position;
                                sb.Class = 1;
                                sb.Name = b.Name;
                                // Flashing marks ships attacking the player and idle ones. A
                                // tracker or mission flag overrides the class with 4.
                                if (b.ShipBehaviour == ShipMode.AttackPlayer)
                                {
                                    sb.Flashing = true;
                                }
                                if (b.ShipBehaviour == ShipMode.NONE)
                                {
                                    sb.Class = 1;
                                    sb.Flashing = true;
                                }

                                if (b.TrackerAttached || b.IsMissionEnemy)
                                {
                                    sb.Class = 4;
                                }
                                sb.Shields = b.Shields;
                                sb.MaxShields = b.MaxShields;
                                PlayerHUD.PlayerScanner.Bodies.Add(sb);
                            }

                            for (int i = 0; i < 4; i++)
                            {
                                if (b.Missiles[i] != null && b.Missiles[i].Launched)
                                {
                                    ScannerBody sb = new ScannerBody();
                                    sb.RealPosition = b.Missiles[i].Position;
                                    sb.Class = 3;
                                    sb.Name = "MISSILE";
                                    sb.Flashing = true;
                                    PlayerHUD.PlayerScanner.Bodies.Add(sb);
                                }
                            }

                        }

                        foreach (policeShip b in Police)
                        {
                            ScannerBody sb = new ScannerBody();
                            sb.RealPosition = b.Position;
                            sb.Class = 6;
                            sb.Name = "POLICE";
                            if (b.ShipBehaviour == ShipMode.AttackPlayer)
                            {
                                sb.Flashing = true;
                            }
                            PlayerHUD.PlayerScanner.Bodies.Add(sb);
                        }

                        foreach (Crate cre in FloatingCargo)
                        {
                            ScannerBody sb = new ScannerBody();
                            sb.RealPosition = cre.Position;

                            if (cre.CargoType != 13)
                            {
                                sb.Class = 2;
                                sb.Name = "Cargo";
                            }

                            if (cre.CargoType == 13)
                            {
                                sb.Class = 4;
                                sb.Name = "POWER-UP";
                                sb.Flashing = true;

                            }


                            PlayerHUD.PlayerScanner.Bodies.Add(sb);
                        }

                        foreach (missile playerMissile in LocalPlayer.Missiles)
                        {
                            if (playerMissile != null && playerMissile.Launched)
                            {
                                ScannerBody sb = new ScannerBody();
                                sb.RealPosition = playerMissile.Position;
                                sb.Class = 3;
                                sb.Name = "Missile";
                                sb.Flashing = true;
                                PlayerHUD.PlayerScanner.Bodies.Add(sb);
                            }
                        }

                        ScannerBody sb2 = new ScannerBody();
                        sb2.RealPosition = CurrentSolarSystem.Station.Position;
                        sb2.Class = 5;
                        sb2.Name = "**STATION**";
                        PlayerHUD.PlayerScanner.Bodies.Add(sb2);

                        ScannerBody sb3 = new ScannerBody();
                        sb3.RealPosition = Vector3.Zero;
                        sb3.Class = 0;
                        sb3.Name = "--SUN--";
                        PlayerHUD.PlayerScanner.Bodies.Add(sb3);
                        #endregion

                        // These HUD updates run on every gameplay frame, paused or not, so the HUD
                        // stays live on the pause screen.
                        PlayerHUD.PlayerUpdate(LocalPlayer, CurrentSolarSystem.Market);
                        PlayerHUD.Update();
                        // The HUD's tutorial-message flag is copied back to the player on every
                        // frame.
                        LocalPlayer.HUDTutorialInProgress = PlayerHUD.TutorialMessageActive;

                        // The docking licence is granted once. Its message goes to the inbox, and
                        // the flight tutorial is switched on.
                        if (PlayerHUD.AwardDockingLicence && !LocalPlayer.HasStationLicence)
                        {
                            LocalPlayer.HasStationLicence = true;
                            PlayerHUD.AwardDockingLicence = false;
                            PlayerMessage m = new PlayerMessage();
                            m.Title = "Docking License";
                            m.From = "Flight Control";
                            m.Class = 1;
                            m.OfferedMission = null;
                            m.CanReply = false;
                            m.Body = "You have now been granted your Docking and Trading License.  This entitles you to dock at Trading Stations, to trade commodities and use other station facilities.  Congratulations, and good luck! ";
                            m.Read = false;
                            m.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0, 0);
                            m.Replied = false;
                            LocalPlayer.AddToLog(1, 0, "Docking and Trading license granted following completion of systems training. ");
                            LocalPlayer.Inbox.Insert(0, m);
                            PlayerHUD.AddPopUp("New message recieved!", PopUpIcon, PopUpBar);

                            Cue droidChat1 = WeaponsSoundBank.GetCue("Droid Chatter-01");
                            droidChat1.Play();
                            PlayerHUD.AwardDockingLicence = false;
                            // With the tutorial in progress and the stage at 0, the start test
                            // above begins the flight tutorial on a following frame, once the
                            // onboard computer is closed.
                            LocalPlayer.FlightTutorialInProgress = true;
                        }


                        // The shipyard list is refreshed every frame while docked or onboard, so
                        // purchases show at once.
                        if (LocalPlayer.OnBoardInUse || LocalPlayer.Docked)
                        {
                            PlayerHUD.UpdateShipyard(CurrentSolarSystem.Shipyard, (int)CurrentSolarSystem.TechLevel, LocalPlayer);
                        }
                    }

                    

                }

                #endregion
            }

            #endregion

            // Reached only on frames that did not return early.
            base.Update(gameTime);
        }
    }
}
