using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SpacePirates
{
    /// <summary>
    /// The solarSystem class holds all of the data for a
    /// solar system including the planets within, their
    /// predefined (and immutable) positions, who the local
    /// entities are, the economy and the technology levels.
    /// 
    /// The system characteristics are derived from the galactic
    /// position and the seed values, so that once a system is visited,
    /// it will always behave in a consistent manner every game.
    /// </summary>
    public class solarSystem
    {
        #region member variables
        /// <summary>
        /// The x,y,z position of this solar system in the galaxy map
        /// </summary>
        public Vector3 GalacticPosition;

        /// <summary>
        /// The system technology level, 1-20
        /// </summary>
        public float TechLevel;

        /// <summary>
        /// The local ships are at which particular tech level (1-20)
        /// </summary>
        public float ShippingLevel;

        /// <summary>
        /// 1=anarchy     20=police state
        /// </summary> 
        public float LawStrength;

        /// <summary>
        /// The government type, 1-20
        /// </summary>
        public float GovType;

        /// <summary>
        /// Used to determine how many asteroids will get generated
        /// </summary>
        public float AsteroidDensity;

        /// <summary>
        /// RNG seeder
        /// </summary>
        public float Seed1;

        /// <summary>
        /// RNG seeder
        /// </summary>
        public float Seed2;

        /// <summary>
        /// List of all planets in this system
        /// </summary>
        public List<Planet> Planets;

        /// <summary>
        /// List of all large and small asteroids in this system
        /// </summary>
        public List<asteroid> Asteroids;

        /// <summary>
        /// The resident star that keeps us all nice and warm
        /// </summary>
        public Star Sun;

        /// <summary>
        /// The space station orbiting one of the planets
        /// </summary>
        public SpaceStation Station;

        /// <summary>
        /// The number of planets to generate
        /// </summary>
        public int NumberOfPlanets;

        /// <summary>
        /// This system has generated planets
        /// </summary>
        public bool PlanetsGenerated;

        // seeding related
        /// <summary>
        /// Calculated during a SeedSolarSystem() call
        /// </summary>
        public int Key1;

        /// <summary>
        /// Calculated during a SeedSolarSystem() call
        /// </summary>
        public float NameSeed1;

        /// <summary>
        /// Calculated during a SeedSolarSystem() call
        /// </summary>
        public float NameSeed2;

        /// <summary>
        /// Calculated during a SeedSolarSystem() call
        /// </summary>
        public float PlanetSeed;

        /// <summary>
        /// The goods traded in this system
        /// </summary>
        public cargoCats[] Market;

        /// <summary>
        /// The upgrades offered by the shipyard of this system
        /// </summary>
        public shipYardUpgrades[] Shipyard;

        /// <summary>
        /// The race track of this system
        /// </summary>
        public raceTrack Race;
        #endregion
        #region procedures and funcitons
        public Planet GeneratePlanet(int PlanetNumber, GraphicsDevice Graf, ContentManager Content)
        {
            // try to ensure no 0/0 situations happen, hopefully
            Planet newplanet;
            // Mass lies in 1500..24999 when the product is positive; a negative Key1*TechLevel
            // product would give a smaller or negative mass, since % keeps the sign of the left
            // side.
            float Mass = 1500 + (Key1*TechLevel + PlanetNumber*GovType*NameSeed1)%23500;
            // Mass/Mass is not 1 only for zero, NaN or infinity, so any such mass falls back to a
            // fixed 3762 before it reaches the divisions and name hash below.
            if (Mass/Mass != 1) Mass = 3762;

            // The % 100000 keeps the base distance between 10000 and 110000 for positive inputs;
            // each planet number changes several factors at once, so distances are not ordered by
            // planet number.
            float baseDist = 10000 + ((Key1 * (  (( Mass * 15.7f) * (1 + TechLevel)) + (15*(PlanetNumber+1)))*(NameSeed2) * (1+PlanetNumber)*12 * (LawStrength+2))%100000);                
            float oV = (baseDist / MathHelper.Pi) * (1 + (Key1%5));

            float rot = baseDist / 10000000000.0f;
            rot *= 0.000035F;

            float MassMul;

            // The cast binds before % 5, so pType is 1..5 for a non-negative quotient. A negative
            // or zero TechLevel could give a value of 0 or below, which the checks after this line
            // partly catch.
            int pType=1 + (int)( (PlanetNumber*PlanetSeed*Key1)/ TechLevel)%5;
            int asteroidStart = 1 + (int)(PlanetNumber * PlanetSeed * AsteroidDensity * Key1);

            while (pType > 5) pType -= 5;
            // A negative pType passes both checks and falls to the default case as a water planet.
            if (pType == 0) pType = 1;

            switch (pType)
            {
                case 1: 
                    IcePlanet p1 = new IcePlanet(Graf, asteroidStart);
                    p1.LoadContent(Content);
                    newplanet = p1;
                    MassMul = 1.2f;
                    break;
                case 2:
                    GasGiant p2 = new GasGiant(Graf, asteroidStart);
                    p2.LoadContent(Content);
                    newplanet = p2;
                    MassMul = 3;
                    break;
                case 3:
                    Molten p3 = new Molten(Graf, asteroidStart);
                    p3.LoadContent(Content);
                    newplanet = p3;
                    MassMul = 1.6f;
                    break;
                case 4:
                    Rock p4 = new Rock(Graf, asteroidStart);
                    p4.LoadContent(Content);
                    newplanet = p4;
                    MassMul = 0.9f;
                    break;
                default:
                    WaterPlanet p5 = new WaterPlanet(Graf, asteroidStart);
                    p5.LoadContent(Content);
                    newplanet = p5;
                    MassMul = 1.1f;
                    break;
            }

            // Orbital mass is taken as Mass times one million, so the 1500..24999 range becomes
            // roughly 1.5e9..2.5e10.
            newplanet.Mass = Mass * 1000000; //orbital mass is measure of kg (fairly crude estimate),
                                                          //we are multiplying by a million because planets will likely
                                                          //be in the millions of kilograms at a minimum, with orbital masses
                                                          //above 10^12

            newplanet.Radius = 7 * (MassMul * Mass/2);
            // Doubling happens once only, so a base distance below a sixth of the radius still
            // ends up under three radii; the orbit spacing pass in TieUpSystem pushes such orbits
            // out later.
            if (baseDist < newplanet.Radius*3) baseDist *= 2; // planets with really wide radius's can overlap on their 
                                                              // initial positions, so if that's the case we force the baseDist
                                                              // up to over 2x the radius.

            newplanet.p_radius = newplanet.Radius;
            // These radii are 2.5% and 0.9% above the planet radius, e.g. a 1000 radius gives 1025
            // and 1009.
            newplanet.a_radius = (newplanet.p_radius / 100) * 102.5f;
            newplanet.c_radius = (newplanet.p_radius / 100) * 100.9f;



            // Adding two radii keeps the planet's surface clear of the centre even at the smallest
            // base distance.
            newplanet.OrbitalDistance = baseDist + (newplanet.Radius*2);
            newplanet.OrbitalPeriod = (oV / 10);

            newplanet.RotationRate = rot;

            // The name is derived only from mass, radius and asteroidStart, so identical inputs
            // always give the same planet name.
            newplanet.Name = CreateName(newplanet.Mass, newplanet.Radius*asteroidStart, newplanet.a_radius);

            return newplanet;
        }

        /// <summary>
        /// Basic name generator, uses 3 seeding values to create a hash string, then seperates
        /// the hash string into 2 digit numbers. the numbers are used to pick the syllables of the name
        /// of the system/planet.
        /// </summary>
        /// <param name="Seed1">first RNG seed value, usually the seed of the entire system</param>
        /// <param name="Seed2">Second seed value, usually the seed of the planet we are making a name for</param>
        /// <param name="Seed3">Third seed value, usually the radius of the planet or station</param>
        /// <returns></returns>
        public string CreateName(Single Seed1, Single Seed2, Single Seed3)
        {

            string tname = ""; // temp name
            // BigHash must reach at least eight integer digits, since up to four two-digit pairs
            // are read from SmallHash; a shorter hash, or a negative one whose "-" lands in a
            // pair, makes Substring or Convert.ToInt16 throw.
            double BigHash = Seed1 * Seed2 * Seed3 * MathHelper.Pi;
            string SmallHash = BigHash.ToString("F0");
            // a list of dash seperated syllables which make up the names. Each 2 digit number from the hash
            // selects which syllable in the list is used.
            string Syllables = "ath-ei-ina-pha-the-ro-stre-sta-sha-ty-hye-snu-che-cho-feh-tho-pli-cse-yuv-wia-gh-wi-qu-op-po"+
                                "-cli-den-sle-pho-thu-unc-pil-jov-vul-rho-eta-gam-pi-sro-sli-reso-kin-fir-lop-at-for-lip-"+
                                "char-iter-ups-leo-lan-bar-tag-targ-etha-tilo-ash-uta-tat-ine-boo-nar-sle-gun-ril-"+
                                "dum-fre-web-dre-crun-das-les-bra-ill-dri-ven-chi-ken-rice-tos-hib-alap-top-com-paq-des-pro-iun-umi-ubun-evi-sion-ban-ger-san-"+
                                "dma-shi-smy-fav-";

            // syllCount is 1..3 for a positive hash, and the loop runs one extra time, so names
            // have 2..4 syllables.
            int syllCount = 1 + (int)(BigHash % 3);
            for (int i = 0; i < syllCount + 1; i++)
            {
                string tmpDigit = SmallHash.Substring((i * 2), 2);
                Int16 Digit = Convert.ToInt16(tmpDigit);
                int spos = -1;
                // Each step moves to the next dash, so Digit 0 picks the first syllable and Digit
                // 5 the sixth; with about 100 syllables, every pair 00..99 lands on an entry
                // before the trailing dash.
                for (int j = 0; j < Digit; j++)
                {
                    spos = Syllables.IndexOf("-", spos + 1);

                }
                // spos is the dash before the syllable (-1 before the first), and len includes
                // it, which is why the Substring below starts one past spos and takes len - 1
                // characters.
                int len = Syllables.IndexOf("-", spos + 1) - spos;
                string syllable = Syllables.Substring(spos + 1, len - 1);
                tname = tname + syllable;
            }


            tname = tname.ToUpper();

            return tname;
        }

        public void GenerateStructs(cargoCats[] market, shipYardUpgrades[] shipyard, GraphicsDeviceManager graphics, ContentManager Content)
        {
            // The lists and sun must exist before GeneratePlanet results are added and before
            // TieUpSystem adds asteroids.
            Planets = new List<Planet>();
            Asteroids = new List<asteroid>();
            Sun = new Star();
            Sun.LoadContent(graphics.GraphicsDevice, Content);
            
            // The new array is replaced on the next line, so Market ends up as the caller's array
            // itself and later price changes write straight into it.
            Market = new cargoCats[15];
            Market = market;

            Shipyard = new shipYardUpgrades[16];
            Shipyard = shipyard;

        }

        /// <summary>
        /// Seeds the properties of the solar system from its galactic position and the seed values.
        /// To save memory this class stores the properties about the system and only
        /// builds the planets on request.
        /// </summary>
        /// <param name="GalacticPosition">The galaxy map XYZ position of the system</param>
        public void SeedSolarSystem(Vector3 GalacticPosition, int BaseSeed, int SecondSeed, float planetSeed, float asteroiddensity)
        {

            // all setups and seed values
            PlanetSeed = planetSeed;
            AsteroidDensity = asteroiddensity;

            Seed1 = BaseSeed;
            Seed2 = SecondSeed;
            // Key1 is always 1..49 because the cast result is non-negative, and Key1 is never
            // zero, so it is safe as a divisor in the planet count below.
            Key1 = 1 + (int)(GalacticPosition.LengthSquared()) % 49;

            // The int product can overflow and go negative, in which case % leaves a negative
            // remainder and TechLevel falls below 1.
            TechLevel = 1 + (float)((BaseSeed * (SecondSeed) +(int)asteroiddensity) % 19);
            ShippingLevel = 1 + (float)(((BaseSeed * SecondSeed) * PlanetSeed) % 19);
            // Log of 1..49 is at most about 3.9, so the % 19 has no effect and LawStrength stays
            // between 1 and about 4.9.
            LawStrength = 1 + (float)(Math.Log(Key1)) % 19;
            // Pow grows very fast with BaseSeed, past the float range, so the % is taken in
            // double before the cast.
            GovType = 1 + (float)(Math.Pow(Key1, BaseSeed) % 19);

            NameSeed1 = 1 + (float)(Math.Sqrt(Key1*BaseSeed*SecondSeed)) % 19;
            NameSeed2 = 1 + (float)(Math.Sqrt((BaseSeed*Key1)+SecondSeed)) % 19;
            
            // The % Key1 keeps the extra count below Key1, and the next line caps the total at 9,
            // giving 4..9 planets for non-negative inputs.
            int npla = 4 + (int)((ShippingLevel * (asteroiddensity * Key1) * NameSeed1) % Key1);
            if (npla > 9) npla = 9;       // no more than 9 planets
            NumberOfPlanets = npla;

            // Only the properties are set here; planets are built later, so the flag starts false
            // on every reseed.
            PlanetsGenerated = false;


        }

        /// <summary>
        /// Finishes building the system: resets the market, creates the station and the asteroids
        /// going round the sun, adjusts the market prices to the tech and law levels of the system
        /// and pushes overlapping planet orbits apart.
        /// </summary>
        /// <param name="defaultMarket"></param>
        public void TieUpSystem(cargoCats[] defaultMarket)
        {

            // force the economy back to roughly normal market forces
            Market = defaultMarket;



            Station = new SpaceStation();

            // Planets[3] must exist; with at least 4 planets per seeded system this index is valid
            // once every planet has been generated.
            Station.OrbitalDistance = Planets[3].Radius * 5.5f;
            Station.OrbitalPeriod = Station.OrbitalDistance * 100;
            Station.Model = 4;


            // create asteroids going round the sun
            Random PosGen = new Random(Key1 + (int)(Seed1 * Seed2));
            for (int a = 0; a < AsteroidDensity; a++)
            {
                asteroid newasteroid = new asteroid();
                newasteroid.Model = a % 7;

                float MassBase = 15 + ((Key1 * TechLevel + a * GovType - NameSeed1) % 2500);
                // Asteroid 0 multiplies to zero and always sits at the minimum distance of 50000.
                float baseDist = 50000 + (Key1 * (((MassBase / 100)*TechLevel) + (a+1))*(NameSeed2) * a * 67 * (LawStrength) %  900000 );
                float oV = baseDist/2;

                newasteroid.OrbitalDistance = baseDist;
                newasteroid.OrbitalPeriod = oV;

                newasteroid.Initialize(1, new Vector3(0), new Vector2((0.5f - (float)PosGen.NextDouble()), (0.5f - (float)PosGen.NextDouble())));
                Asteroids.Add(newasteroid);
            }

            // Each listed market slot is pushed further from its base price the further its rank
            // is from half the tech level, scaled by ShippingLevel/5. For example, TechLevel 10
            // and ShippingLevel 5 give slot 6 a diff of 1 and raise its price by 0.4%.
            float avgTech = TechLevel / 2;
            int[,] diffprices = new int[11, 2];
            diffprices[0, 0] = 0;
            diffprices[1, 0] = 2;
            diffprices[2, 0] = 3;
            diffprices[3, 0] = 6;
            diffprices[4, 0] = 8;
            diffprices[5, 0] = 1;
            diffprices[6, 0] = 12;
            diffprices[7, 0] = 4;
            diffprices[8, 0] = 7;
            diffprices[9, 0] = 9;
            diffprices[10, 0] = 5;

            for (int c = 0; c < 11; c++)
            {
                float diff = ((diffprices[c, 0] - avgTech) * (diffprices[c, 0] - avgTech)) * (ShippingLevel / 5);
                diffprices[c, 1] = (int)diff;
                // The squared diff is never negative, so only the upper clamp of 150 applies,
                // limiting the rise to 60% of the old price.
                diff = Math.Min(150, diff);
                diff = Math.Max(-150.0f, diff);
                Market[diffprices[c, 0]].Price = Market[diffprices[c, 0]].Price + (((Market[diffprices[c, 0]].Price / 250) * (diff)));
            }

            // Slots 10 and 11 rise by LawStrength/200, about 0.5% to 2.5% of their price.
            Market[10].Price = Market[10].Price + (((Market[10].Price / 200) * (LawStrength)));
            Market[11].Price = Market[11].Price + (((Market[11].Price / 200) * (LawStrength)));


            // cast and fix overlapping planets. Will run a max of once per planetcount in system. Better to push it out and hope the system is big enough
            // that getting more than two planets in the same orbit will not happen.
            for (int cnt = 0; cnt < Planets.Count; cnt++)
            {
                foreach (Planet p in Planets)
                {
                    foreach (Planet pl in Planets)
                    {
                        if (pl != p)
                        {
                            // Only p moves, by two of its radii per step, until the gap is four
                            // times the combined radii; the outer pass repeats because a later
                            // move can close a gap already opened.
                            while (Math.Abs(p.OrbitalDistance - pl.OrbitalDistance) < (p.Radius + pl.Radius) * 4)
                            {
                                p.OrbitalDistance = p.OrbitalDistance + (p.Radius * 2);
                            }
                        }
                    }
                }
            }
        }

        public void Update(GameTime gameTime, float Elapsed)
        {
            foreach (Planet p in Planets)
            {
                p.Update(gameTime, Elapsed);
            }
            foreach (asteroid aa in Asteroids)
            {
                aa.Update(gameTime, Elapsed);
            }

            // The station follows planet 3's current position, so this must run after the planets
            // have been updated.
            Station.ParentPosition = Planets[3].Position;
            Station.Update(gameTime, Elapsed);
            return;
        }
        #endregion
    }
}
