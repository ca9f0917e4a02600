using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;

namespace SpacePirates
{
    /// <summary>
    /// This is serializable so it can be written out alongside saved settings. currentSetting and
    /// defaultSetting are meant to index settings, within the range 0 to numSettings minus 1.
    /// </summary>
    [Serializable]
    public class _globalOption
    {
        /// <summary>
        /// the variable to use as an abbrieviation for the setting once it has been chosen
        /// </summary>
        public string optName;

        /// <summary>
        /// the description that is provided in the popup menu when this option is chosen
        /// </summary>
        public string description;


        /// <summary>
        /// index into the array of possibilities
        /// </summary>
        public int currentSetting;

        /// <summary>
        /// number of options in this _globalOption, used to set bounds
        /// </summary>
        public int numSettings;


        /// <summary>
        /// addresses a cycler selection with a list of options
        /// </summary>
        public string[] settings;

        
        /// <summary>
        /// required for the 'reset to default' button
        /// </summary>
        public int defaultSetting;

    }

    /// <summary>
    /// This holds the player's saved state. Because of System.Xml.Serialization, only public fields
    /// with public element types round-trip, so any new field also needs its type, such as Mission,
    /// Crate or Contact, to be serializable.
    /// </summary>
    [Serializable]
    public class FilePlayerData
    {

        public Vector3 Position;
        public Vector3 Direction;
        public Vector3 Thrust;

        public Vector3 Acceleration = new Vector3(0.0f); //// the direction of the total acceleration of the ship, thrust + steering
        public Vector3 Force = new Vector3(0.0f); //// Thrust direction * thruster power

        public Vector3 Velocity = new Vector3(0.0f); /// Speed of the ship, can exceed max speed
        public float thrustAmount = 0.0f;

        public Vector3 Up;
        public Vector3 Right;

        public float Mass;
        public float Drag;
        public float ThrustForce = 0.0f;

        public int Model = 0;   /// for the time being this identifies whether the ship is a player, cruiser or fighter

        public float Shields = 0.0f;
        public int LaserPower = 0;

        public float FrontLaserTemp = 0.0f;
        public float RearLaserTemp = 0.0f;

        public bool FiringLaser = false;

        public bool FiringMissile = false;

        public int FrontLaserCoolingRate;
        public int RearLaserCoolingRate;

        /// <summary>
        /// Four slots, one per entry in Missiles. Each holds a state code: 0 unarmed, 1 ready, 2
        /// charging, 3 fired.
        /// </summary>
        public int[] MissileStatus = new int[4];        //// 0 = unarmed, ready, charging, fired
        public int MissileStock;

        public Vector3 ClosestPlanet;

        /// <summary>
        /// this is the positional matrix
        /// </summary>
        public Matrix World;

        /// <summary>
        ///  amount of damage that is causing failures in the systems
        /// </summary>
        public int Damage = 0;
        public float ShieldStatus = 0.0f;

        /// <summary>
        /// amount of hold capacity
        /// </summary>
        public int HoldCapacity;

        /// <summary>
        /// how much money you have
        /// </summary>
        public float Cash;

        public string Name;

        public string TargetName;

        public float RotationRate;
        public float ShieldRechargeRate;

        public Vector2 RotationAmount = Vector2.Zero;
        public Matrix RotationMatrix;

        /// <summary>
        /// These lists start out empty rather than null, so a fresh record can be added to without
        /// checks.
        /// </summary>
        public List<int> VisitedSystems = new List<int>();
        public List<Mission> EnrolledMissions = new List<Mission>();
        public List<Crate> Hold = new List<Crate>();
        public List<PlayerMessage> Inbox = new List<PlayerMessage>();

        public bool Docked = false;

        public List<LogEntry> Log = new List<LogEntry>();

        public int Kills = 0;


        public float LegalStatus = 0.0f;
        public float Ranking = 0.0f;

        public float Fuel;
        public float FuelCapacity;

        public int CurrentSolarSystem = 0;
        public int TargetSolarSystem;

        public List<Contact> Contacts = new List<Contact>();
        /// <summary>
        /// Target refers to a live Ship, so saving it writes out a copy of that ship rather than a
        /// link to it.
        /// </summary>
        public Ship Target = null;
        public int PanelIcon;

        public float CashStatus;
        public float CargoStatus;
        public float MessagesStatus;
        public float MissionStatus;

        public bool PowerUpsAvailable = false;
        public int ActivePowerUp;

        public int LaserMode;   /// 1 single, 2 dual parallel, 3 dual crossfire, 4 ?

        public int MiningDroidCount;

        public bool DockAvailable = false;

        public bool Paused;

        public bool OnBoardInUse = false;

        public bool IntoHyperSpace = false;

        public bool FlightTutorialInProgress = false;
        public int FlightTutorialStage = 0;

        public int OnBoardCurrentScreen = 0;

        public bool CameraChange = false;

        public bool InRaceMode = false;
        public bool InRaceArea = false;
        public bool prevInRaceArea = false;

        public bool HasStationLicence = false;
        public bool HasHyperSpaceLicence = false;
        public bool HyperSpaceAvailable;
        public bool HasArmsTradingLicence = false;

        public int CameraNumber;
        public int Berths = 0;
        public int Passengers = 0;

        public bool LongRangeScanner = false;
        
        /// <summary>
        /// Saves the availability of upgrades to display correctly at stations
        /// </summary>
        public bool[] UpgradeAvailable;

        public bool HasTeleport = false;
        public bool HasCloak = false;
        public bool HasRailGun = false;
        public bool HasProxMines = false;

        /// <summary>
        /// This array has four slots to match MissileStatus. The slots start as null, so each
        /// missile must be created before Fire is called on it.
        /// </summary>
        public missile[] Missiles = new missile[4];


        public int ProxMineCount = 0;


        
        public int FrontLaser;
        public int RearLaser;

        public int CurrentDeployable = 0;

        public int TrackingLimpetCount = 0;

        public bool FirstDock = false;

        public int TeleportMode;
        public DateTime TeleportModeHold;



        #region things for the medal table
        /// <summary>
        /// 0 = legal kills loop through each criminal to count it, 1 = criminal kills, increment by 1 per ship, 2 = murders, killng non criminal vessles
        /// </summary>
        public int LegalKills = 0;
        public int Murders = 0;

        public int PrevRanking = 0;
        public int CurrRanking = 0;

        //// statistics for the medal award down the bottom
        public int ShotsFired = 0;
        public int Hits = 0;
        public int CompletedMissions = 0;
        public int CollectedCargo = 0;
        public int RacesEntered = 0;
        public int RacesWon = 0;

        /// these ones are for resetting the achievement tracker to 0
        public int PrevShotsFired = 0;
        public int PrevHits = 0;
        public int PrevCompletedMissions = 0;
        public int PrevCollectedCargo = 0;
        public int PrevRacesEntered = 0;
        public int PrevRacesWon = 0;
        public int PrevKills = 0;
        
        #endregion
    }
}
