/*
 * Holds the state of one ship as public fields covering flight physics, weapons, target locks,
 * autopilot, cargo, combat and legal record, travel log and fuel. Other code reads and writes
 * these fields directly. The only behaviour is TakeLaserHit, which drains shields and flags
 * damage. Hold, ShipLog and RndGen start null here and must be assigned before use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace SpacePirates
{
	public class Ship
	{
	public Vector3 Position = new Vector3();
	public Vector3 Direction = new Vector3();
	public Vector3 Thrust = new Vector3();
	public Vector3 Acceleration = new Vector3();
	public Vector3 Force = new Vector3();
	public Vector3 Velocity = new Vector3();
	public Vector3 Up = new Vector3();
	public Vector3 Right = new Vector3();
	public float thrustAmount;
	public float Mass;
	public float Drag;
	public float ThrustForce;

	public int Model;


	public float Shields;
	public float MaxShields;
	public int LaserPower;
	public float FrontLaserTemp;
	public float RearLaserTemp;
	public bool FiringLaser;
	public bool FiringMissile;
	public int FrontLaserCoolingRate;
	public int RearLaserCoolingRate;

	public int MissileStock;

	/// <summary>
	/// Four missile slots, paired by index with MissileStatus.
	/// </summary>
	public missile[] Missiles = new missile[4];
	public int[] MissileStatus = new int[4];

	// automatic pilot
	public Vector3 ClosestPlanet = new Vector3();
	public float ClosestPlanetRadius;
	public float ClosestPlanetMass;
	public Matrix World;
	public int Damage;



	public float ShieldStatus = 0f;
	public int HoldCapacity;
	public float Cash;
	public string Name;

	public string TargetName;

	public float RotationRate;
	public PlayerIndex ActiveController;

	// lock constants
	public bool LockAvailable;
	public int LockTargetIndex;
	public TargetType LockTargetClass;
	public int LockType;
	public bool LockAcquired;

	// time threshold for button press simultaneity
	public DateTime ButtonTimer = new DateTime();
	public Buttons TimedButton = new Buttons();

	//current loaded missile
	public int LoadedMissile;

	public Vector2 PrevRotation;


	public float ShieldRechargeRate;

	public Vector2 RotationAmount = new Vector2();
	public Matrix RotationMatrix = new Matrix();

	public TargetType TargetClass;
	public int TargetIndex;

	public Vector3 ChasePosition = new Vector3();
	public ShipMode ShipBehaviour;
	public float DistanceThreshold;
	public bool ReachedDestination;

	public Random RndGen;

	public List<Crate> Hold;

	//combat information
	public float Bounty;
	public bool Docked;
	public int Kills;
	public float LegalStatus;
	public float Ranking;

	// log of ship's visits to space stations, they, etc.
	public List<LogEntry> ShipLog;

	//parameters regarding the player's trade mission

	// fuel stock remaining in light year units.
	public float Fuel;
	// maximum fuel capacity in light years.
	public float FuelCapacity;

	public int CurrentSolarSystem = 0;
	public int TargetSolarSystem = 0;

	/// <summary>
	/// Docked ships ignore hits. Otherwise Damage is 1 for a hit that leaves Shields at or above
	/// zero, and -1 once they go negative. For example, Shields 10 hit with strength 12 drops to -2
	/// and sets Damage to -1. Every undocked hit sets ShieldStatus to 1.
	/// </summary>
	public void TakeLaserHit(float LaserStrength)
	{
		if (!Docked)
		{
			Shields -= LaserStrength;
			Damage = 1;
			ShieldStatus = 1f;
			if (Shields < 0)
			{
				Damage = -1;

			}
		}

	}
	}
}
