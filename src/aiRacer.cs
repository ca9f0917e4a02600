/*
 * Runs a race opponent. Initialize seeds its generator from the seed and start point, scatters it
 * near that point and gives every racer the same handling. Each Update decays shields, rebuilds
 * and randomly cycles power-ups from type-13 crates and steers toward ChasePosition. It then
 * applies thrust only while InRaceMode is set and recounts missiles the same way the other AI
 * ships do.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using SpacePirates;

namespace SpacePirates
{
	public class aiRacer:Ship
	{		
		public int LastHitBy;
        public bool PowerUpsAvailable;
        public bool InRaceMode;
        public bool RaceFinished;
        public List<powerUp> PowerUps;
        public int ActivePowerUp;
        public int NextCheckPoint;
        public bool UsingActivePowerUp;
        public int LaserMode;
        public DateTime LaserBoostStart;
        public bool DockAvailable;
        public Effect ShieldsEffect;
	    /// <summary>
	    /// Set once in Initialize. It scales each thrust step, so some racers accelerate and brake
	    /// faster than others.
	    /// </summary>
	    public float MaxThrust;
	    public float MinThrust;
		
		/// <summary>
		/// Must run before Update, which uses the PowerUps and Hold lists created here.
		/// </summary>
		public void Initialize(GameTime gameTime, int modelIndex,
							   Vector3 ChasePosition, int Seed, int RacerNumber)
		{
            PowerUps = new List<powerUp>();
			
		    RndGen = new Random((int)(Seed + ChasePosition.X - ChasePosition.Z));
		    LastHitBy = -2;
		
		    // NextDouble yields 0 up to 1, so MaxThrust lies in [0.5, 1.5).
		    MaxThrust = (float)RndGen.NextDouble() + 0.5f;
			Direction = Vector3.Forward;
			Up = Vector3.Up;
			Right = Vector3.Right;
			// Set position of AI
			Position = ChasePosition + new Vector3((float)(RndGen.Next(1000) - 500), 
			                                  (float)(RndGen.Next(500) - 250), 
							                  (float)(RndGen.Next(1000) - 500));
			// Unlike the other AI ships, the racer's handling below does not depend on the model
			// index.
			Model = modelIndex;
				
			int newType = RndGen.Next(6);
			
			if (newType == 1)
				newType = 9;
			if (newType == 2)
				newType = 12;
			if (newType == 3)
				newType = 13;
			if (newType == 4)
				newType = 14;
			if (newType == 5)
				newType = 16;
				
			Shields = 12f;
			LaserPower = 1;
			Bounty = 250;
			Name = "Racer #" + RacerNumber.ToString();
            RotationRate = 0.3f;
            Mass = 300;
            Drag = 0.98f;
            HoldCapacity = 50;
            ThrustForce = 50000.0f;
			
			// The hold starts empty, so power-ups only appear once crates are added to it
			// elsewhere.
			Hold = new List<Crate>();

			// Ready Missiles
			for (int missiles = 0; missiles < 4; missiles++)
				Missiles[missiles] = new missile();
		}
		
        public void CalculateRotation(GameTime gameTime, float TurnLimit)
        {
        	float delta = (float)(gameTime.ElapsedGameTime.TotalSeconds);

			Vector3 toTarget = ChasePosition - Position;           
			
			// The divisor is smaller than the other ships' 1,600,000. With TurnLimit 5 it is
			// 220,000, so a target 22,000 units to the side adds 0.1 to the unit Direction.
			Direction = Direction +  toTarget / (1100000 / TurnLimit);

            Vector2 angle = Vector2.Zero;
            angle = angle * RotationRate * delta;

            Matrix MRight = Matrix.CreateFromAxisAngle(Right, angle.Y);
            Matrix MRoll = Matrix.CreateRotationZ(angle.X);

            Direction = Vector3.TransformNormal(Direction, MRight*MRoll);
            Up = Vector3.TransformNormal(Up, MRight*MRoll);

            Up.Normalize();
            Right = Vector3.Cross(Direction, Up);
            Right.Normalize();
            Up = Vector3.Cross(Right, Direction);
            Direction.Normalize();
            Up.Normalize();

            World = Matrix.Identity;
            World.Translation = Position;
            World.Forward = Direction;
            World.Up = Up;
            World.Right = Right;
        }
		
        public void Update(GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Update shields
            if (ShieldStatus > 0.0f)
            {
                // Same half-unit-per-second drain as aiPlayer.
                ShieldStatus = ShieldStatus - (delta / 2);
            }

            if (ShieldStatus <= 0.0f && Damage != -1)
            {
                Damage = 0;
                ShieldStatus = 0.0f;
            }

            // Update PowerUps
            PowerUpsAvailable = false;
            PowerUps.Clear();
            foreach (Crate cargo in Hold)
            {
                if (cargo.CargoType == 13)
                {
                    PowerUpsAvailable = true;
                    powerUp newPowerUp = new powerUp();
                    newPowerUp.Type = cargo.PurchasedInSystem;
                    newPowerUp.CargoIndex = Hold.IndexOf(cargo);
                    PowerUps.Add(newPowerUp);
                }
            }

            if (PowerUpsAvailable && ActivePowerUp > PowerUps.Count - 1)
            {
                ActivePowerUp = PowerUps.Count - 1;
            }

            if ((RndGen.Next(2000) < 4) && (PowerUpsAvailable))
            {
                ActivePowerUp--;
                if (ActivePowerUp < 0)
                    ActivePowerUp = PowerUps.Count - 1;
            }
            if ((RndGen.Next(2000) > 1995) && (PowerUpsAvailable))
            {
                ActivePowerUp++;
                if (ActivePowerUp > PowerUps.Count - 1)
                    ActivePowerUp = 0;
            }

            // Use Active Power Up
            if ((RndGen.Next(100) == 5) && (PowerUpsAvailable))
            {
                UsingActivePowerUp = true;
            }

            // Steering runs every frame, even outside race mode, so a stopped racer still turns
            // toward ChasePosition.
            CalculateRotation(gameTime, 5.0f);

			Vector3 distance2 = ChasePosition - Position;
			float DistanceToTarget = distance2.Length();
			if (InRaceMode)
			{
				// With MaxThrust 1.2 each step is 0.12, so climbing from the floor of 3 to the cap
				// of 45 takes 350 updates. Slowing starts inside 6000 units and speeding up from
				// 6000, with no gap between.
				if ((DistanceToTarget < 6000) && (thrustAmount > 3))
					thrustAmount -= MaxThrust * 0.1f;
				
				if ((DistanceToTarget >= 6000) && (thrustAmount < 45.0f))
					thrustAmount += MaxThrust * 0.1f;
			}
			// Zero thrust lets drag bleed off the remaining velocity. At 0.98 per update, 60
			// updates leave about 0.30 of it.
			if (!InRaceMode)
				thrustAmount = 0f;
            // Thrust
            Force = Direction * thrustAmount * ThrustForce;

            // Newton's second law to work out acceleration (from the force)
            Acceleration = Force / Mass;

            // Apply acceleration
            Velocity += Acceleration * delta;

            // Make velocity less (friction)
            Velocity *= Drag;

            // Update position
            Position += Velocity * delta * 2.0f;
				
			// This 0.4 percent chance per Update does not depend on InRaceMode.
			if (RndGen.Next(500) < 2)
				FiringLaser = true;
				
            MissileStock = 4;
            // Scanning down from slot 3 leaves LoadedMissile on the lowest unlaunched slot.
            // Statuses mean 0 unlocked, 1 locked, 2 locked and launched, 3 empty.
            for (int i = 3; i >= 0; i--)
            {
                if (Missiles[i] == null)
                {
                    MissileStatus[i] = 3;
                    MissileStock--;
                }
                if (Missiles[i] != null)
                {
                    if (!Missiles[i].Locked && !Missiles[i].Launched)
                    {
                        MissileStatus[i] = 0;
                        LoadedMissile = i;
                    }
                    if (Missiles[i].Locked && !Missiles[i].Launched)
                    {
                        MissileStatus[i] = 1;
                        LoadedMissile = i;
                    }
                    if (Missiles[i].Locked && Missiles[i].Launched)
                    {
                        MissileStatus[i] = 2;
                    }
                }
            }
        }
    }
}
