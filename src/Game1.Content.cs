/*
 * Builds the game's graphics, audio and menu state at startup, generates a solar system's planets,
 * and sequences the cloak sounds. LoadContent loads fonts and textures, creates two screen-sized
 * render targets and lays out four main-menu tiles. It then renders a skybox cube into the
 * sky-sphere shader and calls LoadGameContent to open the XACT audio engine and banks, and only
 * after that builds the flight tutorial from cues in that bank. ManageCloakSounds moves through
 * start, loop and end cues by at most one stage per call, using boolean flags. PlanetGen fills the
 * current system's planet list, guarding each add with syncLock, then builds a race track and
 * finally raises PlanetGenThreadEnded.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpacePirates
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            HandBookSlide = Content.Load<Texture2D>("Handbook\\Handbook-01");

            PresentationParameters pp = GraphicsDevice.PresentationParameters;

            // Both targets take the back buffer's size and format as they are at load time.
            // colorBuffer has no depth buffer, while HyperspaceBuffer gets the back buffer's
            // depth-stencil format, so only the hyperspace pass can depth-test.
            colorBuffer = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, pp.BackBufferFormat, DepthFormat.None);
            HyperspaceBuffer = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, pp.BackBufferFormat, pp.DepthStencilFormat);
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteBatch2 = new SpriteBatch(GraphicsDevice);
            spriteFont = Content.Load<SpriteFont>("SpriteFont1");
            spriteFont2 = Content.Load<SpriteFont>("HUDAssets\\MediumFont");
            commodoreFont = Content.Load<SpriteFont>("CBMFREE");
            spot = Content.Load<Texture2D>("points");
            MakeSkyBox = new skyBoxRenderer();
            //The Splash Screen Stuff

            VelteRoLogo = Content.Load<Texture2D>("Textures\\Veltero");
            Boxes = Content.Load<Texture2D>("Textures\\boxes");
            NovaLoadBorder = Content.Load<Texture2D>("Textures\\NovaLoadBorder");
            SplashText = "";
            // The splash source rectangle spans the full logo width but starts only one pixel
            // tall.
            SplashGFXRect = new Rectangle(0, 0, VelteRoLogo.Width, 1);
            SplashSource = ".LOAD.#PRESS PLAY ON TAPE....#SEARCHING......#FOUND SPACEPIRATES..#LOADING..#.£..#UNPACK.......#INIT....#POPULATE........#AI...#MISSIONS........#MARKETS........#PLAYER.....#ASSETS...^";

            MenuTile T = new MenuTile();
            T.ActiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\BigGlow"));
            T.ActiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\NoGlow"));
            T.InactiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\NoGlow"));
            T.SelectedTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\BlueGlow"));
            T.IconFrames.Add(Content.Load<Texture2D>("MenuAssets\\Icon"));
            // The tile row sits half a title-safe width (plus 6 px) in from the safe area's left
            // edge, and two tile heights above its bottom edge.
            Vector2 Pos = new Vector2(6 + GraphicsDevice.Viewport.TitleSafeArea.X + GraphicsDevice.Viewport.TitleSafeArea.Width / 2, GraphicsDevice.Viewport.TitleSafeArea.Y + GraphicsDevice.Viewport.TitleSafeArea.Height - T.ActiveTileFrames[0].Height * 2);
            // Tiles are spaced 6 px less than one tile width apart. With a 150 px tile in a 1280
            // px safe area at X=0, the pitch is 144 and the start X is 6+640=646. After the shift
            // below it becomes 358, so the four tiles sit at 358, 502, 646 and 790.
            float TilePitch = (T.ActiveTileFrames[0].Width - 6);
            Pos.X -= TilePitch * 2;
            T.ActiveTextColour = Color.White;
            T.InactiveTextColour = Color.Gray;
            T.SelectedTextColour = Color.Gold;
            T.DisabledColour = Color.DarkGray;
            T.Enabled = true;
            T.Title = "New Game";
            T.Description = "Begin a new game with 1,000CR";
            T.ScreenPosition = Pos;
            T.FramesPerSec = 1f;
            T.FrameCount = 1;
            // Only this first tile starts in ModeSelected, which matches CurrentItem = 0 set
            // further down. The other three start in ModeActive.
            T.TileMode = MenuTile.ModeSelected;
            MainMenu.Tiles.Add(T);
            T = new MenuTile();
            T.ActiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\BigGlow"));
            T.ActiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\NoGlow"));
            T.InactiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\NoGlow"));
            T.SelectedTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\BlueGlow"));
            T.IconFrames.Add(Content.Load<Texture2D>("MenuAssets\\Icon"));
            T.ActiveTextColour = Color.White;
            T.InactiveTextColour = Color.Gray;
            T.SelectedTextColour = Color.Gold;
            T.Title = "Last Saved Game";
            T.Description = "Start the game where you left it";
            T.ScreenPosition = Pos + new Vector2(TilePitch, 0);
            T.FramesPerSec = 1f;
            T.FrameCount = 1;
            T.TileMode = MenuTile.ModeActive;
            T.DisabledColour = Color.DarkGray;
            // The saved-game tile is the only one created disabled, so it is drawn with
            // DisabledColour.
            T.Enabled = false;
            MainMenu.Tiles.Add(T);
            T = new MenuTile();
            T.ActiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\BigGlow"));
            T.ActiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\NoGlow"));
            T.InactiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\NoGlow"));
            T.SelectedTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\BlueGlow"));
            T.IconFrames.Add(Content.Load<Texture2D>("MenuAssets\\Icon"));
            T.ActiveTextColour = Color.White;
            T.InactiveTextColour = Color.Gray;
            T.SelectedTextColour = Color.Gold;
            T.Title = "Instructions";
            T.Description = "Read your starship's flight manual";
            T.ScreenPosition = Pos + new Vector2(TilePitch * 2, 0);
            T.FramesPerSec = 1f;
            T.FrameCount = 1;
            T.TileMode = MenuTile.ModeActive;
            T.DisabledColour = Color.DarkGray;
            T.Enabled = true;
            MainMenu.Tiles.Add(T);
            T = new MenuTile();
            T.ActiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\BigGlow"));
            T.ActiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\NoGlow"));
            T.InactiveTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\NoGlow"));
            T.SelectedTileFrames.Add(Content.Load<Texture2D>("MenuAssets\\BlueGlow"));
            T.IconFrames.Add(Content.Load<Texture2D>("MenuAssets\\Icon"));
            T.ActiveTextColour = Color.White;
            T.InactiveTextColour = Color.Gray;
            T.SelectedTextColour = Color.Gold;
            T.Title = "Quit";
            T.Description = "Exit the game and return to the Dashboard";
            T.ScreenPosition = Pos + new Vector2(TilePitch * 3, 0);
            T.FramesPerSec = 1f;
            T.FrameCount = 1;
            T.TileMode = MenuTile.ModeActive;
            T.DisabledColour = Color.DarkGray;
            T.Enabled = true;
            MainMenu.Tiles.Add(T);
            MainMenu.Open = true;
            MainMenu.Closed = false;
            MainMenu.DescriptionPosition = new Vector2(200, pp.BackBufferHeight - 192);
            MainMenu.Font = Content.Load<SpriteFont>("MenuAssets\\MenuFont1");
            MainMenu.LargeFont = Content.Load<SpriteFont>("HUDAssets\\MediumFont");
            MainMenu.CurrentItem = 0;
            MainMenu.Closing = false;
            MainMenu.Running = true;
            // The menu gets the content manager and graphics device manager first. It is then
            // updated once with a one-second step before the first frame.
            MainMenu.LoadContent(Content, graphics);
            MainMenu.Update(new TimeSpan(0, 0, 1));
            SkySphereEffect = Content.Load<Effect>("Shaders\\SkySphere");
            SkySphere = Content.Load<Model>("SphereHighPoly");
            // Every mesh part of the sphere model has its effect replaced by the sky-sphere
            // shader, so the model is drawn only through that shader.
            foreach (ModelMesh mesh in SkySphere.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = SkySphereEffect;
                }
            }

            //Generate a new set of Skybox Textures
            MakeSkyBox.Initialize(Content, GraphicsDevice, spriteBatch);
            // Render must run after Initialize and before TargetCube is read. Otherwise the cube
            // handed to the shader holds no generated sky.
            MakeSkyBox.Render();
            TextureCube GalaxyMap = MakeSkyBox.TargetCube;
            SkySphereEffect.Parameters["SkyboxTexture"].SetValue(GalaxyMap);

            //Load the rest of the Game Content
            LoadGameContent();

            FlightTutorial = new List<TutStep>();

            TutStep S = new TutStep();

            FlightTutorial.Add(S);

            S.Action = TutStepMode.Sound;
            S.Sound = WeaponsSoundBank.GetCue("BriefingIntro");
            S.Start = new TimeSpan(0, 0, 1);
            S.Duration = new TimeSpan(0, 0, 28);

            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.Sound;
            S.Sound = WeaponsSoundBank.GetCue("BriefingBasicFlight");
            S.Start = new TimeSpan(0, 0, 29);
            S.Duration = new TimeSpan(0, 0, 53);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.CreateCheckPoint;
            S.CheckPointPosition = Vector3.Zero;
            S.Start = new TimeSpan(0, 1, 15);
            S.Duration = new TimeSpan(0, 0, 0);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.Sound;
            S.Sound = WeaponsSoundBank.GetCue("BriefingInstrumentation");
            S.Start = new TimeSpan(0, 0, 1);
            S.Duration = new TimeSpan(0, 1, 11);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.CreateCheckPoint;
            S.CheckPointPosition = Vector3.Zero;
            S.Start = new TimeSpan(0, 1, 5);
            S.Duration = new TimeSpan(0, 0, 0);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.Sound;
            S.Sound = WeaponsSoundBank.GetCue("BriefingBasicCombat1");
            S.Start = new TimeSpan(0, 0, 1);
            S.Duration = new TimeSpan(0, 0, 42);
            FlightTutorial.Add(S);
            // For action steps, Start plus Duration comes to 42 seconds here (16+26). The same sum
            // holds for the cargo grab (3+39), the second enemy (15+27), the lock wait (16+26),
            // the enemy mode change (10+32) and the kill wait (30+12).
            S = new TutStep();
            S.Action = TutStepMode.CreateEnemy;
            S.Start = new TimeSpan(0, 0, 16);
            S.Duration = new TimeSpan(0, 0, 26);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.Sound;
            S.Sound = WeaponsSoundBank.GetCue("BriefingCargoCollect");
            S.Start = new TimeSpan(0, 0, 1);
            S.Duration = new TimeSpan(0, 0, 41);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.CargoGrab;
            S.Start = new TimeSpan(0, 0, 3);
            S.Duration = new TimeSpan(0, 0, 39);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.Sound;
            S.Sound = WeaponsSoundBank.GetCue("BriefingMissileLock");
            S.Start = new TimeSpan(0, 0, 1);
            S.Duration = new TimeSpan(0, 0, 42);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.CreateEnemy;
            S.Start = new TimeSpan(0, 0, 15);
            S.Duration = new TimeSpan(0, 0, 27);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.WaitForLock;
            S.Start = new TimeSpan(0, 0, 16);
            S.Duration = new TimeSpan(0, 0, 26);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.Sound;
            S.Sound = WeaponsSoundBank.GetCue("BriefingMissileLockPart2");
            S.Start = new TimeSpan(0, 0, 1);
            S.Duration = new TimeSpan(0, 0, 42);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.ChangeEnemyMode;
            S.Start = new TimeSpan(0, 0, 10);
            S.Duration = new TimeSpan(0, 0, 32);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.WaitForKill;
            S.Start = new TimeSpan(0, 0, 30);
            S.Duration = new TimeSpan(0, 0, 12);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.Sound;
            S.Sound = WeaponsSoundBank.GetCue("BriefingOnboardSystems");
            S.Start = new TimeSpan(0, 0, 1);
            S.Duration = new TimeSpan(0, 1, 55);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.CreateCheckPoint;
            S.CheckPointPosition = Vector3.Zero;
            S.Start = new TimeSpan(0, 1, 50);
            S.Duration = new TimeSpan(0, 0, 0);
            FlightTutorial.Add(S);
            S = new TutStep();
            S.Action = TutStepMode.Sound;
            S.Sound = WeaponsSoundBank.GetCue("BriefingCompletion");
            S.Start = new TimeSpan(0, 0, 1);
            S.Duration = new TimeSpan(0, 0, 42);
            FlightTutorial.Add(S);
            // This final step covers 25+8 = 33 seconds, inside the 42-second duration set on the
            // completion briefing before it.
            S = new TutStep();
            S.Action = TutStepMode.OpenUpSystem;
            S.Start = new TimeSpan(0, 0, 25);
            S.Duration = new TimeSpan(0, 0, 8);
            FlightTutorial.Add(S);
            // These shader, texture and model loads come after the tutorial list, and nothing
            // above uses them.
            DrawEffect = Content.Load<Effect>("Shaders\\StarShader");
            BaseTexture = Content.Load<Texture2D>("Textures\\SkullTexture4");
            AlphaTexture = Content.Load<Texture2D>("Textures\\SkullTexture2");
            AlphaTexture2 = Content.Load<Texture2D>("Textures\\SkullTexture3");
            CheckPointModel = Content.Load<Model>("sphere2");
            HyperBlob = Content.Load<Texture2D>("Hyper");
        }

        /// <summary>
        /// Called repeatedly, this returns after starting or stopping a cue, so each call advances
        /// the cloak audio by at most one stage. None of the flags are reset here, so once
        /// CloakEndPlayed is set the sequence does not run again through this method.
        /// </summary>
        private void ManageCloakSounds()
        {
            if (LocalPlayer.CloakDeployed) //Cloak should be deployed
            {
                if (!CloakStartPlayed)  //Player hasn't started cloak yet. Play Cloak Start
                { CloakStart.Play(); CloakStartPlayed = true; return; }
                else if (CloakStartPlayed && !CloakLoopPlaying && !CloakStart.IsPlaying) //No cloak start playing. No cloak loop playing. Go ahead and play loop
                { CloakLoop.Play(); CloakLoopPlaying = true; return; }
                else if (CloakStartPlayed && CloakLoopPlaying && !CloakEndPlayed && LocalPlayer.CloakDeployTime < DateTime.Now + new TimeSpan(0, 0, 3) && !CloakLoopWaitingToStop) //End time is approaching
                { CloakLoop.Stop(AudioStopOptions.AsAuthored); CloakLoopWaitingToStop = true; return; }
                else if (CloakLoopWaitingToStop && CloakLoop.IsStopped && !CloakEndPlayed)  //Loop has been stopped. Play End!
                { CloakEnd.Play(); CloakEndPlayed = true; }
            }
        }

        private void LoadGameContent()
        {
            // The engine settings must be loaded before the sound and wave banks that reference
            // it. The cues and categories are only fetched after both banks exist.
            SoundEngine = new AudioEngine("Content\\AudioAssets\\WeaponsFX.xgs");
            WeaponsSoundBank = new SoundBank(SoundEngine, "Content\\AudioAssets\\Weapons.xsb");
            WeaponsWaveBank = new WaveBank(SoundEngine, "Content\\AudioAssets\\WeaponsFX.xwb");
            CloakStart = WeaponsSoundBank.GetCue("Cloak START");
            CloakLoop = WeaponsSoundBank.GetCue("Cloak LOOP");
            CloakEnd = WeaponsSoundBank.GetCue("Cloak END");
            WeaponsFX = SoundEngine.GetCategory("WeaponsFX");
            DefaultFX = SoundEngine.GetCategory("Default");

            // The array holds 20 slots, but only indices 0 to 8 are filled. Slots 9 to 19 stay
            // null, so readers must stay within the first nine.
            InterSysSlides = new Texture2D[20];
            InterSysSlides[0] = Content.Load<Texture2D>("InterSysSlides\\InterSlide001");
            InterSysSlides[1] = Content.Load<Texture2D>("InterSysSlides\\InterSlide002");
            InterSysSlides[2] = Content.Load<Texture2D>("InterSysSlides\\InterSlide003");
            InterSysSlides[3] = Content.Load<Texture2D>("InterSysSlides\\InterSlide004");
            InterSysSlides[4] = Content.Load<Texture2D>("InterSysSlides\\InterSlide005");
            InterSysSlides[5] = Content.Load<Texture2D>("InterSysSlides\\InterSlide006");
            InterSysSlides[6] = Content.Load<Texture2D>("InterSysSlides\\InterSlide007");
            InterSysSlides[7] = Content.Load<Texture2D>("InterSysSlides\\InterSlide008");
            InterSysSlides[8] = Content.Load<Texture2D>("InterSysSlides\\InterSlide009");

            // These flags are put into their starting state: generation pending, and none of the
            // generation stages started or completed.
            GeneratingGame = true;
            SysGenThreadStarted = false;
            SysGenThreadCompleted = false;
            GameGenThreadCompleted = false;
            GameGenThreadStarted = false;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        private void PlanetGen()
        {
            CurrentPlanet = 0;
            // The loop runs while CurrentPlanet <= NumberOfPlanets, so it produces NumberOfPlanets
            // + 1 planets. For NumberOfPlanets = 5, indices 0 to 5 give six planets.
            while (CurrentPlanet <= CurrentSolarSystem.NumberOfPlanets)
            {
                // List<T> is not thread-safe, so anything reading Planets from another thread must
                // take syncLock too. GeneratePlanet runs outside the lock (it loads content, which
                // waits for the main loop), so only the Add is guarded.
                Planet NewPlanet = CurrentSolarSystem.GeneratePlanet(CurrentPlanet, GraphicsDevice, Content);
                lock (syncLock)
                { CurrentSolarSystem.Planets.Add(NewPlanet); }

                CurrentPlanet++;
                // Each planet is followed by a 100 ms pause, so six planets add 600 ms to
                // generation.
                System.Threading.Thread.Sleep(100);
            }
            // A freshly constructed GameTime is used to update only the planet at index
            // NumberOfPlanets − 1, with a factor of 1.0.
            GameTime T = new GameTime();
            CurrentSolarSystem.Race = new raceTrack();
            CurrentSolarSystem.Planets[CurrentSolarSystem.NumberOfPlanets - 1].Update(T, 1.0f);
            // The race track is placed relative to the system origin, with its first vector 70,000
            // units up and its second 120,000 up and 250,000 right.
            CurrentSolarSystem.Race.Initialize(Content, GraphicsDevice, Vector3.Zero + Vector3.Up * 70000, Vector3.Up * 120000 + Vector3.Right * 250000, 4, 5, 1.0f);
            CurrentSolarSystem.Race.GenerateCheckPoints();
            // This is set only after the race checkpoints are generated, so anything waiting on it
            // sees both the planets and the race track ready.
            PlanetGenThreadEnded = true;
        }
    }
}
