/*
 * Drives a police ship that spawns closer to the origin than other AI ships. It hits harder,
 * carries a negative bounty and has three behaviours: heading to a station, attacking another AI
 * and attacking the player. Initialize must run first to create its lists. Each Update then drains
 * shields, rebuilds power-ups from type-13 crates, steers and thrusts toward ChasePosition
 * according to ShipBehaviour and recounts missiles.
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
    public class policeShip:Ship
	{
		
		public Ship Target;
		public int LastHitBy;
        public bool PowerUpsAvailable;
        public List<powerUp> PowerUps;
        public int ActivePowerUp;
        public bool UsingActivePowerUp;
        public int LaserMode;
        public DateTime LaserBoostStart;
        public bool DockAvailable;
		
		/// <summary>
		/// The ChasePosition parameter is used only in the seed; the ship's position is drawn at
		/// random.
		/// </summary>
		public void Initialize(GameTime gameTime, TargetType targetClass, int targetIndex, ShipMode Mode, int modelIndex, 
							   Vector3 ChasePosition, int Seed)
		{
            PowerUps = new List<powerUp>();
			
		    // Truncating the float sum gives the seed, so identical inputs always reproduce the
		    // same ship.
		    RndGen = new Random((int)(Seed + ChasePosition.X - ChasePosition.Z));
		    LastHitBy = -2;
			
		    TargetClass = targetClass;
		    TargetIndex = targetIndex;
			
		    // At thrust 45 this gives 45 × 45000 / 285, about 7105 per second squared.
		    ThrustForce = 45000.0f;
		    Direction = Vector3.Forward;
		    Drag = 0.98f;
		    Up = Vector3.Up;
			Right = Vector3.Right;
			// Set position of AI
			Position = new Vector3((float)(RndGen.Next(200000) - 100000), (float)(RndGen.Next(80000) - 40000), 
							       (float)(RndGen.Next(200000) - 100000));
			// X and Z fall within ±100,000 and Y within ±40,000, a tighter region than aiPlayer's
			// ±400,000.
			Model = modelIndex;
			ShipBehaviour = Mode;
			Shields = 17f;
			LaserPower = 1;
			Mass = 285;
			// A negative value, unlike the positive bounties of the other AI ships.
			Bounty = -100f;
			LaserPower = 3;			
			Name = "POLICE";	
			// Ensure the hold is empty
			Hold = new List<Crate>();
			// Ready Missiles
			for (int missiles = 0; missiles < 4; missiles++)
				Missiles[missiles] = new missile();
		}
		
        public void CalculateRotation(GameTime gameTime, float TurnLimit)
        {
        	float delta = (float)(gameTime.ElapsedGameTime.TotalSeconds);
			
        	Vector3 toTarget = ChasePosition - Position;
			// With TurnLimit 4 the divisor is 400,000, so a target 40,000 units to the side adds
			// 0.1 to the unit Direction.
			Direction = Direction +  toTarget / (1600000 / TurnLimit);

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
		
        /// <summary>
        /// Behaviours other than the three handled here leave the ship unmoved for the frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Update shields
            if (ShieldStatus > 0.0f)
            {
                // The shield timer drains one unit per second, twice as fast as on the other AI
                // ships.
                ShieldStatus = ShieldStatus - (delta);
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
            // A gentle turn rate of 0.8 is used while heading for the station.
            if (ShipBehaviour == ShipMode.ToStation)
        	{
        		// Gyro controlled by inertia + difference between ship and destination point
				
        		CalculateRotation(gameTime, 0.8f);
				
				Vector3 distance2 = ChasePosition - Position;
				float DistanceToTarget = distance2.Length();
				// Both tests are strict, so at exactly 9000 units thrust stays as it is. Otherwise
				// it moves 0.02 per Update between a floor of 8 and a cap of 45.
				if (DistanceToTarget < 9000f && thrustAmount > 8f)
					thrustAmount -= 0.02f;
				
				if (DistanceToTarget > 9000f && thrustAmount < 45.0f)
					thrustAmount += 0.02f;
				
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
        	}
        	// The police turn more sharply against other AI ships than when chasing the player.
        	if (ShipBehaviour == ShipMode.AttackOtherAI)
        	{
            	// Gyro controlled by inertia + difference between ship and target
            	CalculateRotation(gameTime, 4.0f);

				Vector3 distance2 = ChasePosition - Position;
				float DistanceToTarget = distance2.Length();
				// Thrust slows below 10000 units, to a floor of 12, and rises from 12000, to a cap
				// of 40; between the two it holds.
				if (DistanceToTarget < 10000f && thrustAmount > 12f)
					thrustAmount -= 0.02f;
				
				if (DistanceToTarget >= 12000f && thrustAmount < 40.0f)
					thrustAmount += 0.02f;
				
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
				
				// Three in 500, a 0.6 percent chance per Update, to set FiringLaser.
				if (RndGen.Next(500) < 3)
					FiringLaser = true;
        	}
			
			
			// Thrust steps are 0.04 here, double the other branches, so climbing from 10 to 45
			// takes 875 updates.
			if (ShipBehaviour == ShipMode.AttackPlayer)
        	{
            	// Gyro controlled by inertia + difference between ship and target 
            	CalculateRotation(gameTime, 3.0f);
				
				Vector3 distance2 = ChasePosition - Position;
				float DistanceToTarget = distance2.Length();
				// Slowing starts inside 8000 and speeding up from 10000, leaving a 2000-unit band
				// where thrust holds.
				if (DistanceToTarget < 8000f && thrustAmount > 10f)
					thrustAmount -= 0.04f;
				
				if (DistanceToTarget >= 10000f && thrustAmount < 45.0f)
					thrustAmount += 0.04f;
				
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
				
				// Same 0.6 percent firing chance as against other AI ships.
				if (RndGen.Next(500) < 3)
					FiringLaser = true;
        	}
        	// Ready the Missiles
        	MissileStock = 4;
        	// Scanning from slot 3 down leaves LoadedMissile on the lowest unlaunched slot and
        	// counts empty slots off MissileStock.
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
