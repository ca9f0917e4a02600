using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SpacePirates;
using Xunit;

/// <summary>
/// Missions, hyperspace, saving and loading, and the trial's gates, played through the game loop.
/// Licences (earned by flying and fighting) and positions far from the station are set up
/// directly; the rules under test run in the game's own code.
/// </summary>
public class SystemsTests
{
    static localPlayer Player(Game1 game) => GameRun.Get<localPlayer>(game, "LocalPlayer");

    static List<FlashMessage> PopUps() => GameRun.Get<List<FlashMessage>>(Game1.PlayerHUD, "PopUps");

    /// <summary>Conditions shared by the tests: "popup:TEXT", "screenN", "unlocked".</summary>
    static bool Common(Game1 game, string name)
    {
        if (name.StartsWith("popup:"))
            return PopUps().Any(p => p.Message.Replace("\n", " ").Contains(name.Substring(6)));
        if (name.StartsWith("screen"))
            return Player(game).OnBoardInUse && Player(game).OnBoardCurrentScreen == int.Parse(name.Substring(6));
        if (name == "unlocked")
            return Player(game).OnBoardInUse && !Player(game).HUDTutorialInProgress;
        return false;
    }

    /// <summary>A new full game: docked at the station, the computer open past its first slides.</summary>
    const string FullGameDocked = "wait menu\n10 A\nwait space\n60\n10 A\n40\n10 A\n40\nwait unlocked\n";

    /// <summary>A player's shot brings the ship down.</summary>
    static void ShootDown(aiPlayer ship)
    {
        ship.Docked = false;
        ship.LastHitBy = -1;
        ship.TakeLaserHit(ship.Shields + 1);
    }

    /// <summary>Puts the player at rest 2000 units from the station, where Y docks.</summary>
    static void ToStation(Game1 game)
    {
        localPlayer p = Player(game);
        p.Position = GameRun.Get<solarSystem>(game, "CurrentSolarSystem").Station.Position + new Vector3(2000, 0, 0);
        p.Velocity = Vector3.Zero;
    }

    static string Screens(string trigger, int count)
    {
        return string.Concat(Enumerable.Repeat("10 " + trigger + "\n20\n", count));
    }

    /// <summary>
    /// Screens seen for the first time in the full game: each shows its walkthrough slide, which
    /// locks the computer until A dismisses it.
    /// </summary>
    static string NewScreens(int count)
    {
        return string.Concat(Enumerable.Repeat("10 RightTrigger\n20\n10 A\n40\n", count));
    }

    /// <summary>Puts the nav map reticle on a system, as the left stick would.</summary>
    static void Aim(Game1 game, int system)
    {
        localPlayer p = Player(game);
        Vector3 here = Game1.Sector[p.CurrentSolarSystem].Position;
        Vector3 there = Game1.Sector[system].Position;
        Point c = Game1.PlayerHUD.MapDisplayRectangle.Center;
        p.NavMapRetPosition = new Vector2(c.X, c.Y) + new Vector2(there.X - here.X, there.Z - here.Z) * p.NavMapZoom;
    }

    static float Distance(int a, int b)
    {
        Vector3 pa = Game1.Sector[a].Position, pb = Game1.Sector[b].Position;
        return Vector2.Distance(new Vector2(pa.X, pa.Z), new Vector2(pb.X, pb.Z));
    }

    [Fact]
    public void TrialRefusesJumpsMissionsAndSavingAndEndsInTheMenu()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Environment.SetEnvironmentVariable("SPACEPIRATES_DATA", Directory.CreateTempSubdirectory().FullName);
        bool noDevice = false;
        int current = -1, target = -1;
        Game1 game = GameRun.Play(
            "wait menu\n10 A\nwait space\n60\n" +
            "10 RightStick\n30\nwait unlocked\n" +
            Screens("RightTrigger", 3) + "wait screen3\n10 A\nwait popup:hyperspace jumps in trial mode\n" +
            Screens("RightTrigger", 2) + "wait screen5\nwait offered\n10 A\nwait popup:this mission in trial mode\n" +
            Screens("RightTrigger", 2) + "wait screen7\n10 B\nwait popup:DISABLED in trial mode\n" +
            "wait endtrial\nwait menu\n30",
            (g, name) =>
            {
                if (name == "offered")
                {
                    // The offer at ranking 0 is drawn at random and may be empty: one of the
                    // station's missions is offered as if it had been drawn.
                    List<Mission> offered = Game1.AvailableMissions;
                    if (offered.Count == 0)
                        offered.Add(Game1.Sector[Player(g).CurrentSolarSystem].Missions.First(m => m.MissionDescription != null));
                    return true;
                }
                if (name == "endtrial")
                {
                    noDevice = GameRun.Get<PlayerSaveDevice>(g, "playerDevice") == null;
                    current = Player(g).CurrentSolarSystem;
                    target = Player(g).TargetSolarSystem;
                    // The game is bought during play.
                    Guide.IsTrialMode = false;
                    return true;
                }
                return Common(g, name);
            }, 600);

        Assert.True(noDevice);
        Assert.Equal(current, target);
        Assert.False(GameRun.Get<bool>(game, "MainGameRunning"));
    }

    /// <summary>
    /// Two games on one save folder, each in its own process: the first saves to slot 1, loads the
    /// empty slot 4 (nothing happens) and slot 1 back; the second continues from the menu's "Last
    /// Saved Game".
    /// </summary>
    [Fact]
    public void SaveLoadAndLastSavedGame()
    {
        if (Environment.GetEnvironmentVariable("GAMERUN_CHILD") != "1")
        {
            Environment.SetEnvironmentVariable("SPACEPIRATES_DATA", Directory.CreateTempSubdirectory().FullName);
            Environment.SetEnvironmentVariable("SYSTEMS_PHASE", "save");
            GameRun.InOwnProcess(GetType());
            Environment.SetEnvironmentVariable("SYSTEMS_PHASE", "continue");
            GameRun.InOwnProcess(GetType());
            return;
        }
        Guide.IsTrialMode = false;
        string folder = Path.Combine(Environment.GetEnvironmentVariable("SPACEPIRATES_DATA"), "SpacePirates", "One");
        if (Environment.GetEnvironmentVariable("SYSTEMS_PHASE") == "save")
            SaveAndLoad(folder);
        else
            Continue();
    }

    static void SaveAndLoad(string folder)
    {
        int cashSaved = 0;
        Game1 game = GameRun.Play(
            // New game: docked at the station with the computer open.
            // Licences as if earned: no walkthrough, and no flight tutorial, which refuses loading.
            FullGameDocked + "wait earn\n" + Screens("LeftTrigger", 1) + "wait unlocked\nwait screen7\n" +
            // Save to slot 1 (file N0) with B.
            "10 B\nwait popup:Game Save Complete\n" +
            // Loading the empty slot 4 does nothing; slot 1 brings the game back.
            "wait spoil\n" + Screens("LeftStickDown", 3) + "10 A\n30\nwait empty-load\n" + Screens("LeftStickUp", 3) +
            "10 A\nwait reloading\nwait space\n30",
            (g, name) =>
            {
                localPlayer p = Player(g);
                if (name == "menu" || name == "space") return false;
                switch (name)
                {
                    case "earn":
                        p.HasStationLicence = true;
                        p.HasHyperSpaceLicence = true;
                        p.Cash = 4321;
                        return true;
                    case "spoil":
                        // A change after the save, undone by the load.
                        cashSaved = (int)p.Cash;
                        p.Cash += 5000;
                        return true;
                    case "empty-load":
                        Assert.Equal(3, p.SelectedSaveSlot);
                        Assert.Equal(cashSaved + 5000, (int)p.Cash);
                        return true;
                    case "reloading":
                        return GameRun.Get<bool>(g, "CreatingSolarSystem");
                }
                return Common(g, name);
            }, 600);

        Assert.Equal(4321, cashSaved);
        Assert.Equal(cashSaved, (int)Player(game).Cash);
        Assert.True(File.Exists(Path.Combine(folder, "N0")));
        Assert.Equal(cashSaved, (int)Game1.SaveGames[0].Cash);
    }

    static void Continue()
    {
        bool lastSavedEnabled = false;
        Game1 game = GameRun.Play(
            "wait menu\n10 LeftStickLeft\n30\n10 LeftStickRight\n10\nwait tile\n10 A\nwait space\n30",
            (g, name) =>
            {
                if (name == "tile")
                {
                    Menu menu = GameRun.Get<Menu>(g, "MainMenu");
                    lastSavedEnabled = menu.Tiles[1].Enabled;
                    return menu.CurrentItem == 1;
                }
                return false;
            }, 600);
        Assert.True(lastSavedEnabled);
        // The newest save is slot 1's.
        Assert.Equal(4321, (int)Player(game).Cash);
        Assert.Equal(Game1.SaveGames[0].InSystem, Player(game).CurrentSolarSystem);
    }

    /// <summary>
    /// Missions and a jump: nothing is accepted without the hyperspace licence; with it a passenger
    /// boards, a second does not fit, a cargo run is loaded, a contact's hunting trip is accepted
    /// from the inbox; a target beyond the jump range is not taken, the passenger's destination is;
    /// the jump arrives there and autosaves, the hunted ship's escorts and then the ship are shot
    /// down, the cargo run fails on its clock, the passenger is delivered at the station and a
    /// pickup's goods load.
    /// </summary>
    [Fact]
    public void MissionsAndHyperspaceJump()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Environment.SetEnvironmentVariable("SPACEPIRATES_DATA", Directory.CreateTempSubdirectory().FullName);
        Guide.IsTrialMode = false;
        Mission taxi = null, courier = null, pickup = null, hunt = null;
        int start = -1, cargo = 0;
        float rankBefore = 0, cashAtDock = 0, cashBeforeHunt = 0;
        var seen = new List<string>();
        Game1 game = GameRun.Play(
            FullGameDocked +
            NewScreens(5) + "wait unlocked\nwait screen5\n10 A\nwait popup:until you have your hyperspace licence\n" +
            "wait pick-taxi\n10 A\nwait popup:Passenger boarded\n" +
            // A second passenger does not fit: one berth.
            "wait pick-taxi-2\n10 A\nwait popup:enough room on board\n" +
            "wait pick-courier\n10 A\nwait popup:Mission cargo loaded\n" +
            // A contact's hunting trip, offered in the inbox and accepted with B then A.
            Screens("LeftTrigger", 4) + "wait screen1\nwait offer\n10 B\n20\nwait reply\n10 A\nwait popup:Mission accepted\n" +
            // Nav map: a system beyond the jump range is not taken; the taxi's destination is.
            Screens("RightTrigger", 2) + "wait screen3\nwait aim-far\n10 A\n20\nwait not-targeted\nwait aim-end\n10 A\n20\nwait targeted\n" +
            // Close the computer, pick the nav panel icon and jump.
            "10 RightStick\n30\n" + Screens("RightStickRight", 3) + "10 RightStick\n120\nwait arrived\n60\n" +
            // The hunted ship and its escorts are here: the escorts go first, then the target.
            "wait escorts\nwait popup:no escorts left\nwait hunted\nwait popup:All targets destroyed\n" +
            // The cargo run's clock runs out; then dock at the destination with the passenger.
            "wait expire\n10\nwait popup:MISSION OVERDUE\nwait near-station\n10 Y\nwait popup:Mission Completed\n30",
            (g, name) =>
            {
                localPlayer p = Player(g);
                if (name == "menu" || name == "space") return false;
                foreach (FlashMessage f in PopUps())
                    if (!seen.Contains(f.Message)) seen.Add(f.Message);
                switch (name)
                {
                    case "pick-taxi":
                    case "pick-taxi-2":
                    case "pick-courier":
                        // Licences as if earned, autosave to slot 2 (file N1); choose the
                        // nearest delivery of the type.
                        p.HasHyperSpaceLicence = true;
                        p.HasStationLicence = true;
                        p.GameOptions[3].currentSetting = 2;
                        start = p.CurrentSolarSystem;
                        List<Mission> offered = Game1.AvailableMissions;
                        MissionType type = name == "pick-courier" ? MissionType.Courier : MissionType.Taxi;
                        // The offer at ranking 0 is a few missions drawn at random: the nearest
                        // of the type in the station's list is offered as if it were one of them.
                        Mission pick = Game1.Sector[start].Missions.Where(m => m.Type == type && m.MissionDescription != null).OrderBy(m => Distance(start, m.EndSystem)).First();
                        // The passenger goes to a system within the jump range (fuel 6.8 at the
                        // start); where the draw has none, to the nearest other system.
                        if (type == MissionType.Taxi && Distance(start, pick.EndSystem) > p.Fuel * 4)
                            pick.EndSystem = Enumerable.Range(0, Game1.Sector.Count).Where(i => Distance(start, i) > 1).OrderBy(i => Distance(start, i)).First();
                        if (!offered.Contains(pick))
                        {
                            pick.MinRanking = 0;
                            offered.Add(pick);
                            p.AvailableMissionCount = offered.Count;
                        }
                        if (name == "pick-taxi") taxi = pick;
                        if (name == "pick-courier")
                        {
                            courier = pick;
                            // A contact's pickup, as if accepted from its offer: the goods wait
                            // at the passenger's destination, for the contact's home here.
                            pickup = new Mission { Type = MissionType.Pickup, StartSystem = start, EndSystem = start, ActionSystem = taxi.EndSystem, MissionCargo = 3, MissionDuration = TimeSpan.FromHours(1) };
                            p.EnrolledMissions.Add(pickup);
                        }
                        p.SelectedMission = offered.IndexOf(pick);
                        return true;
                    case "offer":
                        Contact contact = new Contact();
                        contact.Initialize(start, 1, false);
                        hunt = new Mission { Type = MissionType.FindAndKill, StartSystem = start, EndSystem = start, ActionSystem = taxi.EndSystem, MainTargetName = "HUNTED1", Reward = 9000, MissionDuration = TimeSpan.FromHours(1), MissionContact = contact };
                        p.Inbox.Insert(0, new PlayerMessage { From = contact.Name, Title = "Hunting trip", Body = "", Class = 3, CanReply = true, OfferedMission = hunt });
                        p.SelectedMessage = 0;
                        return true;
                    case "reply":
                        return p.SelectedMessage == 0 && p.MessageScreenMode == 1;
                    case "escorts":
                    case "hunted":
                        List<aiPlayer> ships = GameRun.Get<List<aiPlayer>>(g, "Enemies").Where(e => name == "escorts" ? e.IsEscort && e.Name.StartsWith("HUNTED1") : e.Name == "HUNTED1").ToList();
                        if (ships.Count == 0) return false;
                        cashBeforeHunt = p.Cash;
                        ships.ForEach(ShootDown);
                        return true;
                    case "aim-far":
                        int far = Enumerable.Range(0, Game1.Sector.Count).OrderBy(i => Math.Abs(Distance(start, i) - p.Fuel * 4 * 1.5f)).First();
                        Assert.True(Distance(start, far) > p.Fuel * 4);
                        Aim(g, far);
                        return true;
                    case "not-targeted":
                        return p.TargetSolarSystem == start;
                    case "aim-end":
                        Assert.True(Distance(start, taxi.EndSystem) <= p.Fuel * 4, "the taxi's destination is out of jump range");
                        Aim(g, taxi.EndSystem);
                        return true;
                    case "targeted":
                        return p.TargetSolarSystem == taxi.EndSystem;
                    case "arrived":
                        return p.CurrentSolarSystem == taxi.EndSystem && GameRun.Get<bool>(g, "MainGameRunning") && !GameRun.Get<bool>(g, "CreatingSolarSystem");
                    case "expire":
                        // The new system's offer leaves out the missions above the ranking.
                        Assert.DoesNotContain(Game1.AvailableMissions, m => m.MinRanking > p.Ranking);
                        rankBefore = p.Ranking;
                        cargo = courier.MissionCargo;
                        courier.TimeMissionActive = courier.MissionDuration + TimeSpan.FromSeconds(1);
                        return true;
                    case "near-station":
                        ToStation(g);
                        cashAtDock = p.Cash;
                        return true;
                }
                return Common(g, name);
            }, 900);

        localPlayer player = Player(game);
        Assert.True(Game1.Sector[taxi.EndSystem].Visited);
        // The jump's slides are nine different pictures.
        Assert.Equal(9, GameRun.Get<Microsoft.Xna.Framework.Graphics.Texture2D[]>(game, "InterSysSlides").Take(9).Distinct().Count());
        // The arrival autosaved.
        Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("SPACEPIRATES_DATA"), "SpacePirates", "One", "N1")));
        Assert.Equal(taxi.EndSystem, Game1.SaveGames[1].InSystem);
        // The hunting trip paid in full, with the escorts down before the target.
        Assert.True(hunt.FinishedPart1 && hunt.FinishedPart2);
        Assert.Contains(seen, m => m.StartsWith("All targets destroyed!  Mission Complete!"));
        Assert.Equal(cashBeforeHunt + 9000, cashAtDock, 2);
        // The cargo run failed on its clock, the passenger was delivered and paid; the pickup's
        // goods were loaded on docking, to be delivered at home.
        Assert.Equal(new[] { pickup }, player.EnrolledMissions);
        Assert.True(pickup.FinishedPart1);
        Assert.Equal(0, player.Passengers);
        Assert.Contains(seen, m => m.StartsWith("Mission Completed!"));
        Assert.Equal(cashAtDock + taxi.Reward, player.Cash, 2);
        Assert.Equal(rankBefore - courier.Reward / 20000 + taxi.Reward / 60000, player.Ranking, 4);
        Assert.Equal(2, player.CompletedMissions);
        // The late cargo stays in the hold as ordinary goods, beside the pickup's crates.
        Assert.Equal(cargo + 3, player.Hold.Count);
        Assert.Equal(3, player.Hold.Count(c => c.CargoType == 14));
    }

    /// <summary>
    /// A heist: its target ship appears in the action system; with it locked, the teleport's
    /// cargo mode takes the goods only when all of them fit in the hold, and docking at the
    /// contact's station delivers them for the reward. Shooting a hunting trip's escort whose
    /// guarded ship is gone counts it as the last. A courier run and a second heist due on the
    /// frame of docking are delivered late: their goods are taken and nothing is paid.
    /// </summary>
    [Fact]
    public void HeistGoodsTeleportedFromTheTargetAndDelivered()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Environment.SetEnvironmentVariable("SPACEPIRATES_DATA", Directory.CreateTempSubdirectory().FullName);
        Guide.IsTrialMode = false;
        Mission heist = null, hunt = null;
        float cash = 0;
        string teleport = "10 RightStick\n5\nwait selecting\n10 A\n5\n";
        Game1 game = GameRun.Play(
            FullGameDocked + "wait heist\n10 RightStick\n60\nwait far\n" +
            // Lock the target; panel 2, the teleport; cargo mode (A).
            "wait ahead\n5\nwait ahead\n10 X\n5\nwait ahead\n10 RightStickRight\n5\n10 RightStickRight\n5\n10 RightStickDown\n5\n" +
            teleport + "wait popup:enough space for your mission cargo\nwait fits\nwait ahead\n" + teleport + "wait popup:has been captured\n" +
            "wait lone-escort\nwait popup:no escorts left\n" +
            "wait near-station\n10 Y\nwait popup:Mission Completed\nwait popup:in time\n30",
            (g, name) =>
            {
                localPlayer p = Player(g);
                if (name == "menu" || name == "space") return false;
                aiPlayer target = heist == null ? null : GameRun.Get<List<aiPlayer>>(g, "Enemies").FirstOrDefault(e => e.Name == heist.MainTargetName);
                switch (name)
                {
                    case "heist":
                        // Licences as if earned, a teleport bought, and a heist as if accepted
                        // from a contact whose station is here.
                        p.HasStationLicence = true;
                        p.HasHyperSpaceLicence = true;
                        p.HasTeleport = true;
                        heist = new Mission { Type = MissionType.Heist, StartSystem = p.CurrentSolarSystem, ActionSystem = p.CurrentSolarSystem, EndSystem = p.CurrentSolarSystem, MainTargetName = "HEIST12", MissionCargo = p.HoldCapacity + 1, Reward = 5000, MissionDuration = TimeSpan.FromHours(1) };
                        p.EnrolledMissions.Add(heist);
                        return true;
                    case "far":
                        solarSystem here = GameRun.Get<solarSystem>(g, "CurrentSolarSystem");
                        p.Position = here.Station.Position + new Vector3(0, 0, 120000);
                        p.Velocity = Vector3.Zero;
                        return true;
                    case "ahead":
                        if (target == null) return false;
                        target.Position = p.Position + p.Direction * 3000;
                        target.Velocity = Vector3.Zero;
                        return true;
                    case "selecting":
                        return p.SelectingTeleportMode;
                    case "fits":
                        Assert.False(heist.FinishedPart1);
                        heist.MissionCargo = 2;
                        return true;
                    case "lone-escort":
                        hunt = new Mission { Type = MissionType.FindAndKill, StartSystem = p.CurrentSolarSystem, ActionSystem = p.CurrentSolarSystem, EndSystem = p.CurrentSolarSystem, MainTargetName = "HUNTED9", Reward = 9000, MissionDuration = TimeSpan.FromHours(1) };
                        p.EnrolledMissions.Add(hunt);
                        aiPlayer escort = new aiPlayer();
                        escort.Initialize(new GameTime(), TargetType.NONE, -1, ShipMode.NONE, 12, p.Position, 1);
                        escort.Name = "HUNTED9-0";
                        escort.IsEscort = escort.IsMissionEnemy = true;
                        escort.Bounty = 0;
                        GameRun.Get<List<aiPlayer>>(g, "Enemies").Add(escort);
                        ShootDown(escort);
                        return true;
                    case "near-station":
                        Assert.True(heist.FinishedPart1);
                        Assert.True(hunt.FinishedPart1);
                        p.EnrolledMissions.Remove(hunt);
                        Assert.Equal(2, p.Hold.Count(c => c.CargoType == 14));
                        ToStation(g);
                        cash = p.Cash;
                        // Due after the next frame's clock: docking on the next frame delivers
                        // them on the frame after, late.
                        TimeSpan due = TimeSpan.FromMinutes(10), active = due - g.TargetElapsedTime * 1.5;
                        p.EnrolledMissions.Add(new Mission { Type = MissionType.Escort, StartSystem = p.CurrentSolarSystem, EndSystem = p.CurrentSolarSystem, MissionCargo = 2, Reward = 700, MissionDuration = due, TimeMissionActive = active });
                        p.EnrolledMissions.Add(new Mission { Type = MissionType.Heist, StartSystem = p.CurrentSolarSystem, ActionSystem = p.CurrentSolarSystem, EndSystem = p.CurrentSolarSystem, MissionCargo = 1, Reward = 900, MissionDuration = due, TimeMissionActive = active, FinishedPart1 = true, MissionContact = new Contact { Name = "LATE" } });
                        // Courier crates have no owner; the heist's belong to its contact.
                        foreach (string owner in new[] { null, null, "LATE" })
                        {
                            Crate crate = new Crate { CargoType = 14, BelongsTo = owner };
                            crate.Capture();
                            p.Hold.Add(crate);
                        }
                        return true;
                }
                return Common(g, name);
            }, 600);

        localPlayer player = Player(game);
        Assert.Empty(player.EnrolledMissions);
        Assert.DoesNotContain(player.Hold, c => c.CargoType == 14);
        Assert.Equal(cash + 5000, player.Cash, 2);
    }

    /// <summary>
    /// A battle royale (Harry): in its action system the ships come in until the quota is met,
    /// then the order to kill them all; with every ship down the mission pays its reward and the
    /// contact sends thanks. A second one, finished after its ten minutes, ends unpaid.
    /// </summary>
    [Fact]
    public void BattleRoyalePaysOnceEveryShipIsDown()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Environment.SetEnvironmentVariable("SPACEPIRATES_DATA", Directory.CreateTempSubdirectory().FullName);
        Guide.IsTrialMode = false;
        Contact contact = null;
        float cash = 0;
        Game1 game = GameRun.Play(
            FullGameDocked + "wait harry\n10 RightStick\n60\n" +
            "wait popup:Kill everyone in the system\nwait clear\nwait popup:All targets destroyed\n30\n" +
            "wait paid\nwait late\nwait clear\nwait popup:No bonus\n30",
            (g, name) =>
            {
                localPlayer p = Player(g);
                if (name == "menu" || name == "space") return false;
                List<aiPlayer> enemies = GameRun.Get<List<aiPlayer>>(g, "Enemies");
                switch (name)
                {
                    case "harry":
                        // Licences as if earned, and the contact's job as if accepted.
                        p.HasStationLicence = true;
                        p.HasHyperSpaceLicence = true;
                        contact = new Contact();
                        contact.Initialize(p.CurrentSolarSystem, 1, false);
                        p.Contacts.Add(contact);
                        cash = p.Cash;
                        p.EnrolledMissions.Add(new Mission { Type = MissionType.Harry, StartSystem = p.CurrentSolarSystem, ActionSystem = p.CurrentSolarSystem, EndSystem = p.CurrentSolarSystem, Reward = 8000, MissionDuration = TimeSpan.FromHours(1), MissionContact = contact });
                        return true;
                    case "clear":
                        // Every ship in the system is shot down by the player (bounties aside).
                        foreach (aiPlayer e in enemies.Where(e => e.Shields >= 0))
                        {
                            e.Bounty = 0;
                            ShootDown(e);
                        }
                        return enemies.Count == 0;
                    case "paid":
                        return p.EnrolledMissions.Count == 0;
                    case "late":
                        cash = p.Cash;
                        p.EnrolledMissions.Add(new Mission { Type = MissionType.Harry, StartSystem = p.CurrentSolarSystem, ActionSystem = p.CurrentSolarSystem, EndSystem = p.CurrentSolarSystem, Reward = 8000, MissionDuration = TimeSpan.FromHours(1), MissionContact = contact, TimeMissionActive = TimeSpan.FromMinutes(11) });
                        return true;
                }
                return Common(g, name);
            }, 600);

        localPlayer player = Player(game);
        Assert.Empty(player.EnrolledMissions);
        Assert.Equal(cash, player.Cash, 2);
        Assert.Contains(player.Inbox, m => m.From == contact.Name && m.Title == "Nice job!");
        Assert.Equal(2, player.CompletedMissions);
    }

    /// <summary>Draws the one-in-52000 spam roll once; everything else is left to chance.</summary>
    class SpamOnce : Random
    {
        public bool Drawn;
        public override int Next(int maxValue)
        {
            if (maxValue == 52000 && !Drawn) { Drawn = true; return 2; }
            return base.Next(maxValue);
        }
    }

    /// <summary>
    /// Inbox: a spam mail arrives; a contact sends an offer, B on a mail that takes no reply does
    /// nothing, B then A on the offer accepts it; its clock runs out and the contact drops the
    /// player. A hit target is shot down and its reward paid.
    /// </summary>
    [Fact]
    public void ContactOfferSpamAndHitMission()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Environment.SetEnvironmentVariable("SPACEPIRATES_DATA", Directory.CreateTempSubdirectory().FullName);
        Guide.IsTrialMode = false;
        var spam = new SpamOnce();
        Contact contact = null;
        Mission hit = null, offer = null;
        int inbox = 0;
        float cash = 0;
        Game1 game = GameRun.Play(
            FullGameDocked + NewScreens(1) + "wait unlocked\nwait screen1\n" +
            "wait spam\nwait spammed\nwait contact\nwait popup:New Message Recieved\n" +
            // The spam mail below the offer takes no reply.
            "10 LeftStickDown\n20\n10 B\n20\nwait no-reply\n10 LeftStickUp\n20\n10 B\n20\nwait reply\n10 A\nwait popup:Mission accepted\n" +
            "wait expire\nwait popup:MISSION OVERDUE\nwait target\nwait popup:Mission enemy destroyed\n30",
            (g, name) =>
            {
                localPlayer p = Player(g);
                if (name == "menu" || name == "space") return false;
                switch (name)
                {
                    case "spam":
                        inbox = p.Inbox.Count;
                        GameRun.Set(g, "Rnd", spam);
                        return true;
                    case "spammed":
                        return spam.Drawn && p.Inbox.Count == inbox + 1 && p.Inbox[0].Class == 1 && !p.Inbox[0].CanReply && p.Inbox[0].Recieved > DateTime.Now;
                    case "contact":
                        contact = new Contact();
                        contact.Initialize(p.CurrentSolarSystem, 1, false);
                        contact.IsActivated = true;
                        p.Contacts.Add(contact);
                        // A second contact, who sends nothing.
                        Contact other = new Contact();
                        other.Initialize(p.CurrentSolarSystem, 1, false);
                        p.Contacts.Add(other);
                        // A hit job from the station's board, as if accepted there.
                        hit = Game1.Sector.SelectMany(s => s.Missions).First(m => m.Type == MissionType.Hit && m.Reward > 0);
                        p.EnrolledMissions.Add(hit);
                        return true;
                    case "no-reply":
                        return p.SelectedMessage == 1 && p.MessageScreenMode == 0;
                    case "reply":
                        offer = p.Inbox[0].OfferedMission;
                        Assert.Equal(contact.Name, p.Inbox[0].From);
                        return p.SelectedMessage == 0 && p.MessageScreenMode == 1;
                    case "expire":
                        Assert.False(contact.IsActivated);
                        offer.TimeMissionActive = offer.MissionDuration + TimeSpan.FromSeconds(1);
                        return true;
                    case "target":
                        // The hit target is spawned near the player.
                        aiPlayer t = GameRun.Get<List<aiPlayer>>(g, "Enemies").FirstOrDefault(e => e.Name == hit.MainTargetName);
                        if (t == null) return false;
                        cash = p.Cash;
                        ShootDown(t);
                        return true;
                }
                return Common(g, name);
            }, 600);

        localPlayer player = Player(game);
        Assert.Empty(player.EnrolledMissions);
        Assert.DoesNotContain(contact, player.Contacts);
        // The contact's parting mail carries one of the failure subjects.
        string[] failed = { "You lousy kvardvar!", "Gee, thanks for nothin!", "Bad move", "complaint", "You kuzzed up buddy!" };
        Assert.Single(player.Inbox, m => m.From == contact.Name && !m.CanReply && failed.Contains(m.Title));
        Assert.Equal(cash + hit.Reward, player.Cash, 2);
        Assert.Equal(1, player.CompletedMissions);
    }
}
