/*
 * Sets up a solar system for play and creates the local player. ThreadedSystemGenerationAsync
 * fills the fifteen-entry cargo table and builds the system's structures. It then starts a worker
 * thread running PlanetGen and, while that runs, continues on the calling thread: it rebuilds the
 * nearby-sector list, loads save slots and options, tops up missions, scatters background stars,
 * filters missions and brings in pursuing enemies. PlayerHUDInit replaces LocalPlayer with a new
 * object, so it has to run before system generation, or the values written into LocalPlayer there
 * would be lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;

namespace SpacePirates
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        // background thread for planet generation
        Thread PlanetGenWorker;

        /// <summary>
        /// save game slots
        /// </summary>
        public static GameSaveSlot[] SaveGames;

        /// <summary>
        /// this sets up the system, starting a background thread
        /// which makes the planets and suns for the system.
        /// </summary>
        private void ThreadedSystemGenerationAsync()
        {
                // initialize hud
                PlayerHUD.Initialize(graphics, spriteBatch, spriteFont, Content);
                
                // make up cargo catagories
                CargoCatagory = new cargoCats[15];
                // The array index is the category's identity, so an entry must keep its slot when
                // edited. Indices 0 to 6 and 12 are low-tech, 7 is mid-tech, 8 and 10 are weapons,
                // 9 and 11 are heavy weapons, and 13 and 14 are mission cargo.
                CargoCatagory[0] = new cargoCats();
                CargoCatagory[0].Name = "Food";
                CargoCatagory[0].Description = "Basic universal foodstuffs and nutritional suppliments.  The most commonly traded legal commodity. ";
                CargoCatagory[0].ExporterInfo = "Most systems produce at varying levels. Cheapest units come from agricultural planets and systems. ";
                CargoCatagory[0].ImporterInfo = "All non-agricultural systems depend on food imports.  Advanced systems may pay more for premium, specialist foods. ";
                CargoCatagory[0].CargoClass = (int)CargoClass.cc_Low_Tech_Items;
                // Price and Stock are starting values for this category. Stock 32 means 32 units
                // are offered when the market opens.
                CargoCatagory[0].Price = 54.5f;
                CargoCatagory[0].Stock = 32;
                CargoCatagory[0].LegalHere = true;
                CargoCatagory[0].Icon = Content.Load<Texture2D>("HUDAssets\\food");

                // Each entry follows the same pattern: construct, set text fields, set class,
                // price and stock, mark it legal, then load its icon through the content pipeline.
                CargoCatagory[1] = new cargoCats();
                CargoCatagory[1].Name = "Medical supplies";
                CargoCatagory[1].Description = "Essential medical supplies and equipment. ";
                CargoCatagory[1].ExporterInfo = "Most systems produce medical supplies to some extent, but few are " +
                    "dedicated producers.  Some systems with useful indigenous plants or animals provide excellent products. ";
                CargoCatagory[1].ImporterInfo = "All systems need this stuff.  Some systems are prone to specific diseases, and these provide ready markets. ";
                CargoCatagory[1].CargoClass = (int)CargoClass.cc_Low_Tech_Items;
                // At 66.2 against 54.5 for food, medical supplies are the second-cheapest low-tech
                // good after food and ore.
                CargoCatagory[1].Price = 66.2f;
                CargoCatagory[1].Stock = 12;
                CargoCatagory[1].LegalHere = true;
                CargoCatagory[1].Icon = Content.Load<Texture2D>("HUDAssets\\medical supplies");

                // Basic machinery and advanced machinery (index 3) are both low-tech class despite
                // their names, so class-based rules treat them alike.
                CargoCatagory[2] = new cargoCats();
                CargoCatagory[2].Name = "Basic machinery";
                CargoCatagory[2].Description = "Simple(ish) mechanical parts.  Gearboxes, motors, generators, heavy plant.  Just old-style brutal machines. ";
                CargoCatagory[2].ExporterInfo = "Systems rich in ore usually produce - and consume - huge amounts of this junk. ";
                CargoCatagory[2].ImporterInfo = "Low-tech systems are always glad of machinery. ";
                CargoCatagory[2].CargoClass = (int)CargoClass.cc_Low_Tech_Items;
                CargoCatagory[2].Price = 82.1f;
                CargoCatagory[2].Stock = 19;
                CargoCatagory[2].LegalHere = true;
                CargoCatagory[2].Icon = Content.Load<Texture2D>("HUDAssets\\basic machinery");

                // Advanced machinery is priced at 102.2, above basic machinery's 82.1, though both
                // share a class.
                CargoCatagory[3] = new cargoCats();
                CargoCatagory[3].Name = "Advanced machinery";
                CargoCatagory[3].Description = "Specialist mechanical equipment including droids, nanobots, plasma hydraulics and electric monks. ";
                CargoCatagory[3].ExporterInfo = "Moderately advanced systems produce both general consumption and bespoke engineering. ";
                CargoCatagory[3].ImporterInfo = "Advanced manufacturing and high-culture systems require lots of advanced machinery for various reasons. ";
                CargoCatagory[3].CargoClass = (int)CargoClass.cc_Low_Tech_Items;
                CargoCatagory[3].Price = 102.2f;
                CargoCatagory[3].Stock = 43;
                CargoCatagory[3].LegalHere = true;
                CargoCatagory[3].Icon = Content.Load<Texture2D>("HUDAssets\\advanced machinery");

                // Electronics has 167 units of starting stock, one of the larger figures in the
                // table.
                CargoCatagory[4] = new cargoCats();
                CargoCatagory[4].Name = "Electronics";
                CargoCatagory[4].Description = "Comms equipment, trading systems, higher function AI subsystems, things that flash and go beep. ";
                CargoCatagory[4].ExporterInfo = "Advanced technological systems usually sell this stuff on in bulk. ";
                CargoCatagory[4].ImporterInfo = "Most systems above cave-dwellers use electronics, especially consumerist systems. ";
                CargoCatagory[4].CargoClass = (int)CargoClass.cc_Low_Tech_Items;
                CargoCatagory[4].Price = 132.2f;
                CargoCatagory[4].Stock = 167;
                CargoCatagory[4].LegalHere = true;
                CargoCatagory[4].Icon = Content.Load<Texture2D>("HUDAssets\\electronics");

                // Ore shares food's price of 54.5 but has by far the biggest starting stock, 1398
                // units.
                CargoCatagory[5] = new cargoCats();
                CargoCatagory[5].Name = "Ore";
                CargoCatagory[5].Description = "Raw materials used to produce alloys.  You can buy mining droids and drill out asteroids yourself. ";
                CargoCatagory[5].ExporterInfo = "Even backwards systems can produce ore in amounts that can be traded between systems. ";
                CargoCatagory[5].ImporterInfo = "Foundry systems are dotted around the galaxy, needing even larger amounts of ore. ";
                CargoCatagory[5].CargoClass = (int)CargoClass.cc_Low_Tech_Items;
                CargoCatagory[5].Price = 54.5f;
                CargoCatagory[5].Stock = 1398;
                CargoCatagory[5].LegalHere = true;
                CargoCatagory[5].Icon = Content.Load<Texture2D>("HUDAssets\\ore");

                // Alloys are priced at 95.8, nearly double ore's 54.5.
                CargoCatagory[6] = new cargoCats();
                CargoCatagory[6].Name = "Alloys";
                CargoCatagory[6].Description = "Chemically engineered metals, used in everything from map pins to space stations. ";
                CargoCatagory[6].ExporterInfo = "Foundry systems chuck out millions of tonnes of the stuff for peanuts. ";
                CargoCatagory[6].ImporterInfo = "Systems looking to upgrade or repair infrastructure, or " +
                    "looking to smash up someone else's, can't get enough. ";
                CargoCatagory[6].CargoClass = (int)CargoClass.cc_Low_Tech_Items;
                CargoCatagory[6].Price = 95.8f;
                CargoCatagory[6].Stock = 114;
                CargoCatagory[6].LegalHere = true;
                CargoCatagory[6].Icon = Content.Load<Texture2D>("HUDAssets\\alloys");

                // Rare elements is the only mid-tech entry. Its icon texture is also reused by the
                // bonus item and mission cargo entries.
                CargoCatagory[7] = new cargoCats();
                CargoCatagory[7].Name = "Rare elements";
                CargoCatagory[7].Description = "Hard to find pure elements, including the really unstable stuff.  ";
                CargoCatagory[7].ExporterInfo = "Rare elements can be a byproduct of foundries, or come from mining. ";
                CargoCatagory[7].ImporterInfo = "Higher tech systems use it for some types of weaponry. ";
                CargoCatagory[7].CargoClass = (int)CargoClass.cc_Mid_Tech_Items;
                CargoCatagory[7].Price = 155.3f;
                CargoCatagory[7].Stock = 6;
                CargoCatagory[7].LegalHere = true;
                CargoCatagory[7].Icon = Content.Load<Texture2D>("HUDAssets\\rare elements");

                // Light weaponry is the first non-low-tech entry with a weapons class. It starts
                // as legal here like every other entry in this table.
                CargoCatagory[8] = new cargoCats();
                CargoCatagory[8].Name = "Light weaponry";
                CargoCatagory[8].Description = "Defensive, personal and small ship-mounted weapons.  Permit required in some systems. ";
                CargoCatagory[8].ExporterInfo = "A small number of medium-tech systems manufacture personal-scale" +
                    " weapons, usually those who also export heavy weaponry. ";
                CargoCatagory[8].ImporterInfo = "There's a demand in most systems, but in many you'll need to get a permit. ";
                CargoCatagory[8].CargoClass = (int)CargoClass.cc_Weapons;
                CargoCatagory[8].Price = 210.2f;
                CargoCatagory[8].Stock = 26;
                CargoCatagory[8].LegalHere = true;
                CargoCatagory[8].Icon = Content.Load<Texture2D>("HUDAssets\\light weaponary");

                // Heavy weaponry has the highest price among tradeable goods, 476.9, and only 2
                // units of stock.
                CargoCatagory[9] = new cargoCats();
                CargoCatagory[9].Name = "Heavy weaponry";
                CargoCatagory[9].Description = "Battle-grade weapons which can destroy anything from space stations to entire planets. ";
                CargoCatagory[9].ExporterInfo = "High-tech systems are usually key producers of this evil junk. ";
                CargoCatagory[9].ImporterInfo = "Despots, dictators and idiots buy by the freighterload. ";
                CargoCatagory[9].CargoClass = (int)CargoClass.cc_Heavy_Weapons;
                CargoCatagory[9].Price = 476.9f;
                CargoCatagory[9].Stock = 2;
                CargoCatagory[9].LegalHere = true;
                CargoCatagory[9].Icon = Content.Load<Texture2D>("HUDAssets\\heavy weaponary");

                // Slaves are given the same weapons class as light weaponry (index 8), so any
                // class-based check treats them together.
                CargoCatagory[10] = new cargoCats();
                CargoCatagory[10].Name = "Slaves";
                CargoCatagory[10].Description = "Droids that bleed.  Not nice, but there's a substantial trade in slaves of " +
                    "one sort or another.  Many systems will shoot slave traders on sight. ";
                CargoCatagory[10].ExporterInfo = "Very poor systems, or very warlike systems, will have a lot of " +
                    "spare people to sell on. ";
                CargoCatagory[10].ImporterInfo = "Heavy manufacturing systems, and those which are quite well-to-do, " +
                    "provide ready markets for slaves. ";
                CargoCatagory[10].CargoClass = (int)CargoClass.cc_Weapons;
                CargoCatagory[10].Price = 300.2f;
                CargoCatagory[10].Stock = 18;
                CargoCatagory[10].LegalHere = true;
                CargoCatagory[10].Icon = Content.Load<Texture2D>("HUDAssets\\slaves");

                // Psychoactives share the heavy-weapons class with index 9 and start with a single
                // unit in stock.
                CargoCatagory[11] = new cargoCats();
                CargoCatagory[11].Name = "Psychoactives";
                CargoCatagory[11].Description = "Narcotic compounds of many sorts.  Some systems allow them, some don't.  " +
                    "Expect a rough ride from law enforcement. ";
                CargoCatagory[11].ExporterInfo = "Although rare, producers and exporters can be found but these systems " +
                    "are by definition lawless, dangerous and to be avoided. ";
                CargoCatagory[11].ImporterInfo = "The elite seem to have a predeliction for psychoactives. ";
                CargoCatagory[11].CargoClass = (int)CargoClass.cc_Heavy_Weapons;
                CargoCatagory[11].Price = 421.5f;
                CargoCatagory[11].Stock = 1;
                CargoCatagory[11].LegalHere = true;
                CargoCatagory[11].Icon = Content.Load<Texture2D>("HUDAssets\\psycoactives");

                // Entertainment items return to the low-tech class, but their price of 255.5 is
                // higher than either weapons-class item.
                CargoCatagory[12] = new cargoCats();
                CargoCatagory[12].Name = "Entertainment items";
                CargoCatagory[12].Description = "A range of items designed to cheer the user, from low-tech SP3s to " +
                    "amazing, top-of-the-range X-2Pi devices. ";
                CargoCatagory[12].ExporterInfo = "Most reasonably advanced systems produce some kind of entertainment, " +
                    "in addition to which there are specialist systems which produce little else. ";
                CargoCatagory[12].ImporterInfo = "Everyone likes a bit of fun once in a while! ";
                CargoCatagory[12].CargoClass = (int)CargoClass.cc_Low_Tech_Items;
                CargoCatagory[12].Price = 255.5f;
                CargoCatagory[12].Stock = 154;
                CargoCatagory[12].LegalHere = true;
                CargoCatagory[12].Icon = Content.Load<Texture2D>("HUDAssets\\entertainment items");

                // The bonus item has zero stock, so it starts with none on sale. Its 500 price is
                // the highest in the table.
                CargoCatagory[13] = new cargoCats();
                CargoCatagory[13].Name = "Bonus Item";
                CargoCatagory[13].Description = "This is a bonus item, which grants you special abilities for a short time or can be sold on. ";
                CargoCatagory[13].ExporterInfo = "These items are gifts from local law enforcement in return for " +
                    "dealing with transient scum. ";
                CargoCatagory[13].ImporterInfo = "Any market will gladly buy your powerups. ";
                CargoCatagory[13].CargoClass = (int)CargoClass.cc_MissionCargo;
                CargoCatagory[13].Price = 500.0f;
                CargoCatagory[13].Stock = 0;
                CargoCatagory[13].LegalHere = true;
                CargoCatagory[13].Icon = Content.Load<Texture2D>("HUDAssets\\rare elements");

                // Mission cargo has zero price and zero stock, so it is not offered at any price
                // on the market.
                CargoCatagory[14] = new cargoCats();
                CargoCatagory[14].Name = "Mission Cargo";
                CargoCatagory[14].Description = "You're carrying this item as part of a mission. ";
                CargoCatagory[14].ExporterInfo = "Check your roster to see where this came from. ";
                CargoCatagory[14].ImporterInfo = "Your roster will tell you where to deliver this item. ";
                CargoCatagory[14].CargoClass = (int)CargoClass.cc_MissionCargo;
                CargoCatagory[14].Price = 0;
                CargoCatagory[14].Stock = 0;
                CargoCatagory[14].LegalHere = true;
                CargoCatagory[14].Icon = Content.Load<Texture2D>("HUDAssets\\rare elements");

                //create structures
                PlanetGenThreadStarted = false;
                // Both flags are cleared before structures are built, so any code polling them
                // sees generation as not started during GenerateStructs.
                PlanetGenThreadEnded = false;
                
                // initstart records the wall-clock time before structure generation begins.
                DateTime initstart;
                initstart = DateTime.Now;
                // GenerateStructs receives the cargo table just built, so the cargo entries must
                // be filled in before this call.
                CurrentSolarSystem.GenerateStructs(CargoCatagory,
                    DefaultUpgrades, graphics, Content);
                // CurrentPlanet is reset and the structures are generated before the worker
                // starts. Thread.Start makes those writes visible to PlanetGen.
                CurrentPlanet = 0;
                // PlanetGen runs on PlanetGenWorker while the rest of this method continues on the
                // calling thread. Nothing below waits for it.
                PlanetGenThread =
                    new ThreadStart(PlanetGen);
                PlanetGenWorker = new Thread(PlanetGenThread);
                PlanetGenWorker.Start();
                // The started flag is set only after Start returns.
                PlanetGenThreadStarted = true;
                PlanetGenThreadEnded = false;

                // LocalSector is cleared first so that rebuilding it on later entries does not
                // duplicate systems.
                LocalSector.Clear();
                // Every system in Sector gets its distance measured from the current system's
                // position and gets its own index stored in SectorIndex.
                for (Int32 count = 0; count < Game1.Sector.Count; count++)
                {
                    Game1.Sector[count].CalcDist(
                        Game1.Sector[LocalPlayer.CurrentSolarSystem].Position);
                    Game1.Sector[count].SectorIndex = count;
                    // The cut-off is strict. A system at 749.9 joins LocalSector and one at
                    // exactly 750 does not.
                    if (Game1.Sector[count].DistFromCurrentSystem < 750)
                    {
                        LocalSector.Add(Game1.Sector[count]);
                    }
                }

                // game should start smoothly, so set up initial values
                GameTime tempTime = new GameTime();
                // The player is placed in normal space, and the current system is marked visited
                // before anything else reads that state.
                LocalPlayer.IntoHyperSpace = false;
                Game1.Sector[LocalPlayer.CurrentSolarSystem].Visited = true;

                // Saved data is loaded only when all four conditions hold: a device exists, the
                // game is not in trial mode, storage is valid, and the save file is present.
                // Otherwise the options and slots already in memory stay.
                if (playerDevice != null
                    && !Guide.IsTrialMode
                    && playerDevice.HasValidStorageDevice
                    && playerDevice.FileExists("NewSaveGames"))
                {
                    // LoadSaveGames and LoadGameOptions are callbacks that receive the named
                    // files. Game options are copied into LocalPlayer only after they are loaded.
                    playerDevice.Load("NewSaveGames", LoadSaveGames);
                    playerDevice.Load("NewGameOptions", LoadGameOptions);
                    LocalPlayer.GameOptions = gameOptions;

                    // load sound volume levels
                    MediaPlayer.Volume = gameOptions[2].currentSetting / 10.0f;
                    WeaponsFX.SetVolume(gameOptions[1].currentSetting / 10.0f);
                }

                // The loop always walks five slots whether or not anything was loaded, so
                // SaveGames must hold at least five entries by this point.
                for (Int32 count = 0; count < 5; count++)
                {
                    // A slot that is null or has an empty title is replaced with a fresh slot
                    // titled EMPTY, so menus have a title to show for every slot.
                    if (SaveGames[count] == null || SaveGames[count].SlotTitle == "")
                    {
                        SaveGames[count] = new GameSaveSlot();
                        SaveGames[count].SlotTitle = "EMPTY";
                    }
                }

                // generate missions
                while (Game1.Sector[LocalPlayer.CurrentSolarSystem].Missions.Count < 40)
                {
                    // Missions are added until the current system holds 40. If it already has 40
                    // or more, as on a return visit, none are generated.
                    Mission newMission = new Mission();
                    // Each mission draws from the shared Rnd plus the current system's seeds and
                    // name seed, and it receives the whole Sector list along with the current
                    // system index.
                    newMission.GenBasicMission(Rnd, (Int32)CurrentSolarSystem.Seed1,
                        (Int32)CurrentSolarSystem.Seed2, CurrentSolarSystem.NameSeed1, LocalPlayer.CurrentSolarSystem,
                        Game1.Sector);
                    Game1.Sector[LocalPlayer.CurrentSolarSystem].Missions.Add(newMission);
                }

                // background stars
                starFieldParts.settings.Duration = TimeSpan.FromSeconds(60);
                // A fresh Random is used here rather than Rnd, so the star layout does not consume
                // values from the generator used for missions and escorts.
                Random rand = new Random();
                // Fifteen thousand stars are placed. dist1 falls in 0 to 850000, and Y is
                // rand.Next(140000) minus 70000, so Y falls in -70000 to 69999.
                for (Int32 starindex = 0; starindex < 15000; ++starindex)
                {
                    // distance from center of highway where star will be
                    float dist1 = (float)rand.NextDouble() * 850000;
                    
                    // angle at which star will appear relative to highway
                    float angle = (float)rand.NextDouble() * 360;
                    
                    // position the star using the generated values
                    Vector3 pos = new Vector3((float)((dist1) * Math.Sin(angle)),
                        (rand.Next(140000)-70000), (float)((dist1) * Math.Cos(angle)));

                    // Stars get zero velocity, so they stay where they were placed for the
                    // 60-second particle duration set above.
                    starFieldParts.AddParticle(pos, Vector3.Zero);
                }

                // make list of missions available to this player
                AvailableMissions.Clear();
                // Only missions the player qualifies for are listed. With a ranking of 3, a
                // mission whose MinRanking is 5 is skipped. Missions with no description are also
                // left out.
                foreach (Mission x in Game1.Sector[LocalPlayer.CurrentSolarSystem].Missions)
                {
                    if (x.MinRanking <= LocalPlayer.Ranking &&
                        x.MissionDescription != null)
                    {
                        AvailableMissions.Add(x);
                    }
                }
                // The count is cached on the player after filtering.
                LocalPlayer.AvailableMissionCount = AvailableMissions.Count();

                //produce enemies from enemy collection outside system and add them
                List<aiPlayer> arrivingEnemies = new List<aiPlayer>();
                // Matching enemies are gathered into arrivingEnemies first and removed in a second
                // loop. This way ExternalEnemies is not modified while foreach enumerates it,
                // which standard collections reject with an exception.
                foreach (aiPlayer x in ExternalEnemies)
                {
                    if (x.CurrentSolarSystem == LocalPlayer.CurrentSolarSystem)
                    {
                        arrivingEnemies.Add(x);
                    }
                }

                foreach (aiPlayer x in arrivingEnemies)
                {
                    // warn player - enemy is out there
                    ExternalEnemies.Remove(x);
                    // The warning cue plays once for each arriving enemy, with or without escorts.
                    Cue warning = WeaponsSoundBank.GetCue("Droid Chatter-01");
                    warning.Play();
                    // The two pop-ups appear only for targets with escorts. A target with no
                    // escorts arrives after just the sound cue.
                    if (x.Escorts > 0)
                    {
                        PlayerHUD.AddPopUp("Mission target " + x.Name + " is in\nthis system with " +
                            x.Escorts.ToString() + " escorts.", WarningIcon, WarningBar);
                        PlayerHUD.AddPopUp("Kill the escorts first.", WarningIcon, WarningBar);
                    }
                    // The target is added to Enemies before its escorts, so it sits ahead of them
                    // in the list.
                    Enemies.Add(x);
                    if (x.Escorts > 0)
                    {
                        // spawn escorts
                        for (int count = 0; count < x.Escorts; ++count)
                        {
                            // One escort is created for each count of x.Escorts, and each gets its
                            // own engine type.
                            aiPlayer tempship = new aiPlayer();
                            // Rnd.Next(5) returns 0 to 4. The checks map 1 to 9, 2 to 12, 3 to 13
                            // and 4 to 14, and 0 stays 0. A roll of 3 gives engine type 13.
                            Int32 tempengtype = Rnd.Next(5);
                            if( tempengtype == 1)
                            {
                                tempengtype = 9;
                            }
                            if (tempengtype == 2)
                            {
                                tempengtype = 12;
                            }
                            if (tempengtype == 3)
                            {
                                tempengtype = 13;
                            }
                            if (tempengtype == 4)
                            {
                                tempengtype = 14;
                            }
                            // Every escort starts at the local player's position with the same
                            // fixed values, and each uses the shared tempTime built earlier.
                            tempship.Initialize(tempTime, TargetType.AIEscort, 0, ShipMode.EscortShip,
                            tempengtype, LocalPlayer.Position, 23);
                            // Escorts are named after their target plus the loop index. A target
                            // named Raider with two escorts gets Raider-0 and Raider-1.
                            tempship.Name = x.Name + "-" + count.ToString();
                            tempship.IsEscort = true;
                            tempship.IsMissionEnemy = true;
                            // Escorts carry no bounty and are flagged as both escort and mission
                            // enemy.
                            tempship.Bounty = 0;
                            Enemies.Add(tempship);
                        }
                    }
                }

                //default awards
                LocalPlayer.KillsMedal = Content.Load<Texture2D>("Awards\\empty");
                // All five medals point to the one loaded empty texture, so each slot shows it
                // until a real award replaces it.
                LocalPlayer.CargoMedal = LocalPlayer.KillsMedal;
                LocalPlayer.RacesMedal = LocalPlayer.KillsMedal;
                LocalPlayer.MissionsMedal = LocalPlayer.KillsMedal;
                LocalPlayer.SystemsMedal = LocalPlayer.KillsMedal;
                // done with system
                HarryEnemiesDone = false;
                // Both Harry flags are reset so that process begins fresh for this system.
                HarryInProgress = false;

                // make sure this isn't called again
                SysGenThreadCompleted = true;
        }

        /// <summary>
        /// Must run before ThreadedSystemGenerationAsync, because it creates a new LocalPlayer and
        /// any earlier object is discarded along with the state written into it.
        /// </summary>
        private void PlayerHUDInit()
        {
            // create local player object

            LocalPlayer = new localPlayer();
            // Integer division gives the centre. A 1280 by 720 back buffer yields (640, 360), and
            // an odd width such as 1281 truncates to 640.
            Vector2 screenCentre = new Vector2(
                GraphicsDevice.PresentationParameters.BackBufferWidth / 2,
                GraphicsDevice.PresentationParameters.BackBufferHeight / 2);

            // construct player from screen values
            LocalPlayer.Initialize(PlayerIndex.One, screenCentre);

            // set game options in player struct from loaded settings
            LocalPlayer.GameOptions = gameOptions;
            // Dying is cleared so the new player does not begin in a death sequence.
            LocalPlayer.Dying = false;

            // default awards
            LocalPlayer.KillsMedal = Content.Load<Texture2D>("Awards\\empty");
            // The medal setup matches the defaults in system generation, so both paths leave the
            // player with empty medals.
            LocalPlayer.CargoMedal = LocalPlayer.KillsMedal;
            LocalPlayer.RacesMedal = LocalPlayer.KillsMedal;
            LocalPlayer.MissionsMedal = LocalPlayer.KillsMedal;
            LocalPlayer.SystemsMedal = LocalPlayer.KillsMedal;

            // initialize player's HUD
            PlayerHUD.Initialize(graphics, spriteBatch, spriteFont, Content);

            // done
            PlayerHUDThreadCompleted = true;
        }
    }
}
