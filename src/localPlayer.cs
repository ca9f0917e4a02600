/*
 * Models the locally controlled player ship. It builds the starting state for a full or trial
 * game, copies that state to and from a save record, and applies incoming hits. Once per frame it
 * turns gamepad input into menu navigation, weapon and deployable requests, and flight physics.
 * Update is the hub: it moves the previous pad reading into lastGamePadState before reading the
 * pad again, so almost every action fires only on the frame a button goes from released to
 * pressed. While OnBoardInUse is set, input drives the eight on-board screens; otherwise it
 * steers, thrusts and fires, and pause handling runs after both. Many outcomes are left in public
 * flags and in the ComputerFeedback request code, which this class only sets; Initialize or
 * LoadData must run before Update because the lists Update walks are created or supplied there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SpacePirates
{
    /// <summary>
    /// Extends Ship. Position, Velocity, Shields, Missiles, Hold, MissileStatus and the lock fields
    /// are not declared here but are read and written directly throughout this class.
    /// </summary>
    public class localPlayer : Ship
    {
        /// <summary>
        /// Update keeps the previous frame's reading in lastGamePadState, and comparing it with
        /// currentGamePadState gives the press and release edges that nearly every control uses.
        /// Several handlers overwrite both after changing a screen mode, so the same press cannot
        /// also trigger a button of the newly opened mode later in that frame.
        /// </summary>
        public GamePadState currentGamePadState, lastGamePadState;
        public KeyboardState currentKeyboardState;
        #region Public Variables
        /// <summary>
        /// Read only by the left-stick auto-aim in Update, which steers toward Target.Position
        /// while a lock with LockType above 0 is held, so it has to be set whenever such a lock is
        /// active.
        /// </summary>
        public Ship Target;
        /// <summary>
        /// Roll or yaw input, depending on the control scheme in GameOptions[6]. It is a per-frame
        /// angle in radians that goes straight into the rotation matrix, without the RotationRate
        /// or elapsed-time scaling that the stick pitch and roll receive.
        /// </summary>
        private float Yaw;
        /// <summary>
        /// While ProfileFound is set, Update copies this to the presence of the signed-in gamer
        /// whose gamertag matches Tag on every frame, so assigning it is enough to change the shown
        /// presence.
        /// </summary>
        public GamerPresenceMode Presence;
        /// <summary>
        /// Entries are indexed by option number. Update reads setting 4 for vibration, setting 5
        /// for the inverted-Y choice and setting 6 for the control scheme, and the controls view
        /// lets SelectedOption range from 0 to 7.
        /// </summary>
        public _globalOption[] GameOptions = new _globalOption[3];
        /// <summary>
        /// Set to 1 by TakeHit and lowered by one unit per second of game time in flight; the pad's
        /// right motor runs at this value and the left motor at half of it.
        /// </summary>
        private float VibrateAmount = 0;
        /// <summary>
        /// Recomputed on each flight frame from speed: true at 3000 units per second or more, which
        /// blocks docking with Y.
        /// </summary>
        public bool TooFastToDock = false;
        public int PanelIcon; //User viewing the current cargo hold etc.
        public float CashStatus; //Time left for top right display.
        public float CargoStatus; //Time left for top right display.
        public float MessagesStatus; //Time left for top right display.
        public float MissionStatus; //Time left for top right display.
        public bool PowerUpsAvailable; //Is the player carrying the active powerup?
        public List<int> VisitedSystems; //List of visited systems
        public List<powerUp> PowerUps; // List of available powerups
        public List<Mission> EnrolledMissions; //list of accepted missions
        public int ActivePowerUp; //Active powerup index
        public bool UsingActivePowerUp; //is the powerup being used?
        public bool GameOptionChanged = false;  //Tells the game to apply options
        public bool safeAreaWeaponWarningShown = false;
        /// <summary>
        /// This class only ever sets it to true, when a weapon or mine is used within 50000 units
        /// of StationPosition outside the flight tutorial; it never clears it.
        /// </summary>
        public bool showSafeAreaWeaponWarning = false;
        public int LaserMode; //Front laser, Rear laser or Both
        public int MiningDroidCount; //Number of mining droids available
        public DateTime LaserBoostStart; //Time powerup has been active
        public bool DockAvailable; //Player close enough to space port to dock
        public bool Paused;  //Player pressed start button
        public bool OnBoardInUse; //player screens menu in use
        public bool IntoHyperSpace; //jump in progress
        public int OnBoardCurrentScreen;  //screen currently viewed
        /// <summary>
        /// Update stores OnBoardCurrentScreen here just before the triggers page, so comparing the
        /// two fields afterwards shows whether the screen changed during this frame.
        /// </summary>
        public int OldOnBoardScreen; // which screen did the player pick
        public bool CameraChange; //Tells the game the player has altered the rear camera
        public bool InRaceMode; //The player has entered a race
        public bool InRaceArea; //The player is in a race area
        public bool prevInRaceArea;
        /// <summary>
        /// While the flight tutorial runs and this is set, a Y press outside the on-board screens
        /// raises tutorialAbort; this class never resets either flag.
        /// </summary>
        public bool tutorialSkipAvailable = false;
        public bool tutorialAbort = false;
        public TimeSpan RaceStartTimer; // the local time the race was started.
        public bool HasStationLicence; //The player has a license to dock
        public bool HasHyperSpaceLicence; //Player has a license to jump
        public bool HyperSpaceAvailable; //player is within safe distance to jump
        public bool HasArmsTradingLicence; //player has a license to trade weapons
        public List<PlayerMessage> Inbox; //collection of incoming messages
        public List<PlayerMessage> Outbox; //collection of outgoing messages
        public int CameraNumber; //Allows the player to swap rear and front cameras
        public bool LockAvail; //target is in arc and within missile lock range
        public bool LockMade; //the attempt to lock has failed or succeeded
        public bool LockCleared; //the player cleared the last locked target
        public int SelectedMessage; //message index selected to view
        public int MessageWindow; //first message index viewable on current screen
        public int LegalKills; //number of lawful kills this session
        public int Murders; //number of unlawful kills this session
        public int SelectedMarketRow; //trade item index selected to view
        public int MarketWindow; //first trade item viewable in current screen
        public int SelectedLogEntry; //log entry index selected to view
        public int LogWindow; //first log entry index viewable on current screen
        public int SelectedShipyardRow; //shipyard item index selected to view
        public int ShipyardWindow; //first shipyard item viewable on current screen
        public int SelectedTrackerEntry; //unused
        public int TrackerWindow; //unused       
        public int SelectedMission; //Mission index selected to view
        public int MissionWindow; //first mission index viewable on current screen
        /// <summary>
        /// The mission list wraps and scrolls SelectedMission against this count, not against the
        /// length of Game1.AvailableMissions, so both have to stay in step for the selection to
        /// index that list.
        /// </summary>
        public int AvailableMissionCount; //length of available mission list
        public int SelectedJob; //Mission index selected to view
        public int JobWindow; //first mission index viewable on current screen
        public int SelectedOption; //ingame option currently selected
        public int Berths; //unused
        public int Passengers; //How many passengers are onboard?
        public bool LongRangeScanner; //use long range scanner?
        public bool CarryingContraband; //Is the player carrying contraband?
        public int StatusScreenMode; //display internal status menu?
        public int MessageScreenMode; //display message menu?
        public int TradingScreenMode; //Display market menu
        public int ShipyardScreenMode; //display shipyard buy or sell menu
        public int NavScreenMode; //Display navigation menu
        public int OptionsScreenMode; //display options and control info menu
        public int JobScreenMode; //display job menu
        /// <summary>
        /// The options menu keeps this between 0 and 4 and wraps at both ends, five slots in all.
        /// </summary>
        public int SelectedSaveSlot; //Selected save slot 1-5
        public int EnrolledScreenMode; //display mission mode
        public Vector2 NavMapRetPosition; //position of navigation map on screen
        /// <summary>
        /// Initialize allocates 18 entries, all false.
        /// </summary>
        public bool[] UpgradeAvailable; //Upgrades to purchase
        public Vector3 StationPosition; //Position of space station
        public bool QuitGame; //player chose to quit from the pause menu
        public bool ReturnToMenu; //player chose to return to the menu from the pause menu
        public bool ShowArrow; //Is location arrow on? 
        public bool DeployMiningDroid; //Deploy a mining droid
        public bool HasTeleport; //Has a teleport
        public bool HasCloak; //Has a cloaking device
        public bool HasRailGun; //Has a rail gun
        public bool HasProxMines; //Has Proximitry mines
        /// <summary>
        /// Deploy flags are requests. The right-stick click on panel icon 2 raises the mining
        /// droid, teleport, cloak and mine requests; only DeployTeleport is cleared in this class,
        /// when a teleport mode is picked.
        /// </summary>
        public bool DeployTrackingLimpet;
        public bool DeployTeleport;
        public bool DeployCloak;
        public bool DeployRailGun;
        public bool DeployProxMine;
        /// <summary>
        /// Request code that this class only sets: 1 to 4 for market buy and sell, 10 for a
        /// shipyard purchase, 20 for the navigation A button, 30 to accept a mission, codes in the
        /// 40s for save-slot actions, 50 and 51 for reply choices, 100 for a missing docking
        /// licence, 999 from Initialize, and 0 on leaving the pause menu.
        /// </summary>
        public int ComputerFeedback; //Contollers feedback for baord computer messages
        public int ProxMineCount;
        public int FrontLaser; // Damage % of front laser
        public int RearLaser; // Damage % of rear laser
        /// <summary>
        /// Index into the four deployable slots, 0 mining droid, 1 teleport, 2 cloak and 3
        /// proximity mines, or -1 when nothing is owned; Initialize starts it at -1 so the first
        /// forward step lands on slot 0.
        /// </summary>
        public int CurrentDeployable; // Index of deployables
        public int TrackingLimpetCount;
        public float fwdthrust; // amount of forward thrust
        public float revthrust; // amount of backwards thrust
        /// <summary>
        /// Held between 2.3 and 8.8 by the standard navigation map, and also used as the multiplier
        /// for how far the map cursor moves per frame of stick input.
        /// </summary>
        public float NavMapZoom; //Zoom factor of navigation map item
        /// <summary>
        /// Copy of the screen centre given to Initialize; the navigation screens reset
        /// NavMapRetPosition to it whenever they switch between the standard and full-screen map.
        /// </summary>
        Vector2 screenCenter; //Center of screen
        public int LastCargo; // Last cargo item that was looted
        public float ShowLastCargo;  //Time left for cargo display on 'CargoStatus'
        /// <summary>
        /// Previous frame's Yaw in the stick-yaw control schemes 2 and 3; it is divided by 1.1 each
        /// frame, which smooths the right-stick input.
        /// </summary>
        public float prevYaw; //Last update
        /// <summary>
        /// Earliest time the next shot may leave that laser; each shot moves it 90 ms ahead, which
        /// caps the fire rate at roughly 11 shots per second.
        /// </summary>
        private DateTime FrontLaserTimer; //Front laser heat
        private DateTime RearLaserTimer; //Rear laser heat
        /// <summary>
        /// Auto-repeat deadlines for paging the on-board screens with the triggers: one step on the
        /// pull, then one every 600 ms while held.
        /// </summary>
        private DateTime LTTimer; //left timer
        private DateTime RTTimer; //right timer
        /// <summary>
        /// Auto-repeat deadlines for moving list selections, one step on the push and then every
        /// 400 ms while held; this one pair is shared by every list screen.
        /// </summary>
        private DateTime UpTimer; //Up timer
        private DateTime DownTimer; //down timer
        /// <summary>
        /// Auto-repeat deadlines for changing the selected option's setting, every 250 ms while
        /// held.
        /// </summary>
        private DateTime LeftTimer;
        private DateTime RightTimer;
        public bool FirstDock; //Has the player docked yet this session
        /// <summary>
        /// While SelectingTeleportMode is set, the face buttons only choose a teleport mode;
        /// picking one clears this flag and TeleModeMessageShown, sets TeleportModeSelected, and
        /// drops any pending DeployTeleport request.
        /// </summary>
        public bool SelectingTeleportMode; //Is the player selecting a teleport type
        public bool TeleportModeSelected; //has the player selected a teleport type
        public bool TeleModeMessageShown; // allows the game to notify the player that a teleport mode is selected.
        public bool InTeleportMission; // Is the player currently on a teleport mission?
        public bool Dying; //Is the player currently exploding?
        //<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<FLIGHT TUTORIAL STUFF>>>>>>>>>>>>>>>>>>>>>
        public bool tutskipmsgshown = false;
        public bool ProfileFound; //Was the game logged in?
        public GamerProfile Profile; //player profile
        public string Tag; //player name
        public List<Contact> Contacts; //Player's contact list
        public int CurrRanking; //Player's xbox acheivement ranking
        public int PrevRanking; //Player's last xbox acheivement ranking
        public int TeleportMissionIndex; //Index of the mission that requires teleport
        public int TeleportMode; //Selected teleport mode (1-4)
        public DateTime TeleportModeHold; //time when teleport mode was first selected.
        public DateTime CloakDeployTime; //time when cloak was last deployed
        /// <summary>
        /// CurrentHandbookPage runs from 0 to HandbookPages inclusive and wraps both ways, so a
        /// HandbookPages of 17 gives 18 pages.
        /// </summary>
        public int CurrentHandbookPage;
        public int HandbookPages;
        /// <summary>
        /// While HUDTutorialInProgress holds with the on-board screens open and the game unpaused,
        /// A raises DismissCurrentSlide and Y raises DismissAllSlides, and all normal on-board
        /// input is skipped.
        /// </summary>
        public bool HUDTutorialInProgress;
        /// <summary>
        /// Set when Y or X is pressed in the pause menu; the next A confirms and B cancels. While
        /// set it also blocks on-board input and slide dismissal.
        /// </summary>
        public bool WaitingForConfirmation;
        public bool DismissCurrentSlide;
        public bool DismissAllSlides;
        public bool FlightTutorialInProgress; //Is player going through tutorial?
        public bool PauseActionConfirmed; //has player confirmed return to title screen when paused?
        /// <summary>
        /// Missile locking and launching stay disabled during the flight tutorial until this
        /// reaches 10.
        /// </summary>
        public int FlightTutorialStage; //What stage is the tutorial at?
        /// <summary>
        /// No missile can be launched while this is set.
        /// </summary>
        public bool CloakDeployed; //Have we used a cloak?
        public bool InboxWarning;//warn of mails received.
        /// <summary>
        /// Current and previous copies of each statistic travel together through GetSaveData and
        /// LoadData; apart from LoadData nothing in this class changes them.
        /// </summary>
        public int ShotsFired, Hits, CompletedMissions, CollectedCargo,
           RacesEntered, RacesWon, PrevShotsFired, PrevHits,
           PrevCompletedMissions, PrevCollectedCargo, PrevRacesEntered,
           PrevRacesWon, PrevKills; //stats for next and previous update.
        public Texture2D MissionsMedal;
        public Texture2D SystemsMedal;
        public Texture2D CargoMedal;
        public Texture2D KillsMedal;
        public Texture2D RacesMedal;
        #endregion
        #region Save Game Management
        //Save game stuff
        public FilePlayerData GetSaveData()
        {
            // Builds a new save record by copying fields one at a time. Outbox, PowerUps,
            // GameOptions and the on-board selection and window indexes are not part of the
            // record, so LoadData leaves whatever values the live object already holds for them.
            FilePlayerData SaveData = new FilePlayerData();
            SaveData.CurrRanking = CurrRanking;
            SaveData.PrevRanking = PrevRanking;
            SaveData.Acceleration = Acceleration;
            SaveData.FlightTutorialStage = FlightTutorialStage;
            SaveData.ActivePowerUp = ActivePowerUp;
            SaveData.Berths = Berths;
            SaveData.CameraChange = CameraChange;
            SaveData.CameraNumber = CameraNumber;
            SaveData.CargoStatus = CargoStatus;
            SaveData.Cash = Cash;
            SaveData.CashStatus = CashStatus;
            SaveData.ClosestPlanet = ClosestPlanet;
            SaveData.CurrentDeployable = CurrentDeployable;
            SaveData.CurrentSolarSystem = CurrentSolarSystem;
            SaveData.Damage = Damage;
            SaveData.Direction = Direction;
            SaveData.DockAvailable = DockAvailable;
            SaveData.Docked = Docked;
            SaveData.Drag = Drag;
            SaveData.FirstDock = FirstDock;
            SaveData.FrontLaser = FrontLaser;
            SaveData.FrontLaserCoolingRate = FrontLaserCoolingRate;
            SaveData.FrontLaserTemp = FrontLaserTemp;
            SaveData.Fuel = Fuel;
            SaveData.FuelCapacity = FuelCapacity;
            SaveData.HasCloak = HasCloak;
            SaveData.HasHyperSpaceLicence = HasHyperSpaceLicence;
            SaveData.HasProxMines = HasProxMines;
            SaveData.HasRailGun = HasRailGun;
            SaveData.HasStationLicence = HasStationLicence;
            SaveData.HasTeleport = HasTeleport;
            SaveData.HoldCapacity = HoldCapacity;
            SaveData.HyperSpaceAvailable = HyperSpaceAvailable;
            SaveData.Kills = Kills;
            SaveData.LaserMode = LaserMode;
            SaveData.LaserPower = LaserPower;
            SaveData.LegalStatus = LegalStatus;
            SaveData.LongRangeScanner = LongRangeScanner;
            SaveData.Mass = Mass;
            SaveData.MessagesStatus = MessagesStatus;
            SaveData.MiningDroidCount = MiningDroidCount;
            SaveData.MissileStock = MissileStock;
            SaveData.MissionStatus = MissionStatus;
            SaveData.Name = Name;
            SaveData.OnBoardCurrentScreen = OnBoardCurrentScreen;
            SaveData.OnBoardInUse = OnBoardInUse;
            SaveData.Passengers = Passengers;
            SaveData.Position = Position;
            SaveData.PowerUpsAvailable = PowerUpsAvailable;
            SaveData.ProxMineCount = ProxMineCount;
            SaveData.Ranking = Ranking;
            SaveData.RearLaser = RearLaser;
            SaveData.RearLaserCoolingRate = RearLaserCoolingRate;
            SaveData.RearLaserTemp = RearLaserTemp;
            SaveData.RotationRate = RotationRate;
            SaveData.ShieldRechargeRate = ShieldRechargeRate;
            SaveData.Shields = Shields;
            SaveData.ShieldStatus = ShieldStatus;
            SaveData.TargetSolarSystem = TargetSolarSystem;
            SaveData.TeleportMode = TeleportMode;
            SaveData.TeleportModeHold = TeleportModeHold;
            SaveData.thrustAmount = thrustAmount;
            SaveData.ThrustForce = ThrustForce;
            SaveData.TrackingLimpetCount = TrackingLimpetCount;
            SaveData.UpgradeAvailable = UpgradeAvailable;
            SaveData.VisitedSystems = VisitedSystems;
            SaveData.Missiles = Missiles;
            SaveData.EnrolledMissions = EnrolledMissions;
            SaveData.Hold = Hold;
            SaveData.LegalKills = LegalKills;
            SaveData.Murders = Murders;
            // The record calls the ship log Log, while this class keeps it in ShipLog.
            SaveData.Log = ShipLog;
            SaveData.Inbox = Inbox;
            SaveData.Contacts = Contacts;
            SaveData.Kills = Kills;
            SaveData.ShotsFired = ShotsFired;
            SaveData.Hits = Hits;
            SaveData.CompletedMissions = CompletedMissions;
            SaveData.CollectedCargo = CollectedCargo;
            SaveData.RacesEntered = RacesEntered;
            SaveData.RacesWon = RacesWon;
            SaveData.PrevKills = PrevKills;
            SaveData.PrevShotsFired = PrevShotsFired;
            SaveData.PrevHits = PrevHits;
            SaveData.PrevCompletedMissions = PrevCompletedMissions;
            SaveData.PrevCollectedCargo = PrevCollectedCargo;
            SaveData.PrevRacesEntered = PrevRacesEntered;
            SaveData.PrevRacesWon = PrevRacesWon;
            SaveData.FlightTutorialInProgress = FlightTutorialInProgress;
            //Save new mission timer formats and current mission progress
            foreach (Mission m in EnrolledMissions)
            {
                // Each non-Hit mission gets its two TimeSpans split into hour, minute and second
                // integers, the fields LoadData rebuilds them from. Only those components are
                // kept, so days and fractions are lost: 1:30:15.5 is saved as 1, 30 and 15. The
                // split is written onto the live Mission objects themselves.
                if (m.Type != MissionType.Hit)
                {
                    m.DurH = m.MissionDuration.Hours;
                    m.DurM = m.MissionDuration.Minutes;
                    m.DurS = m.MissionDuration.Seconds;
                    m.ActH = m.TimeMissionActive.Hours;
                    m.ActM = m.TimeMissionActive.Minutes;
                    m.ActS = m.TimeMissionActive.Seconds;
                }
            }
            return SaveData;
        }
        /// <summary>
        /// Restores the player from a save record by the reverse of GetSaveData's copies, then
        /// rebuilds mission and contact timers. The record's EnrolledMissions and Contacts become
        /// the live lists and are walked straight away, and Update walks these and other restored
        /// lists on every frame, so they must not be null.
        /// </summary>
        public void LoadData(FilePlayerData DataIn)
        {
            CurrRanking = DataIn.CurrRanking;
            FlightTutorialStage = DataIn.FlightTutorialStage;
            PrevRanking = DataIn.PrevRanking;
            Acceleration = DataIn.Acceleration;
            ActivePowerUp = DataIn.ActivePowerUp;
            Berths = DataIn.Berths;
            CameraChange = DataIn.CameraChange;
            CameraNumber = DataIn.CameraNumber;
            CargoStatus = DataIn.CargoStatus;
            Cash = DataIn.Cash;
            CashStatus = DataIn.CashStatus;
            ClosestPlanet = DataIn.ClosestPlanet;
            CurrentDeployable = DataIn.CurrentDeployable;
            CurrentSolarSystem = DataIn.CurrentSolarSystem;
            Damage = DataIn.Damage;
            Direction = DataIn.Direction;
            DockAvailable = DataIn.DockAvailable;
            Docked = DataIn.Docked;
            Drag = DataIn.Drag;
            FirstDock = DataIn.FirstDock;
            FrontLaser = DataIn.FrontLaser;
            FrontLaserCoolingRate = DataIn.FrontLaserCoolingRate;
            FrontLaserTemp = DataIn.FrontLaserTemp;
            Fuel = DataIn.Fuel;
            FuelCapacity = DataIn.FuelCapacity;
            HasCloak = DataIn.HasCloak;
            HasHyperSpaceLicence = DataIn.HasHyperSpaceLicence;
            HasProxMines = DataIn.HasProxMines;
            HasRailGun = DataIn.HasRailGun;
            HasStationLicence = DataIn.HasStationLicence;
            HasTeleport = DataIn.HasTeleport;
            HoldCapacity = DataIn.HoldCapacity;
            HyperSpaceAvailable = DataIn.HyperSpaceAvailable;
            Kills = DataIn.Kills;
            LaserMode = DataIn.LaserMode;
            LaserPower = DataIn.LaserPower;
            LegalStatus = DataIn.LegalStatus;
            LongRangeScanner = DataIn.LongRangeScanner;
            Mass = DataIn.Mass;
            MessagesStatus = DataIn.MessagesStatus;
            MiningDroidCount = DataIn.MiningDroidCount;
            MissileStock = DataIn.MissileStock;
            MissionStatus = DataIn.MissionStatus;
            Name = DataIn.Name;
            OnBoardCurrentScreen = DataIn.OnBoardCurrentScreen;
            OnBoardInUse = DataIn.OnBoardInUse;
            Passengers = DataIn.Passengers;
            Position = DataIn.Position;
            PowerUpsAvailable = DataIn.PowerUpsAvailable;
            ProxMineCount = DataIn.ProxMineCount;
            Ranking = DataIn.Ranking;
            RearLaser = DataIn.RearLaser;
            RearLaserCoolingRate = DataIn.RearLaserCoolingRate;
            RearLaserTemp = DataIn.RearLaserTemp;
            RotationRate = DataIn.RotationRate;
            ShieldRechargeRate = DataIn.ShieldRechargeRate;
            Shields = DataIn.Shields;
            ShieldStatus = DataIn.ShieldStatus;
            TargetSolarSystem = DataIn.TargetSolarSystem;
            TeleportMode = DataIn.TeleportMode;
            TeleportModeHold = DataIn.TeleportModeHold;
            thrustAmount = DataIn.thrustAmount;
            ThrustForce = DataIn.ThrustForce;
            TrackingLimpetCount = DataIn.TrackingLimpetCount;
            UpgradeAvailable = DataIn.UpgradeAvailable;
            VisitedSystems = DataIn.VisitedSystems;
            Missiles = DataIn.Missiles;
            EnrolledMissions = DataIn.EnrolledMissions;
            Contacts = DataIn.Contacts;
            Kills = DataIn.Kills;
            ShotsFired = DataIn.ShotsFired;
            Hits = DataIn.Hits;
            CompletedMissions = DataIn.CompletedMissions;
            CollectedCargo = DataIn.CollectedCargo;
            RacesEntered = DataIn.RacesEntered;
            RacesWon = DataIn.RacesWon;
            PrevKills = DataIn.PrevKills;
            PrevShotsFired = DataIn.PrevShotsFired;
            PrevHits = DataIn.PrevHits;
            PrevCompletedMissions = DataIn.PrevCompletedMissions;
            PrevCollectedCargo = DataIn.PrevCollectedCargo;
            PrevRacesEntered = DataIn.PrevRacesEntered;
            PrevRacesWon = DataIn.PrevRacesWon;
            //Load mission timers
            foreach (Mission m in EnrolledMissions)
            {
                // Mission timers come back from the integer fields GetSaveData wrote; Hit missions
                // never had them written and keep whatever TimeSpans the record carried.
                if (m.Type != MissionType.Hit)
                {
                    m.MissionDuration = new TimeSpan(m.DurH, m.DurM, m.DurS);
                    m.TimeMissionActive = new TimeSpan(m.ActH, m.ActM, m.ActS);
                }
            }
            // A contact whose TimeToNext is exactly zero gets it rebuilt from NextH, NextM and
            // NextS; any non-zero value from the record is left as it is.
            foreach (Contact c in Contacts)
            {
                if (c.TimeToNext == new TimeSpan(0,0,0))
                {
                    c.TimeToNext = new TimeSpan(c.NextH, c.NextM, c.NextS);
                }
            }

            // Hold, kill tallies, inbox and log are assigned after the timer loops; the loops read
            // none of them, so moving these lines has no effect on the result.
            Hold = DataIn.Hold;
            Murders = DataIn.Murders;
            LegalKills = DataIn.LegalKills;

            Inbox = DataIn.Inbox;
            ShipLog = DataIn.Log;
            FlightTutorialInProgress = DataIn.FlightTutorialInProgress;
        }
        #endregion
        #region Take Hit
        //Damage to player hit
        public void TakeHit(float LaserStrength)
        {
            // Hits count only while flying and unpaused. A strength of exactly 1.0 becomes 0.8 and
            // exactly 3.0 becomes 0.9; any other value comes off Shields unchanged. Example:
            // Shields at 10 and a 3.0 hit leave 9.1.
            if (!Docked && !Paused)
            {
                if (LaserStrength == 1.0f) LaserStrength = 0.8f;
                if (LaserStrength == 3.0f) LaserStrength = 0.9f;
                Shields -= LaserStrength;
                // Damage 1 marks a fresh hit. ShieldStatus 1.0 falls by 3 per second in Update,
                // which returns Damage to 0 about a third of a second later.
                Damage = 1;
                ShieldStatus = 1.0f;
                VibrateAmount = 1.0f;
                // Below zero shields Damage becomes -1, which Update never resets. Flight controls
                // only stop at Shields of -1 or lower, so between 0 and -1 the ship still flies
                // and recharges.
                if (Shields < 0) Damage = -1;
            }
        }
        #endregion
        #region Add To Log
        //Log entry add
        public void AddToLog(int type, int insystem, string descr)
        {
            // Inserting at index 0 keeps ShipLog newest first. ShipLog must already exist, created
            // by Initialize or supplied by LoadData, and the entry time is the plain clock,
            // without the fixed offset Initialize gives its own entries.
            LogEntry l = new LogEntry();
            l.Type = type;
            l.InSystem = insystem;
            l.Descriptor = descr;
            l.EntryTime = System.DateTime.Now;
            ShipLog.Insert(0, l);
        }
        #endregion
        #region Initialize Player
        //Initial Player Setup 
        public void Initialize(PlayerIndex controller, Vector2 ScreenCenter)
        {
            //Initialize Retail game options
            if (!Guide.IsTrialMode)
            {
                // Full-game start: the ship begins docked with the on-board computer open, so the
                // first frames go to the menu screens rather than to flight.
                Presence = (GamerPresenceMode)46;
                //set docked to true so player will spawn over space station
                Docked = true;
                OnBoardInUse = true;
                CurrentHandbookPage = 0;
                HandbookPages = 17; //<--change this if tutorial length changes too.
                //end screen loading
                //start of ship specs changes
                CurrentDeployable = -1;
                // Full-game ships start with four proximity mines as their only deployable.
                HasProxMines = true;
                ProxMineCount = 4;
                Berths = 1;
                Passengers = 0;
                EnrolledMissions = new List<Mission>();
                // RndGen is created here and then drives the spawn-position search below.
                RndGen = new System.Random();
                VisitedSystems = new List<int>();
                FirstDock = false;
                ShowArrow = true;
                //end of ship specs changes
                IntoHyperSpace = false;
                // 18 upgrade flags, all false at the start.
                UpgradeAvailable = new bool[18];
                InRaceMode = false;
                ShipLog = new List<LogEntry>();
                Contacts = new List<Contact>();
                LegalKills = 0;
                NavMapZoom = 5.0f;
                LongRangeScanner = true;
                Murders = 0;
                //end of secondary specs change
                Fuel = 6.8f;
                FuelCapacity = 10.0f;
                OnBoardCurrentScreen = 0;
                LegalStatus = 0.5f;
                CameraNumber = 0;
                Inbox = new List<PlayerMessage>();
                Outbox = new List<PlayerMessage>();
                UsingActivePowerUp = false;
                ActivePowerUp = 0;
                PanelIcon = 0;
                CashStatus = 0.0f;
                CargoStatus = 0.0f;
                MessagesStatus = 0.0f;
                MissionStatus = 0.0f;
                ActiveController = controller;
                RotationRate = 0.35f;
                Mass = 300.0f;
                Drag = 0.98f;
                ThrustForce = 42000.0f;
                Direction = Vector3.Forward;
                Up = Vector3.Up;
                Right = Vector3.Right;
                // The fixed start point is about 8 units from the origin, which is under the 1000
                // limit, so the loop below always runs at least once.
                Position = new Vector3(8.0F, 0.0F, 1.0F);
                // Draws random positions until one lies at least 1000 units from the origin. x and
                // z fall between -100000 and 99999 and y between -40000 and 39999, so nearly every
                // draw succeeds the first time.
                while (Position.Length() < 1000.0f)
                {
                    Position = new Vector3(RndGen.Next(200000) - 100000, RndGen.Next(80000) - 40000, RndGen.Next(200000) - 100000);
                }
                // Full game: only the front laser is active, cooling at 4 heat per second.
                // RearLaser 0 means rear shots never fire, because Update requires RearLaser above
                // 0, and the rear cooling rate is not set here.
                FrontLaserCoolingRate = 4;
                LaserMode = 1;
                LaserPower = 1;
                FrontLaser = 1; //represents the damage the laser can make.
                RearLaser = 0; // rear laser is inactive by default.
                Shields = 10.0f; //represents life left.
                LockType = 0; //Lock not aquired.
                LoadedMissile = 0; //Index of first missile.
                // Missiles is not created here, only filled; all four slots get a missile so the
                // per-frame stock count starts at 4.
                Missiles[0] = new missile();
                Missiles[1] = new missile();
                Missiles[2] = new missile();
                Missiles[3] = new missile();
                HoldCapacity = 50;
                Hold = new List<Crate>(); //empty.
                ShieldRechargeRate = 0.25f;
                PowerUps = new List<powerUp>();
                Cash = 1000;
                string Stag = Tag;
                ProfileFound = true;
                if (Stag != Tag)
                {
                    ComputerFeedback = 999;
                }
                //enter the game.
                LogEntry lg2 = new LogEntry();
                lg2.Type = 0; //Normal Event
                lg2.Descriptor = "A new game was started. ";
                if (ProfileFound)
                {
                    lg2.Descriptor = "A new game was started by " + Tag + ". ";
                }
                lg2.InSystem = 0;
                // Entry time is pushed forward by a fixed 96725 days. Every log entry and message
                // written by Initialize gets the same offset, so they all sit on one shifted
                // clock; AddToLog does not apply it.
                lg2.EntryTime = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                ShipLog.Insert(0, lg2);
                // Five messages go into the inbox in this order. None can be replied to, so the
                // reply view cannot be opened on any of them.
                PlayerMessage msg = new PlayerMessage();
                msg.Title = "Welcome to your new ship!";
                msg.From = "Chandahara Shipyards";
                msg.Class = 1; //Normal message
                msg.OfferedMission = null; // no mission offered
                msg.CanReply = false; // it's a system mail.
                msg.Body = "Thank you for choosing the Chandahara MidiFreighter.  With a little care and maintenance, your new ship will give you a lifetime of loyal service.  Take some time getting used to your ship - you can access the ships User Guide from the main screen of the onboard computer.  Don't forget, there are lots of optional upgrades you can purchase and install at most trading stations! ";
                msg.Read = false;
                msg.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                msg.Replied = false;
                Inbox.Add(msg); //Add the new welcome message to player's inbox.

                msg = new PlayerMessage();
                msg.Title = "IMPR0VED P3RFORMACNE!";
                msg.From = "Ptadoh Chohht";
                msg.Class = 1; //Normal message
                msg.OfferedMission = null; // no mission offered
                msg.CanReply = false; // it's a system mail.
                msg.Body = "YOR LADIE IN LIFE WANTY BETTERS!  Get NOW from no1 HYYPERNET PERFROMANCE SPECILISTS! Visit EIST today for best sector in your deal! ";
                msg.Read = false;
                msg.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                msg.Replied = false;
                Inbox.Add(msg); //Add the new message to player's inbox.

                msg = new PlayerMessage();
                msg.Title = "License Requirement";
                msg.From = "Flight Control";
                msg.Class = 1; //Normal message
                msg.OfferedMission = null; // no mission offered
                msg.CanReply = false; // it's a system mail.
                msg.Body = "Traders are reminded that a Hyperspace License is required in order to jump between systems.  In order to acquire the license, you are required to terminate 5 hostile craft.  Your licence will be added to your records automatically, and you will be informed by email. Hostiles are most easily identified by their flashing call-sign on your heads-up display.  ";
                msg.Read = false;
                msg.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                msg.Replied = false;
                Inbox.Add(msg); //Add the new message to player's inbox.

                msg = new PlayerMessage();
                msg.Title = "Hi from lonely lifeform";
                msg.From = "Zzzzzt Sssssh";
                msg.Class = 1; //Normal message
                msg.OfferedMission = null; // no mission offered
                msg.CanReply = false; // it's a system mail.
                msg.Body = "We have dozens of species looking for LOVE in YOUR SECTOR!  If you're looking for a Chloroplast biped, a Enanthian core-slug or even a Isavvi Sexomorph we have just the organism for YOU!  Reply to get in touch with our other lovehunters! ";
                msg.Read = false;
                msg.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                msg.Replied = false;
                Inbox.Add(msg); //Add the new message to player's inbox.

                msg = new PlayerMessage();
                msg.Title = "Inheritance";
                msg.From = "Smash, Grabbit & Runne";
                msg.Class = 1; //Normal message
                msg.OfferedMission = null; // no mission offered
                msg.CanReply = false; // it's a system mail.
                msg.Body = "Your Great Uncle, Cdr. Jameson, was recently killed during trade negotiations in Tsolaq.  Under the terms of his will, you are to recieve a new ship, and 1,000CR to do with as you please.  We served your Great Uncle for many years and hope we may be of some help to you in the future. ";
                msg.Read = false;
                msg.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                msg.Replied = false;
                Inbox.Add(msg); //Add the new message to player's inbox.

                MessageWindow = 0; //Inbox will have 5 messages, see the first 3.
                NavMapRetPosition = ScreenCenter; //return to right place after map screen is used
                //ensure the ship is in the right system - 
                screenCenter = ScreenCenter; 
                // The full game starts in system 5 with the target equal to it, so the navigation
                // panel icon opens the map rather than jumping until a different target is chosen;
                // the start system is recorded as visited.
                CurrentSolarSystem = 5;
                TargetSolarSystem = CurrentSolarSystem;
                VisitedSystems.Add(CurrentSolarSystem);
                Ranking = 0;
                // Ranking is converted once and copied into both CurrRanking and PrevRanking, so
                // the two start equal.
                CurrRanking = (int)Ranking;
                PrevRanking = CurrRanking;
            }
            //>>Initialize trial mode options
            if (Guide.IsTrialMode)
            {
                // Trial start: the ship begins in flight with the on-board screens closed, and is
                // placed at least 50000 units from the origin.
                Presence = (GamerPresenceMode)33;
                //set docked to false so player will spawn in the center.
                Docked = false;
                OnBoardInUse = false;
                CurrentHandbookPage = 0;
                HandbookPages = 17; //<-- change this if tutorial length changes
                //end screen loading fix.
                //start of ship spec changes
                CurrentDeployable = -1;
                HasProxMines = true;
                // Trial ships carry eight mines rather than four.
                ProxMineCount = 8;
                Berths = 1;
                Passengers = 0;
                EnrolledMissions = new List<Mission>();
                RndGen = new System.Random();
                VisitedSystems = new List<int>();
                FirstDock = false;
                ShowArrow = true;
                //end of ship spec changes
                IntoHyperSpace = false;
                UpgradeAvailable = new bool[18];
                InRaceMode = false;
                ShipLog = new List<LogEntry>();
                Contacts = new List<Contact>();
                LegalKills = 0;
                NavMapZoom = 5.0f;
                LongRangeScanner = true;
                Murders = 0;
                //end of secondary specs change
                Fuel = 6.8f;
                FuelCapacity = 10.0f;
                OnBoardCurrentScreen = 0;
                // Trial legal status starts at 3.0 rather than the full game's 0.5.
                LegalStatus = 3.0f;
                CameraNumber = 0;
                Inbox = new List<PlayerMessage>();
                Outbox = new List<PlayerMessage>();
                UsingActivePowerUp = false;
                ActivePowerUp = 0;
                PanelIcon = 0;
                CashStatus = 0.0f;
                CargoStatus = 0.0f;
                MessagesStatus = 0.0f;
                MissionStatus = 0.0f;
                ActiveController = controller;
                RotationRate = 0.35f;
                Mass = 300.0f;
                Drag = 0.98f;
                ThrustForce = 42000.0f;
                Direction = Vector3.Forward;
                Up = Vector3.Up;
                Right = Vector3.Right;
                Position = new Vector3(8.0F, 0.0F, 1.0F);
                // The 50000 limit rejects about one draw in seven, so a few passes may be needed;
                // with y capped at 40000, no draw can pass on y alone.
                while (Position.Length() < 50000.0f)
                {
                    Position = new Vector3(RndGen.Next(200000) - 100000, RndGen.Next(80000) - 40000, RndGen.Next(200000) - 100000);
                }
                // Trial lasers: the front laser adds 3 heat per shot and cools at 6 per second;
                // the rear laser is enabled at 1 and cools at 2.
                FrontLaserCoolingRate = 6;
                RearLaserCoolingRate = 2;
                LaserMode = 1;
                LaserPower = 1;
                FrontLaser = 3; //represents the damage the laser can make.
                RearLaser = 1; // rear laser is active in trial mode.
                Shields = 10.0f; //represents life left.
                LockType = 0; //Lock not aquired.
                LoadedMissile = 0; //Index of first missile.
                Missiles[0] = new missile();
                Missiles[1] = new missile();
                Missiles[2] = new missile();
                Missiles[3] = new missile();
                HoldCapacity = 50;
                Hold = new List<Crate>(); //empty.
                ShieldRechargeRate = 0.25f;
                PowerUps = new List<powerUp>();
                Cash = 1000;
                //Get the player name
                foreach (SignedInGamer g in Gamer.SignedInGamers)
                {
                    // Takes the profile and gamertag of the signed-in gamer on the active
                    // controller. If none matches, Tag and ProfileFound keep their earlier values,
                    // and the log line uses the text without a name when ProfileFound is false.
                    if (g.PlayerIndex == ActiveController)
                    {
                        Profile = g.GetProfile();
                        Tag = g.Gamertag;
                        ProfileFound = true;
                    }
                }
                //Load up the log
                LogEntry lg = new LogEntry();
                lg.Type = 0; //Normal Event
                lg.Descriptor = "A new trial game was started. ";
                if (ProfileFound)
                {
                    lg.Descriptor = "A new trial game was started by " + Tag + ". ";
                }
                lg.InSystem = 0;
                // Same fixed day offset as the other start entries.
                lg.EntryTime = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                ShipLog.Insert(0, lg);

                // Trial players get three messages, none of which can be replied to.
                PlayerMessage msg = new PlayerMessage();
                msg.Title = "Welcome to Space Pirates!!";
                msg.From = "Game Crew";
                msg.Class = 1; //Normal message
                msg.OfferedMission = null; // no mission offered
                msg.CanReply = false; // it's a system mail.
                msg.Body = "Hullo there!  Welcome to Space Pirates From Tomorrow.  You're playing this game in trial mode, but why not upgrade to the full version?  You get to jump to other star systems, trade, try tough, long-distance missions, and all kinds of other fun stuff!.  Anyway stop reading this, you're supposed to be out shooting hostile aliens!  Thanks for trying the game! ";
                msg.Read = false;
                msg.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                msg.Replied = false;
                Inbox.Add(msg); //Add the new welcome message to player's inbox.

                msg = new PlayerMessage();
                msg.Title = "IMPR0VED P3RFORMACNE!";
                msg.From = "Ptadoh Chohht";
                msg.Class = 1; //Normal message
                msg.OfferedMission = null; // no mission offered
                msg.CanReply = false; // it's a system mail.
                msg.Body = "YOR LADIE IN LIFE WANTY BETTERS!  Get NOW from no1 HYYPERNET PERFROMANCE SPECILISTS! Visit EIST today for best sector in your deal! ";
                msg.Read = false;
                msg.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                msg.Replied = false;
                Inbox.Add(msg); //Add the new message to player's inbox.

                msg = new PlayerMessage();
                msg.Title = "TRIAL PILOTS";
                msg.From = "Flight Control";
                msg.Class = 1; //Normal message
                msg.OfferedMission = null; // no mission offered
                msg.CanReply = false; // it's a system mail.
                msg.Body = "Pilots entering the system on a trial basis are reminded that they can not jump between systems.  You can, however, enter races (by flying in to the blue marker close to the sun), shoot other ships, steal their cargo and dock at the space station to sell the booty and buy more weapons.  At the start of the game you have 4 missiles, a front-mounted combat laser and a rear defense laser, and 8 Proximity Mines. Use them well, and try to make as much cash as you can!  ";
                msg.Read = false;
                msg.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                msg.Replied = false;
                Inbox.Add(msg); //Add the new message to player's inbox.

                MessageWindow = 0; //Inbox will have 3 messages.
                NavMapRetPosition = ScreenCenter; //return to right place after map screen is used
                // Trial games start in system 4, which is recorded as visited.
                CurrentSolarSystem = 4;
                TargetSolarSystem = CurrentSolarSystem;
                Ranking = 0;
                VisitedSystems.Add(CurrentSolarSystem);
                PrevRanking = CurrRanking = (int)Ranking;

                //Trial players get a license to fly into space stations but not to jump.
                HasStationLicence = true;
                screenCenter = ScreenCenter;
            }
        }
        #endregion
        #region Calculate Rotation for Chase Camera
        // method for calculating the chase rotation at a specified speed.
        // Called from Update.
        public void CalculateRotation(GameTime gameTime, float TurnLimit)
        {
            // Steers the ship toward ChasePosition for the left-stick auto-aim. The amount turned
            // per call depends on distance and TurnLimit, not on elapsed time; timeDifference only
            // scales the turn vector.
            float timeDifference = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector3 VectorTowardsChasePosition;
            Vector3 PreviousDirection = Direction;
            Vector3 CombinedDirection;
            VectorTowardsChasePosition = ChasePosition - Position;
            // turn stays zero, so the rotation below is the identity matrix and leaves Direction
            // and Up unchanged; only the blend moves the heading.
            Vector2 turn = Vector2.Zero;

            // The offset to the target is divided by 1600000 / TurnLimit and added to the current
            // direction. Example: TurnLimit 0.5 gives a divisor of 3200000, so a target 320000
            // units straight to the side adds 0.1 sideways to a unit forward vector, about 5.7
            // degrees per call after normalising. Nearer targets turn the ship less.
            CombinedDirection = PreviousDirection + VectorTowardsChasePosition / (1600000.0f / TurnLimit);
            Direction = CombinedDirection;
            turn = turn * RotationRate * timeDifference;
            Matrix rotation = Matrix.CreateFromAxisAngle(Right, turn.Y) * Matrix.CreateRotationZ(turn.X);
            Direction = Vector3.TransformNormal(Direction, rotation);
            Up = Vector3.TransformNormal(Up, rotation);
            // realign right and up to forward vector.
            Right = Vector3.Cross(Direction, Up);
            Up = Vector3.Cross(Right, Direction);
            Direction.Normalize();
            Up.Normalize();
            // World is assembled from the basis vectors and Position so that the model matrix
            // matches the new heading.
            World = Matrix.Identity;
            World.Translation = Position;
            World.Forward = Direction;
            World.Up = Up;
            World.Right = Right;
        }
        #endregion
        #region RefreshDeployable
        /// <summary>
        /// Advances CurrentDeployable to the next owned item in slot order 0 to 3, wrapping after
        /// 3. Slot 0 counts when MiningDroidCount is above 0, and slots 1 to 3 when HasTeleport,
        /// HasCloak or HasProxMines is set.
        /// </summary>
        public void RefreshDeployable()
        {
            bool found = false;
            int steps = 0;
            while (!found)
            {
                CurrentDeployable++;
                if (CurrentDeployable > 3) CurrentDeployable = 0;
                if (CurrentDeployable == 0 && MiningDroidCount > 0) found = true;
                if (CurrentDeployable == 1 && HasTeleport) found = true;
                if (CurrentDeployable == 2 && HasCloak) found = true;
                if (CurrentDeployable == 3 && HasProxMines) found = true;
                steps++;
                // After seven failed steps every slot has been tried, so -1 marks that nothing is
                // owned. Example: from -1 with only mines, the steps visit 0, 1 and 2 and stop at
                // 3; owning nothing, they visit 0, 1, 2, 3, 0, 1 and 2 and end at -1.
                if (!found && steps > 6)
                {
                    CurrentDeployable = -1;
                    found = true;
                }
            }
        }
        #endregion
        #region Update
        //Update the payer every loop by checking controller input and reacting appropriately.
        public void Update(GameTime gameTime, Vector3 stationPos)
        {
            // The whole frame runs inside one try. Any exception stops the rest of the frame and
            // is swallowed, so the next call starts from whatever fields were already written.
            try
            {
                //update player position relative to space station
                StationPosition = stationPos;
                // While a profile is known, Presence is pushed to the matching gamer on every
                // frame, so changes to it show up without a separate call.
                if (ProfileFound)
                {
                    foreach (SignedInGamer g in Gamer.SignedInGamers)
                    {
                        if (g.Gamertag == Tag) // Update status
                        {
                            g.Presence.PresenceMode = Presence;
                        }
                    }
                }
                // Vibration stops whenever the ship is not in live flight or the system guide is
                // open. VibrateAmount is zeroed as well, because the decay code would otherwise
                // set the motors again.
                if (Paused || Docked || IntoHyperSpace || Guide.IsVisible)
                {
                    VibrateAmount = 0;
                    GamePad.SetVibration(ActiveController, 0.0f, 0.0f);
                }
                float timeDifference = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // The pad states are shifted once here; later re-reads in this frame repeat the
                // shift. Start then toggles Paused on its press edge, so the same button pauses
                // and unpauses.
                lastGamePadState = currentGamePadState;
                currentGamePadState = GamePad.GetState(ActiveController);
                #region Ok Button
                //Pause ?
                if (currentGamePadState.Buttons.Start == ButtonState.Pressed)
                    if (lastGamePadState.Buttons.Start == ButtonState.Released)
                        Paused = !Paused;
                #region Bypass Flight Tutorial
                /* Offer player chance to skip if they get bored of listening to Mr. Chandahara labour on about getting to grips with the controls etc. */
                if (!OnBoardInUse && FlightTutorialInProgress && tutorialSkipAvailable)
                {
                    // The skip is offered only outside the on-board screens, and it only raises
                    // tutorialAbort.
                    if (currentGamePadState.Buttons.Y == ButtonState.Pressed)
                        if (lastGamePadState.Buttons.Y == ButtonState.Released)
                        {
                            tutorialAbort = true;
                        }
                }
                #endregion
                /* Dismiss HUD Tutorial */
                if (OnBoardInUse && HUDTutorialInProgress && !Paused)
                {
                    // Slides can be dismissed only while no pause confirmation is pending.
                    if (!WaitingForConfirmation)
                    {
                        if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                            if (lastGamePadState.Buttons.A == ButtonState.Released)
                            {
                                DismissCurrentSlide = true;
                            }
                        if (currentGamePadState.Buttons.Y == ButtonState.Pressed)
                            if (lastGamePadState.Buttons.Y == ButtonState.Released)
                            {
                                DismissAllSlides = true;
                            }
                    }
                }
                // Normal on-board input runs only with the menus open, no HUD tutorial showing,
                // the game unpaused and no confirmation pending.
                if (OnBoardInUse && !HUDTutorialInProgress && !Paused && !WaitingForConfirmation)
                {
                    // SelectedJob is pulled back into range before any screen uses it, because the
                    // enrolled list can change between frames; with no enrolled missions these two
                    // lines leave it at 0 or -1.
                    if (SelectedJob < 0) SelectedJob = EnrolledMissions.Count - 1;
                    if (SelectedJob > EnrolledMissions.Count - 1) SelectedJob = 0;
                    // Clicking the right stick leaves the on-board computer, undocks, resets every
                    // screen mode and slot to its first value, and updates the presence. This
                    // needs a station licence; without one the click raises code 100 below
                    // instead.
                    if (currentGamePadState.Buttons.RightStick == ButtonState.Pressed)
                    {
                        if (lastGamePadState.Buttons.RightStick == ButtonState.Released)
                        {
                            if (HasStationLicence)
                            {
                                OnBoardInUse = false;
                                if (Docked) Docked = false;
                                StatusScreenMode = 0;
                                MessageScreenMode = 0;
                                TradingScreenMode = 0;
                                ShipyardScreenMode = 0;
                                NavScreenMode = 0;
                                OptionsScreenMode = 0;
                                JobScreenMode = 0;
                                SelectedSaveSlot = 0;
                                EnrolledScreenMode = 0;
                                OnBoardCurrentScreen = 0;

                                Presence = (GamerPresenceMode)37;

                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                // Re-reading the pad after copying it into lastGamePadState makes
                                // this click look held to every later check, so it cannot also
                                // trigger anything else this frame.
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                        }
                    }
                    // The licence test also sits in the condition, which makes this branch and the
                    // one above mutually exclusive.
                    if (currentGamePadState.Buttons.RightStick == ButtonState.Pressed&&!HasStationLicence)
                    {
                        if (lastGamePadState.Buttons.RightStick == ButtonState.Released)
                        {
                            if (!HasStationLicence)
                            {
                                ComputerFeedback = 100; //Display No Docking License warning
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                        }
                    }

                    OldOnBoardScreen = OnBoardCurrentScreen;
                    // The left trigger pages back through screens 0 to 7, wrapping from 0 to 7:
                    // once on the pull, then every 600 ms while held.
                    if (lastGamePadState.IsButtonUp(Buttons.LeftTrigger) && currentGamePadState.IsButtonDown(Buttons.LeftTrigger) || (lastGamePadState.IsButtonDown(Buttons.LeftTrigger) && currentGamePadState.IsButtonDown(Buttons.LeftTrigger) && LTTimer < DateTime.Now))
                    {
                        OnBoardCurrentScreen--;
                        if (OnBoardCurrentScreen < 0) OnBoardCurrentScreen = 7;
                        LTTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 600);
                    }
                    // The right trigger pages forward the same way, wrapping from 7 to 0.
                    if (lastGamePadState.IsButtonUp(Buttons.RightTrigger) && currentGamePadState.IsButtonDown(Buttons.RightTrigger) || (lastGamePadState.IsButtonDown(Buttons.RightTrigger) && currentGamePadState.IsButtonDown(Buttons.RightTrigger) && RTTimer < DateTime.Now))
                    {
                        OnBoardCurrentScreen++;
                        if (OnBoardCurrentScreen > 7) OnBoardCurrentScreen = 0;
                        RTTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 600);
                    }
                    #region On Board Status
                    //process current screen information.
                    //status, log, 
                    if (OnBoardCurrentScreen == 0)
                    {
                        // Status screen modes are 0 status, 1 log, 2 help and 3 map. In status
                        // mode A, B and X open help, log and map, and each switch re-reads the pad
                        // so the new mode does not see the same press.
                        if (StatusScreenMode == 0) //Status
                        {
                            if (currentGamePadState.IsButtonDown(Buttons.A) && lastGamePadState.IsButtonUp(Buttons.A))
                            {
                                StatusScreenMode = 2; //Help
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.B) && lastGamePadState.IsButtonUp(Buttons.B))
                            {
                                StatusScreenMode = 1; //Log
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.X) && lastGamePadState.IsButtonUp(Buttons.X))
                            {
                                StatusScreenMode = 3; //Map
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                        }
                        // Log mode keeps the same A and B and X targets as status mode, apart from
                        // B, which goes back to status, and it adds list navigation.
                        if (StatusScreenMode == 1) // log screen mode.
                        {
                            if (currentGamePadState.IsButtonDown(Buttons.A) && lastGamePadState.IsButtonUp(Buttons.A))
                            {
                                StatusScreenMode = 2; //Help
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.B) && lastGamePadState.IsButtonUp(Buttons.B))
                            {
                                StatusScreenMode = 0; //Status
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.X) && lastGamePadState.IsButtonUp(Buttons.X))
                            {
                                StatusScreenMode = 3; //Map
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            // The log selection moves on the first push and every 400 ms while
                            // held, and wraps between the first and last entries.
                            if (lastGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && UpTimer < DateTime.Now))
                            {
                                UpTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedLogEntry--;
                                if (SelectedLogEntry < 0) SelectedLogEntry = ShipLog.Count - 1;
                            }
                            if (lastGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && DownTimer < DateTime.Now))
                            {
                                DownTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedLogEntry++;
                                if (SelectedLogEntry > ShipLog.Count - 1) SelectedLogEntry = 0;
                            }
                            //Log window scroll
                            while (SelectedLogEntry > LogWindow + 6)
                            {
                                // The log view shows seven rows, LogWindow to LogWindow + 6. The
                                // window start advances until the selection fits, and the inner
                                // loop holds it at Count - 6 or below. Example: with 20 entries
                                // and a wrap from entry 0 to 19, the start climbs to 13, showing
                                // 13 to 19.
                                LogWindow++;
                                while (LogWindow > ShipLog.Count - 6)
                                {
                                    LogWindow--;
                                }
                            }
                            // Moving up pulls the window start back to the selection, never below
                            // 0.
                            while (SelectedLogEntry < LogWindow)
                            {
                                LogWindow--;
                                while (LogWindow < 0)
                                {
                                    LogWindow++;
                                }
                            }
                        }
                        // Help and map modes share handbook page turning: left and right flicks
                        // change the page once per push, with no auto-repeat.
                        if (StatusScreenMode == 2) // help screen mode.
                        {
                            // menu screens.
                            if (currentGamePadState.IsButtonDown(Buttons.A) && lastGamePadState.IsButtonUp(Buttons.A))
                            {
                                StatusScreenMode = 0; //Status
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.B) && lastGamePadState.IsButtonUp(Buttons.B))
                            {
                                StatusScreenMode = 1; //Log
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.X) && lastGamePadState.IsButtonUp(Buttons.X))
                            {
                                StatusScreenMode = 3; //Map
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            // Page turning wraps in both directions between 0 and HandbookPages.
                            if (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && lastGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft))
                            {
                                CurrentHandbookPage--;
                                if (CurrentHandbookPage < 0) CurrentHandbookPage = HandbookPages;
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && lastGamePadState.IsButtonUp(Buttons.LeftThumbstickRight))
                            {
                                CurrentHandbookPage++;
                                if (CurrentHandbookPage > HandbookPages) CurrentHandbookPage = 0;
                            }
                        }
                        // In map mode X returns to status instead of reopening the map.
                        if (StatusScreenMode == 3) // maps.
                        {
                            if (currentGamePadState.IsButtonDown(Buttons.A) && lastGamePadState.IsButtonUp(Buttons.A))
                            {
                                StatusScreenMode = 0; //Status
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.B) && lastGamePadState.IsButtonUp(Buttons.B))
                            {
                                StatusScreenMode = 1; //Log
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.X) && lastGamePadState.IsButtonUp(Buttons.X))
                            {
                                StatusScreenMode = 0; //Status
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                                currentGamePadState = GamePad.GetState(ActiveController);
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && lastGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft))
                            {
                                CurrentHandbookPage--;
                                if (CurrentHandbookPage < 0) CurrentHandbookPage = HandbookPages;
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && lastGamePadState.IsButtonUp(Buttons.LeftThumbstickRight))
                            {
                                CurrentHandbookPage++;
                                if (CurrentHandbookPage > HandbookPages) CurrentHandbookPage = 0;
                            }
                        }
                    }
                    #endregion
                    #region Messaging
                    if (OnBoardCurrentScreen == 1)
                    {
                        // Inbox mode: A toggles read state, X deletes, and B opens the reply view
                        // only for messages that allow it. SelectedMessage indexes Inbox directly,
                        // so each action checks that the inbox is not empty first.
                        if (MessageScreenMode == 0) //inbox
                        {
                            if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.A == ButtonState.Released)
                                {
                                    //can read or unread (toggle)
                                    if (Inbox.Count > 0) Inbox[SelectedMessage].Read = !Inbox[SelectedMessage].Read;
                                }
                            }
                            if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.X == ButtonState.Released)
                                {
                                    if (Inbox.Count > 0)
                                    {
                                        // After a delete the selection moves back onto the last
                                        // remaining message if it ran past the end, or to 0 when
                                        // the inbox is now empty.
                                        Inbox.RemoveAt(SelectedMessage);
                                        if (SelectedMessage > Inbox.Count - 1) SelectedMessage = Inbox.Count - 1;
                                        if (SelectedMessage < 0) SelectedMessage = 0;
                                    }
                                }
                            }
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    if (Inbox.Count > 0)
                                        if (Inbox[SelectedMessage].CanReply)
                                        {
                                            MessageScreenMode = 1; //Reply
                                            /* Refresh controller states and return. */
                                            lastGamePadState = currentGamePadState;
                                            currentGamePadState = GamePad.GetState(ActiveController);
                                        }
                                }
                            }
                            // Up and down move the message selection with 400 ms auto-repeat and
                            // wrap at both ends, sharing UpTimer and DownTimer with every other
                            // list screen.
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && UpTimer < DateTime.Now))
                            {
                                UpTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedMessage--;
                                if (SelectedMessage < 0) SelectedMessage = Inbox.Count - 1;
                            }
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && DownTimer < DateTime.Now))
                            {
                                DownTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedMessage++;
                                if (SelectedMessage > Inbox.Count - 1) SelectedMessage = 0;
                            }
                            //Move current selection to window
                            while (SelectedMessage > MessageWindow + 3)
                            {
                                // The inbox view holds four rows, MessageWindow to MessageWindow +
                                // 3, and its start is kept at or below Count - 3. Example: five
                                // messages with message 4 selected move the start to 1, showing
                                // messages 1 to 4.
                                MessageWindow++;
                                while (MessageWindow > Inbox.Count - 3)
                                {
                                    MessageWindow--;
                                }
                            }
                            while (SelectedMessage < MessageWindow)
                            {
                                MessageWindow--;
                                while (MessageWindow < 0)
                                {
                                    MessageWindow++;
                                }
                            }
                        }

                        // Reply view: A and B raise codes 50 and 51 and leave the view open; only
                        // X changes the mode here, back to the inbox.
                        if (MessageScreenMode == 1) //Reply
                        {
                            if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                                if (lastGamePadState.Buttons.A == ButtonState.Released)
                                {
                                    ComputerFeedback = 50;
                                    /* Refresh controller states and return. */
                                    lastGamePadState = currentGamePadState;
                                    currentGamePadState = GamePad.GetState(ActiveController);
                                }
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    ComputerFeedback = 51;
                                    /* Refresh controller states and return. */
                                    lastGamePadState = currentGamePadState;
                                    currentGamePadState = GamePad.GetState(ActiveController);
                                }
                            if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                                if (lastGamePadState.Buttons.X == ButtonState.Released)
                                {
                                    MessageScreenMode = 0; //inbox
                                    /* Refresh controller states and return. */
                                    lastGamePadState = currentGamePadState;
                                    currentGamePadState = GamePad.GetState(ActiveController);
                                }
                        }
                    }
                    #endregion
                    #region Trading/Cargo
                    // The four buy and sell codes are raised only while docked, but the row
                    // selection below also works in flight.
                    if (OnBoardCurrentScreen == 2)
                    {
                        //Buy or Sell
                        if (Docked)
                        {
                            if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.A == ButtonState.Released)
                                {
                                    ComputerFeedback = 1; //buy one
                                }
                            }
                            if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.X == ButtonState.Released)
                                {
                                    ComputerFeedback = 2; //buy max
                                }
                            }
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    ComputerFeedback = 3; //sell one
                                }
                            }
                            if (currentGamePadState.Buttons.Y == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.Y == ButtonState.Released)
                                {
                                    ComputerFeedback = 4; //sell all
                                }
                            }
                        }

                        if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && UpTimer < DateTime.Now))
                        {
                            UpTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                            SelectedMarketRow--;
                            // Market rows run from 0 to 13, fourteen in all, wrapping at both
                            // ends.
                            if (SelectedMarketRow < 0) SelectedMarketRow = 13;
                        }
                        if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && DownTimer < DateTime.Now))
                        {
                            DownTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                            SelectedMarketRow++;
                            if (SelectedMarketRow > 13) SelectedMarketRow = 0;
                        }
                        //Market window scroll
                        while (SelectedMarketRow > MarketWindow + 6)
                        {
                            // Seven market rows are visible. The window start rises until the
                            // selection fits and is capped at 8. Example: jumping from row 0 to 13
                            // moves the start to 7.
                            MarketWindow++;
                            while (MarketWindow > 8)
                            {
                                MarketWindow--;
                            }
                        }
                        while (SelectedMarketRow < MarketWindow)
                        {
                            MarketWindow--;
                            while (MarketWindow < 0)
                            {
                                MarketWindow++;
                            }
                        }
                    }
                    #endregion
                    #region Navigation
                    if (OnBoardCurrentScreen == 3)
                    {
                        // Standard map: the left stick moves the map cursor by an amount scaled by
                        // zoom, and the right stick's vertical axis changes the zoom.
                        if (NavScreenMode == 0) //standard map
                        {
                            Vector2 oldpos = NavMapRetPosition;
                            Vector2 gpush = currentGamePadState.ThumbSticks.Left;
                            // Stick Y is positive upward while screen Y grows downward, so it is
                            // negated before moving the cursor.
                            gpush.Y *= -1;
                            NavMapRetPosition += (gpush * NavMapZoom);
                            // A move that would take the one-pixel cursor outside the HUD's map
                            // rectangle is undone, so the cursor stops at the edge.
                            if (!new Rectangle((int)NavMapRetPosition.X, (int)NavMapRetPosition.Y, 1, 1).Intersects(Game1.PlayerHUD.MapDisplayRectangle))
                            {
                                NavMapRetPosition = oldpos;
                            }
                            // Zoom changes by a tenth of the stick value per frame and is then
                            // clamped to 2.3 to 8.8. Example: full upward deflection for 10 frames
                            // from 5.0 reaches 6.0.
                            if (NavMapZoom >= 2.3f && NavMapZoom <= 8.8f) NavMapZoom += currentGamePadState.ThumbSticks.Right.Y / 10;
                            if (NavMapZoom < 2.3f) NavMapZoom = 2.3f;
                            if (NavMapZoom > 8.8f) NavMapZoom = 8.8f;
                            if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.A == ButtonState.Released)
                                {
                                    ComputerFeedback = 20;
                                }
                            }
                            if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.X == ButtonState.Released)
                                {
                                    // X switches to the full-screen map and recentres the cursor.
                                    // The switch below then runs in this same frame, and the pad
                                    // re-read keeps this X press from switching straight back.
                                    NavScreenMode = 2; //fill map screen
                                    /* Refresh controller states and return. */
                                    lastGamePadState = currentGamePadState;
                                    currentGamePadState = GamePad.GetState(ActiveController);
                                    NavMapRetPosition = screenCenter;
                                }
                            }
                        }
                        // Only mode 2, the full-screen map, is handled here; mode 0 is handled
                        // above.
                        switch (NavScreenMode)
                        {
                            case (2): //full map screen
                                Vector2 oldpos = NavMapRetPosition;
                                Vector2 gpush = currentGamePadState.ThumbSticks.Left;
                                gpush.Y *= -1;
                                NavMapRetPosition += (gpush * NavMapZoom);
                                Rectangle gameWindow = Game1.PlayerHUD.FullScreenRect;
                                // The full map keeps the cursor inside the whole screen rectangle
                                // shrunk by 8 pixels on every side.
                                gameWindow.Inflate(-8, -8);
                                if (!new Rectangle((int)NavMapRetPosition.X, (int)NavMapRetPosition.Y, 1, 1).Intersects(gameWindow))
                                {
                                    NavMapRetPosition = oldpos;
                                }
                                if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                                {
                                    if (lastGamePadState.Buttons.X == ButtonState.Released)
                                    {
                                        NavScreenMode = 0; //standard map
                                        NavMapRetPosition = screenCenter;
                                        /* Refresh controller states and return. */
                                        lastGamePadState = currentGamePadState;
                                        currentGamePadState = GamePad.GetState(ActiveController);
                                    }
                                }
                                break;
                        }
                    }
                    #endregion
                    #region Shipyard
                    if (OnBoardCurrentScreen == 4)
                    {
                        // Buy view: A requests a purchase with code 10 only while docked, and B
                        // switches to the sell view.
                        if (ShipyardScreenMode == 0) //Buy screen
                        {
                            if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.A == ButtonState.Released)
                                {
                                    if (Docked)
                                        ComputerFeedback = 10;
                                }
                            }
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    ShipyardScreenMode = 1; //Selling                               
                                    /* Refresh controller states and return. */
                                    lastGamePadState = currentGamePadState;
                                    currentGamePadState = GamePad.GetState(ActiveController);
                                }
                            }
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && UpTimer < DateTime.Now))
                            {
                                UpTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedShipyardRow--;
                                // Shipyard rows run from 0 to 14, fifteen in all, wrapping at both
                                // ends.
                                if (SelectedShipyardRow < 0) SelectedShipyardRow = 14;
                            }
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && DownTimer < DateTime.Now))
                            {
                                DownTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedShipyardRow++;
                                if (SelectedShipyardRow > 14) SelectedShipyardRow = 0;
                            }
                            while (SelectedShipyardRow > ShipyardWindow + 6)
                            {
                                // Seven shipyard rows are visible, and the window start is capped
                                // at 11.
                                ShipyardWindow++;
                                while (ShipyardWindow > 11)
                                {
                                    ShipyardWindow--;
                                }
                            }
                            while (SelectedShipyardRow < ShipyardWindow)
                            {
                                ShipyardWindow--;
                                while (ShipyardWindow < 0)
                                {
                                    ShipyardWindow++;
                                }
                            }

                        }
                        // The sell view handles only B, which returns to the buy view; row
                        // selection belongs to the buy view.
                        if (ShipyardScreenMode == 1) //viewing for sale screen
                        {
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    ShipyardScreenMode = 0; //Buying                               
                                    /* Refresh controller states and return. */
                                    lastGamePadState = currentGamePadState;
                                    currentGamePadState = GamePad.GetState(ActiveController);
                                }
                            }
                        }
                    }
                    #endregion
                    #region Mission Screen
                    if (OnBoardCurrentScreen == 5) //available missions screen
                    {
                        // Details close back to the list only while missions are on offer, so with
                        // an empty list the details view stays.
                        if (JobScreenMode == 1) //mission details
                        {
                            //move back to missions
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    if (Game1.AvailableMissions.Count > 0)
                                    {
                                        JobScreenMode = 0; //Missions                               
                                        /* Refresh controller states and return. */
                                        lastGamePadState = currentGamePadState;
                                        currentGamePadState = GamePad.GetState(ActiveController);
                                    }
                                }
                            }
                        }
                        // The list reacts only while Game1.AvailableMissions has entries; A raises
                        // code 30 to accept the selected mission.
                        if (JobScreenMode == 0 && Game1.AvailableMissions.Count > 0) // missions
                        {
                            // accept mission
                            if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.A == ButtonState.Released)
                                {
                                    ComputerFeedback = 30;
                                }
                            }

                            // view details
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    // Hit missions have no details view, so B does nothing on
                                    // them.
                                    if (Game1.AvailableMissions[SelectedMission].Type != MissionType.Hit)
                                    {
                                        JobScreenMode = 1; //Details
                                        /* Refresh controller states and return. */
                                        lastGamePadState = currentGamePadState;
                                        currentGamePadState = GamePad.GetState(ActiveController);
                                    }
                                }
                            }

                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && UpTimer < DateTime.Now))
                            {
                                UpTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedMission--;
                                // Wrapping uses AvailableMissionCount, so going up from the first
                                // mission lands on the last counted one.
                                if (SelectedMission < 0) SelectedMission = AvailableMissionCount - 1;
                            }
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && DownTimer < DateTime.Now))
                            {
                                DownTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedMission++;
                                if (SelectedMission > AvailableMissionCount - 1) SelectedMission = 0;
                            }

                            //Mission window scroll
                            while (SelectedMission > MissionWindow + 6)
                            {
                                // Seven missions are visible, and the window start is kept at or
                                // below AvailableMissionCount - 6.
                                MissionWindow++;
                                while (MissionWindow > AvailableMissionCount - 6)
                                {
                                    MissionWindow--;
                                }
                            }
                            while (SelectedMission < MissionWindow)
                            {
                                MissionWindow--;
                                while (MissionWindow < 0)
                                {
                                    MissionWindow++;
                                }
                            }
                            // A final clamp covers a count that shrank since the last frame: the
                            // selection drops to the last mission, or to 0 when the count is 0.
                            if (SelectedMission >= AvailableMissionCount)
                            {
                                SelectedMission = AvailableMissionCount - 1;
                            }
                            if (SelectedMission < 0)
                            {
                                SelectedMission = 0;
                            }
                        }

                    }
                    #endregion
                    #region Accepted Mission Screen
                    if (OnBoardCurrentScreen == 6) //Accepted missions screen
                    {
                        // Enrolled list: B opens details for the selected non-Hit mission. The
                        // count and index checks keep SelectedJob inside the list before it is
                        // used as an index.
                        if (EnrolledScreenMode == 0 && EnrolledMissions.Count > 0) //full screen list
                        {
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    if (EnrolledMissions.Count > 0 && SelectedJob < EnrolledMissions.Count)
                                    {
                                        if (EnrolledMissions.Count > 0 && EnrolledMissions[SelectedJob].Type != MissionType.Hit)
                                        {
                                            EnrolledScreenMode = 1; //Details
                                            /* Refresh controller states and return. */
                                            lastGamePadState = currentGamePadState;
                                            currentGamePadState = GamePad.GetState(ActiveController);
                                        }
                                    }
                                }
                            }
                            // The selection wraps at both ends with the shared 400 ms auto-repeat
                            // timers.
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && UpTimer < DateTime.Now))
                            {
                                UpTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedJob--;
                                if (SelectedJob < 0) SelectedJob = EnrolledMissions.Count - 1;
                            }
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && DownTimer < DateTime.Now))
                            {
                                DownTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedJob++;
                                if (SelectedJob > EnrolledMissions.Count - 1) SelectedJob = 0;
                            }

                            //Mission window scroll
                            while (SelectedJob > JobWindow + 6)
                            {
                                // Seven enrolled missions are visible, and the window start is
                                // kept at or below Count - 6.
                                JobWindow++;
                                while (JobWindow > EnrolledMissions.Count - 6)
                                {
                                    JobWindow--;
                                }
                            }
                            while (SelectedJob < JobWindow)
                            {
                                JobWindow--;
                                while (JobWindow < 0)
                                {
                                    JobWindow++;
                                }
                            }
                        }
                        if (EnrolledScreenMode == 1) //Check Mission
                        {
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    // Details close back to the list only while docked; in flight
                                    // the details view stays open.
                                    if (Docked)
                                    {
                                        EnrolledScreenMode = 0;
                                        /* Refresh controller states and return. */
                                        lastGamePadState = currentGamePadState;
                                        currentGamePadState = GamePad.GetState(ActiveController);
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    #region Options Screen
                    if (OnBoardCurrentScreen == 7)
                    {
                        // Menu mode: up and down pick one of five save slots, A requests a save
                        // with code 40, B a delete with 41 unless paused, and Y a control-scheme
                        // change with 43.
                        if (OptionsScreenMode == 0) //menu
                        {
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && UpTimer < DateTime.Now))
                            {
                                UpTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedSaveSlot--;
                                if (SelectedSaveSlot < 0) SelectedSaveSlot = 4;
                            }
                            // X opens the controls view. lastGamePadState is set to the current
                            // reading without a re-read, which is enough for every later X check
                            // in this frame, including the one in the controls view below, to see
                            // the button as held.
                            if (currentGamePadState.IsButtonDown(Buttons.X) && lastGamePadState.IsButtonUp(Buttons.X))
                            {
                                OptionsScreenMode = 1; //Options
                                /* Refresh controller states and return. */
                                lastGamePadState = currentGamePadState;
                            }
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && DownTimer < DateTime.Now))
                            {
                                DownTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedSaveSlot++;
                                if (SelectedSaveSlot > 4) SelectedSaveSlot = 0;
                            }
                            //SAVE GAME
                            if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.A == ButtonState.Released)
                                {
                                    ComputerFeedback = 40;
                                }
                            }

                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    if (!Paused)
                                    { ComputerFeedback = 41; } //Delete Game
                                }
                            }
                            if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.X == ButtonState.Released)
                                {
                                    if (!Paused)
                                    { ComputerFeedback = 42; } //Copy Game
                                }
                            }
                            if (currentGamePadState.Buttons.Y == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.Y == ButtonState.Released)
                                {
                                    ComputerFeedback = 43; // Contol Scheme                                
                                }
                            }
                        }
                        // Controls view: X goes back to the menu, and up and down choose one of
                        // eight options, 0 to 7, wrapping at both ends.
                        if (OptionsScreenMode == 1) //Controls
                        {
                            if (currentGamePadState.IsButtonDown(Buttons.X) && lastGamePadState.IsButtonUp(Buttons.X))
                            {
                                OptionsScreenMode = 0; //current screen
                            }
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp)) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && UpTimer < DateTime.Now))
                            {
                                UpTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedOption--;
                                if (SelectedOption < 0) SelectedOption = 7;
                            }
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && DownTimer < DateTime.Now)))
                            {
                                DownTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 400);
                                SelectedOption++;
                                if (SelectedOption > 7) SelectedOption = 0;
                            }
                            if (lastGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && LeftTimer < DateTime.Now))
                            {
                                LeftTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 250);
                                // Left lowers the selected option's setting but stops at 0 instead
                                // of wrapping. Both directions repeat every 250 ms while held and
                                // set GameOptionChanged and CameraChange.
                                GameOptions[SelectedOption].currentSetting--;
                                if (GameOptions[SelectedOption].currentSetting < 0) GameOptions[SelectedOption].currentSetting++;
                                GameOptionChanged = true;
                                CameraChange = true;
                            }
                            if ((lastGamePadState.IsButtonUp(Buttons.LeftThumbstickRight) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickRight) || (lastGamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && currentGamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && RightTimer < DateTime.Now)) )
                            {
                                RightTimer = DateTime.Now + new TimeSpan(0, 0, 0, 0, 250);
                                // Right raises the setting up to numSettings - 1. Example: with 3
                                // settings, repeated right presses go 0, 1, 2 and then stay at 2.
                                GameOptions[SelectedOption].currentSetting++;
                                if (GameOptions[SelectedOption].currentSetting > GameOptions[SelectedOption].numSettings - 1) GameOptions[SelectedOption].currentSetting--;
                                GameOptionChanged = true;
                                CameraChange = true;
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                #region Status Calculation
                //Halt shield degradation for short time period
                if (ShieldStatus > 0.0f)
                {
                    // ShieldStatus counts down at 3 per second in every state, including paused
                    // and docked, because this block sits outside the flight checks.
                    ShieldStatus -= timeDifference * 3.0f;
                }
                // When the countdown ends, a hit marker of 1 drops back to 0, but the -1 set by
                // TakeHit stays.
                if (ShieldStatus <= 0.0f && Damage != -1)
                {
                    Damage = 0;
                    ShieldStatus = 0.0f;
                }
                // The flight section is skipped while paused or while the on-board screens are
                // open, so no movement, firing, cooling or shield recharge happens in those
                // states.
                if (!Paused && !OnBoardInUse)
                {
                    if (ShowLastCargo > 0.0f)
                    {
                        // The last-cargo display time falls at half the rate of game time.
                        ShowLastCargo -= timeDifference / 2.0f;
                    }
                    // Counts missiles that are in their slots and not yet launched; a launch needs
                    // at least one.
                    int MissilesToLaunch = 0;
                    for (int p = 0; p < 4; p++)
                    {
                        if (Missiles[p] != null)
                        {
                            if (!Missiles[p].Launched)
                            {
                                MissilesToLaunch++;
                            }
                        }
                    }
                    // Hyperspace: stick input is ignored and the ship is driven at thrust 99,
                    // above the normal cap of 55, while rolling 0.005 radians per frame plus any
                    // Yaw left over from flight.
                    if (IntoHyperSpace)
                    {
                        thrustAmount = 99;
                        RotationAmount = new Vector2(0.005f, 0);
                        // PrevRotation is stored before the sign flip, so normal flight's
                        // smoothing starts from this value when the jump ends.
                        PrevRotation = RotationAmount;
                        RotationAmount.X = -RotationAmount.X;
                        // This branch applies no drag and ignores the hold's mass, so speed keeps
                        // rising for the whole jump.
                        Force = Direction * thrustAmount * ThrustForce;
                        Acceleration = Force / Mass;
                        Velocity += Acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        Position += Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        RotationMatrix = Matrix.CreateFromAxisAngle(Right, RotationAmount.Y) * Matrix.CreateFromAxisAngle(Direction, RotationAmount.X) * Matrix.CreateFromAxisAngle(Up, Yaw);
                        Direction = Vector3.TransformNormal(Direction, RotationMatrix);
                        Up = Vector3.TransformNormal(Up, RotationMatrix);
                        // realign right and up to forward vector.
                        Direction.Normalize();
                        Up.Normalize();
                        Right = Vector3.Cross(Direction, Up);
                        Up = Vector3.Cross(Right, Direction);
                        World = Matrix.Identity;
                        World.Translation = Position;
                        World.Forward = Direction;
                        World.Up = Up;
                        World.Right = Right;
                    }
                    if (!IntoHyperSpace)
                    {
                        // The controls in this block need Shields above -1; the thrust and physics
                        // further down run whatever the shields are.
                        if (Shields > -1.0f)
                        {
                            // D-pad up toggles the location arrow, D-pad down the long-range
                            // scanner, and Back swaps between cameras 0 and 1; the camera number
                            // also decides which laser A fires.
                            if (currentGamePadState.DPad.Up == ButtonState.Pressed)
                                if (lastGamePadState.DPad.Up == ButtonState.Released)
                                {
                                    ShowArrow = !ShowArrow;
                                }
                            if (currentGamePadState.DPad.Down == ButtonState.Pressed)
                                if (lastGamePadState.DPad.Down == ButtonState.Released)
                                {
                                    LongRangeScanner = !LongRangeScanner;
                                }
                            if (currentGamePadState.Buttons.Back == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.Back == ButtonState.Released)
                                {
                                    CameraChange = true;
                                    CameraNumber++;
                                    if (CameraNumber > 1) CameraNumber = 0;
                                }
                            }
                            if (SelectingTeleportMode)
                            {
                                // A, B, X and Y pick modes 1 to 4 in that order. If two are
                                // pressed on the same frame, the later check wins, so Y beats X, X
                                // beats B and B beats A.
                                if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                                {
                                    if (lastGamePadState.Buttons.A == ButtonState.Released)
                                    {
                                        TeleportMode = 1;
                                        SelectingTeleportMode = false;
                                        TeleModeMessageShown = false;
                                        TeleportModeSelected = true;
                                        DeployTeleport = false;
                                    }
                                }
                                if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                                {
                                    if (lastGamePadState.Buttons.B == ButtonState.Released)
                                    {
                                        TeleportMode = 2;
                                        SelectingTeleportMode = false;
                                        TeleModeMessageShown = false;
                                        TeleportModeSelected = true;
                                        DeployTeleport = false;
                                    }
                                }
                                if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                                {
                                    if (lastGamePadState.Buttons.X == ButtonState.Released)
                                    {
                                        TeleportMode = 3;
                                        SelectingTeleportMode = false;
                                        TeleModeMessageShown = false;
                                        TeleportModeSelected = true;
                                        DeployTeleport = false;
                                    }
                                }
                                if (currentGamePadState.Buttons.Y == ButtonState.Pressed)
                                {
                                    if (lastGamePadState.Buttons.Y == ButtonState.Released)
                                    {
                                        TeleportMode = 4;
                                        SelectingTeleportMode = false;
                                        TeleModeMessageShown = false;
                                        TeleportModeSelected = true;
                                        DeployTeleport = false;
                                    }
                                }
                            }
                            else // not in the frame a mode is picked either, or B would also launch a missile
                            {
                                // Cannot dock if travelling over 3k/s
                                if (Velocity.Length() < 3000)
                                    TooFastToDock = false;
                                // Speed is the length of Velocity, so the 3000 limit applies
                                // whatever the direction of travel.
                                if (Velocity.Length() >= 3000)
                                    TooFastToDock = true;

                                if (currentGamePadState.Buttons.Y == ButtonState.Pressed)
                                {
                                    if (lastGamePadState.Buttons.Y == ButtonState.Released)
                                    {
                                        // Docking needs the station in range, a station licence
                                        // and a speed under 3000; it refills Shields to 10 and
                                        // opens the status screen.
                                        if (DockAvailable && HasStationLicence && !TooFastToDock)
                                        {
                                            Docked = true;
                                            Shields = 10.0f;
                                            OnBoardInUse = true;
                                            OnBoardCurrentScreen = 0;
                                            if (!FirstDock) FirstDock = true;
                                        }
                                    }
                                }
                                if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                                {
                                    if (lastGamePadState.Buttons.B == ButtonState.Released)
                                    {
                                        // B uses the selected power-up only when no missile lock
                                        // is held, because with a lock the same press launches a
                                        // missile further down.
                                        if (PowerUpsAvailable && !LockAcquired)
                                        {
                                            UsingActivePowerUp = true;
                                        }

                                    }
                                }
                                // A is checked as held, not as a press edge, so the laser keeps
                                // firing while it is down. Within 50000 units of the station,
                                // outside the tutorial, only the safe-area warning is raised.
                                if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                                {
                                    if (Vector3.Distance(Position, StationPosition) <= 50000.0f && !FlightTutorialInProgress)
                                    {
                                        showSafeAreaWeaponWarning = true;
                                    }
                                }
                                if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                                {
                                    if (Vector3.Distance(Position, StationPosition) > 50000.0f || FlightTutorialInProgress)
                                    {
                                        // Camera 0 fires the front laser and camera 1 the rear
                                        // one. A shot needs the barrel under 20 heat and 90 ms
                                        // since the last shot, and adds FrontLaser or RearLaser
                                        // heat. Example: the full game's front laser adds 1 per
                                        // shot and cools at 4 per second, so at about 11 shots per
                                        // second heat rises by about 7 per second and reaches 20
                                        // in roughly 3 seconds.
                                        if (CameraNumber == 0)
                                            if (FrontLaserTemp < 20.0f)
                                                if ((System.DateTime.Now > FrontLaserTimer))
                                                {
                                                    FrontLaserTemp += FrontLaser;
                                                    FiringLaser = true;
                                                    FrontLaserTimer = System.DateTime.Now + new TimeSpan(0, 0, 0, 0, 90);
                                                }
                                        if (CameraNumber == 1)
                                            if (RearLaser > 0 && RearLaserTemp < 20.0f)
                                                if ((System.DateTime.Now > RearLaserTimer))
                                                {
                                                    RearLaserTemp += RearLaser;
                                                    FiringLaser = true;
                                                    RearLaserTimer = System.DateTime.Now + new TimeSpan(0, 0, 0, 0, 90);
                                                }
                                    }
                                }
                                // With a lock, a B press near the station only warns. The launch
                                // check below uses the opposite distance test, so exactly one of
                                // the two applies.
                                if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                                {
                                    if (lastGamePadState.Buttons.B == ButtonState.Released)
                                        if (LockAcquired)
                                        {
                                            if (Vector3.Distance(Position, StationPosition) <= 50000.0f && !FlightTutorialInProgress)
                                            {
                                                showSafeAreaWeaponWarning = true;
                                            }
                                        }
                                }
                                if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                                {
                                    if (lastGamePadState.Buttons.B == ButtonState.Released)
                                        if (LockAcquired)
                                        {
                                            if (Vector3.Distance(Position, StationPosition) > 50000.0f || FlightTutorialInProgress)
                                            {
                                                // A launch needs missiles in stock, at least one
                                                // unlaunched, the loaded missile already locked and
                                                // no cloak; FiringMissile is only raised here.
                                                if (MissileStock > 0 && MissilesToLaunch > 0 && Missiles[LoadedMissile].Locked && !CloakDeployed)
                                                {
                                                    if (!FlightTutorialInProgress || FlightTutorialStage >= 10)
                                                    {
                                                        //missile to be launched.
                                                        FiringMissile = true;
                                                    }
                                                }
                                            }
                                        }
                                }
                                // The lock toggles when X is released, not pressed. With a lock
                                // available it locks the loaded missile onto LockTargetClass and
                                // LockTargetIndex; otherwise it clears any lock.
                                if (currentGamePadState.Buttons.X == ButtonState.Released)
                                {
                                    if (lastGamePadState.Buttons.X == ButtonState.Pressed)
                                    {
                                        // switch targeting on ?
                                        if (LockAvailable)
                                        {
                                            if (!FlightTutorialInProgress || FlightTutorialStage >= 10) //<- circle icon shown.
                                            {
                                                try
                                                {
                                                    LockAcquired = true;
                                                    LockType = 1;
                                                    Missiles[LoadedMissile].LockOn(LockTargetClass, LockTargetIndex);
                                                    LockMade = true;
                                                }
                                                catch
                                                {
                                                    // If LockOn throws, LockAcquired and LockMade are
                                                    // cleared so that no lock is reported.
                                                    LockAcquired = false;
                                                    LockMade = false;
                                                }
                                            }
                                        }
                                        if (!LockAvailable)
                                        {
                                            try
                                            {
                                                // switch targeting off?
                                                LockAcquired = false;
                                                LockType = 0;
                                                LockTargetClass = TargetType.NONE;
                                                LockTargetIndex = -1;
                                                // The slot is range-checked before LockOff. Because
                                                // the clear runs inside a try, a failing LockOff
                                                // skips only LockCleared, after the other lock
                                                // fields have been reset.
                                                if (LoadedMissile > -1 && LoadedMissile < 4 && Missiles[LoadedMissile] != null)
                                                {
                                                    Missiles[LoadedMissile].LockOff();

                                                }
                                                LockCleared = true;
                                            }
                                            catch { }
                                        }
                                    }
                                }
                            }
                            // With panel icon 2 selected, right stick up steps back through the
                            // owned deployables and down steps forward, using the same seven-step
                            // search as RefreshDeployable.
                            if (currentGamePadState.IsButtonDown(Buttons.RightThumbstickUp) && lastGamePadState.IsButtonUp(Buttons.RightThumbstickUp) && PanelIcon == 2)//<- mining droids.
                            {
                                //Moving left through the deployable items
                                bool found = false;
                                int steps = 0;
                                while(!found)
                                {
                                    CurrentDeployable--;
                                    if (CurrentDeployable < 0) CurrentDeployable = 3;
                                    if (CurrentDeployable == 0 && MiningDroidCount > 0) found = true;
                                    if (CurrentDeployable == 1 && HasTeleport) found = true;
                                    if (CurrentDeployable == 2 && HasCloak) found = true;
                                    if (CurrentDeployable == 3 && HasProxMines) found = true;
                                    steps++;
                                    if (!found && steps > 6)
                                    {
                                        CurrentDeployable = -1;
                                        found = true;
                                    }
                                }
                            }
                            if (currentGamePadState.IsButtonDown(Buttons.RightThumbstickDown) && lastGamePadState.IsButtonUp(Buttons.RightThumbstickDown)  && PanelIcon == 2)
                            {
                                //moving right through the deployable items
                                bool found = false;
                                int steps = 0;
                                while (!found)
                                {
                                    CurrentDeployable++;
                                    if (CurrentDeployable > 3) CurrentDeployable = 0;
                                    if (CurrentDeployable == 0 && MiningDroidCount > 0) found = true;
                                    if (CurrentDeployable == 1 && HasTeleport) found = true;
                                    if (CurrentDeployable == 2 && HasCloak) found = true;
                                    if (CurrentDeployable == 3 && HasProxMines) found = true;
                                    steps++;
                                    if (!found && steps > 6)
                                    {
                                        CurrentDeployable = -1;
                                        found = true;
                                    }
                                }
                            }
                            if (currentGamePadState.Buttons.RightStick == ButtonState.Pressed)
                            {
                                //Fire Action for panel icons
                                if (lastGamePadState.Buttons.RightStick == ButtonState.Released)
                                {
                                    // Clicking the right stick acts on the selected panel icon:
                                    // icons 0 and 1 open on-board screens 0 and 1, icon 2 deploys
                                    // the current item, and icon 3 jumps or opens navigation.
                                    if (PanelIcon == 0) //Ship Status
                                    {
                                        OnBoardInUse = true;
                                        OnBoardCurrentScreen = 0;
                                    }
                                    if (PanelIcon == 1) //Trade Manifest
                                    {
                                        OnBoardInUse = true;
                                        OnBoardCurrentScreen = 1;
                                    }
                                    if (PanelIcon == 2) //Radar/Deployable objects
                                    {
                                        if (CurrentDeployable == 0 && MiningDroidCount > 0)
                                        {
                                            DeployMiningDroid = true;
                                        }
                                        if (CurrentDeployable == 1 && HasTeleport)
                                        {
                                            DeployTeleport = true;
                                        }
                                        if (CurrentDeployable == 2 && HasCloak)
                                        {
                                            DeployCloak = true;
                                        }
                                        if (CurrentDeployable == 3 && HasProxMines)
                                        {
                                            // Mines use the same 50000-unit station test as the
                                            // weapons: near the station only the warning is
                                            // raised, otherwise DeployProxMine is requested.
                                            if (Vector3.Distance(Position, StationPosition) <= 50000.0f && !FlightTutorialInProgress)
                                            {
                                                showSafeAreaWeaponWarning = true;
                                            }
                                        }
                                        if (CurrentDeployable == 3 && HasProxMines)
                                        {
                                            if (Vector3.Distance(Position, StationPosition) > 50000.0f || FlightTutorialInProgress)
                                            {
                                                DeployProxMine = true;
                                            }
                                        }
                                    }
                                    if (PanelIcon == 3) //Navigation System
                                    {
                                        // A jump needs a target system different from the current
                                        // one and a hyperspace licence. With the target equal to
                                        // the current system the navigation screen opens instead,
                                        // and with a different target but no licence nothing
                                        // happens.
                                        if (TargetSolarSystem != CurrentSolarSystem && HasHyperSpaceLicence)
                                        {
                                            IntoHyperSpace = true;
                                        }
                                        if (TargetSolarSystem == CurrentSolarSystem)
                                        {
                                            OnBoardInUse = true;
                                            OnBoardCurrentScreen = 3;
                                        }
                                    }
                                }
                            }
                            // D-pad left and right cycle the active power-up, wrapping at both
                            // ends of PowerUps, which holds the list rebuilt from the hold at the
                            // end of the previous flight frame.
                            if (currentGamePadState.DPad.Left == ButtonState.Pressed)
                            {
                                if (lastGamePadState.DPad.Left == ButtonState.Released)
                                    if (PowerUpsAvailable)
                                    {
                                        //Shift power up selection
                                        ActivePowerUp--;
                                        if (ActivePowerUp < 0) ActivePowerUp = PowerUps.Count - 1;
                                    }
                            }
                            if (currentGamePadState.DPad.Right == ButtonState.Pressed)
                            {
                                if (lastGamePadState.DPad.Right == ButtonState.Released)
                                    if (PowerUpsAvailable)
                                    {
                                        //Shift power up selection
                                        ActivePowerUp++;
                                        if (ActivePowerUp > PowerUps.Count - 1) ActivePowerUp = 0;
                                    }
                            }
                            // Holding the left stick down turns toward the locked target, or
                            // toward the station when no lock is held, with TurnLimit 0.5 on each
                            // frame it stays down.
                            if (currentGamePadState.Buttons.LeftStick == ButtonState.Pressed)
                            {
                                if (LockType > 0 && LockAcquired)
                                {
                                    ChasePosition = Target.Position;
                                    CalculateRotation(gameTime, 0.5f);
                                }
                                if (!LockAcquired)
                                {
                                    ChasePosition = StationPosition;
                                    CalculateRotation(gameTime, 0.5f);
                                }
                            }
                            // Panel icon selection uses right-stick left and right in schemes 0
                            // and 1, and the shoulder buttons in schemes 2 and 3, where the right
                            // stick is used for yaw. The icon stops at 0 and 3 instead of
                            // wrapping.
                            if ((GameOptions[6].currentSetting == 0 || GameOptions[6].currentSetting == 1) && (currentGamePadState.IsButtonDown(Buttons.RightThumbstickLeft) && lastGamePadState.IsButtonUp(Buttons.RightThumbstickLeft)) || ((GameOptions[6].currentSetting == 2 || GameOptions[6].currentSetting == 3) && (currentGamePadState.IsButtonDown(Buttons.LeftShoulder) && lastGamePadState.IsButtonUp(Buttons.LeftShoulder))))
                            {
                                PanelIcon--;
                                if (PanelIcon < 0) PanelIcon = 0;
                            }
                            if ((GameOptions[6].currentSetting == 0 || GameOptions[6].currentSetting == 1) && (currentGamePadState.IsButtonDown(Buttons.RightThumbstickRight) && lastGamePadState.IsButtonUp(Buttons.RightThumbstickRight)) || ((GameOptions[6].currentSetting == 2 || GameOptions[6].currentSetting == 3) && (currentGamePadState.IsButtonDown(Buttons.RightShoulder) && lastGamePadState.IsButtonUp(Buttons.RightShoulder))))
                            {
                                PanelIcon++;
                                if (PanelIcon > 3) PanelIcon = 3;
                            }
                            //reset max shield
                            if (Shields < 10.0f)
                            {
                                // Shields recharge at ShieldRechargeRate per second toward 10 and
                                // can end slightly above it. Example: at 0.25 per second an empty
                                // shield needs 40 seconds.
                                Shields += ShieldRechargeRate * timeDifference;
                            }
                            // Power-ups and the contraband flag are rebuilt from the hold on every
                            // flight frame. Each crate of type 13 becomes a power-up whose Type is
                            // the crate's PurchasedInSystem and whose CargoIndex is its place in
                            // Hold, and crate types 9, 10 and 11 set the contraband flag.
                            PowerUpsAvailable = false;
                            PowerUps.Clear();
                            CarryingContraband = false;
                            foreach (Crate cr in Hold)
                            {
                                if (cr.CargoType == 13) //power up found
                                {
                                    PowerUpsAvailable = true;
                                    powerUp p = new powerUp();
                                    p.Type = cr.PurchasedInSystem;
                                    p.CargoIndex = Hold.IndexOf(cr);
                                    PowerUps.Add(p);
                                }
                                if (cr.CargoType == 11 || cr.CargoType == 10 || cr.CargoType == 9)
                                {
                                    CarryingContraband = true;
                                }

                            }
                            // keep the power up index within the available powerups
                            if (PowerUpsAvailable)
                                if (ActivePowerUp > PowerUps.Count - 1)
                                {
                                    // If the hold now has fewer power-ups, the selection moves
                                    // back to the last one remaining.
                                    ActivePowerUp = PowerUps.Count - 1;
                                }

                        }
                        //Vibrate ship for on screen action
                        if (VibrateAmount > 0 && GameOptions[4].currentSetting == 0)
                        {
                            // Vibration runs only while option 4 is at setting 0. It decays by one
                            // unit per second, so a hit's full strength fades out in one second,
                            // with the left motor at half the right's level.
                            VibrateAmount -= timeDifference;
                            if (VibrateAmount < 0.001f) VibrateAmount = 0;
                            GamePad.SetVibration(ActiveController, VibrateAmount / 2, VibrateAmount);
                        }
                        if (CashStatus > 0)
                        {
                            CashStatus -= timeDifference;
                        }
                        // Each status countdown is clamped at zero after its decrement.
                        if (CashStatus < 0) CashStatus = 0.0f;
                        if (CargoStatus > 0)
                        {
                            CargoStatus -= timeDifference;
                        }
                        if (CargoStatus < 0) CargoStatus = 0.0f;
                        if (MissionStatus > 0)
                        {
                            MissionStatus -= timeDifference;
                        }
                        if (MissionStatus < 0) MissionStatus = 0.0f;
                        #region Movement Calculations
                        if (Shields > -1.0f)
                        {
                            // Pitch and roll input. The first block runs when no gamer is signed
                            // in on the controller, the profile is not inverted, or option 5 is at
                            // 1; the second runs when the profile is inverted or option 5 is at 0.
                            // When both apply, the second runs last and its result wins. The two
                            // results differ only in the sign of the pitch component.
                            if (Gamer.SignedInGamers[ActiveController] == null || !Gamer.SignedInGamers[ActiveController].GameDefaults.InvertYAxis || GameOptions[5].currentSetting == 1)
                            {
                                //invert player y-axis if player default is inverted
                                RotationAmount = (-currentGamePadState.ThumbSticks.Left) / 2.5f + (PrevRotation / 1.1f); //last bit is smooth off rotation! check slanted torus messing!
                                // Each frame adds the stick divided by 2.5 to the previous value
                                // divided by 1.1, so a held full stick settles at 0.4 × 11 = 4.4.
                                // After the RotationRate 0.35 and a 1/60 s frame are applied
                                // below, that comes to about 0.026 radians per frame.
                                PrevRotation = RotationAmount;
                                RotationAmount.X = -RotationAmount.X;
                            }
                            if (Gamer.SignedInGamers[ActiveController] != null)
                            {
                                if (Gamer.SignedInGamers[ActiveController].GameDefaults.InvertYAxis || GameOptions[5].currentSetting == 0)
                                {
                                    RotationAmount = (-currentGamePadState.ThumbSticks.Left) / 2.5f + (PrevRotation / 1.1f); //last bit is smooth off rotation! check slanted torus messing!
                                    PrevRotation = RotationAmount;
                                    RotationAmount = -RotationAmount;

                                }
                            }
                            if (GameOptions[6].currentSetting == 2 || GameOptions[6].currentSetting == 3)
                            {
                                // Schemes 2 and 3 take yaw from the right stick's X axis with the
                                // same 1.1 smoothing; full deflection settles at 11/400, about
                                // 0.0275 radians per frame, with no frame-time scaling.
                                Yaw = (prevYaw / 1.1f) + (-currentGamePadState.ThumbSticks.Right.X / 400.0f);
                                prevYaw = Yaw;
                            }
                            if (GameOptions[6].currentSetting == 0 || GameOptions[6].currentSetting == 1)
                            {
                                // Schemes 0 and 1 change Yaw by 0.00034 per frame while a shoulder
                                // is held, within ±2.0; holding both shoulders cancels out.
                                if (currentGamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
                                {
                                    if (Yaw < 2.0f)
                                        Yaw += 0.00034f;
                                }
                                if (currentGamePadState.Buttons.RightShoulder == ButtonState.Pressed)
                                {
                                    if (Yaw > -2.0f)
                                        Yaw -= 0.00034f;
                                }
                                if (currentGamePadState.Buttons.LeftShoulder == ButtonState.Released)
                                    if (currentGamePadState.Buttons.RightShoulder == ButtonState.Released)
                                    {
                                        // With both shoulders up, Yaw shrinks by 10% per frame and
                                        // snaps to 0 once inside ±0.00005.
                                        if (Yaw > 0.0f)
                                        {
                                            Yaw *= 0.9f;
                                            if (Yaw < 0.00005f) Yaw = 0.0f;
                                        }
                                        if (Yaw < 0.0f)
                                        {
                                            Yaw *= 0.9f;
                                            if (Yaw > -0.00005f) Yaw = 0.0f;
                                        }
                                    }
                            }
                        }
                        // Only RotationAmount is scaled by RotationRate and elapsed time; Yaw
                        // enters the rotation matrix as it is.
                        RotationAmount = RotationAmount * RotationRate * (float)gameTime.ElapsedGameTime.TotalSeconds;

                        #region thrust

                        // The right trigger adds up to 2 thrust per frame and the left removes up
                        // to 1. Thrust is capped at 55, which also brings down the 99 used in
                        // hyperspace, and floored at 0. Example: the right trigger held fully from
                        // 0 reaches 55 in 28 frames.
                        float deltathrust = (currentGamePadState.Triggers.Right * 2.0f - currentGamePadState.Triggers.Left * 1.0f);

                        if ((thrustAmount + deltathrust) > thrustAmount) thrustAmount += deltathrust;
                        if (thrustAmount > 55) thrustAmount = 55;
                        if (deltathrust < 0) thrustAmount += deltathrust;
                        if (thrustAmount < 0) thrustAmount = 0;

                        // Each crate in the hold adds one unit of mass. Example: full thrust 55 ×
                        // 42000 = 2310000 over a mass of 300 gives 7700 per second squared; 50
                        // crates raise the mass to 350 and cut the acceleration to 6600.
                        Force = Direction * thrustAmount * ThrustForce;
                        Acceleration = Force / (Mass + Hold.Count);

                        #endregion
                        // Acceleration is applied only when the next step would not bring the ship
                        // closer to ClosestPlanet, or would still leave it more than two planet
                        // radii away. Thrust therefore cannot drive the ship into the planet,
                        // though existing velocity still carries it.
                        Vector3 CurrDistFromPlanet = Position - ClosestPlanet;
                        Vector3 LookAheadDistFromPlanet = (Position + Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds) - ClosestPlanet;

                        if (CurrDistFromPlanet.Length() <= LookAheadDistFromPlanet.Length() || LookAheadDistFromPlanet.Length() > ClosestPlanetRadius * 2.0f)
                        {
                            //Only accelerate when not heading in to the closest planet
                            Velocity += Acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;

                        }
                        // Drag multiplies velocity by 0.98 every frame, so its strength depends on
                        // frame rate. At 60 frames per second and 7700 acceleration, speed levels
                        // off near 49 × 7700 / 60 ≈ 6300, above the 3000 docking limit.
                        Velocity *= Drag;
                        Position += Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds * 2.0f;

                        // Schemes 1 and 3 roll by -Yaw and turn about Up by the stick's X; schemes
                        // 0 and 2 roll by the stick's X and turn about Up by Yaw.
                        if (GameOptions[6].currentSetting == 1 || GameOptions[6].currentSetting == 3)
                        {
                            RotationMatrix = Matrix.CreateFromAxisAngle(Right, RotationAmount.Y) * Matrix.CreateFromAxisAngle(Direction, -Yaw) * Matrix.CreateFromAxisAngle(Up, -RotationAmount.X);
                        }
                        if (GameOptions[6].currentSetting == 0 || GameOptions[6].currentSetting == 2)
                        {
                            RotationMatrix = Matrix.CreateFromAxisAngle(Right, RotationAmount.Y) * Matrix.CreateFromAxisAngle(Direction, RotationAmount.X) * Matrix.CreateFromAxisAngle(Up, Yaw);
                        }

                        // After the rotation, Direction and Up are normalised and Right and Up
                        // rebuilt by cross products, which keeps the basis perpendicular despite
                        // rounding.
                        Direction = Vector3.TransformNormal(Direction, RotationMatrix);
                        Up = Vector3.TransformNormal(Up, RotationMatrix);
                        // realign right and up to forward vector.
                        Direction.Normalize();
                        Up.Normalize();
                        Right = Vector3.Cross(Direction, Up);
                        Up = Vector3.Cross(Right, Direction);
                        World = Matrix.Identity;
                        // Here World is built from rotations about Right, Direction and Up by
                        // angles taken from Direction's Y, X and Z components, then translated to
                        // Position; CalculateRotation and the hyperspace branch write the basis
                        // vectors into World instead.
                        World = Matrix.CreateFromAxisAngle(Right, Direction.Y) *
                            Matrix.CreateFromAxisAngle(Direction, Direction.X) *
                            Matrix.CreateFromAxisAngle(Up, Direction.Z);
                        World.Translation = Position;
                        // Laser heat falls at the cooling rate per second on every flight frame,
                        // whether or not the laser fires, and can dip slightly below 0.
                        if (FrontLaserTemp > 0) FrontLaserTemp -= (float)((float)FrontLaserCoolingRate * gameTime.ElapsedGameTime.TotalSeconds);
                        if (RearLaserTemp > 0) RearLaserTemp -= (float)((float)RearLaserCoolingRate * gameTime.ElapsedGameTime.TotalSeconds);
                        #endregion
                    }
                }
                // Pause confirmation: B cancels the pending quit or return to menu and resumes
                // play, returning early so the missile bookkeeping is skipped this frame. A
                // confirms by setting PauseActionConfirmed and staying paused, with ReturnToMenu
                // or QuitGame still showing which action was chosen.
                if (Paused && WaitingForConfirmation)
                {
                    if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                    {
                        if (lastGamePadState.Buttons.B == ButtonState.Released)
                        {
                            Paused = false;
                            WaitingForConfirmation = false;
                            PauseActionConfirmed = false;
                            QuitGame = false;
                            ReturnToMenu = false;
                            // Both states are set to one fresh reading, so the B press looks held
                            // on the next frame and cannot trigger anything.
                            currentGamePadState = GamePad.GetState(ActiveController);
                            lastGamePadState = currentGamePadState;
                            ComputerFeedback = 0;
                            return;
                        }
                    }
                    if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                    {
                        if (lastGamePadState.Buttons.A == ButtonState.Released)
                        {
                            Paused = true;
                            WaitingForConfirmation = false;
                            PauseActionConfirmed = true;
                        }
                    }
                }
                // Pause menu: B resumes play, Y asks to return to the menu and X asks to quit; the
                // last two set WaitingForConfirmation, so the next A or B is handled above.
                if (Paused && !WaitingForConfirmation)
                {
                    if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                    {
                        if (lastGamePadState.Buttons.B == ButtonState.Released)
                        {
                            Paused = !Paused; //Unpause and resume
                            ReturnToMenu = false;
                            QuitGame = false;
                            currentGamePadState = GamePad.GetState(ActiveController);
                            lastGamePadState = currentGamePadState;
                            ComputerFeedback = 0;
                            return;
                        }
                    }
                    if (currentGamePadState.Buttons.Y == ButtonState.Pressed)
                    {
                        if (lastGamePadState.Buttons.Y == ButtonState.Released)
                        {
                            ReturnToMenu = true;
                            WaitingForConfirmation = true;
                        }
                    }
                    if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                    {
                        if (lastGamePadState.Buttons.X == ButtonState.Released)
                        {
                            QuitGame = true;
                            WaitingForConfirmation = true;
                        }
                    }
                }

                MissileStock = 4; //grant the player 4 missiles for the time being - may change in future versions.
                // Walking the slots from 3 down to 0 leaves LoadedMissile on the lowest-numbered
                // missile that is idle or locked but not launched; an empty slot gets status 3 and
                // lowers the stock. Example: slots 0 and 1 launched, 2 idle and 3 empty give a
                // stock of 3 and LoadedMissile 2.
                for (int i = 3; i >= 0; i--)
                {

                    if (Missiles[i] == null)
                    {
                        MissileStatus[i] = 3; //missile not installed;
                        MissileStock--;
                    }
                    if (Missiles[i] != null)
                    {
                        if (!Missiles[i].Locked && !Missiles[i].Launched)
                        {
                            MissileStatus[i] = 0; //missile idle;
                            LoadedMissile = i;
                        }
                        if (Missiles[i].Locked && !Missiles[i].Launched)
                        {
                            MissileStatus[i] = 1; // missile locked ;
                            LoadedMissile = i;
                        }
                        if (Missiles[i].Locked && Missiles[i].Launched)
                        {
                            MissileStatus[i] = 2; // missile underway;
                        }

                    }
                }
                #endregion
            }
            catch { }
        }
       #endregion
    }
}
