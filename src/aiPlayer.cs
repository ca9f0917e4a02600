/*
 * Simulates a computer-controlled ship. Initialize seeds the ship's random generator from the seed
 * and spawn point, places the ship at random and takes handling and shield figures from the model
 * index. It also fills the hold with random crates, and it has to run before Update, which uses
 * the lists it creates. Each Update decays the shield timer, rebuilds the power-up list from
 * type-13 crates and may cycle or trigger one at random. The branch for ShipBehaviour then steers
 * toward ChasePosition through CalculateRotation and turns thrust, mass and drag into velocity and
 * position. Update ends by recounting missiles and picking the loaded one.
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
    public class aiPlayer:Ship
    {

        public Ship Target;
        /// <summary>
        /// Initialize sets this to -2; nothing in this class changes it afterwards.
        /// </summary>
        public int LastHitBy;
        public bool PowerUpsAvailable;
        public bool InRaceMode;
        public bool TrackerAttached;
        public bool IsMissionEnemy;
        public bool IsBeingEscorted;
        /// <summary>
        /// Update clears and refills this list on every call, so an entry is valid only until the
        /// next Update.
        /// </summary>
        public List<powerUp> PowerUps;
        /// <summary>
        /// Index into PowerUps. Update pulls it back to the last entry when the list shrinks, and
        /// wraps it at either end when cycling.
        /// </summary>
        public int ActivePowerUp;
        public int Escorts;
        /// <summary>
        /// Update sets this true at random while power-ups exist; this class never sets it back to
        /// false.
        /// </summary>
        public bool UsingActivePowerUp;
        public bool IsEscort;
        public int LaserMode;
        public DateTime LaserBoostStart;
        public bool DockAvailable;
        public Effect ShieldsEffect;
        public DateTime FlowDelay;
        public bool InToHyperSpace;
        public bool HyperSpaceInProgress;
        public bool LeavingHyperSpace;
        public bool RemoveFromSystem;

        /// <summary>
        /// In this method the ChasePosition parameter feeds only the seed; the ship's position is
        /// drawn independently of it.
        /// </summary>
        public void Initialize(GameTime gameTime, TargetType targetClass, int targetIndex, ShipMode Mode, int modelIndex,
            Vector3 ChasePosition, int Seed)
        {
            PowerUps = new List<powerUp>();

            // The float sum is truncated by the cast. For example, Seed 7 with X 100.5 and Z 50
            // gives 57.5, so the generator is seeded with 57. Equal inputs give identical ships.
            RndGen = new Random((int) (Seed + ChasePosition.X - ChasePosition.Z));
            LastHitBy = -2;

            TargetClass = targetClass;
            TargetIndex = targetIndex;

            Direction = Vector3.Forward;
            Up = Vector3.Up;
            Right = Vector3.Right;

            // Set position of AI
            Position = new Vector3((float) (RndGen.Next(800000) - 400000), (float) (RndGen.Next(80000) - 40000),
                                   (float) (RndGen.Next(800000) - 400000));

            Model = modelIndex;
            ShipBehaviour = Mode;
            Shields = 13f;
            LaserPower = 1;
            // Next(20000) yields 0 to 19999, so the bounty runs from 0 to 199.99 in steps of 0.01.
            Bounty = RndGen.Next(20000)/100f;
            // Each of the seven draws picks one of these 30 characters independently, so repeats
            // are possible.
            string LetterCharPool = "ABCDFGHJKLMNPQRTUWXYZ123456790";
            // Get ship name
            for (int i = 0; i < 7; i++)
            {
                Name += LetterCharPool.Substring(RndGen.Next(LetterCharPool.Length), 1);
            }

            // Model indices not listed here take the default figures. Cases 1 and 10 differ only
            // in shields, 15 versus 20. Each case also sets Shields, which MaxShields then copies
            // as the ceiling.
            switch (modelIndex)
            {
                case 0:
                    RotationRate = 0.4f;
                    Mass = 300;
                    Drag = 0.98f;
                    HoldCapacity = 50;
                    ThrustForce = 40000f;
                    Shields = 10f;
                    break;
                case 1:
                    RotationRate = 0.2f;
                    Mass = 600;
                    Drag = 0.99f;
                    HoldCapacity = 100;
                    ThrustForce = 42000f;
                    Shields = 15f;
                    break;
                case 10:
                    RotationRate = 0.2f;
                    Mass = 600;
                    Drag = 0.99f;
                    HoldCapacity = 100;
                    ThrustForce = 42000f;
                    Shields = 20f;
                    break;
                case 9:
                    RotationRate = 0.39f;
                    Mass = 298;
                    Drag = 0.98f;
                    HoldCapacity = 40;
                    ThrustForce = 40500f;
                    Shields = 15f;
                    break;
                case 12:
                    RotationRate = 0.405f;
                    Mass = 296;
                    Drag = 0.98f;
                    HoldCapacity = 40;
                    ThrustForce = 40250f;
                    Shields = 18f;
                    break;
                case 13:
                    RotationRate = 0.402f;
                    Mass = 297;
                    Drag = 0.98f;
                    HoldCapacity = 40;
                    ThrustForce = 40300f;
                    Shields = 20f;
                    break;
                case 14:
                    RotationRate = 0.39f;
                    Mass = 295f;
                    Drag = 0.98f;
                    HoldCapacity = 40;
                    ThrustForce = 40350f;
                    Shields = 22f;
                    break;
                case 15:
                    RotationRate = 0.3f;
                    Mass = 600;
                    Drag = 0.993f;
                    HoldCapacity = 100;
                    ThrustForce = 42000f;
                    Shields = 17f;
                    break;
                case 16:
                    RotationRate = 0.39f;
                    Mass = 295;
                    Drag = 0.98f;
                    HoldCapacity = 40;
                    ThrustForce = 40350f;
                    Shields = 25f;
                    break;
                default:
                    RotationRate = 0.3f;
                    Mass = 300;
                    Drag = 0.985f;
                    HoldCapacity = 50;
                    ThrustForce = 40000f;
                    Shields = 10f;
                    break;
            }
            // Ensure the hold is empty
            MaxShields = Shields;
            Hold = new List<Crate>();
            // Create a random amount of goods for the new ship
            int itemCount = 1 + RndGen.Next(HoldCapacity/6);
            // HoldCapacity/6 uses integer division. A capacity of 50 gives 8, so Next(8) plus one
            // yields 1 to 8 crates; 40 gives 1 to 6 and 100 gives 1 to 16.
            for (int i = 0; i < itemCount; i++)
            {
                Crate cargo = new Crate();
                // Next(13) yields 0 to 12, so starting cargo never has type 13, the type Update
                // turns into power-ups.
                cargo.CargoType = RndGen.Next(13);
                cargo.PurchasedInSystem = RndGen.Next(1000);
                cargo.PurchasedValue = 45f;
                cargo.Model = 2;
                cargo.Capture();
                Hold.Add(cargo);
            }
            // Ready Missiles
            for (int missiles = 0; missiles < 4; missiles++)
                Missiles[missiles] = new missile();
        }

        /// <summary>
        /// Nudges Direction toward ChasePosition and rebuilds an orthonormal frame. A larger
        /// TurnLimit gives a smaller divisor and so a sharper turn.
        /// </summary>
        public void CalculateRotation(GameTime gameTime, float TurnLimit)
        {
            float delta = (float) (gameTime.ElapsedGameTime.TotalSeconds);

            Vector3 toTarget = ChasePosition - Position;
            // The offset is added unnormalised, so a far target pulls harder. With TurnLimit 1 the
            // divisor is 1,600,000: a target 16,000 units off to the side adds 0.01 sideways to a
            // unit Direction, about 0.57 degrees of turn this step.
            Direction = Direction + toTarget/(1600000f/TurnLimit);

            Vector2 angle = Vector2.Zero;
            angle = angle*RotationRate*delta;

            Matrix MRight = Matrix.CreateFromAxisAngle(Right, angle.Y);
            Matrix MRoll = Matrix.CreateRotationZ(angle.X);

            Direction = Vector3.TransformNormal(Direction, MRight*MRoll);
            Up = Vector3.TransformNormal(Up, MRight*MRoll);

            // Direction cross Up gives Right, then Right cross Direction gives a new Up. This
            // makes all three axes perpendicular again after Direction was bent. Direction is
            // normalised last because the added offset lengthened it.
            Up.Normalize();
            Right = Vector3.Cross(Direction, Up);
            Right.Normalize();
            Up = Vector3.Cross(Right, Direction);
            Direction.Normalize();
            Up.Normalize();

            // World takes Position as it stands now. Update calls this before moving the ship, so
            // the matrix trails the new position by one step.
            World = Matrix.Identity;
            World.Translation = Position;
            World.Forward = Direction;
            World.Up = Up;
            World.Right = Right;
        }

        /// <summary>
        /// Runs once per frame. Every movement branch reads ChasePosition, which this class never
        /// sets. A ShipBehaviour value with no branch here leaves position, velocity and World
        /// untouched for the frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float delta = (float) gameTime.ElapsedGameTime.TotalSeconds;

            // Update shields
            if (ShieldStatus > 0.0f)
            {
                // The timer drains at half a unit per second, so a value of 1.0 reaches zero after
                // two seconds of game time.
                ShieldStatus = ShieldStatus - (delta/2.0f);
            }

            // A Damage of -1 is left alone; any other value is cleared once the timer has run out.
            if (ShieldStatus <= 0.0f && Damage != -1)
            {
                Damage = 0;
                ShieldStatus = 0.0f;
            }

            // Update PowerUps
            PowerUpsAvailable = false;
            // The list is rebuilt rather than updated, so crates removed from the hold since the
            // last frame drop out at once.
            PowerUps.Clear();
            if (Hold.Count > 0)
            {
                foreach (Crate cargo in Hold)
                {
                    if (cargo.CargoType == 13)
                    {
                        PowerUpsAvailable = true;
                        powerUp newPowerUp = new powerUp();
                        newPowerUp.Type = cargo.PurchasedInSystem;
                        // IndexOf finds the first matching reference, so each crate object maps
                        // back to its own slot in Hold.
                        newPowerUp.CargoIndex = Hold.IndexOf(cargo);
                        PowerUps.Add(newPowerUp);
                    }
                }

                // This only runs when the hold has crates. An empty hold leaves ActivePowerUp at
                // its old value while PowerUps is empty.
                if (PowerUpsAvailable && ActivePowerUp > PowerUps.Count - 1)
                {
                    ActivePowerUp = PowerUps.Count - 1;
                }
            }

            // Next(2000) below 4 matches 0 to 3, a 0.2 percent chance per Update to step back,
            // wrapping from 0 to the last entry.
            if ((RndGen.Next(2000) < 4) && (PowerUpsAvailable))
            {
                ActivePowerUp--;
                if (ActivePowerUp < 0)
                    ActivePowerUp = PowerUps.Count - 1;
            }
            // Values 1996 to 1999 pass, also 0.2 percent per Update, stepping forward and wrapping
            // past the end to 0.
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

            // Thrust eases down inside 7000 units and up beyond 8000, and holds steady between
            // them, which avoids flicker at a single threshold.
            if (ShipBehaviour == ShipMode.ToPlanet) // Engaged in a mission - stay on course to destination
            {
                // In every branch below, thrust times ThrustForce over Mass is the acceleration.
                // For model 0 at thrust 45 that is 45 × 40000 / 300 = 6000 per second squared, or
                // 100 per update at 1/60 s. Drag 0.98 then settles speed near 4900, where 0.98 ×
                // (v + 100) = v.
                CalculateRotation(gameTime, 1.0f);

                Vector3 distance2 = ChasePosition - Position;
                float DistanceToTarget = distance2.Length();
                // Thrust floors at 8 and caps at 45, changing by 0.02 per Update, so a full climb
                // from 8 to 45 takes 1850 updates.
                if ((DistanceToTarget < 7000f) && (thrustAmount > 8f))
                    thrustAmount -= 0.02f;

                if ((DistanceToTarget >= 8000f) && (thrustAmount < 45.0f))
                    thrustAmount += 0.02f;

                // Thrust
                Force = Direction*thrustAmount*ThrustForce;

                // Newton's second law to work out acceleration (from the force)
                Acceleration = Force/Mass;

                // Apply acceleration
                Velocity += Acceleration*delta;

                // Make velocity less (friction)
                Velocity *= Drag;

                // Update position
                Position += Velocity*delta*2.0f;

                // DistanceToTarget was measured before this frame's move. ReachedDestination is
                // only ever set true here, never cleared.
                if (DistanceToTarget <= DistanceThreshold)
                {
                    ReachedDestination = true;
                }
            }

            // Turns three times as sharply as ToPlanet, and brakes only toward a floor of 25.
            if (ShipBehaviour == ShipMode.ToStation)
            {
                // Gyro controlled by inertia + difference between ship and destination point

                CalculateRotation(gameTime, 3.0f);

                Vector3 distance2 = ChasePosition - Position;
                float DistanceToTarget = distance2.Length();

                // The ship slows below 4000 and speeds up from 7000 at 0.05 per Update, so going
                // from 25 to 45 takes 400 updates; between the two it holds thrust.
                if ((DistanceToTarget < 4000f) && (thrustAmount > 25f))
                    thrustAmount -= 0.02f;

                if ((DistanceToTarget >= 7000f) && (thrustAmount < 45.0f))
                    thrustAmount += 0.05f;

                // Thrust
                Force = Direction*thrustAmount*ThrustForce;

                // Newton's second law to work out acceleration (from the force)
                Acceleration = Force/Mass;

                // Apply acceleration
                Velocity += Acceleration*delta;

                // Make velocity less (friction)
                Velocity *= Drag;

                // Update position
                Position += Velocity*delta*2.0f;
            }

            // Uses the same 7000/8000 band as ToPlanet, but with a floor of 20 and a cap of 55.
            if (ShipBehaviour == ShipMode.AttackOtherAI)
            {
                // Gyro controlled by inertia + difference between ship and target
                CalculateRotation(gameTime, 3.0f);

                Vector3 distance2 = ChasePosition - Position;
                float DistanceToTarget = distance2.Length();
                if ((DistanceToTarget < 7000f) && (thrustAmount > 20f))
                    thrustAmount -= 0.02f;

                if ((DistanceToTarget >= 8000f) && (thrustAmount < 55.0f))
                    thrustAmount += 0.02f;

                // Thrust
                Force = Direction*thrustAmount*ThrustForce;

                // Newton's second law to work out acceleration (from the force)
                Acceleration = Force/Mass;

                // Apply acceleration
                Velocity += Acceleration*delta;

                // Make velocity less (friction)
                Velocity *= Drag;

                // Update position
                Position += Velocity*delta*2.0f;
            }

            // TurnLimit 0.75 makes this the slowest-turning pursuit.
            if (ShipBehaviour == ShipMode.AttackPlayer)
            {
                // Gyro controlled by inertia + difference between ship and target 
                CalculateRotation(gameTime, 0.75f);

                Vector3 distance2 = ChasePosition - Position;

                float DistanceToTarget = distance2.Length();
                // One threshold at 12000 splits slowing from speeding up, so thrust can change
                // direction on successive updates near that distance. It stays between 35 and 55.
                if ((DistanceToTarget < 12000f) && (thrustAmount > 35f))
                    thrustAmount -= 0.02f;

                if ((DistanceToTarget >= 12000f) && (thrustAmount < 55.0f))
                    thrustAmount += 0.02f;

                // Thrust
                Force = Direction*thrustAmount*ThrustForce;

                // Newton's second law to work out acceleration (from the force)
                Acceleration = Force/Mass;

                // Apply acceleration
                Velocity += Acceleration*delta;

                // Make velocity less (friction)
                Velocity *= Drag;

                // Update position
                Position += Velocity*delta*2.0f;

                // A 2-in-500 chance, 0.4 percent per Update, to set FiringLaser; this class does
                // not clear it.
                if (RndGen.Next(500) < 2)
                    FiringLaser = true;
            }

            // Both modes share the sharpest turn and a tight 1000-unit threshold. Thrust floors at
            // 8 and caps at 55.
            if ((ShipBehaviour == ShipMode.GrabCrate) || (ShipBehaviour == ShipMode.EscortShip))
            {
                CalculateRotation(gameTime, 5.0f);

                Vector3 distance2 = ChasePosition - Position;
                float DistanceToTarget = distance2.Length();
                if ((DistanceToTarget < 1000f) && (thrustAmount > 8f))
                    thrustAmount -= 0.02f;

                if ((DistanceToTarget >= 1000f) && (thrustAmount < 55.0f))
                    thrustAmount += 0.02f;

                // Thrust
                Force = Direction*thrustAmount*ThrustForce;

                // Newton's second law to work out acceleration (from the force)
                Acceleration = Force/Mass;

                // Apply acceleration
                Velocity += Acceleration*delta;

                // Make velocity less (friction)
                Velocity *= Drag;

                // Update position
                Position += Velocity*delta*2.0f;
            }

            // The divisor becomes 160,000,000, so the heading barely changes, while thrust is
            // pinned at 45.
            if (ShipBehaviour == ShipMode.ToHyperspace)
            {
                CalculateRotation(gameTime, 0.01f);

                thrustAmount = 45f;

                // Thrust
                Force = Direction*thrustAmount*ThrustForce;

                // Newton's second law to work out acceleration (from the force)
                Acceleration = Force/Mass;

                // Apply acceleration
                Velocity += Acceleration*delta;

                // Make velocity less (friction)
                Velocity *= Drag;

                // Update position
                Position += Velocity*delta*2.0f;
            }

            // Near-zero turn and thrust, so the velocity left over from earlier frames mostly
            // decays through drag. At 0.98 per update, 60 updates leave about 0.30 of it.
            if (ShipBehaviour == ShipMode.NONE)
            {
                // Gyro controlled by inertia + difference between ship and target

                CalculateRotation(gameTime, 0.001f);

                thrustAmount = 0.0001f;

                // Thrust
                Force = Direction*thrustAmount*ThrustForce;

                // Newton's second law to work out acceleration (from the force)
                Acceleration = Force/Mass;

                // Apply acceleration
                Velocity += Acceleration*delta;

                // Make velocity less (friction)
                Velocity *= Drag;

                // Update position
                Position += Velocity*delta*2.0f;
            }

            // Ready the Missiles
            MissileStock = 4;
            // Scanning from slot 3 down to 0 means LoadedMissile ends on the lowest slot holding
            // an unlaunched missile. If there is none, it keeps its earlier value. MissileStock
            // ends as 4 minus the empty slots.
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
                        // Status 0 marks an unlocked, unlaunched missile; 1 a locked one; 2 locked
                        // and launched; 3 an empty slot.
                        LoadedMissile = i;
                    }
                    if (Missiles[i].Locked && !Missiles[i].Launched)
                    {
                        MissileStatus[i] = 1;
                        LoadedMissile = i;
                    }
                    // A missile that is launched but not locked matches no case and keeps whatever
                    // status it had before.
                    if (Missiles[i].Locked && Missiles[i].Launched)
                    {
                        MissileStatus[i] = 2;
                    }
                }
            }
        }
    }
}
