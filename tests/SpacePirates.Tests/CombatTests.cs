/*
 * Plays whole game sessions through GameRun.Play, each from the start. A script of waits, frame
 * counts and pad inputs drives the session. Each "wait" hands its name to the test's callback,
 * which can move ships, crates or the player, copy game state into the test's locals, and return
 * whether that wait is over. The assertions run only after the session ends, so every value
 * checked is one that a callback captured. Player and Enemies are looked up again on every call
 * rather than cached. Each test returns without asserting anything unless GameRun.InOwnProcess
 * allows it.
 */
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpacePirates;
using Xunit;

// Combat, power-ups and deployables, racing, awards: each a trial game from the start, driven by
// the pad. Ships, crates and the player are placed with Set where flying there is impractical;
// the rules themselves run through the game's own code.
public class CombatTests
{
    static localPlayer Player(Game1 game) => GameRun.Get<localPlayer>(game, "LocalPlayer");

    static List<aiPlayer> Enemies(Game1 game) => GameRun.Get<List<aiPlayer>>(game, "Enemies");

    /// <summary>Puts the first enemy 3000 units dead ahead of the player, at rest.</summary>
    static bool EnemyAhead(Game1 game)
    {
        // With no enemy in the system the helper returns false, so a "wait ahead" keeps being
        // retried until the game has one to place.
        if (Enemies(game).Count == 0) return false;
        localPlayer lp = Player(game);
        // The ship is placed afresh on each call, and its velocity is zeroed, so it stays in front
        // of the player while the following frames of input run.
        Enemies(game)[0].Position = lp.Position + lp.Direction * 3000;
        Enemies(game)[0].Velocity = Vector3.Zero;
        return true;
    }

    /// <summary>
    /// Places the player distance units along +Z from its station, at rest. The tests use 20000 for
    /// a spot where weapons are refused and 120000 for one where they work.
    /// </summary>
    static void MoveFromStation(Game1 game, float distance)
    {
        localPlayer lp = Player(game);
        lp.Position = lp.StationPosition + new Vector3(0, 0, distance);
        lp.Velocity = Vector3.Zero;
    }

    static int Launched(localPlayer lp)
    {
        // Counts only the launched missiles and skips null slots, so the result can be compared
        // before and after a button press.
        int n = 0;
        foreach (missile m in lp.Missiles)
            if (m != null && m.Launched) n++;
        return n;
    }

    [Fact]
    public void LasersHitAShipAndAMissileNeedsALockOutsideTheSafeZone()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        // The -1 starting values tell "this step never ran" apart from a recorded 0, so a skipped
        // wait fails the Equal(0, ...) checks.
        int launchedWithoutLock = -1, lasersFromPlayer = 0, hits = 0, shots = 0, launchedInSafeZone = -1, launchedOutside = 0;
        bool warned = false, locked = false;
        // heatAfter starts above heatBefore, so the temperature check fails unless both the "near"
        // and "refused" steps ran.
        float heatBefore = 0, heatAfter = 1;
        Game1 game = GameRun.Play(
            "wait menu\n10 A\nwait space\n30\n" +
            "wait ahead\n10 B\n5\nwait nolock\n" +          // B with no lock: no missile
            "wait ahead\n40 A\nwait fired\n" +              // A held: the front laser fires and hits
            "wait near\n5\nwait ahead\n10 X\n5\nwait ahead\n10 B\n30 A\n5\nwait refused\n" + // lock, then B and A in the safe zone
            "wait far\n5\nwait ahead\n10 B\n5\nwait launched\n30",
            (g, name) =>
            {
                localPlayer lp = Player(g);
                switch (name)
                {
                    case "ahead":
                        return EnemyAhead(g);
                    case "nolock":
                        launchedWithoutLock = Launched(lp);
                        return true;
                    case "fired":
                        // Lasers whose FiredBy is -1 are counted as the player's own. Enemy shots
                        // in the same list are left out.
                        foreach (laser l in GameRun.Get<List<laser>>(g, "Lasers"))
                            if (l.FiredBy == -1) lasersFromPlayer++;
                        hits = lp.Hits;
                        shots = lp.ShotsFired;
                        return true;
                    case "near":
                        MoveFromStation(g, 20000);
                        heatBefore = lp.FrontLaserTemp;
                        return true;
                    case "refused":
                        launchedInSafeZone = Launched(lp);
                        warned = lp.showSafeAreaWeaponWarning;
                        locked = lp.LockAcquired;
                        heatAfter = lp.FrontLaserTemp;
                        return true;
                    case "far":
                        MoveFromStation(g, 120000);
                        return true;
                    case "launched":
                        launchedOutside = Launched(lp);
                        return true;
                }
                return false;
            });
        Assert.Equal(0, launchedWithoutLock);
        Assert.True(lasersFromPlayer > 0);
        Assert.True(hits > 0);
        Assert.True(shots > 0, "the status screen's shots fired were not counted");
        // X is pressed while the enemy is held ahead, so the lock must already stand when B and A
        // are refused. The refusal is then down to the safe zone and not to a missing lock.
        Assert.True(locked);
        Assert.Equal(0, launchedInSafeZone);
        Assert.True(warned);
        // Firing raises FrontLaserTemp, so a reading no higher than the one taken on arrival shows
        // that the held A fired nothing.
        Assert.True(heatAfter <= heatBefore, "a laser fired in the safe zone");
        Assert.Equal(1, launchedOutside);
    }

    [Fact]
    public void MinesPowerUpsAndDeployablesAreUsedFromStock()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        // deployable starts at -2 so that neither an unset value nor index 0 can pass the check
        // for 3.
        int deployable = -2, minesInSafeZone = -1, minesAfter = -1, minesLaid = 0, cycled = -1, wrapped = -1, laserMode = 0, hold = -1;
        int teleportMode = 0, launched = -1;
        bool selecting = false, stillLocked = false;
        float mineFacing = 0;
        Game1 game = GameRun.Play(
            "wait menu\n10 A\nwait space\n30\n" +
            "wait near\n10 RightStickRight\n5\n10 RightStickRight\n5\n10 RightStickDown\n5\nwait selected\n" + // panel 2: the mines, no droids in stock
            "10 RightStick\n5\nwait safe\n" +                   // no mine this close to the station
            "wait far\n10 RightStick\n5\nwait laid\n" +
            "wait powerups\n5\n10 DPadRight\n5\nwait cycled\n10 DPadRight\n5\nwait wrapped\n10 B\n5\nwait used\n" +
            // the teleport on a locked ship asks for a mode; B picks mode 2 and launches nothing
            "wait ahead\n5\nwait ahead\n10 X\n5\nwait ahead\n10 RightStickDown\n5\n10 RightStick\n5\nwait selecting\n10 B\n5\nwait picked",
            (g, name) =>
            {
                localPlayer lp = Player(g);
                switch (name)
                {
                    case "near":
                        MoveFromStation(g, 20000);
                        return true;
                    case "selected":
                        deployable = lp.CurrentDeployable;
                        return true;
                    case "safe":
                        minesInSafeZone = lp.ProxMineCount;
                        return true;
                    case "far":
                        MoveFromStation(g, 120000);
                        return true;
                    case "laid":
                        minesAfter = lp.ProxMineCount;
                        minesLaid = GameRun.Get<List<proximityMine>>(g, "ProxMines").Count;
                        // The dot product of the two directions is 1 when they are parallel. Above
                        // 0.99 allows roughly eight degrees between the mine's facing and the
                        // player's, if both are unit vectors.
                        mineFacing = Vector3.Dot(GameRun.Get<List<proximityMine>>(g, "ProxMines")[0].Direction, lp.Direction);
                        return true;
                    case "powerups":
                        // a laser boost (type 1) and a missile restock (type 0) in the hold
                        foreach (int type in new[] { 1, 0 })
                        {
                            // Each crate of CargoType 13 carries its power-up type in
                            // PurchasedInSystem. Capture is called before the crate goes into the
                            // hold, as it is for any held cargo. The laser boost goes in first, at
                            // index 0.
                            Crate c = new Crate();
                            c.CargoType = 13;
                            c.PurchasedInSystem = type;
                            c.Capture();
                            lp.Hold.Add(c);
                        }
                        // The teleport is granted here so the later steps can open its mode
                        // choice.
                        lp.HasTeleport = true;
                        return true;
                    case "cycled":
                        cycled = lp.ActivePowerUp;
                        return true;
                    case "wrapped":
                        wrapped = lp.ActivePowerUp;
                        return true;
                    case "used":
                        laserMode = lp.LaserMode;
                        hold = lp.Hold.Count;
                        return true;
                    case "ahead":
                        return EnemyAhead(g);
                    case "selecting":
                        selecting = lp.SelectingTeleportMode;
                        return true;
                    case "picked":
                        teleportMode = lp.TeleportMode;
                        launched = Launched(lp);
                        stillLocked = lp.LockAcquired;
                        return true;
                }
                return false;
            });
        Assert.Equal(3, deployable);
        Assert.Equal(8, minesInSafeZone);
        Assert.Equal(7, minesAfter);
        Assert.Equal(1, minesLaid);
        Assert.True(mineFacing > 0.99f, "the mine does not face the way it was laid");
        // Two power-ups are in the hold. The first DPadRight moves ActivePowerUp to 1, and the
        // second wraps it back to 0, the laser boost.
        Assert.Equal(1, cycled);
        Assert.Equal(0, wrapped);
        // B uses the active power-up, the laser boost, which sets LaserMode to 2 and removes its
        // crate. That leaves one crate, the missile restock, in the hold.
        Assert.Equal(2, laserMode);
        Assert.Equal(1, hold);
        Assert.True(selecting);
        Assert.Equal(2, teleportMode);
        Assert.Equal(0, launched);
        Assert.True(stillLocked);
    }

    [Fact]
    public void ARaceStartsAtTheStartPointAndCheckpointsCountOnlyInOrder()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        int afterStart = -1, racers = 0, racersRacing = 0, afterSkip = -1, afterNext = -1, won = 0;
        float cashBefore = 0, cashAfter = 0;
        Game1 game = GameRun.Play(
            "wait menu\n10 A\nwait space\n30\n" +
            "wait start\n5\nwait started\n" +   // five seconds at the start point start the race
            "wait skip\n30\nwait skipped\n" +   // the checkpoint after next does not count
            "wait next\n5\nwait passed\n" +
            "wait finish\n30",
            (g, name) =>
            {
                // The start-up waits are answered before the race and racer fields are read, so
                // those reads happen only once the player is in space.
                if (name == "menu" || name == "space") return false;
                localPlayer lp = Player(g);
                raceTrack race = GameRun.Get<solarSystem>(g, "CurrentSolarSystem").Race;
                List<aiRacer> field = GameRun.Get<List<aiRacer>>(g, "Racers");
                switch (name)
                {
                    case "start":
                        // The player is set on checkpoint 0 on every call until InRaceMode turns
                        // true, so drifting cannot move it off the start point.
                        lp.Position = race.CheckPoints[0].Position;
                        lp.Velocity = Vector3.Zero;
                        return lp.InRaceMode;
                    case "started":
                        afterStart = race.NextCheckPoint;
                        racers = field.Count;
                        foreach (aiRacer r in field)
                            if (r.InRaceMode || r.NextCheckPoint > 0) racersRacing++;
                        return true;
                    case "skip":
                        // NextCheckPoint + 1 is one past the expected checkpoint. With
                        // NextCheckPoint at 1 the player waits at checkpoint 2, and the 30 frames
                        // there must leave the count at 1.
                        lp.Position = race.CheckPoints[race.NextCheckPoint + 1].Position;
                        lp.Velocity = Vector3.Zero;
                        return true;
                    case "skipped":
                        afterSkip = race.NextCheckPoint;
                        return true;
                    case "next":
                        // The player now stands on the expected checkpoint (1), which moves
                        // NextCheckPoint to 2. The cash is recorded here as the baseline for the
                        // prize.
                        lp.Position = race.CheckPoints[race.NextCheckPoint].Position;
                        lp.Velocity = Vector3.Zero;
                        return true;
                    case "passed":
                        afterNext = race.NextCheckPoint;
                        cashBefore = lp.Cash;
                        return true;
                    case "finish":
                        // on through the rest, one checkpoint a frame, to the end
                        if (!lp.InRaceMode)
                        {
                            won = lp.RacesWon;
                            cashAfter = lp.Cash;
                            return true;
                        }
                        // Each frame the player is moved to whichever checkpoint is expected next,
                        // and the wait goes on until the race ends and InRaceMode drops.
                        lp.Position = race.CheckPoints[race.NextCheckPoint].Position;
                        lp.Velocity = Vector3.Zero;
                        return false;
                }
                return false;
            });
        Assert.Equal(1, afterStart);
        Assert.Equal(10, racers);
        // A racer counts as racing if it is in race mode or has already passed a checkpoint, so
        // all 10 must have set off.
        Assert.Equal(10, racersRacing);
        Assert.Equal(1, afterSkip);
        Assert.Equal(2, afterNext);
        Assert.Equal(1, won);
        // Winning pays exactly 1000 on top of the cash held after the second checkpoint.
        Assert.Equal(cashBefore + 1000, cashAfter);
    }

    [Fact]
    public void CollectingTheFiftiethCrateAwardsTheCargoMedalAndARankChangeIsAnnounced()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        int collected = 0;
        bool medal = false;
        List<string> popUps = new List<string>();
        Game1 game = GameRun.Play(
            "wait menu\n10 A\nwait space\n30\n" +
            "wait crate\n10\nwait collected\nwait rank\n10\nwait ranked",
            (g, name) =>
            {
                localPlayer lp = Player(g);
                switch (name)
                {
                    case "crate":
                        // With the count at 49, picking up the one crate ejected 100 units ahead
                        // at rest brings it to 50, which earns the cargo medal.
                        lp.CollectedCargo = 49;
                        Crate c = new Crate();
                        c.CargoType = 1;
                        c.Eject(lp.Position + lp.Direction * 100, Vector3.Zero);
                        GameRun.Get<List<Crate>>(g, "FloatingCargo").Add(c);
                        return true;
                    case "collected":
                        collected = lp.CollectedCargo;
                        // The medal is checked by reference against one texture in the game's
                        // Medals array, not by any value.
                        medal = lp.CargoMedal == GameRun.Get<Microsoft.Xna.Framework.Graphics.Texture2D[,,]>(g, "Medals")[1, 2, 0];
                        return true;
                    case "rank":
                        lp.Ranking = 1.2f;
                        return true;
                    case "ranked":
                        // The pop-ups come from the HUD held in Game1's static field, read through
                        // Game1Hud.
                        foreach (FlashMessage m in GameRun.Get<List<FlashMessage>>(Game1Hud(), "PopUps"))
                            popUps.Add(m.Message);
                        return true;
                }
                return false;
            });
        Assert.Equal(50, collected);
        Assert.True(medal);
        Assert.Contains("50 cargo crates captured!", popUps);
        Assert.Contains("Your ranking has changed!", popUps);
    }

    [Fact]
    public void AMiningDroidFliesToTheNearestAsteroidAndItsOreCrateGoesIntoTheHold()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        int droidsLeft = -1, oreLeft = -1, held = 0;
        bool mining = false;
        Crate ore = null;
        asteroid near = null;
        Game1 game = GameRun.Play(
            "wait menu\n10 A\nwait space\n30\n" +
            "wait near\n5\n10 RightStickRight\n5\n10 RightStickRight\n5\nwait droid\n10 RightStick\n5\n" + // panel 2, deploy
            "wait mining\nwait crate\nwait grab\nwait held",
            (g, name) =>
            {
                localPlayer lp = Player(g);
                // Shields are reset to 10 on every call, whichever wait is running.
                lp.Shields = 10; // ships come back in after the clear; the player must live until the crate is taken
                List<Crate> floating = GameRun.Get<List<Crate>>(g, "FloatingCargo");
                switch (name)
                {
                    case "near":
                        // 6000 units off the nearest asteroid, with four droids in stock and the
                        // system's ships cleared
                        foreach (asteroid a in GameRun.Get<solarSystem>(g, "CurrentSolarSystem").Asteroids)
                            if (near == null || Vector3.Distance(a.Position, lp.Position) < Vector3.Distance(near.Position, lp.Position)) near = a;
                        // The player is put 6000 units along +Z from the nearest asteroid, found
                        // by a linear search over the system's asteroids.
                        lp.Position = near.Position + new Vector3(0, 0, 6000);
                        lp.Velocity = Vector3.Zero;
                        lp.MiningDroidCount = 4;
                        Enemies(g).Clear();
                        return true;
                    case "droid":
                        lp.CurrentDeployable = 0;
                        return true;
                    case "mining":
                        List<miningDroid> droids = GameRun.Get<List<miningDroid>>(g, "MiningDroids");
                        droidsLeft = lp.MiningDroidCount;
                        // The wait holds until exactly one droid exists and it is mining.
                        // Deploying it takes one from stock, so 4 becomes 3.
                        return mining = droids.Count == 1 && droids[0].Mining;
                    case "crate":
                        // one crate every 20 seconds of the clock, made at the asteroid (ships
                        // destroyed elsewhere in the system spill their cargo, ore among it)
                        foreach (Crate c in floating)
                            if ((c.CargoType == 5 || c.CargoType == 7) && Vector3.Distance(c.Position, near.Position) < 100) ore = c;
                        // The asteroid's Ore and HeavyElems are added together; the test expects
                        // 14 once the first crate exists.
                        oreLeft = near.Ore + near.HeavyElems;
                        return ore != null;
                    case "grab":
                        // beside the crate on every frame until it is taken
                        lp.Position = ore.Position + new Vector3(300, 0, 0);
                        lp.Velocity = Vector3.Zero;
                        return ore.Status != 0;
                    case "held":
                        // Taken means both parts hold: the crate is in the hold and no longer
                        // among the floating cargo.
                        held = lp.Hold.Contains(ore) && !floating.Contains(ore) ? 1 : 0;
                        return true;
                }
                return false;
            }, 400);
        Assert.Equal(3, droidsLeft);
        Assert.True(mining);
        Assert.Equal(14, oreLeft);
        Assert.Equal(1, held);
    }

    /// <summary>
    /// Reads the non-public static field PlayerHUD by reflection. GetValue gets null as its target
    /// because the field is static.
    /// </summary>
    static HeadsUp Game1Hud() => (HeadsUp)typeof(Game1).GetField("PlayerHUD", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

    /// <summary>An idle ship placed relative to the player.</summary>
    static aiPlayer Idle(Game1 game, string name, Vector3 offset)
    {
        aiPlayer ship = new aiPlayer();
        ship.Initialize(new GameTime(), TargetType.NONE, -1, ShipMode.NONE, 12, Vector3.Zero, 1);
        // Names are seven characters long. The "look" step uses the first six as a tag and the
        // seventh as the ship's short name.
        ship.Name = name;
        ship.Position = Player(game).Position + offset;
        return ship;
    }

    /// <summary>Sets a ship on another, known to it by name and by its index.</summary>
    static void Chase(aiPlayer chaser, aiPlayer target, int index)
    {
        // A chaser needs all four values set: behaviour, target class, target name and target
        // index into Enemies.
        chaser.ShipBehaviour = ShipMode.AttackOtherAI;
        chaser.TargetClass = TargetType.AI;
        chaser.TargetName = target.Name;
        chaser.TargetIndex = index;
    }

    /// <summary>
    /// Ships refer to each other by index into Enemies. A ship destroyed: a ship chasing it chooses
    /// another target, the later ships' targets follow the shift, and a killer's index past the
    /// list is not read. A ship leaving by hyperspace: targets and last hits follow the shift. An
    /// AI missile that reaches another ship damages that ship.
    /// </summary>
    [Fact]
    public void ShipsKeepTheirTargetsWhenOthersAreDestroyedOrLeave()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        var seen = new List<string>();
        GameRun.Play(
            "wait menu\n10 A\nwait space\n30\n" +
            "wait down\nwait look\nwait leave\nwait look\nwait missile\nwait look\n5",
            (g, name) =>
            {
                List<aiPlayer> en = Enemies(g);
                switch (name)
                {
                    case "down":
                        en.Clear();
                        // Layout: A index 0, B 1, D 2, F 3. B chases A, D points at F (3) and F at
                        // D (2). Once A is destroyed, D and F move to indices 1 and 2, so both
                        // indices must be rewritten.
                        aiPlayer a = Idle(g, "VICTIMA", new Vector3(0, 30000, 0)), b = Idle(g, "CHASERB", new Vector3(5000, 30000, 0));
                        aiPlayer d = Idle(g, "WATCHRD", new Vector3(10000, 30000, 0)), f = Idle(g, "WATCHRF", new Vector3(15000, 30000, 0));
                        en.AddRange(new[] { a, b, d, f });
                        Chase(b, a, 0);
                        d.TargetIndex = 3;
                        f.TargetIndex = 2;
                        a.TakeLaserHit(a.Shields + 1);
                        // Hit last by a ship whose index is past the end of the list.
                        a.LastHitBy = 99;
                        return true;
                    case "look":
                        // Ships the game spawned meanwhile are left out.
                        List<aiPlayer> placed = en.Where(s => new[] { "VICTIM", "CHASER", "WATCHR", "TARGET", "SHOOTR" }.Contains(s.Name.Substring(0, 6))).ToList();
                        seen.Add(string.Join(" ", placed.Select(s => s.Name.Substring(6))));
                        foreach (aiPlayer s in placed)
                            seen.Add(s.Name.Substring(6) + ": " + s.ShipBehaviour + " " + (s.TargetIndex >= 0 && s.TargetIndex < en.Count && s.TargetClass != TargetType.Station ? en[s.TargetIndex].Name.Substring(6) : "-") + " " + s.LastHitBy);
                        return true;
                    case "leave":
                        en.Clear();
                        aiPlayer leaver = Idle(g, "LEAVERG", new Vector3(0, 30000, 0));
                        aiPlayer h = Idle(g, "WATCHRH", new Vector3(5000, 30000, 0)), k = Idle(g, "TARGETK", new Vector3(10000, 30000, 0));
                        en.AddRange(new[] { leaver, h, k });
                        Chase(h, k, 2);
                        // Leaver G is index 0, H 1, K 2. H chases K at 2 and was last hit by K,
                        // and K by G. After G leaves, H should point at 1 and have LastHitBy 1,
                        // while K's hit from G is cleared.
                        h.LastHitBy = 2;
                        k.LastHitBy = 0;
                        leaver.RemoveFromSystem = true;
                        return true;
                    case "missile":
                        en.Clear();
                        aiPlayer x = Idle(g, "SHOOTRX", new Vector3(0, 30000, 0)), y = Idle(g, "TARGETY", new Vector3(5000, 30000, 0));
                        en.AddRange(new[] { x, y });
                        missile m = new missile();
                        // The missile starts at Y's position with FiredBy 0 (X) and sits in X's
                        // first missile slot. A hit on Y should set Y's LastHitBy to 0 and leave X
                        // unharmed.
                        m.Fire(y.Position, Vector3.Forward, 5, Vector3.Up, Vector3.Right, Vector3.Forward * 10);
                        m.FiredBy = 0;
                        x.Missiles[0] = m;
                        return true;
                }
                return false;
            });
        // One destroyed, by an unknown killer: the chaser chose again; D still chases F and F D.
        Assert.Equal("B D F", seen[0]);
        Assert.Equal("D: NONE F -2", seen[2]);
        Assert.Equal("F: NONE D -2", seen[3]);
        // One left: H still chases K and was hit by K; K's hit by the ship that left is forgotten.
        Assert.Equal("H K", seen[4]);
        Assert.Equal("H: AttackOtherAI K 1", seen[5]);
        Assert.Equal("K: NONE - -2", seen[6]);
        // The missile hit Y, from X, and not X.
        Assert.Equal("X Y", seen[7]);
        Assert.Equal("X: NONE - -2", seen[8]);
        Assert.Equal("Y: NONE - 0", seen[9]);
    }
}
