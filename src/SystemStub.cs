using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// The systemStub is a mini version of the solarSystem class
    /// It stores the positional data of the system and enough to generate
    /// a seeded solar system on arrival, along with the missions, the sector
    /// and whether the player has visited the system.
    /// </summary>
    [Serializable()]
    public class SystemStub
    {
        #region member variables
        /// <summary>
        /// Name of the system
        /// </summary>
        public String Name;

        /// <summary>
        /// Where this system is on the g-map
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Base seed of the solar system
        /// </summary>
        public int Seed1;

        /// <summary>
        /// Another RNG seed
        /// </summary>
        public int Seed2;

        /// <summary>
        /// yet another RNG seed
        /// </summary>
        public float Seed3;
        /// <summary>
        /// Seed3 and Seed4 are not set by SeedSolarSystem and keep whatever value is assigned
        /// elsewhere.
        /// </summary>
        public float Seed4;
        public float PlanetSeed;
        public float AsteroidDensity;


        /// <summary>
        /// Key derived from the galactic position of the system
        /// </summary>
        public int Key1;

        /// <summary>
        /// 1-20, how techy the system is
        /// </summary>
        public int TechLevel;

        /// <summary>
        /// How many planets will be generated
        /// </summary>
        public int NumberOfPlanets;

        /// <summary>
        /// The tech level of the local ships
        /// </summary>
        public float ShippingLevel;
        public float LawStrength;
        public float GovType;
        public float NameSeed1;
        public float NameSeed2;

        // mission related
        /// <summary>
        /// Has the player visited here
        /// </summary>
        public Boolean Visited;


        /// <summary>
        /// How far from the current system this lot is
        /// </summary>
        public float DistFromCurrentSystem;

        /// <summary>
        /// The position of the system on the XZ plane of the galactic map
        /// </summary>
        public Vector2 RealPos;
        /// <summary>
        /// Scratch vector reused by CalcDist to avoid a new Vector2 per call.
        /// </summary>
        private Vector2 Temp;

        /// <summary>
        /// Any discovered missions with this system might be in
        /// </summary>
        public List<Mission> Missions;

        /// <summary>
        /// What sector this is in.
        /// </summary>
        public int SectorIndex;

        #endregion

        public void SeedSolarSystem(Vector3 GalacticPosition, int BaseSeed, int SecondSeed, float planetSeed, float asteroiddensity)
        {

            // all setups and seed values
            PlanetSeed = planetSeed;
            AsteroidDensity = asteroiddensity;

            Seed1 = BaseSeed;
            Seed2 = SecondSeed;
            // This is the same key formula as in solarSystem, so a stub and its full system agree
            // on Key1 for the same position.
            Key1 = 1 + (int)(GalacticPosition.LengthSquared()) % 49;

            // TechLevel is an int here but a float in solarSystem. The values only match while the
            // product stays non-negative.
            TechLevel = 1 + ((BaseSeed * (SecondSeed) + (int)asteroiddensity) % 19);
            ShippingLevel = 1 + (float)(((BaseSeed * SecondSeed) * PlanetSeed) % 19);
            LawStrength = 1 + (float)(Math.Log(Key1)) % 19;
            // GovType uses a different formula from solarSystem.SeedSolarSystem, so the stub's
            // value need not match the full system's.
            GovType = 1 + (float)(Math.Abs((Key1 * BaseSeed)*42.56-SecondSeed)) % 19;

            NameSeed1 = 1 + (float)(Math.Sqrt(Key1 * BaseSeed * SecondSeed)) % 19;
            NameSeed2 = 1 + (float)(Math.Sqrt((BaseSeed * Key1) + SecondSeed)) % 19;

            // This is the same planet count rule as in solarSystem, 4..9 for non-negative inputs,
            // so the stub can report the count before the system is built.
            int npla = 4 + (int)((ShippingLevel * (asteroiddensity * Key1) * NameSeed1) % Key1);
            if (npla > 9) npla = 9;       // no more than 9 planets
            NumberOfPlanets = npla;

        }

        /// <summary>
        /// The distance ignores Y, so only the XZ-plane separation counts on the map.
        /// </summary>
        public void CalcDist(Vector3 CurrentPos)
        {
            RealPos.X = Position.X;
            RealPos.Y = Position.Z;
            Temp.X = CurrentPos.X;
            Temp.Y = CurrentPos.Z;
            // The sign does not matter because only the length of the difference is used.
            Temp = Temp - RealPos;
            DistFromCurrentSystem = Temp.Length();
        }

    }
}
