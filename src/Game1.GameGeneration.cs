/*
 * Prepares everything a game session needs from a background generation routine, and offers a way
 * back to the main menu. ThreadedGameGenerationAsync creates the render targets and camera values,
 * empties every entity list, and loads models, textures and effects through Content. It fills the
 * fifteen shipyard upgrade entries and builds a 9000-system sector from a fixed random seed before
 * seeding the player's current solar system. It then loads the medal textures, hooks gamer sign-in
 * events, and waits on the HUD loading flags before raising GameGenThreadCompleted as its very
 * last step. BackToMenu reopens the main menu and rebuilds LocalPlayer from the menu's active
 * player.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using System.IO;
#endregion

namespace SpacePirates
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Runs the whole generation sequence in a fixed order. LocalPlayer and its
        /// CurrentSolarSystem index must already be set, because the sector lookup near the end
        /// indexes Sector with it. Medals and WreckageZoo must also already be allocated, because
        /// they are written by index here and never created.
        /// </summary>
        private void ThreadedGameGenerationAsync()
        {

            //set up the graphics objects
            PresentationParameters pp = base.GraphicsDevice.PresentationParameters;
            // Both render targets take the current back-buffer size and depth format, without
            // mipmaps, so a full-screen pass drawn into them lines up pixel for pixel with the
            // screen.
            HyperSpaceRenderTarget = new RenderTarget2D(base.GraphicsDevice,
                                             pp.BackBufferWidth, pp.BackBufferHeight, false,
                                             base.GraphicsDevice.DisplayMode.Format, pp.DepthStencilFormat);

            ShieldsRenderTarget = new RenderTarget2D(base.GraphicsDevice,
                                             pp.BackBufferWidth, pp.BackBufferHeight, false,
                                             base.GraphicsDevice.DisplayMode.Format, pp.DepthStencilFormat);

            // Seven save slots, all false until something marks a slot as present.
            SaveGameExists = new bool[7];

            // Every entity list is replaced with a new empty one, so ships, lasers, crates, mines
            // and wreckage from an earlier session are dropped here.
            TrackedEnemies = new List<trackedEnemy>();
            ExternalEnemies = new List<aiPlayer>();
            MiningDroids = new List<miningDroid>();
            ProxMines = new List<proximityMine>();

            AvailableMissions = new List<Mission>();

            Lasers = new List<laser>();
            Enemies = new List<aiPlayer>();
            Police = new List<policeShip>();
            Racers = new List<aiRacer>();

            FloatingCargo = new List<Crate>();

            Wreckage = new List<ShipBits>();

            DefaultUpgrades = new shipYardUpgrades[15];

            // The camera sits 400 units back on the Z axis; the light is placed off to one side at
            // X -2000, Z 2000.
            CameraPosition = new Vector3(0, 0, -400);
            LightPosition = new Vector3(-2000, 0, 2000);
            // A 90-degree vertical field of view with a fixed 4:3 aspect, near plane 1 and far
            // plane 20000, so anything beyond 20000 units from the camera is clipped.
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 4.0f / 3.0f, 1, 20000);

            Rx1 = Rx2 = Ry1 = Ry2 = 0;


            // ContentManager caches assets by name, so both fields receive the same Effect
            // instance; a parameter set through one is seen through the other.
            ShieldsEffect = Content.Load<Effect>("Shaders\\StarShader");
            SunEffect = Content.Load<Effect>("Shaders\\StarShader");



            sphere = Content.Load<Model>("sphere2");
            sun = Content.Load<Model>("sun");
            ring = Content.Load<Model>("ring");

            noise = Content.Load<Texture2D>("Textures\\noise");

            RedLaser = Content.Load<Model>("WeaponAssets\\RedLaser");
            GreenLaser = Content.Load<Model>("WeaponAssets\\GreenLaser");
            BlueLaser = Content.Load<Model>("WeaponAssets\\BlueLaser");



            // One shared BasicEffect with magenta diffuse, a weak grey specular at power 6, and
            // lighting enabled, computed per pixel where the device supports it.
            basicEffect = new BasicEffect(graphics.GraphicsDevice);
            basicEffect.Alpha = 1.0f;
            basicEffect.DiffuseColor = new Vector3(1, 0, 1);
            basicEffect.SpecularColor = new Vector3(0.25f, 0.25f, 0.25f);
            basicEffect.SpecularPower = 6;
            basicEffect.AmbientLightColor = new Vector3(10000, 10000, 10000);
            basicEffect.PreferPerPixelLighting = true;
            basicEffect.LightingEnabled = true;


            //load all the models up
            ModelZoo = new Model[20];
            // ModelZoo has 20 slots, but only slots 0 to 16 are loaded below, so slots 17 to 19
            // stay null. All 8 AsteroidZoo slots are filled.
            AsteroidZoo = new Model[8];


            //the load order is critical here
            ModelZoo[0] = Content.Load<Model>("ShipAssets\\MidiFreighter");
            ModelZoo[1] = Content.Load<Model>("ShipAssets\\MaxiFreighter");
            ModelZoo[2] = Content.Load<Model>("ShipAssets\\Cargo");

            ModelZoo[3] = Content.Load<Model>("WeaponAssets\\Missile");

            ModelZoo[4] = Content.Load<Model>("ShipAssets\\MaxiFreighter");
            ModelZoo[5] = Content.Load<Model>("ShipAssets\\MiningDroid");

            ModelZoo[6] = Content.Load<Model>("ShipAssets\\Limpet");
            ModelZoo[7] = Content.Load<Model>("WeaponAssets\\RailGunSlug");
            ModelZoo[8] = Content.Load<Model>("WeaponAssets\\ProxMine");

            ModelZoo[9] = Content.Load<Model>("ShipAssets\\Turtle");
            ModelZoo[10] = Content.Load<Model>("ShipAssets\\Tub");
            ModelZoo[11] = Content.Load<Model>("ShipAssets\\Police");
            ModelZoo[12] = Content.Load<Model>("ShipAssets\\Wasp");
            ModelZoo[13] = Content.Load<Model>("ShipAssets\\Assasin");
            ModelZoo[14] = Content.Load<Model>("ShipAssets\\Viper");
            ModelZoo[15] = Content.Load<Model>("ShipAssets\\Chugchug");
            ModelZoo[16] = Content.Load<Model>("ShipAssets\\Saucer");

            // Ten wreckage models fill slots 0 to 9, so WreckageZoo must already hold at least ten
            // entries when this runs.
            WreckageZoo[0] = Content.Load<Model>("ShipAssets\\Wreckage1");
            WreckageZoo[1] = Content.Load<Model>("ShipAssets\\Wreckage2");
            WreckageZoo[2] = Content.Load<Model>("ShipAssets\\Wreckage3");
            WreckageZoo[3] = Content.Load<Model>("ShipAssets\\Wreckage4");
            WreckageZoo[4] = Content.Load<Model>("ShipAssets\\Wreckage5");
            WreckageZoo[5] = Content.Load<Model>("ShipAssets\\Wreckage6");
            WreckageZoo[6] = Content.Load<Model>("ShipAssets\\Wreckage7");
            WreckageZoo[7] = Content.Load<Model>("ShipAssets\\Wreckage8");
            WreckageZoo[8] = Content.Load<Model>("ShipAssets\\Wreckage9");
            WreckageZoo[9] = Content.Load<Model>("ShipAssets\\Wreckage10");

            AsteroidZoo[0] = Content.Load<Model>("ShipAssets\\Asteroid01");
            AsteroidZoo[1] = Content.Load<Model>("ShipAssets\\Asteroid02");
            AsteroidZoo[2] = Content.Load<Model>("ShipAssets\\Asteroid03");
            AsteroidZoo[3] = Content.Load<Model>("ShipAssets\\Asteroid04");
            AsteroidZoo[4] = Content.Load<Model>("ShipAssets\\Asteroid05");
            AsteroidZoo[5] = Content.Load<Model>("ShipAssets\\Asteroid06");
            AsteroidZoo[6] = Content.Load<Model>("ShipAssets\\Asteroid07");
            AsteroidZoo[7] = Content.Load<Model>("ShipAssets\\Asteroid08");

            NavArrow = Content.Load<Texture2D>("HUDAssets\\NavArrow");

            Shields1 = Content.Load<Texture2D>("Textures\\ShieldTexture1");
            Shields2 = Content.Load<Texture2D>("Textures\\ShieldTexture2");
            Shields3 = Content.Load<Texture2D>("Textures\\ShieldTexture3");

            HS1 = Content.Load<Texture2D>("Textures\\HSpaceTexture1");
            HS2 = Content.Load<Texture2D>("Textures\\HSpaceTexture2");
            HS3 = Content.Load<Texture2D>("Textures\\HSpaceTexture3");

            PopUpBar = Content.Load<Texture2D>("HUDAssets\\PopUpBar");
            PopUpIcon = Content.Load<Texture2D>("HUDAssets\\HyperSpaceIcon");

            WarningBar = Content.Load<Texture2D>("HUDAssets\\WarningPopUpBar");
            WarningIcon = Content.Load<Texture2D>("HUDAssets\\WarningIcon");

            Sun1 = Content.Load<Texture2D>("Textures\\SunTexture1");
            Sun2 = Content.Load<Texture2D>("Textures\\SunTexture2");
            Sun3 = Content.Load<Texture2D>("Textures\\SunTexture3");
            Sun4 = Content.Load<Texture2D>("Textures\\SunTexture4");

            //create a set of static objects representing the standard space hardware upgrades, which 
            //we'll use to pass descriptions as stubs only
            for (int i = 0; i < DefaultUpgrades.Length; i++)
            {
                // Each slot receives its own instance before the indexed assignments below set
                // Name, Description, Price, MinimumTechLevel and Icon on it.
                DefaultUpgrades[i] = new shipYardUpgrades();
            }

            // Entries 0 through 14 are each set in full. MinimumTechLevel runs from 0 for fuel and
            // missiles up to 9 for the cloaking device.
            DefaultUpgrades[0].Name = "Fuel";
            DefaultUpgrades[0].Description = "Universal Hyperspace Fuel.  You don't need this for local spaceflight, but you do to jump between systems.  Make sure you have a few crdits available wherever you go or you might get stranded... ";
            DefaultUpgrades[0].Price = 58;
            DefaultUpgrades[0].MinimumTechLevel = 0;
            DefaultUpgrades[0].Icon = Content.Load<Texture2D>("HUDAssets\\fuel");


            DefaultUpgrades[1].Name = "VX220 Homing Missile";
            DefaultUpgrades[1].Description = "The de facto homing missile, and the only one approved for fitting on all ships, thanks to an unmatched safety record. ";
            DefaultUpgrades[1].Price = 550;
            DefaultUpgrades[1].MinimumTechLevel = 0;
            DefaultUpgrades[1].Icon = Content.Load<Texture2D>("HUDAssets\\missiles");

            DefaultUpgrades[2].Name = "Shield Booster";
            DefaultUpgrades[2].Description = "Protect your valuable cargo.  Each purchase introduces more and more nanobots into your shield subsystem, which will regenerate burned-out power and field focus units.  The more you have, the faster your shield recharges. ";
            DefaultUpgrades[2].Price = 13000;
            DefaultUpgrades[2].MinimumTechLevel = 3;
            DefaultUpgrades[2].Icon = Content.Load<Texture2D>("HUDAssets\\shield booster");

            DefaultUpgrades[3].Name = "Engine Booster";
            DefaultUpgrades[3].Description = "Boosts the power of your sub-lightspeed engines, increasing energy flow and stablising field columators. ";
            DefaultUpgrades[3].Price = 13000;
            DefaultUpgrades[3].MinimumTechLevel = 3;
            DefaultUpgrades[3].Icon = Content.Load<Texture2D>("HUDAssets\\engine booster");

            DefaultUpgrades[4].Name = "Cargo bay extension";
            DefaultUpgrades[4].Description = "One-shot upgrade which adds an extra 10 tonnes of capacity to your hold.  Makes those cargo runs pay even better, but a heavy ship is a sluggish ship. ";
            DefaultUpgrades[4].Price = 22500;
            DefaultUpgrades[4].MinimumTechLevel = 5;
            DefaultUpgrades[4].Icon = Content.Load<Texture2D>("HUDAssets\\cargo bay extension");

            DefaultUpgrades[5].Name = "Fueltank extension";
            DefaultUpgrades[5].Description = "Increases the range of your hyperspace engines to 20 lightyears. ";
            DefaultUpgrades[5].Price = 35500;
            DefaultUpgrades[5].MinimumTechLevel = 6;
            DefaultUpgrades[5].Icon = Content.Load<Texture2D>("HUDAssets\\fueltank extension");

            DefaultUpgrades[6].Name = "Front defensive laser";
            DefaultUpgrades[6].Description = "The standard laser fitted to most ships.  Low power with poor cooling rate, this single beam laser weapon is OK for noob pilots.  Front mounted.  ";
            DefaultUpgrades[6].Price = 8500;
            DefaultUpgrades[6].MinimumTechLevel = 2;
            DefaultUpgrades[6].Icon = Content.Load<Texture2D>("HUDAssets\\defensive laser");

            DefaultUpgrades[7].Name = "Rear defensive laser";
            DefaultUpgrades[7].Description = "Rear-mounted defensive laser.  Select rear view when in flight using the BACK button, and fire as usual. ";
            DefaultUpgrades[7].Price = 9500;
            DefaultUpgrades[7].MinimumTechLevel = 2;
            // The front and rear defensive lasers load one icon asset. Because ContentManager
            // caches by name, both entries hold the same Texture2D instance, and so do the two
            // combat lasers.
            DefaultUpgrades[7].Icon = Content.Load<Texture2D>("HUDAssets\\defensive laser");

            DefaultUpgrades[8].Name = "Front combat laser";
            DefaultUpgrades[8].Description = "A twin-beam, medium power laser with good cooling.  With this baby, you can dispatch hostiles with 4 or 5 hits.  Front-facing mount. ";
            DefaultUpgrades[8].Price = 17500;
            DefaultUpgrades[8].MinimumTechLevel = 4;
            DefaultUpgrades[8].Icon = Content.Load<Texture2D>("HUDAssets\\combat laser");

            DefaultUpgrades[9].Name = "Rear combat laser";
            DefaultUpgrades[9].Description = "Aft-facing version of the combat laser.  Fires only when rear-view is activated.  ";
            DefaultUpgrades[9].Price = 19600;
            DefaultUpgrades[9].MinimumTechLevel = 4;
            DefaultUpgrades[9].Icon = Content.Load<Texture2D>("HUDAssets\\combat laser");

            DefaultUpgrades[10].Name = "Military laser";
            DefaultUpgrades[10].Description = "Pretty much unstoppable, quad-beam heavy synchronised polarisation laser.  Cools almost instantly, and a good barrage will take out the largest ships.  Really, really good fun.  Front-mounted. ";
            DefaultUpgrades[10].Price = 33100;
            DefaultUpgrades[10].MinimumTechLevel = 6;
            DefaultUpgrades[10].Icon = Content.Load<Texture2D>("HUDAssets\\military laser");

            DefaultUpgrades[11].Name = "Proximity Mines";
            DefaultUpgrades[11].Description = "Versatile non-propelled proximity mines.  Drop in flight to looose chasing ships, or place strategically around a system for maximum impact.  These mines can NOT be detinated by your own ship so tuck in!  6 in a pack. ";
            DefaultUpgrades[11].Price = 14500;
            DefaultUpgrades[11].MinimumTechLevel = 4;
            DefaultUpgrades[11].Icon = Content.Load<Texture2D>("HUDAssets\\plasma shroud");

            DefaultUpgrades[12].Name = "4x Mining droid";
            DefaultUpgrades[12].Description = "Deployable mining droids which fly to the nearest asteroid and eject crates of ore and heavy elements as it mines the asteroid. ";
            DefaultUpgrades[12].Price =  9500;
            DefaultUpgrades[12].MinimumTechLevel = 5;
            DefaultUpgrades[12].Icon = Content.Load<Texture2D>("HUDAssets\\mining droid");

            DefaultUpgrades[13].Name = "Short-range teleport";
            DefaultUpgrades[13].Description = "Permanent version of the powerup.  You can also use this teleport to extract life-forms and cargo from ships.  A real earner. ";
            DefaultUpgrades[13].Price = 54000;
            DefaultUpgrades[13].MinimumTechLevel = 8;
            DefaultUpgrades[13].Icon = Content.Load<Texture2D>("HUDAssets\\short range teleport");

            DefaultUpgrades[14].Name = "Cloaking device";
            DefaultUpgrades[14].Description = "Essential assasin kit, this renders your ship invisible in the visual and RADAR spectrums.  Now there's no escape for those high-value targets.  Users should note that launching missiles while cloaked is not possible. ";
            DefaultUpgrades[14].Price = 78500;
            DefaultUpgrades[14].MinimumTechLevel = 9;
            DefaultUpgrades[14].Icon = Content.Load<Texture2D>("HUDAssets\\cloaking device");



            // Counts every conflict found while placing systems. A single candidate that sits too
            // close to three existing systems adds three.
            int RejectedSolarSystems = 0;
            Sector = new List<SystemStub>();

            string fileName = Path.Combine(StorageContainer.TitleLocation, "Sector.xml");


            // Generation runs while the sector holds fewer than 100 stubs. Sector was just
            // replaced with an empty list, so its count here is 0.
            if (Sector.Count < 100)
            {

                // The fixed seed 5674 makes the sector identical on every run. Every draw from
                // myRand below advances the sequence, including draws for candidates that get
                // rejected. Adding, removing or reordering any draw therefore changes every system
                // generated after it.
                Random myRand = new Random(5674);

                // Each pass of the outer loop adds exactly one stub, so the sector ends with
                // exactly 9000 systems.
                while (Sector.Count < 9000)
                {
                    //create an empty stub
                    SystemStub newSystem = new SystemStub();

                    bool accepted = false;
                    while (accepted == false)
                    {//create a stub with a random seed
                        newSystem = new SystemStub();
                        // X and Z fall in (-1500, 1500]; for example, NextDouble 0.25 gives 1500 -
                        // 750 = 750. Y is an integer from 0 to 8999.
                        newSystem.Position.X = 1500 - (float)myRand.NextDouble() * 3000;
                        newSystem.Position.Y = myRand.Next(9000);
                        newSystem.Position.Z = 1500 - (float)myRand.NextDouble() * 3000;

                        Vector2 pos = new Vector2(newSystem.Position.X, newSystem.Position.Z);

                        // Each candidate is compared against every stub already placed, and the
                        // loop goes on past the first conflict. Placement cost therefore grows
                        // with the number of systems already in the sector.
                        accepted = true;
                        //test it to see if it's in a valid position - if it is spew it into the stream.
                        foreach (SystemStub sys in Sector)
                        {
                            Vector2 sPos = new Vector2(sys.Position.X, sys.Position.Z);
                            Vector2 diff = pos - sPos;
                            // Spacing uses only the X-Z plane. A stub at (0,0) rejects a candidate
                            // at (3,4), distance 5, but accepts one at (5,5), distance about 7.07.
                            if (diff.Length() < 6.5f)
                            {
                                //system is too close to another - try again!
                                //the XYZ (Y-axis) co-ordinate is redundant in this current implementation (no hyperspace navigation)
                                accepted = false;
                                RejectedSolarSystems++;
                            }
                        }


                        // Seed1 is 3 to 52, and Seed2 is Seed1 plus 0 to 199. Seed3 lies in [0,
                        // 200) and Seed4 in [0, 80). These are drawn even when the candidate was
                        // rejected above, so every rejection still shifts the values of later
                        // systems.
                        newSystem.Seed1 = 3 + myRand.Next(50);                           //planets
                        newSystem.Seed2 = newSystem.Seed1 + myRand.Next(200);        //radius from primary
                        newSystem.Seed3 = (float)(myRand.NextDouble() * 200);        //tilt
                        newSystem.Seed4 = (float)(myRand.NextDouble() * 80);

                        // The name comes only from the seeds. For example, Seed4 10, Seed2 40,
                        // Seed1 5 and Seed3 1 pass 400, 90 and about 3.1416 to CreateName.
                        newSystem.Name = CreateName(newSystem.Seed4 * newSystem.Seed2, newSystem.Seed1 * 18f, newSystem.Seed3 * MathHelper.Pi);
                        // Each stub starts with its own empty mission list.
                        newSystem.Missions = new List<Mission>();

                    }

                    //we're finished with this stub now its validity has been assured, so add it to the sector
                    Sector.Add(newSystem);
                }


                //seed planets within systems
                foreach (SystemStub system in Sector)
                {

                    // Planets are seeded only after all 9000 positions are fixed, using each
                    // stub's stored seeds. myRand is local and not passed in, so this pass draws
                    // nothing from it.
                    system.SeedSolarSystem(system.Position, system.Seed1, system.Seed2, system.Seed3, system.Seed4);
                }
            }

            //set the initial system
            CurrentSolarSystem = new solarSystem();
            // The live system is a separate solarSystem, seeded with the same position and seeds
            // as the stub at the player's CurrentSolarSystem index. That index must be from 0 to
            // 8999, or the Sector lookup throws.
            CurrentSolarSystem.SeedSolarSystem(Sector[LocalPlayer.CurrentSolarSystem].Position, Sector[LocalPlayer.CurrentSolarSystem].Seed1,
                Sector[LocalPlayer.CurrentSolarSystem].Seed2, Sector[LocalPlayer.CurrentSolarSystem].Seed3, Sector[LocalPlayer.CurrentSolarSystem].Seed4);

            //and place the player at the star port
            CurrentPlanet = -1;


            // Medals is indexed [size, category, tier]. Size 0 is the normal texture and 1 the
            // large one. Categories 0 to 4 are kills, missions, cargo crates, systems and races,
            // and tiers 0 to 3 are the 50, 100, 250 and 500 thresholds. The array therefore needs
            // at least 2 by 5 by 4 slots.
            Medals[0, 0, 0] = Content.Load<Texture2D>("Awards\\Kills 50");
            Medals[1, 0, 0] = Content.Load<Texture2D>("Awards\\Kills 50 - large");

            Medals[0, 0, 1] = Content.Load<Texture2D>("Awards\\Kills 100");
            Medals[1, 0, 1] = Content.Load<Texture2D>("Awards\\Kills 100 - large");

            Medals[0, 0, 2] = Content.Load<Texture2D>("Awards\\Kills 250");
            Medals[1, 0, 2] = Content.Load<Texture2D>("Awards\\Kills 250 - large");

            Medals[0, 0, 3] = Content.Load<Texture2D>("Awards\\Kills 500");
            Medals[1, 0, 3] = Content.Load<Texture2D>("Awards\\Kills 500 - large");

            Medals[0, 1, 0] = Content.Load<Texture2D>("Awards\\All Missions 50");
            Medals[1, 1, 0] = Content.Load<Texture2D>("Awards\\All Missions 50 - large");

            Medals[0, 1, 1] = Content.Load<Texture2D>("Awards\\All Missions 100");
            Medals[1, 1, 1] = Content.Load<Texture2D>("Awards\\All Missions 100 - large");

            Medals[0, 1, 2] = Content.Load<Texture2D>("Awards\\All Missions 250");
            Medals[1, 1, 2] = Content.Load<Texture2D>("Awards\\All Missions 250 - large");

            Medals[0, 1, 3] = Content.Load<Texture2D>("Awards\\All Missions 500");
            Medals[1, 1, 3] = Content.Load<Texture2D>("Awards\\All Missions 500 - large");

            Medals[0, 2, 0] = Content.Load<Texture2D>("Awards\\Cargo Crates 50");
            Medals[1, 2, 0] = Content.Load<Texture2D>("Awards\\Cargo Crates 50 - large");

            Medals[0, 2, 1] = Content.Load<Texture2D>("Awards\\Cargo Crates 100");
            Medals[1, 2, 1] = Content.Load<Texture2D>("Awards\\Cargo Crates 100 - large");

            Medals[0, 2, 2] = Content.Load<Texture2D>("Awards\\Cargo Crates 250");
            Medals[1, 2, 2] = Content.Load<Texture2D>("Awards\\Cargo Crates 250 - large");

            Medals[0, 2, 3] = Content.Load<Texture2D>("Awards\\Cargo Crates 500");
            Medals[1, 2, 3] = Content.Load<Texture2D>("Awards\\Cargo Crates 500 - large");

            Medals[0, 3, 0] = Content.Load<Texture2D>("Awards\\All systems 50");
            Medals[1, 3, 0] = Content.Load<Texture2D>("Awards\\All systems 50 - large");

            Medals[0, 3, 1] = Content.Load<Texture2D>("Awards\\All systems 100");
            Medals[1, 3, 1] = Content.Load<Texture2D>("Awards\\All systems 100 - large");

            Medals[0, 3, 2] = Content.Load<Texture2D>("Awards\\All systems 250");
            Medals[1, 3, 2] = Content.Load<Texture2D>("Awards\\All systems 250 - large");

            Medals[0, 3, 3] = Content.Load<Texture2D>("Awards\\All systems 500");
            Medals[1, 3, 3] = Content.Load<Texture2D>("Awards\\All systems 500 - large");

            Medals[0, 4, 0] = Content.Load<Texture2D>("Awards\\Races 50");
            Medals[1, 4, 0] = Content.Load<Texture2D>("Awards\\Races 50 - large");

            Medals[0, 4, 1] = Content.Load<Texture2D>("Awards\\Races 100");
            Medals[1, 4, 1] = Content.Load<Texture2D>("Awards\\Races 100 - large");

            Medals[0, 4, 2] = Content.Load<Texture2D>("Awards\\Races 250");
            Medals[1, 4, 2] = Content.Load<Texture2D>("Awards\\Races 250 - large");

            Medals[0, 4, 3] = Content.Load<Texture2D>("Awards\\Races 500");
            Medals[1, 4, 3] = Content.Load<Texture2D>("Awards\\Races 500 - large");


            // Handlers are added each time this method runs. A second run would attach them again,
            // and every sign-in or sign-out would then call each handler twice.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);


            // Spins without sleeping while the HUD loading thread has started but not yet
            // finished, holding GameGenThreadCompleted false. If the HUD thread never started, the
            // loop is skipped at once.
            while (PlayerHUDThreadStarted == true && PlayerHUDThreadCompleted == false)
            {
                GameGenThreadCompleted = false;
            }
            // This is raised only after all the content above is loaded and the HUD thread, if it
            // was started, has completed.
            GameGenThreadCompleted = true;
        }



        /// <summary>
        /// Returns from play to the main menu by reopening the menu and rebuilding the local player
        /// from the menu's active player.
        /// </summary>
        private void BackToMenu(GameTime gameTime)
        {

            // The star-field particles get a one-second duration while the menu is showing.
            starFieldParts.settings.Duration = TimeSpan.FromSeconds(1);



            ShowingHandBook = false;
            // The menu is put back into its open, running state with both closing flags cleared,
            // and then ResetButtons restores its buttons.
            MainMenu.Closed = false;
            MainMenu.Closing = false;
            MainMenu.Open = true;
            MainMenu.Running = true;
            MainMenu.ResetButtons();
            // Integer division puts the player at the screen centre. A 1280 by 720 back buffer
            // gives (640, 360), and an odd width such as 1281 also gives 640.
            Vector2 PlayerLocation = new Vector2((base.GraphicsDevice.PresentationParameters.BackBufferWidth / 2),
                (base.GraphicsDevice.PresentationParameters.BackBufferHeight / 2));

            LocalPlayer.Initialize(MainMenu.ActivePlayer, PlayerLocation);
            // Options are assigned after Initialize, so the game's current gameOptions are what
            // LocalPlayer holds when this returns.
            LocalPlayer.GameOptions = gameOptions;
        }

        
    }
}
