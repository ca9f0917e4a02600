/*
 * Holds the game's shared state as one part of the Game subclass: graphics resources and render
 * targets, cameras, particle systems, audio cues, splash, menu and save flags, worker threads with
 * their completion flags, the sector and current system, and the ships, shots and missions in
 * play. BuildNewMission turns a contact into a mail offering one of five mission kinds, using the
 * player's equipment to rule some kinds out and the positions in Sector to place and price the
 * job. LaserFire adds the player's shots to Lasers, UpdateProjectiles advances and prunes the
 * projectile list, and EnemyNamed finds a ship in Enemies by name. The two sign-in handlers keep
 * LocalPlayer's profile in step with the controller it uses.
 */
#region using block

using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

#endregion // using block

namespace SpacePirates
{
    public partial class Game1 : Game
    {
        #region fields

        // Graphics device, effects, models and textures
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteBatch spriteBatch2;
        SpriteFont spriteFont;
        SpriteFont spriteFont2;
        SpriteFont commodoreFont;
        BasicEffect basicEffect;
        Matrix Projection;
        Vector3 CameraPosition;
        Vector3 LightPosition;
        Model[] AsteroidZoo;
        Model BlueLaser;
        Model GreenLaser;
        Model RedLaser;
        Model CheckPointModel;
        Model ring;
        Model sphere;
        Model sun;
        Model SkySphere;
        Effect DrawEffect;
        Effect ShieldsEffect;
        Effect SunEffect;
        Effect SkySphereEffect;
        Texture2D AlphaTexture;
        Texture2D AlphaTexture2;
        Texture2D BaseTexture;
        Texture2D Boxes;
        Texture2D NovaLoadBorder;
        Texture2D VelteRoLogo;
        Texture2D spot;
        Texture2D noise;
        Texture2D NavArrow;
        Texture2D HyperBlob;
        Texture2D HS1;
        Texture2D HS2;
        Texture2D HS3;
        Texture2D Shields1;
        Texture2D Shields2;
        Texture2D Shields3;
        Texture2D Sun1;
        Texture2D Sun2;
        Texture2D Sun3;
        Texture2D Sun4;
        Texture2D HandBookSlide;
        Texture2D[] InterSysSlides;
        // The loading screen's feedback image; it swaps places with HyperSpaceRenderTarget each
        // frame, so both are render targets.
        RenderTarget2D HyperspaceBuffer;
        RenderTarget2D colorBuffer;
        RenderTarget2D HyperSpaceRenderTarget;
        RenderTarget2D ShieldsRenderTarget;
        skyBoxRenderer MakeSkyBox;
        float Rx1, Rx2, Ry1, Ry2;

        // Cameras. Camera is static because other classes draw from its view (Game1.Camera).
        internal static ChaseCamera Camera;
        internal static ChaseCamera RadarC;
        Vector3[] CameraLookAtOffsets;
        Vector3[] CameraPositionOffsets;

        // Particle systems
        ParticleSystem explosionParticles;
        ParticleSystem explosionSmokeParticles;
        ParticleSystem projectileTrailParticles;
        ParticleSystem smokePlumeParticles;
        ParticleSystem fireParticles;
        ParticleSystem plasmaParticles;
        ParticleSystem railGunParticles;
        ParticleSystem teleportParticles;
        ParticleSystem starFieldParts;

        // Audio
        AudioControl MediaControl;
        AudioEngine SoundEngine;
        SoundBank WeaponsSoundBank;
        WaveBank WeaponsWaveBank;
        AudioCategory WeaponsFX;
        AudioCategory DefaultFX;
        Cue CloakStart;
        Cue CloakLoop;
        Cue CloakEnd;
        Cue HyperSpaceFX;
        bool CloakStartPlayed;
        bool CloakLoopPlaying;
        bool CloakLoopWaitingToStop;
        bool CloakEndPlayed;
        bool HyperSpaceFXPlayed;

        // Splash screen
        bool DoneSplashScreen;
        bool ShowingSplashGFX;
        bool SplashGFXDone;
        DateTime SplashDelay;
        DateTime ColourChange;
        string SplashSource;
        string SplashText;
        int SplashStep;
        int TimerStep;
        int PrevTimerStep;
        Rectangle SplashGFXRect;
        Color Nova1;
        Color Nova2;

        // Menu, handbook and options
        Menu MainMenu;
        PlayerIndex MenuUser;
        GamePadState currentGamePadState;
        GamePadState lastGamePadState;
        _globalOption[] gameOptions;
        int CurrentSlide;
        DateTime LastSlideChange;
        bool ShowingHandBook;
        bool OldMenuClosed;

        // Trial state and saving
        bool currentTrialState;
        bool lastTrialState;
        bool dontSaveGame;
        bool LoadNewestGame;
        bool[] SaveGameExists;
        PlayerSaveDevice playerDevice;

        // Background threads and generation flags. The flags a worker thread sets while the main
        // loop (or another worker) polls them are volatile.
        System.Threading.ThreadStart GameGenThread;
        System.Threading.ThreadStart PlayerHUDThread;
        System.Threading.ThreadStart SysGenThread;
        System.Threading.ThreadStart PlanetGenThread;
        System.Threading.Thread GameGenWorker;
        System.Threading.Thread PlayerHUDWorker;
        System.Threading.Thread SysGenWorker;
        bool GameGenThreadStarted;
        volatile bool GameGenThreadCompleted;
        volatile bool PlayerHUDThreadStarted;
        volatile bool PlayerHUDThreadCompleted;
        bool SysGenThreadStarted;
        volatile bool SysGenThreadCompleted;
        volatile bool PlanetGenThreadStarted;
        volatile bool PlanetGenThreadEnded;
        bool GeneratingGame;
        bool CreatingSolarSystem;
        bool MainGameRunning;

        // World, sector and economy
        internal static List<SystemStub> Sector;
        List<SystemStub> LocalSector;
        solarSystem CurrentSolarSystem;
        int CurrentPlanet;
        float Elapsed;
        Random Rnd;
        cargoCats[] CargoCatagory;
        shipYardUpgrades[] DefaultUpgrades;

        // Ships and objects in the current system
        localPlayer LocalPlayer;
        /// <summary>
        /// EnemyNamed scans this list in order and reports the first index whose Name matches.
        /// </summary>
        internal List<aiPlayer> Enemies;
        List<aiPlayer> ExternalEnemies;
        List<policeShip> Police;
        List<aiRacer> Racers;
        List<miningDroid> MiningDroids;
        List<proximityMine> ProxMines;
        /// <summary>
        /// Positions in this list are reused: LaserFire writes a new shot into the index
        /// FirstFreeLaser returns and appends only when that is -1, so list order does not follow
        /// firing order.
        /// </summary>
        List<laser> Lasers;
        List<Crate> FloatingCargo;
        List<ShipBits> Wreckage;
        List<trackedEnemy> TrackedEnemies;

        // Missions
        internal static List<Mission> AvailableMissions;
        Mission WaitingToStockMission;

        // Combat and per-frame state
        int AttackingLocalPlayer;
        Vector3 ClosestHostile;
        bool HarryInProgress;
        bool HarryEnemiesDone;
        DateTime DeathTimer;
        DateTime NextLaserHit;
        DateTime NextShieldAlert;
        bool currentDocked;
        bool lastDocked;
        bool currentFirstDocked;
        bool lastFirstDocked;

        // Flight tutorial
        List<TutStep> FlightTutorial;
        DateTime FlightTutorialStarted;
        CheckPoint TutorialCheckPoint;
        bool TutorialCheckPointActive;

        // HUD
        internal static HeadsUp PlayerHUD;
        Texture2D PopUpBar;
        Texture2D PopUpIcon;
        Texture2D WarningBar;
        Texture2D WarningIcon;

        /// <summary>
        /// Runs once, before the first Game1 is created or any static member is used, so the slots
        /// exist even before any instance setup.
        /// </summary>
        static Game1()
        {
            // Five save slots exist before anything is loaded: the menu tests SaveGames[0] for
            // null and the slot loops fill entries 0 to 4 in place.
            SaveGames = new GameSaveSlot[5];
        }

        #endregion // fields

        #region messaging stuff

        /// <summary>
        /// Returns a mail from con that carries one new mission in OfferedMission; the mission is
        /// only attached to the mail, not added to any list here. Every kind takes StartSystem from
        /// the player's current system and MinRanking from the player's Ranking, and all of them
        /// end the mail with the same reply settings.
        /// </summary>
        private PlayerMessage BuildNewMission(Contact con)
        {
            PlayerMessage message = new PlayerMessage(); 

            // A new Random is made on each call instead of using the Rnd field; it decides the
            // mission kind, cargo size, target name, action system and which of three wordings the
            // mail uses.
            Random r = new Random();
            // The -1 never reaches the switch: the loop below always replaces it with a value from
            // 0 to 4.
            int missiontype = -1; 
            bool gotmission = false;
            // Draws kinds 0 to 4 until the player can take one: 1 and 2 need HasTeleport, 4 needs
            // HasCloak, and 0 and 3 always pass, so the loop always ends. With neither device,
            // each draw succeeds with chance 2 in 5.
            while (!gotmission)
            {
                missiontype = r.Next(5);
                if (missiontype == 0) { gotmission = true; }
                if (missiontype == 1 && LocalPlayer.HasTeleport) { gotmission = true; }
                if (missiontype == 2 && LocalPlayer.HasTeleport) { gotmission = true; }
                if (missiontype == 3) { gotmission = true; }
                if (missiontype == 4 && LocalPlayer.HasCloak) { gotmission = true; }
            }

            switch (missiontype)
            {
                // Pickup: fetch 1 to 4 tonnes (r.Next(4) gives 0 to 3) from the action system and
                // deliver them to the contact's home system.
                case 0:
                    Mission m = new Mission();
                    m.Type = MissionType.Pickup;
                    m.EndSystem = con.HomeSystem;
                    m.StartSystem = LocalPlayer.CurrentSolarSystem;
                    m.MissionCargo = 1 + r.Next(4);
                    m.LeadsToContact = false;
                    // One below the player's Ranking, so a player at Ranking 0 gets a MinRanking
                    // of -1.
                    m.MinRanking = (int)LocalPlayer.Ranking - 1;
                    m.MissionTitle = "Pick up and deliver"; 
                    m.MissionContact = con;


                    // The search radius grows with the player's Ranking and with the contact's
                    // CompletedMissions, then is tripled. For example, Ranking 2 and one completed
                    // mission give (7 + 3 * 3) * 3 = 48.
                    int range = (7 + ((int)LocalPlayer.Ranking + con.CompletedMissions) * 3);

                    range *= 3;

                    SystemStub stub = Game1.Sector[m.EndSystem];
                    List<int> localstubs = new List<int>();
                    // Distances are measured on the X-Z plane only, centred on the contact's home
                    // system.
                    Vector2 centrepoint = new Vector2(stub.Position.X, stub.Position.Z);

                    // Collects each system more than 1 and less than range away. The > 1 test
                    // keeps the home system itself out. IndexOf returns the first equal stub's
                    // index, which is the visited one as long as each stub appears once in Sector.
                    while (localstubs.Count < 1)
                    {
                        foreach (SystemStub s in Game1.Sector)
                        {
                            Vector2 currentpos = new Vector2(s.Position.X, s.Position.Z);
                            currentpos -= centrepoint;
                            if (currentpos.Length() > 1 && currentpos.Length() < range)
                            {
                                localstubs.Add(Game1.Sector.IndexOf(s));
                            }
                        }
                        // A pass that finds nothing doubles the radius and scans again, so a
                        // radius of 48 widens to 96, then 192, and so on. Each new pass starts
                        // from an empty list, so no system is counted twice.
                        range *= 2;
                    }


                    // Every collected system is equally likely to become the action system.
                    m.ActionSystem = localstubs[r.Next(localstubs.Count)];

                    #region calculate rewards and duration

                    // Journey is the straight X-Z distance from the player's current system to the
                    // action system plus the distance from there to the contact's home system.
                    Vector2 Start = new Vector2(Game1.Sector[m.StartSystem].Position.X, Sector[m.StartSystem].Position.Z);
                    Vector2 End = new Vector2(Game1.Sector[m.ActionSystem].Position.X, Sector[m.ActionSystem].Position.Z);
                    Vector2 FinalEnd = new Vector2(Game1.Sector[m.EndSystem].Position.X, Sector[m.EndSystem].Position.Z);

                    Vector2 directionIn = End - Start;
                    Vector2 directionOut = FinalEnd - End;

                    float Journey = directionIn.Length() + directionOut.Length();

                    // Reward rises linearly with Journey. The added 6 sets a floor of 75.5 * 6 =
                    // 453 for a zero-length trip, and a Journey of 100 pays 75.5 * 106 = 8003.
                    m.Reward = 75.5f * (6 + Journey);
                    // Each 20 units of journey allow 190 seconds, cut to whole seconds. For
                    // example, a Journey of 100 gives 5 * 190 = 950 seconds, which is 00:15:50.
                    m.MissionDuration = TimeSpan.FromSeconds((int)(Journey / 20 * 190));

                    // Hours, Minutes and Seconds are TimeSpan components, so a whole day would not
                    // be carried into DurH. At 190 seconds per 20 units, that takes a Journey of
                    // about 9,095.
                    m.DurH = m.MissionDuration.Hours;
                    m.DurM = m.MissionDuration.Minutes;
                    m.DurS = m.MissionDuration.Seconds;
                    #endregion

                    // F02 prints the reward with two decimals. TimeSpan.ToString shows a duration
                    // under a day as hh:mm:ss.
                    m.MissionDescription = "Go to " + Sector[m.ActionSystem].Name + " and pick up a package from the space station.  Deliver the package to " + con.Name + " at the station in " + Sector[m.EndSystem].Name + ".  Complete the mission within " + m.MissionDuration.ToString() + " for a reward of " + m.Reward.ToString("F02") + ". ";

                    message.OfferedMission = m;
                    message.From = con.Name;

                    // Picks one of three wordings. All three state the same facts: action system,
                    // cargo tonnage, home system, duration and reward.
                    int whichmail = r.Next(3); 
                    if (whichmail == 0)
                    {
                        message.Title = "Pick-up job, good rate "; 

                        message.Body = "Hey, I need you to fly to " + Sector[m.ActionSystem].Name + " and pick up " + m.MissionCargo + "T of gear for me.  Drop it off at my local station in " + Sector[m.EndSystem].Name + " and I'll see you right.  You might wanna steer clear of anywhere the cops are too hot :0)  Get it to me in " + m.MissionDuration.ToString() + " and you get " + m.Reward.ToString("F02") + "CR.  Don't screw up and I'll send more work your way.  Let me know if you want the job or not.  Catch up later! ";

                    }

                    if (whichmail == 1)
                    {
                        message.Title = "Easy pickings!";
                        message.Body = "Buddy,\nI need you to pick something up from " + Sector[m.ActionSystem].Name + " station - " + m.MissionCargo + "T of special gear.  Drop it off with me at " + Sector[m.EndSystem].Name + " and you'll get a nice payday.  Get it to me within " + m.MissionDuration.ToString() + " of setting off and " + m.Reward.ToString("F02") + "CR is yours.  Do the job right and there'll be more work for you.  Reply when you're ready to go. "; 

                    }
                    if (whichmail == 2)
                    {
                        message.Title = "Cargo Cakewalk "; 
                        message.Body = "Easy job for you here if you want it.  Buzz over to " + Sector[m.ActionSystem].Name + " station - there's " + m.MissionCargo + "T of cargo there waiting for you at the station.  Drop it off with me at " + Sector[m.EndSystem].Name + " and you'll get " + m.Reward.ToString("F02") + "CR.  Get it to me within " + m.MissionDuration.ToString() + " of setting off  and there'll be more work for coming your way.  Reply when you're ready to go. "; 

                    }
                    // These three settings recur unchanged at the end of every case, so the mail's
                    // reply and class handling is the same for all mission kinds.
                    message.CanReply = true;
                    message.Class = 3;
                    message.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0); 
                    
                    break;
                // Kidnap: one passenger is taken by teleport from ship MainTargetName in the
                // action system and brought to the contact's home system; the draw loop offers it
                // only when the player has a teleport.
                case 1:
                    Mission m1 = new Mission();
                    // A kidnap: it sets MissionPassengers and a target ship name rather than
                    // MissionCargo, and the target ship spawns in the action system.
                    m1.Type = MissionType.Kidnap;
                    m1.EndSystem = con.HomeSystem;
                    m1.StartSystem = LocalPlayer.CurrentSolarSystem;
                    m1.MissionPassengers = 1;
                    m1.LeadsToContact = false;
                    m1.MinRanking = (int)LocalPlayer.Ranking - 1;
                    m1.MissionTitle = "Bring me the head of...";
                    // Seven characters are appended to MainTargetName, each drawn uniformly from
                    // this set, and repeats can occur. The same set and length are used for the
                    // heist and hunting targets.
                    string NameChars = "ABCDFGHJKLMNPQRTUWXYZ123456790";
                    for (int i = 0; i < 7; i++)
                    {
                        m1.MainTargetName += NameChars.Substring(r.Next(NameChars.Length), 1); 

                    }


                    m1.MissionContact = con;

                    // Same radius rule and doubling search as the pickup job, centred on the
                    // contact's home system.
                    int range1 = 7 + ((int)LocalPlayer.Ranking + con.CompletedMissions) * 3;


                    range1 *= 3;

                    SystemStub stub1 = Game1.Sector[m1.EndSystem];
                    List<int> localstubs1 = new List<int>();
                    Vector2 centrepoint1 = new Vector2(stub1.Position.X, stub1.Position.Z);

                    while (localstubs1.Count < 1)
                    {
                        foreach (SystemStub s in Game1.Sector)
                        {
                            Vector2 currentpos = new Vector2(s.Position.X, s.Position.Z);
                            currentpos -= centrepoint1;
                            if (currentpos.Length() > 1 && currentpos.Length() < range1)
                            {
                                localstubs1.Add(Game1.Sector.IndexOf(s));
                            }
                        }
                        range1 *= 2;
                    }


                    m1.ActionSystem = localstubs1[r.Next(localstubs1.Count)];
                    #region calculate rewards and duration

                    Vector2 Start1 = new Vector2(Game1.Sector[m1.StartSystem].Position.X, Sector[m1.StartSystem].Position.Z);
                    Vector2 End1 = new Vector2(Game1.Sector[m1.ActionSystem].Position.X, Sector[m1.ActionSystem].Position.Z);
                    Vector2 FinalEnd1 = new Vector2(Game1.Sector[m1.EndSystem].Position.X, Sector[m1.EndSystem].Position.Z);

                    Vector2 directionIn1 = End1 - Start1;
                    Vector2 directionOut1 = FinalEnd1 - End1;

                    float Journey1 = directionIn1.Length() + directionOut1.Length();

                    // Pays 87.3 per unit of 6 + Journey and allows 195 seconds per 20 units. A
                    // Journey of 40 gives 87.3 * 46 = 4015.8 and (int)(2 * 195) = 390 seconds,
                    // shown as 00:06:30.
                    m1.Reward = 87.3f * (6 + Journey1);
                    m1.MissionDuration = TimeSpan.FromSeconds((int)(Journey1 / 20 * 195));
                    m1.DurH = m1.MissionDuration.Hours;
                    m1.DurM = m1.MissionDuration.Minutes;
                    m1.DurS = m1.MissionDuration.Seconds;
                    #endregion
                    // The description repeats the facts the chosen mail states, so changes to the
                    // target, systems, duration or reward must keep the two in step.
                    m1.MissionDescription = "Go to " + Sector[m1.ActionSystem].Name + " and find ship " + m1.MainTargetName + ".  Retrieve the crew using a teleport and take them to " + con.Name + " at the station in " + Sector[m1.EndSystem].Name + ".  Complete the mission within " + m1.MissionDuration.ToString() + " for a reward of " + m1.Reward.ToString("F02") + ". ";

                    message.OfferedMission = m1;
                    message.From = con.Name;
                    // Three wordings again, all naming the action system, target ship, home
                    // system, duration and reward.
                    int whichmail1 = r.Next(3); 
                    if (whichmail1 == 0)
                    {
                        message.Title = "Friend needs picking up ;) ";
                        message.Body = "I want you to go pick someone up for me from " + Sector[m1.ActionSystem].Name + ".  They'll be in ship " + m1.MainTargetName + ", so find the ship and grab them with a teleport, and bring them to me in " + Sector[m1.EndSystem].Name + " for some serious cash.  I need them with me within " + m1.MissionDuration.ToString() + " and I'll pay you " + m1.Reward.ToString("F02") + "CR. ";

                    }
                    if (whichmail1 == 1)
                    {
                        message.Title = "Absent friend";
                        message.Body = "A former friend of mine in " + Sector[m1.ActionSystem].Name + " needs to come and see me.  Find ship " + m1.MainTargetName + " and grab them with a teleport.  Bring them to me at " + Sector[m1.EndSystem].Name + " within " + m1.MissionDuration.ToString() + " and I'll pay you " + m1.Reward.ToString("F02") + "CR.  Don't get trigger happy until you've got him on board. "; 

                    }
                    if (whichmail1 == 2)
                    {
                        message.Title = "Deliverance"; 
                        message.Body = "I need you to flex some teleport muscle in " + Sector[m1.ActionSystem].Name + ".  Someone's there, aboard ship " + m1.MainTargetName + " who let me down badly.  Bring them to me at " + Sector[m1.EndSystem].Name + " within " + m1.MissionDuration.ToString() + " and I'll pay you " + m1.Reward.ToString("F02") + "CR.  Once they're on your ship, blow the craft away if you like!  Ain't I nice? "; 
                    }
                    message.CanReply = true;
                    message.Class = 3;
                    message.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0); 
                    
                    break;
                // Heist: 5 to 9 tonnes of cargo are teleported out of the target ship and
                // delivered to the contact's home system; like the kidnap, the draw loop offers it
                // only with a teleport.
                case 2:
                    Mission m2 = new Mission();
                    m2.Type = MissionType.Heist;
                    m2.EndSystem = con.HomeSystem;
                    m2.StartSystem = LocalPlayer.CurrentSolarSystem;
                    m2.MissionCargo = 5 + r.Next(5);
                    m2.LeadsToContact = false;
                    m2.MinRanking = (int)LocalPlayer.Ranking - 1;
                    m2.MissionTitle = "Heist!";
                    string NameChars2 = "ABCDFGHJKLMNPQRTUWXYZ123456790";
                    for (int i = 0; i < 7; i++)
                    {
                        m2.MainTargetName += NameChars2.Substring(r.Next(NameChars2.Length), 1); 

                    }
                    m2.MissionContact = con;

                    // Tripled radius around the contact's home system, as in the two jobs above.
                    int range2 = 7 + ((int)LocalPlayer.Ranking + con.CompletedMissions) * 3;

                    range2 *= 3;

                    SystemStub stub2 = Game1.Sector[m2.EndSystem];
                    List<int> localstubs2 = new List<int>();
                    Vector2 centrepoint2 = new Vector2(stub2.Position.X, stub2.Position.Z);

                    while (localstubs2.Count < 1)
                    {
                        foreach (SystemStub s in Game1.Sector)
                        {
                            Vector2 currentpos = new Vector2(s.Position.X, s.Position.Z);
                            currentpos -= centrepoint2;
                            if (currentpos.Length() > 1 && currentpos.Length() < range2)
                            {
                                localstubs2.Add(Game1.Sector.IndexOf(s));
                            }
                        }
                        range2 *= 2;
                    }
                    m2.ActionSystem = localstubs2[r.Next(localstubs2.Count)];

                    #region calculate rewards and duration

                    Vector2 Start2 = new Vector2(Game1.Sector[m2.StartSystem].Position.X, Sector[m2.StartSystem].Position.Z);
                    Vector2 End2 = new Vector2(Game1.Sector[m2.ActionSystem].Position.X, Sector[m2.ActionSystem].Position.Z);
                    Vector2 FinalEnd2 = new Vector2(Game1.Sector[m2.EndSystem].Position.X, Sector[m2.EndSystem].Position.Z);

                    Vector2 directionIn2 = End2 - Start2;
                    Vector2 directionOut2 = FinalEnd2 - End2;

                    float Journey2 = directionIn2.Length() + directionOut2.Length();

                    // Pays 89.1 per unit and allows 200 seconds per 20 units. A Journey of 30
                    // gives 89.1 * 36 = 3207.6 and 300 seconds, shown as 00:05:00.
                    m2.Reward = 89.1f * (6 + Journey2);
                    m2.MissionDuration = TimeSpan.FromSeconds((int)(Journey2 / 20 * 200));
                    m2.DurH = m2.MissionDuration.Hours;
                    m2.DurM = m2.MissionDuration.Minutes;
                    m2.DurS = m2.MissionDuration.Seconds;
                    #endregion
                    m2.MissionDescription = "Go to " + Sector[m2.ActionSystem].Name + " and find ship " + m2.MainTargetName + ".  Remove the ship's cargo using a teleport and take it to " + con.Name + " at the station in " + Sector[m2.EndSystem].Name + ".  Complete the mission within " + m2.MissionDuration.ToString() + " for a reward of " + m2.Reward.ToString("F02") + ". ";

                    message.OfferedMission = m2;
                    message.From = con.Name;

                    // Three wordings that all carry the action system, target ship, home system,
                    // reward and duration.
                    int whichmail2 = r.Next(3); 
                    if (whichmail2 == 0)
                    {
                        message.Title = "A little package collection";
                        message.Body = "An old friend of mine has some goods for me in his hold.  He's hanging around in " + Sector[m2.ActionSystem].Name + ". Find his ship, " + m2.MainTargetName + ", and grab the cargo with a teleport.  Ship the goods over to me in " + Sector[m2.EndSystem].Name + " and you'll bag " + m2.Reward.ToString("F02") + "CR.  Be quick, be stealthy, and get that loot to me in one piece. Get to me within " + m2.MissionDuration.ToString() + " and we'll all be happy.  Send me a reply and let me know if you're up for it. "; 
                    }
                    if (whichmail2 == 1)
                    {
                        message.Title = "Swipe-o-rama!";
                        message.Body = "I understand that someone in " + Sector[m2.ActionSystem].Name + " has something I'm very keen to get my hands on. Find his ship, " + m2.MainTargetName + ", and teleport the cargo out of his hold.  Drop the gear off with me in " + Sector[m2.EndSystem].Name + " and I'll pay " + m2.Reward.ToString("F02") + "CR.  For Slarg's sake, don't touch the ship until you have the goods! Get to me within " + m2.MissionDuration.ToString() + " and everyone wins.  Let me know if you're up for it. "; 

                    }
                    if (whichmail2 == 2)
                    {
                        message.Title = "Swag time";
                        message.Body = "You got a teleport, right?  Over in " + Sector[m2.ActionSystem].Name + ", there's a certain consignment which I want for my own.  Find ship " + m2.MainTargetName + ", and teleport the cargo out of his hold.  Drop the gear off with me in " + Sector[m2.EndSystem].Name + " and I'll pay " + m2.Reward.ToString("F02") + "CR.  Once you've bagged the cargo you can do what you want with him. You got " + m2.MissionDuration.ToString() + " from when you reply to get it done. "; 
                    }
                    message.CanReply = true;
                    message.Class = 3;
                    message.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0); 

                    break;

                // FindAndKill: StartSystem and EndSystem are both the player's current system, so
                // the search centres on the player, and Journey is the trip out to the action
                // system and back. An action system 25 units away gives Journey 50, a reward of
                // 89.1 * 56 = 4989.6 and 500 seconds (00:08:20).
                case 3:
                    Mission m3 = new Mission();
                    m3.Type = MissionType.FindAndKill;
                    m3.EndSystem = LocalPlayer.CurrentSolarSystem;
                    m3.StartSystem = LocalPlayer.CurrentSolarSystem;
                    m3.MissionCargo = 5 + r.Next(5);
                    m3.LeadsToContact = false;
                    m3.MinRanking = (int)LocalPlayer.Ranking - 1;
                    m3.MissionTitle = "Hunting trip";
                    string NameChars3 = "ABCDFGHJKLMNPQRTUWXYZ123456790";
                    for (int i = 0; i < 7; i++)
                    {
                        m3.MainTargetName += NameChars3.Substring(r.Next(NameChars3.Length), 1); 

                    }
                    m3.MissionContact = con; 

                    int range3 = 7 + ((int)LocalPlayer.Ranking + con.CompletedMissions) * 3;

                    range3 *= 3;

                    SystemStub stub3 = Game1.Sector[m3.EndSystem];
                    List<int> localstubs3 = new List<int>();
                    Vector2 centrepoint3 = new Vector2(stub3.Position.X, stub3.Position.Z);

                    while (localstubs3.Count < 1)
                    {
                        foreach (SystemStub s in Game1.Sector)
                        {
                            Vector2 currentpos = new Vector2(s.Position.X, s.Position.Z);
                            currentpos -= centrepoint3;
                            if (currentpos.Length() > 1 && currentpos.Length() < range3)
                            {
                                localstubs3.Add(Game1.Sector.IndexOf(s));
                            }
                        }
                        range3 *= 2;
                    }

                    m3.ActionSystem = localstubs3[r.Next(localstubs3.Count)];


                    #region calculate rewards and duration
                    Vector2 Start3 = new Vector2(Game1.Sector[m3.StartSystem].Position.X, Sector[m3.StartSystem].Position.Z);
                    Vector2 End3 = new Vector2(Game1.Sector[m3.ActionSystem].Position.X, Sector[m3.ActionSystem].Position.Z);
                    Vector2 FinalEnd3 = new Vector2(Game1.Sector[m3.EndSystem].Position.X, Sector[m3.EndSystem].Position.Z);

                    Vector2 directionIn3 = End3 - Start3;
                    Vector2 directionOut3 = FinalEnd3 - End3;

                    float Journey3 = directionIn3.Length() + directionOut3.Length();

                    // Same rates as the heist, applied to the round trip.
                    m3.Reward = 89.1f * (6 + Journey3);
                    m3.MissionDuration = TimeSpan.FromSeconds((int)(Journey3 / 20 * 200));

                    m3.DurH = m3.MissionDuration.Hours;
                    m3.DurM = m3.MissionDuration.Minutes;
                    m3.DurS = m3.MissionDuration.Seconds;
                    #endregion

                    m3.MissionDescription = "Fly to " + Sector[m3.ActionSystem].Name + " and find ship " + m3.MainTargetName + " and destroy it along with any escorting craft.  Be aware, the ship may have moved to another nearby system.  Complete the mission within " + m3.MissionDuration.ToString() + " for a reward of " + m3.Reward.ToString("F02") + ". ";

                    message.OfferedMission = m3;
                    message.From = con.Name;
                    // Three wordings; each names the action system, target, reward and duration.
                    int whichmail3 = r.Next(3); 
                    if (whichmail3 == 0)
                    {
                        message.Title = "A little private justice";
                        message.Body = "I got something a little more challenging for you here.  I want you to go to " + Sector[m3.ActionSystem].Name + ", find  " + m3.MainTargetName + " and take him out, along with his goons.  Do it right and you can expect " + m3.Reward.ToString("F02") + "CR, provided the job is done within " + m3.MissionDuration.ToString() + ".  Reply when you're ready to set off. ";

                    }
                    if (whichmail3 == 1)
                    {
                        message.Title = "Knockout!";
                        message.Body = "I want you to go to " + Sector[m3.ActionSystem].Name + ", find " + m3.MainTargetName + " and take him out, along with his goons.  He's a tricky swine - he might have up to 4 ships with him.  " + m3.Reward.ToString("F02") + "CR is yours if you take care of this within " + m3.MissionDuration.ToString() + ".  Let me know when you're ready. "; 

                    }
                    if (whichmail3 == 2)
                    {
                        message.Title = "Fun time!";
                        message.Body = "I hope you're ready for a job like this.  Go to " + Sector[m3.ActionSystem].Name + ", track down " + m3.MainTargetName + ", kill him and his escort ships. A tidy job will bag you " + m3.Reward.ToString("F02") + "CR, as long as you get him within " + m3.MissionDuration.ToString() + ".  Fuel up, plot a course and let me know when you're off. "; 
                    }
                    message.CanReply = true;
                    message.Class = 3;
                    message.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0); 

                    break;
                // Harry: offered only with a cloak. Start and end are the player's current system,
                // and the duration and reward are fixed rather than taken from a journey length.
                case 4:
                    Mission m4 = new Mission();
                    m4.Type = MissionType.Harry;
                    m4.EndSystem = LocalPlayer.CurrentSolarSystem;
                    m4.StartSystem = LocalPlayer.CurrentSolarSystem;
                    m4.MissionCargo = 5 + r.Next(5);
                    m4.LeadsToContact = false;
                    m4.MinRanking = (int)LocalPlayer.Ranking - 1;
                    m4.MissionTitle = "Battle Royale";
                    m4.MissionContact = con;

                    // The radius is doubled here instead of tripled, so the first search is
                    // narrower: Ranking 2 with one completed mission starts at 16 * 2 = 32 instead
                    // of 48.
                    int range4 = 7 + ((int)LocalPlayer.Ranking + con.CompletedMissions) * 3;

                    range4 *= 2;
                    SystemStub stub4 = Game1.Sector[m4.EndSystem];
                    List<int> localstubs4 = new List<int>();
                    Vector2 centrepoint4 = new Vector2(stub4.Position.X, stub4.Position.Z);

                    while (localstubs4.Count < 1)
                    {
                        foreach (SystemStub s in Game1.Sector)
                        {
                            Vector2 currentpos = new Vector2(s.Position.X, s.Position.Z);
                            currentpos -= centrepoint4;
                            if (currentpos.Length() > 1 && currentpos.Length() < range4)
                            {
                                localstubs4.Add(Game1.Sector.IndexOf(s));
                            }
                        }
                        range4 *= 2;
                    }

                    m4.ActionSystem = localstubs4[r.Next(localstubs4.Count)];
                    // Ten minutes gives DurH 0, DurM 10 and DurS 0. TimeMissionActive starts at
                    // zero.
                    m4.MissionDuration = new TimeSpan(0, 10, 0);
                    m4.DurH = m4.MissionDuration.Hours;
                    m4.DurM = m4.MissionDuration.Minutes;
                    m4.DurS = m4.MissionDuration.Seconds;
                    m4.TimeMissionActive = new TimeSpan(0, 0, 0);
                    m4.MissionDescription = "Fly to " + Sector[m4.ActionSystem].Name + " and destroy every ship in the system.  Complete the objective within 10 minutes for 140,000CR.  You should use a cloaking device for this mission since all other ships will attack you on sight. "; 
                    // The fixed 140000 matches the figure written into the description and into
                    // all three mails, so they must change together.
                    m4.Reward = 140000;
                    message.OfferedMission = m4;
                    message.From = con.Name;

                    // Three wordings; each names only the action system along with the fixed
                    // reward and the ten-minute limit.
                    int whichmail4 = r.Next(3); 
                    if (whichmail4 == 0)
                    {
                        message.Title = "Heavy, dirty work!";
                        message.Body = "I'll pay you 140,000CR to go to " + Sector[m4.ActionSystem].Name + " and kill everyone in the sytsem.  I've got a contact in Flight Control who will block hyperspace jumps when you arrive.  The block lasts for 10 minutes, so finish everyone off fast for the cash.  Let me know if you're xlarf enough to take this job on!  By the way, everyone in the system will be coming at you so use your cloak ;0) "; 

                    }
                    if (whichmail4 == 1)
                    {
                        message.Title = "Ultimate Payback "; 

                        message.Body = "The scum-faced Advocate General of " + Sector[m4.ActionSystem].Name + " has roused my wrath for the last time.  I'll give you 140,000CR to go there and wipe out every ship in the system.  I've got a contact in Flight Control who will block hyperspace jumps when you arrive.  The block lasts for 10 minutes, so move fast for the bonus.  Reply when you're ready to set off - and make sure you have your cloaking device!  "; 
                    }
                    if (whichmail4 == 2)
                    {
                        message.Title = "Pest control "; 

                        message.Body = "The head of the " + Sector[m4.ActionSystem].Name + " clan has tried to move in on my scene, and I can't allow it to continue.  140,000CR is yours if you go there and turn every ship into scrap.  A friend in Flight Control will block hyperspace jumps when you get there.  The block lasts for 10 minutes, so move fast for the bonus.  If you're not done in 10 minutes, all you get is the ship bounty.  Take a good cloaking device with you.  "; 

                    }
                    message.CanReply = true;
                    message.Class = 3;
                    message.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0); 
                    
                    break;
                default:
                    break;
            }


            return message; 

        }

        #endregion

        #region player lasers, projectiles, enemies by name, sign-in

        /// <summary>
        /// Fires the local player's laser on the side the camera faces: the front laser with
        /// camera 0, the rear laser with camera 1. The laser's level sets the shot: defensive (1)
        /// one red beam, combat (3) two green beams 50 to either side, military (5) four blue
        /// beams. Each shot takes a free slot in Lasers, or grows the list, and is marked FiredBy
        /// -1 so it never hits the player. During a laser boost (LaserMode 2, "dual parallel") a
        /// single beam becomes two parallel ones.
        /// </summary>
        private void LaserFire(localPlayer shooter)
        {
            // Any camera other than 1 fires forward with FrontLaser. Camera 1 uses RearLaser and
            // reverses both Direction and Right, so rear shots fly backward and their side offsets
            // are mirrored.
            Vector3 direction = shooter.Direction;
            Vector3 right = shooter.Right;
            int level = shooter.FrontLaser;
            if (shooter.CameraNumber == 1)
            {
                direction = -shooter.Direction;
                right = -shooter.Right;
                level = shooter.RearLaser;
            }

            // The defaults give one red beam at the centre. The level tests build on each other:
            // level 3 or 4 gives two green beams 50 units either side along Right, and 5 or more
            // gives four blue beams that also spread 50 units along Up. Blue shots keep the
            // CombatLaser cue.
            Model laserModel = RedLaser;
            string cueName = "DefLaser";
            Vector3[] offsets = new Vector3[] { Vector3.Zero };
            if (level >= 3)
            {
                laserModel = GreenLaser;
                cueName = "CombatLaser";
                offsets = new Vector3[] { right * -50, right * 50 };
            }
            if (level >= 5)
            {
                laserModel = BlueLaser;
                offsets = new Vector3[] { right * -50, right * 50, shooter.Up * -50, shooter.Up * 50 };
            }

            // Only a single-beam shot is doubled, so this has no effect at level 3 and up. The
            // doubled red beams use the same 50-unit spread as the green ones.
            if (shooter.LaserMode == 2 && offsets.Length == 1)
            {
                offsets = new Vector3[] { right * -50, right * 50 };
            }

            // Each beam starts 300 units ahead of the ship along the firing direction, shifted by
            // its offset, and all beams of one shot share the same level and model.
            foreach (Vector3 offset in offsets)
            {
                laser shot = new laser();
                shot.Fire(shooter.Position + direction * 300 + offset, direction, level, 4,
                          laserModel, shooter.Up, right);
                shot.FiredBy = -1;
                // -1 means no slot can be reused, so the list grows. Otherwise the new shot
                // overwrites that slot.
                int lnum = FirstFreeLaser();
                if (lnum == -1)
                    Lasers.Add(shot);
                else
                    Lasers[lnum] = shot;
            }

            // One cue plays per call, however many beams were fired.
            Cue fire = WeaponsSoundBank.GetCue(cueName);
            fire.Play();
        }

        /// <summary>
        /// Moves every explosion projectile on by one frame and drops those that have burst.
        /// </summary>
        private void UpdateProjectiles(GameTime gameTime)
        {
            // i advances only when the projectile is kept. RemoveAt moves the next projectile into
            // index i, so advancing after a removal would skip it for this frame.
            int i = 0;
            while (i < projectiles.Count)
            {
                if (!projectiles[i].Update(gameTime))
                {
                    projectiles.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Index in Enemies of the first ship with this name, or -1 when none has it.
        /// </summary>
        internal int EnemyNamed(string name)
        {
            // Linear scan in list order using string ==, which is ordinal and case-sensitive. A
            // null name matches only a ship whose Name is also null.
            for (int i = 0; i < Enemies.Count; i++)
            {
                if (Enemies[i].Name == name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// A profile signed in on the local player's controller becomes the player's profile and
        /// name.
        /// </summary>
        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            // Sign-ins on any other controller leave LocalPlayer untouched.
            if (e.Gamer.PlayerIndex == LocalPlayer.ActiveController)
            {
                LocalPlayer.Profile = e.Gamer.GetProfile();
                LocalPlayer.Tag = e.Gamer.Gamertag;
                LocalPlayer.ProfileFound = true;
            }
        }

        /// <summary>
        /// When the local player's profile signs out, the player has no profile any more.
        /// </summary>
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            if (e.Gamer.PlayerIndex == LocalPlayer.ActiveController)
            {
                // Only Profile and ProfileFound are cleared; Tag keeps the gamertag set at
                // sign-in.
                LocalPlayer.Profile = null;
                LocalPlayer.ProfileFound = false;
            }
        }

        #endregion

    }


}
