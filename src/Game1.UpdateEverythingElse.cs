/*
 * Runs one frame of the world around the local player. It spawns mission targets, traders and
 * hostiles; steers and arms every ship in Enemies; resolves laser, missile and mine hits; and
 * turns destroyed ships into rewards, penalties, police, loot and wreckage. Ships refer to each
 * other by their index in Enemies (TargetIndex, LockTargetIndex, LastHitBy, a missile's
 * TargetIndex, a laser's FiredBy), with -1 standing for the local player and -5 for a police shot,
 * so removals from that list are followed by shifting the stored indexes. Destroyed ships are
 * collected by name and removed after the destruction pass, while ships leaving by hyperspace are
 * removed one at a time with ShipLeft called right after each RemoveAt. Police, mining droids,
 * mines, lasers, floating cargo, wreckage, the camera and the radar are updated after the ships,
 * so they see this frame's spawns and removals.
 */
using System.Linq;

namespace SpacePirates
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The order of the phases matters. Spawning runs before the per-ship pass, so new ships
        /// are steered this same frame. AttackingLocalPlayer is counted once before any spawning.
        /// Destruction is reported before any ship leaves the list, so NumShips and LastHitBy still
        /// point at the ships they were recorded against. While FlightTutorialInProgress is set,
        /// the whole spawning block is skipped, but every later pass still runs.
        /// </summary>
        private void UpdateEverythingElse(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // The whole frame time in milliseconds: a 16.7 ms frame adds 16.7, and a 1.2 s
            // frame adds 1200.
            Elapsed += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // The solar system gets both the frame's GameTime and the running Elapsed total, which
            // grows across frames and is not reset anywhere in this method.
            CurrentSolarSystem.Update(gameTime, Elapsed);
            // A new generator is seeded from the millisecond part of the wall clock every frame.
            // It feeds the spawn rolls, planet and target picks, the last argument of Initialize,
            // and explosion jitter. The shared Rnd picks ship models, and each ship's own RndGen
            // drives its firing and lock rolls.
            System.Random RNDThreshold = new System.Random(System.DateTime.Now.Millisecond);

            // Enrol rogue enemies for missions
            if (!LocalPlayer.FlightTutorialInProgress)
            {
                // Mission targets are added only while fewer than 39 ships are present. That
                // ceiling is above the spawn cap of 30 used below, so a system full of traders and
                // hostiles still has room for a mission ship.
                if (Enemies.Count < 39)
                {
                    // Every enrolled mission is checked on every frame. The EnemyNamed(...) == -1
                    // test below is what stops a second copy of the same target from appearing on
                    // the next frame, so the target's Name has to stay equal to MainTargetName
                    // while it lives.
                    foreach (Mission NewMission in LocalPlayer.EnrolledMissions)
                    {
                        // Kidnap targets appear only while the player is in the mission's
                        // ActionSystem and FinishedPart1 is still false.
                        if (NewMission.Type == MissionType.Kidnap && LocalPlayer.CurrentSolarSystem == NewMission.ActionSystem)
                        {
                            if (EnemyNamed(NewMission.MainTargetName) == -1 && !NewMission.FinishedPart1)
                            {
                                aiPlayer rogueEnrolment = new aiPlayer();

                                // Rnd.Next(9) gives 0 to 8. The chain below maps 1 to 9, 2 to 11,
                                // 3 to 0, 4 to 10, 5 to 13, 6 to 14, 7 to 15 and 8 to 16. None of
                                // the new values is tested again further down the chain. A draw of
                                // 0 is left as it is, so model 0 comes from two of the nine draws
                                // and is twice as likely as any other model.
                                int EnemyModel = Rnd.Next(9);

                                if (EnemyModel == 1)
                                    EnemyModel = 9;

                                if (EnemyModel == 2)
                                    EnemyModel = 11;

                                if (EnemyModel == 3)
                                    EnemyModel = 0;

                                if (EnemyModel == 4)
                                    EnemyModel = 10;

                                if (EnemyModel == 5)
                                    EnemyModel = 13;

                                if (EnemyModel == 6)
                                    EnemyModel = 14;

                                if (EnemyModel == 7)
                                    EnemyModel = 15;

                                if (EnemyModel == 8)
                                    EnemyModel = 16;

                                // The target is made in AttackPlayer mode with TargetClass
                                // LocalPlayer and starts at the player's own current position.
                                rogueEnrolment.Initialize(gameTime, TargetType.LocalPlayer, 0, ShipMode.AttackPlayer, EnemyModel, LocalPlayer.Position, 23);
                                rogueEnrolment.Name = NewMission.MainTargetName;
                                rogueEnrolment.IsMissionEnemy = true;
                                // A mission enemy with a zero Bounty is sent, on destruction, to
                                // the kidnap and heist failure handling. The paid mission-kill
                                // branch needs a Bounty above zero.
                                rogueEnrolment.Bounty = 0f;
                                Enemies.Add(rogueEnrolment);
                            }
                        }

                        // Heist targets follow the same rules and the same model table as kidnap
                        // targets, including the ActionSystem check.
                        if (NewMission.Type == MissionType.Heist && LocalPlayer.CurrentSolarSystem == NewMission.ActionSystem)
                        {
                            if (EnemyNamed(NewMission.MainTargetName) == -1 && !NewMission.FinishedPart1)
                            {
                                aiPlayer rogueTarget = new aiPlayer();

                                int EnemyModel = Rnd.Next(9);

                                if (EnemyModel == 1)
                                    EnemyModel = 9;

                                if (EnemyModel == 2)
                                    EnemyModel = 11;

                                if (EnemyModel == 3)
                                    EnemyModel = 0;

                                if (EnemyModel == 4)
                                    EnemyModel = 10;

                                if (EnemyModel == 5)
                                    EnemyModel = 13;

                                if (EnemyModel == 6)
                                    EnemyModel = 14;

                                if (EnemyModel == 7)
                                    EnemyModel = 15;

                                if (EnemyModel == 8)
                                    EnemyModel = 16;

                                rogueTarget.Initialize(gameTime, TargetType.LocalPlayer, 0, ShipMode.AttackPlayer, EnemyModel, LocalPlayer.Position, 23);
                                rogueTarget.Name = NewMission.MainTargetName;
                                rogueTarget.IsMissionEnemy = true;
                                rogueTarget.Bounty = 0f;
                                Enemies.Add(rogueTarget);
                            }
                        }

                        // Hit targets are not tied to ActionSystem. One is spawned in whichever
                        // system the player is in, whenever no ship of that name exists and
                        // FinishedPart1 is false.
                        if (NewMission.Type == MissionType.Hit)
                        {
                            if (EnemyNamed(NewMission.MainTargetName) == -1 && !NewMission.FinishedPart1)
                            {
                                int EnemyModel = Rnd.Next(9);

                                if (EnemyModel == 1)
                                    EnemyModel = 9;

                                if (EnemyModel == 2)
                                    EnemyModel = 11;

                                if (EnemyModel == 3)
                                    EnemyModel = 0;

                                if (EnemyModel == 4)
                                    EnemyModel = 10;

                                if (EnemyModel == 5)
                                    EnemyModel = 13;

                                if (EnemyModel == 6)
                                    EnemyModel = 14;

                                if (EnemyModel == 7)
                                    EnemyModel = 15;

                                if (EnemyModel == 8)
                                    EnemyModel = 16;

                                aiPlayer rogueTarget = new aiPlayer();
                                rogueTarget.Initialize(gameTime, TargetType.LocalPlayer, 0, ShipMode.AttackPlayer, EnemyModel, LocalPlayer.Position, 23);
                                rogueTarget.Name = NewMission.MainTargetName;
                                rogueTarget.IsMissionEnemy = true;
                                // Because Bounty equals the mission Reward, the player receives
                                // the reward through the normal bounty payout when this ship dies.
                                // The positive bounty also sends the kill into the
                                // mission-enemy-destroyed branch, which removes the mission.
                                rogueTarget.Bounty = NewMission.Reward;
                                Enemies.Add(rogueTarget);

                            }
                        }
                    }
                }

                // Determine number of enemies already attacking the player
                AttackingLocalPlayer = 0;
                // This count is taken once, before any spawning. The spawns below compare against
                // this snapshot and do not add to it.
                foreach (aiPlayer ENEMY in Enemies)
                    if (ENEMY.ShipBehaviour == ShipMode.AttackPlayer)
                        AttackingLocalPlayer++;

                // The condition reduces to !HarryInProgress || !HarryEnemiesDone. Outside the
                // Harry event, spawning always runs; during the event it runs only until
                // HarryEnemiesDone is set.
                if (!HarryInProgress || (HarryInProgress && !HarryEnemiesDone))
                {
                    // During the event, once the population reaches the normal cap (16 ships at
                    // ShippingLevel 8, never more than 30), the event's spawning is marked done
                    // and the player is told to clear the system. From then on this block is
                    // skipped for as long as the event lasts.
                    if (HarryInProgress && Enemies.Count >= System.Math.Min(CurrentSolarSystem.ShippingLevel * 2, 30))
                    {
                        HarryEnemiesDone = true;

                        PlayerHUD.AddPopUp("Kill everyone in the system.\nAll of them.", WarningIcon, WarningBar);
                        Microsoft.Xna.Framework.Audio.Cue aC = WeaponsSoundBank.GetCue("Droid Chatter-01");
                        aC.Play();
                    }

                    // Add traders and hostiles until the system's shipping level is reached
                    int RNDThres = RNDThreshold.Next(8000);

                    // The full game and the trial each run their own copy of the same spawning
                    // code. Here, the limit on new player attackers grows with Ranking and shrinks
                    // as LawStrength rises.
                    if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        // The loop refills the system up to Min(ShippingLevel * 2, 30) ships. Each
                        // pass draws a new number from 0 to 7999 and gives it three independent
                        // chances: adding a trader, a hostile that hunts other ships, and a player
                        // attacker. The loop ends only when the count is reached. During the Harry
                        // event the trader branch is off, so new ships come only from the other
                        // two.
                        while (Enemies.Count < System.Math.Min(CurrentSolarSystem.ShippingLevel * 2, 30))
                        {
                            RNDThres = RNDThreshold.Next(8000);

                            // A trader is added when the draw is a multiple of 22 - ShippingLevel.
                            // At ShippingLevel 10 that is one draw in 12, so busier systems add
                            // traders more often. No traders come from this loop during the Harry
                            // event.
                            if ((RNDThres % (22 - CurrentSolarSystem.ShippingLevel)) == 0 && !HarryInProgress)
                            {
                                aiPlayer nextTrader = new aiPlayer();
                                // The trader's planet is drawn from the system's planets and
                                // Planets[nextTarget] is read straight after, so this needs at
                                // least one planet in the system.
                                int nextTarget = RNDThreshold.Next(CurrentSolarSystem.Planets.Count);
                                // 1 + Rnd.Next(3) gives 1, 2 or 3, which the two tests below turn
                                // into models 1, 10 and 15.
                                int nextModel = 1 + Rnd.Next(3);

                                if (nextModel == 2)
                                    nextModel = 10;

                                if (nextModel == 3)
                                    nextModel = 15;

                                nextTrader.Initialize(gameTime, TargetType.Planet, nextTarget, ShipMode.ToPlanet, nextModel,
                                                       CurrentSolarSystem.Planets[nextTarget].Position, RNDThreshold.Next(90));
                                // DistanceThreshold is four radii of the planet at the trader's
                                // TargetIndex; a planet of radius 3000 gives 12000.
                                nextTrader.DistanceThreshold = CurrentSolarSystem.Planets[nextTrader.TargetIndex].Radius * 4;
                                nextTrader.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;
                                Enemies.Add(nextTrader);
                                // The new trader is found as the last entry of Enemies and handed
                                // to ChooseNewAITarget with the shared Rnd, not its own RndGen.
                                ChooseNewAITarget(Enemies[Enemies.Count - 1], Rnd);
                            }

                            // A ship hunter is added when the draw is a multiple of 22 -
                            // LawStrength (one in 17 at LawStrength 5). It also needs at least one
                            // existing ship, because it takes that ship as both its target and its
                            // spawn point.
                            if ((RNDThres % (22 - CurrentSolarSystem.LawStrength)) == 0 && Enemies.Count > 0)
                            {
                                aiPlayer nextEnemy = new aiPlayer();
                                int nextOtherTarget = RNDThreshold.Next(Enemies.Count());

                                // Rnd.Next(6) gives 0 to 5. A draw of 0 stays 0, and 1 to 5 become
                                // 9, 12, 13, 14 and 16.
                                int nextEnemyModel = Rnd.Next(6);

                                if (nextEnemyModel == 1)
                                    nextEnemyModel = 9;

                                if (nextEnemyModel == 2)
                                    nextEnemyModel = 12;

                                if (nextEnemyModel == 3)
                                    nextEnemyModel = 13;

                                if (nextEnemyModel == 4)
                                    nextEnemyModel = 14;

                                if (nextEnemyModel == 5)
                                    nextEnemyModel = 16;

                                // The hunter is created right at its target's position, in
                                // AttackOtherAI mode with TargetClass AI and the drawn index, so
                                // its fight starts at close range.
                                nextEnemy.Initialize(gameTime, TargetType.AI, nextOtherTarget, ShipMode.AttackOtherAI, nextEnemyModel,
                                                       Enemies[nextOtherTarget].Position, RNDThreshold.Next(30));

                                nextEnemy.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;

                                // Models above 12 (13, 14 and 16 in these tables) get LaserPower
                                // 3, which fires the paired green bolts. Every other model,
                                // including 12, gets the single red bolt of power 1.
                                if (nextEnemyModel > 12)
                                    nextEnemy.LaserPower = 3;
                                else
                                    nextEnemy.LaserPower = 1;

                                Enemies.Add(nextEnemy);
                            }

                            // A player attacker is added when the draw is a multiple of (21 -
                            // LawStrength) / 2, which is 8 at LawStrength 5 and 4 at LawStrength
                            // 13. The frame's attacker count must also be below ((Ranking + 2) /
                            // 2) * ((21 - LawStrength) / 10). At Ranking 0 and LawStrength 11 that
                            // allowance is 1 * 1 = 1; at Ranking 4 and LawStrength 1 it is 3 * 2 =
                            // 6.
                            if ((RNDThres % ((21 - CurrentSolarSystem.LawStrength) / 2)) == 0 && (AttackingLocalPlayer <
                                                    (((LocalPlayer.Ranking + 2) / 2) * ((21 - CurrentSolarSystem.LawStrength) / 10))))
                            {
                                aiPlayer ENEMY = new aiPlayer();
                                int nextRNDTarget = RNDThreshold.Next(Enemies.Count());

                                // The range of types widens with rank. (int)Ranking 0 gives
                                // Rnd.Next(1), which is always 0. Rank 3 gives Next(3), so 0 to 2.
                                // Rank 9 gives Next(6), so 0 to 5. Higher ranks reach larger
                                // numbers, which the loop below pulls back.
                                int enemyType = Rnd.Next(1 + (1 + (int)LocalPlayer.Ranking) / 2);
                                // Values above 5 are lowered to 5, which maps to model 16. At rank
                                // 15, Next(9) gives 0 to 8 and four of those nine draws end as 16,
                                // so the heaviest type grows more likely as Ranking rises.
                                while (enemyType > 5)
                                    enemyType--;

                                // Type 0 stays 0, and 1 to 5 become 9, 12, 13, 14 and 16, the same
                                // table the ship hunters use.
                                if (enemyType == 1)
                                    enemyType = 9;

                                if (enemyType == 2)
                                    enemyType = 12;

                                if (enemyType == 3)
                                    enemyType = 13;

                                if (enemyType == 4)
                                    enemyType = 14;

                                if (enemyType == 5)
                                    enemyType = 16;

                                // Player attackers spawn at the player's own position with
                                // TargetClass LocalPlayer.
                                ENEMY.Initialize(gameTime, TargetType.LocalPlayer, 0, ShipMode.AttackPlayer, enemyType,
                                                 LocalPlayer.Position, RNDThreshold.Next(30));

                                ENEMY.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;

                                if (enemyType > 12)
                                    ENEMY.LaserPower = 3;
                                else
                                    ENEMY.LaserPower = 1;

                                Enemies.Add(ENEMY);
                            }
                        }

                        // After the fill loop, one more draw is made per frame. It can add a
                        // trader, a ship hunter or a player attacker while the population is below
                        // Min(ShippingLevel * 2.5, 30), so a system slowly grows past its refill
                        // level. At ShippingLevel 8, for example, the loop fills to 16 ships and
                        // these draws carry it toward 20.
                        RNDThres = RNDThreshold.Next(8000);
                        // Unlike the fill loop, this top-up trader is not held back while the
                        // Harry event runs.
                        if ((RNDThres % (22 - CurrentSolarSystem.ShippingLevel)) == 0 && Enemies.Count < System.Math.Min((CurrentSolarSystem.ShippingLevel * 2.5), 30))
                        {
                            aiPlayer nextTrader = new aiPlayer();
                            int nextTarget = RNDThreshold.Next(CurrentSolarSystem.Planets.Count);
                            // Top-up traders use only models 1 and 10: 1 + Rnd.Next(2) gives 1 or
                            // 2, and 2 becomes 10.
                            int nextModel = 1 + Rnd.Next(2);

                            if (nextModel == 2)
                                nextModel = 10;

                            nextTrader.Initialize(gameTime, TargetType.Planet, nextTarget, ShipMode.ToPlanet, nextModel,
                                                   CurrentSolarSystem.Planets[nextTarget].Position, RNDThreshold.Next(90));
                            nextTrader.DistanceThreshold = CurrentSolarSystem.Planets[nextTrader.TargetIndex].Radius * 4;
                            nextTrader.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;
                            Enemies.Add(nextTrader);
                            ChooseNewAITarget(Enemies[Enemies.Count - 1], Rnd);
                        }

                        // The top-up hunter uses the draw modulo LawStrength itself, so it gets
                        // rarer as LawStrength rises: one draw in 4 at LawStrength 4, one in 16 at
                        // LawStrength 16. Its model comes from the rank-based table, not from
                        // Rnd.Next(6).
                        if ((RNDThres % CurrentSolarSystem.LawStrength) == 0 && Enemies.Count < System.Math.Min((CurrentSolarSystem.ShippingLevel * 2.5), 30) && Enemies.Count > 0)
                        {
                            aiPlayer nextEnemy = new aiPlayer();
                            int nextOtherTarget = RNDThreshold.Next(Enemies.Count());

                            // Because this uses the same rank formula as the player attackers, the
                            // ships hunting each other here also get heavier as the player's
                            // Ranking rises.
                            int nextEnemyType = Rnd.Next(1 + (1 + (int)LocalPlayer.Ranking) / 2);
                            while (nextEnemyType > 5)
                                nextEnemyType--;

                            if (nextEnemyType == 1)
                                nextEnemyType = 9;

                            if (nextEnemyType == 2)
                                nextEnemyType = 12;

                            if (nextEnemyType == 3)
                                nextEnemyType = 13;

                            if (nextEnemyType == 4)
                                nextEnemyType = 14;

                            if (nextEnemyType == 5)
                                nextEnemyType = 16;

                            nextEnemy.Initialize(gameTime, TargetType.AI, nextOtherTarget, ShipMode.AttackOtherAI, nextEnemyType,
                                                   Enemies[nextOtherTarget].Position, RNDThreshold.Next(30));
                            nextEnemy.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;

                            if (nextEnemyType > 12)
                                nextEnemy.LaserPower = 3;
                            else
                                nextEnemy.LaserPower = 1;

                            Enemies.Add(nextEnemy);
                        }

                        // The top-up player attacker is added when the draw is a multiple of
                        // LawStrength / 2 (4 at LawStrength 8). It uses the same attacker
                        // allowance as the fill loop.
                        if ((RNDThres % (CurrentSolarSystem.LawStrength / 2)) == 0 && Enemies.Count < System.Math.Min((CurrentSolarSystem.ShippingLevel * 2.5), 30) && AttackingLocalPlayer <
                            (((LocalPlayer.Ranking + 2) / 2) * ((21 - CurrentSolarSystem.LawStrength) / 10)))
                        {
                            aiPlayer ENEMY = new aiPlayer();

                            int enemyType = Rnd.Next(1 + (1 + (int)LocalPlayer.Ranking) / 2);
                            while (enemyType > 5)
                                enemyType--;

                            if (enemyType == 1)
                                enemyType = 9;

                            if (enemyType == 2)
                                enemyType = 12;

                            if (enemyType == 3)
                                enemyType = 13;

                            if (enemyType == 4)
                                enemyType = 14;

                            if (enemyType == 5)
                                enemyType = 16;

                            ENEMY.Initialize(gameTime, TargetType.LocalPlayer, 0, ShipMode.AttackPlayer, enemyType,
                                             LocalPlayer.Position, RNDThreshold.Next(30));
                            ENEMY.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;

                            if (enemyType > 12)
                                ENEMY.LaserPower = 3;
                            else
                                ENEMY.LaserPower = 1;

                            Enemies.Add(ENEMY);
                        }
                    }
                    // In trial mode, no more than three ships attack the player
                    if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        // In trial mode the fill loop and the top-up match the full game, except
                        // that a player attacker is added only while the attacker count, taken
                        // before spawning, is below 3, whatever the rank or law level.
                        while (Enemies.Count < System.Math.Min(CurrentSolarSystem.ShippingLevel * 2, 30))
                        {
                            RNDThres = RNDThreshold.Next(8000);

                            if ((RNDThres % (22 - CurrentSolarSystem.ShippingLevel)) == 0 && !HarryInProgress)
                            {
                                aiPlayer nextTrader = new aiPlayer();
                                int nextTarget = RNDThreshold.Next(CurrentSolarSystem.Planets.Count);
                                int nextModel = 1 + Rnd.Next(3);

                                if (nextModel == 2)
                                    nextModel = 10;

                                if (nextModel == 3)
                                    nextModel = 15;

                                nextTrader.Initialize(gameTime, TargetType.Planet, nextTarget, ShipMode.ToPlanet, nextModel,
                                                       CurrentSolarSystem.Planets[nextTarget].Position, RNDThreshold.Next(90));
                                nextTrader.DistanceThreshold = CurrentSolarSystem.Planets[nextTrader.TargetIndex].Radius * 4;
                                nextTrader.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;
                                Enemies.Add(nextTrader);
                                ChooseNewAITarget(Enemies[Enemies.Count - 1], Rnd);
                            }

                            if ((RNDThres % (22 - CurrentSolarSystem.LawStrength)) == 0 && Enemies.Count > 0)
                            {
                                aiPlayer nextEnemy = new aiPlayer();
                                int nextOtherTarget = RNDThreshold.Next(Enemies.Count());

                                int nextEnemyModel = Rnd.Next(6);

                                if (nextEnemyModel == 1)
                                    nextEnemyModel = 9;

                                if (nextEnemyModel == 2)
                                    nextEnemyModel = 12;

                                if (nextEnemyModel == 3)
                                    nextEnemyModel = 13;

                                if (nextEnemyModel == 4)
                                    nextEnemyModel = 14;

                                if (nextEnemyModel == 5)
                                    nextEnemyModel = 16;

                                nextEnemy.Initialize(gameTime, TargetType.AI, nextOtherTarget, ShipMode.AttackOtherAI, nextEnemyModel,
                                                       Enemies[nextOtherTarget].Position, RNDThreshold.Next(30));

                                nextEnemy.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;

                                if (nextEnemyModel > 12)
                                    nextEnemy.LaserPower = 3;
                                else
                                    nextEnemy.LaserPower = 1;

                                Enemies.Add(nextEnemy);
                            }

                            // The fixed limit of 3 here takes the place of the rank and
                            // LawStrength allowance used in the full game.
                            if ((RNDThres % ((21 - CurrentSolarSystem.LawStrength) / 2)) == 0 && AttackingLocalPlayer < 3)
                            {
                                aiPlayer ENEMY = new aiPlayer();
                                int nextRNDTarget = RNDThreshold.Next(Enemies.Count());

                                int enemyType = Rnd.Next(1 + (1 + (int)LocalPlayer.Ranking) / 2);
                                while (enemyType > 5)
                                    enemyType--;

                                if (enemyType == 1)
                                    enemyType = 9;

                                if (enemyType == 2)
                                    enemyType = 12;

                                if (enemyType == 3)
                                    enemyType = 13;

                                if (enemyType == 4)
                                    enemyType = 14;

                                if (enemyType == 5)
                                    enemyType = 16;

                                ENEMY.Initialize(gameTime, TargetType.LocalPlayer, 0, ShipMode.AttackPlayer, enemyType,
                                                 LocalPlayer.Position, RNDThreshold.Next(30));

                                ENEMY.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;

                                if (enemyType > 12)
                                    ENEMY.LaserPower = 3;
                                else
                                    ENEMY.LaserPower = 1;

                                Enemies.Add(ENEMY);
                            }
                        }

                        // The trial top-up matches the full game's top-up, again with the attacker
                        // limit fixed at 3.
                        RNDThres = RNDThreshold.Next(8000);
                        if ((RNDThres % (22 - CurrentSolarSystem.ShippingLevel)) == 0 && Enemies.Count < System.Math.Min((CurrentSolarSystem.ShippingLevel * 2.5), 30))
                        {
                            aiPlayer nextTrader = new aiPlayer();
                            int nextTarget = RNDThreshold.Next(CurrentSolarSystem.Planets.Count);
                            int nextModel = 1 + Rnd.Next(2);

                            if (nextModel == 2)
                                nextModel = 10;

                            nextTrader.Initialize(gameTime, TargetType.Planet, nextTarget, ShipMode.ToPlanet, nextModel,
                                                   CurrentSolarSystem.Planets[nextTarget].Position, RNDThreshold.Next(90));
                            nextTrader.DistanceThreshold = CurrentSolarSystem.Planets[nextTrader.TargetIndex].Radius * 4;
                            nextTrader.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;
                            Enemies.Add(nextTrader);
                            ChooseNewAITarget(Enemies[Enemies.Count - 1], Rnd);
                        }

                        if ((RNDThres % CurrentSolarSystem.LawStrength) == 0 && Enemies.Count < System.Math.Min(CurrentSolarSystem.ShippingLevel * 2.5, 30) && Enemies.Count > 0)
                        {
                            aiPlayer nextEnemy = new aiPlayer();
                            int nextOtherTarget = RNDThreshold.Next(Enemies.Count());

                            int nextEnemyType = Rnd.Next(1 + (1 + (int)LocalPlayer.Ranking) / 2);
                            while (nextEnemyType > 5)
                                nextEnemyType--;

                            if (nextEnemyType == 1)
                                nextEnemyType = 9;

                            if (nextEnemyType == 2)
                                nextEnemyType = 12;

                            if (nextEnemyType == 3)
                                nextEnemyType = 13;

                            if (nextEnemyType == 4)
                                nextEnemyType = 14;

                            if (nextEnemyType == 5)
                                nextEnemyType = 16;

                            nextEnemy.Initialize(gameTime, TargetType.AI, nextOtherTarget, ShipMode.AttackOtherAI, nextEnemyType,
                                                   Enemies[nextOtherTarget].Position, RNDThreshold.Next(30));
                            nextEnemy.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;

                            if (nextEnemyType > 12)
                                nextEnemy.LaserPower = 3;
                            else
                                nextEnemy.LaserPower = 1;

                            Enemies.Add(nextEnemy);
                        }

                        if ((RNDThres % (CurrentSolarSystem.LawStrength / 2)) == 0 && Enemies.Count < System.Math.Min(CurrentSolarSystem.ShippingLevel * 2.5, 30) && AttackingLocalPlayer < 3)
                        {
                            aiPlayer ENEMY = new aiPlayer();

                            int enemyType = Rnd.Next(1 + (1 + (int)LocalPlayer.Ranking) / 2);
                            while (enemyType > 5)
                                enemyType--;

                            if (enemyType == 1)
                                enemyType = 9;

                            if (enemyType == 2)
                                enemyType = 12;

                            if (enemyType == 3)
                                enemyType = 13;

                            if (enemyType == 4)
                                enemyType = 14;

                            if (enemyType == 5)
                                enemyType = 16;

                            ENEMY.Initialize(gameTime, TargetType.LocalPlayer, 0, ShipMode.AttackPlayer, enemyType,
                                                LocalPlayer.Position, RNDThreshold.Next(30));
                            ENEMY.CurrentSolarSystem = LocalPlayer.CurrentSolarSystem;

                            if (enemyType > 12)
                                ENEMY.LaserPower = 3;
                            else
                                ENEMY.LaserPower = 1;

                            Enemies.Add(ENEMY);
                        }

                    }
                }
            }

            /////////////////////////////////////////////////////////////////////////////////////////

            ClosestHostile = new Microsoft.Xna.Framework.Vector3(10000000, 10000000, 10000000) + LocalPlayer.Position;

            // AI and Enemy activites
            foreach (aiPlayer ENEMY in Enemies)
            {
                // Determine closest hostile
                if (Microsoft.Xna.Framework.Vector3.Distance(LocalPlayer.Position, ENEMY.Position) <
                    Microsoft.Xna.Framework.Vector3.Distance(LocalPlayer.Position, ClosestHostile))
                {
                    // ClosestHostile starts ten million units out from the player on each axis, so
                    // the first qualifying ship replaces it. The distance test runs before the
                    // hostility test, so a nearer ship that is not hostile leaves ClosestHostile
                    // unchanged and does not block a farther hostile.
                    if (ENEMY.TargetClass == TargetType.LocalPlayer || ENEMY.ShipBehaviour == ShipMode.AttackPlayer)
                        ClosestHostile = ENEMY.Position;
                }

                // Gravity is applied to the ship before any of this frame's hit tests, weapon
                // decisions or steering.
                DoGravity(gameTime, ENEMY, false);

                // The player's sphere, with radius 800, is only used for enemy aiming further
                // down. Enemy hulls are tested against a 400-unit sphere.
                Microsoft.Xna.Framework.BoundingSphere PlayerShieldArea = new Microsoft.Xna.Framework.BoundingSphere();
                PlayerShieldArea.Center = LocalPlayer.Position;
                PlayerShieldArea.Radius = 800;

                Microsoft.Xna.Framework.BoundingSphere ENEMYShipArea = new Microsoft.Xna.Framework.BoundingSphere(ENEMY.Position, 400);

                foreach (laser shot in Lasers)
                {
                    // The 600-unit distance test is a cheap filter; only shots that close have
                    // their beam ray tested against the hull sphere.
                    if (Microsoft.Xna.Framework.Vector3.Distance(shot.Position, ENEMY.Position) < 600)
                    {
                        float? shipLaserIntercept = shot.LaserBeam.Intersects(ENEMYShipArea);
                        // A hit counts only if the beam meets the sphere within ten times the
                        // shot's speed; a shot with speed 50 must reach the sphere within 500
                        // units along its ray.
                        float intercectLimit = shot.Velocity.Length() * 10;
                        // The lifted comparison shipLaserIntercept < intercectLimit is already
                        // false when the ray misses and the result is null. A parked shot with
                        // zero velocity never scores a hit.
                        if (shipLaserIntercept < intercectLimit &&
                            shipLaserIntercept != null && shot.Velocity != Microsoft.Xna.Framework.Vector3.Zero)
                        {
                            // Take the hit
                            ENEMY.TakeLaserHit(1);

                            // Play the sound
                            Microsoft.Xna.Framework.Audio.Cue hit = WeaponsSoundBank.GetCue("FullExplosion");
                            // The listener is placed at the player, facing the camera's chase
                            // direction, and the source at the hit ship, so Apply3D positions the
                            // explosion relative to the player.
                            SoundEar.Velocity = LocalPlayer.Velocity;
                            SoundEar.Position = LocalPlayer.Position;
                            SoundEar.Forward = Camera.ChaseDirection;
                            SoundEar.Up = Camera.Up;
                            SoundSource.Velocity = ENEMY.Velocity;
                            SoundSource.Position = ENEMY.Position;
                            hit.Apply3D(SoundEar, SoundSource);
                            hit.Play();

                            // Explode the laser at intercept point
                            Microsoft.Xna.Framework.Vector3 laserPos = shot.Position;
                            // laserPos was read before this point, so the effects still appear
                            // where the shot was. Shots with Damage below 10 stop at the hit:
                            // velocity and position are zeroed, and a zero position keeps the
                            // laser update pass from moving them. Shots of 10 or more keep flying
                            // and can hit further ships.
                            if (shot.Damage < 10)
                            {
                                shot.Velocity = Microsoft.Xna.Framework.Vector3.Zero;
                                shot.Position = Microsoft.Xna.Framework.Vector3.Zero;
                            }

                            // Add explosion effects
                            explosionSmokeParticles.AddParticle(laserPos, ENEMY.Velocity);

                            // If player is close, add fire
                            if (Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position, LocalPlayer.Position) < 100000)
                            {
                                // The extra fire, plasma and smoke are added only when the hit
                                // ship is within 100000 units of the player.
                                fireParticles.AddParticle(laserPos, ENEMY.Velocity);
                                fireParticles.AddParticle(laserPos, ENEMY.Velocity);
                                plasmaParticles.AddParticle(laserPos, ENEMY.Velocity);
                                smokePlumeParticles.AddParticle(laserPos, ENEMY.Velocity);
                            }

                            // Set LastHitBy
                            ENEMY.LastHitBy = shot.FiredBy;

                            // Shots fired by the local player carry FiredBy -1, and each of their
                            // hits adds to the player's Hits.
                            if (shot.FiredBy == -1)
                                LocalPlayer.Hits++;

                            // A ship the player hits may turn on the player. Model 9 does so on
                            // one hit in ten (RndGen.Next(10) == 5), and model 12 on every hit.
                            // Ships being escorted never switch here.
                            if (ENEMY.LastHitBy == -1 && !ENEMY.IsBeingEscorted)
                            {
                                if (ENEMY.Model == 9 && ENEMY.RndGen.Next(10) == 5)
                                {
                                    ENEMY.ShipBehaviour = ShipMode.AttackPlayer;
                                    ENEMY.TargetClass = TargetType.LocalPlayer;
                                }

                                if (ENEMY.Model == 12)
                                {
                                    ENEMY.ShipBehaviour = ShipMode.AttackPlayer;
                                    ENEMY.TargetClass = TargetType.LocalPlayer;
                                }
                            }

                            // When the hit ship has escorts, one escort is sent after whoever
                            // fired.
                            if (ENEMY.Escorts > 0)
                            {
                                // Trip the escorts
                                int escortIndex = -1;
                                // The scan keeps the highest index of any ship that is an escort
                                // in AIEscort mode. It does not compare that escort's charge with
                                // the ship that was hit.
                                for (int searchEscorts = 0; searchEscorts < Enemies.Count; searchEscorts++)
                                    if (Enemies[searchEscorts].IsEscort && Enemies[searchEscorts].TargetClass == TargetType.AIEscort)
                                        escortIndex = searchEscorts;

                                // A hit by the player sends that escort after the player.
                                if (ENEMY.LastHitBy == -1 && escortIndex != -1)
                                {
                                    Enemies[escortIndex].ShipBehaviour = ShipMode.AttackPlayer;
                                    Enemies[escortIndex].TargetClass = TargetType.LocalPlayer;
                                }

                                // A hit by another ship sends the escort after that shooter's
                                // index, provided LastHitBy still lies inside Enemies.
                                if (escortIndex > -1 && ENEMY.LastHitBy > -1 && ENEMY.LastHitBy < Enemies.Count)
                                {
                                    Enemies[escortIndex].ShipBehaviour = ShipMode.AttackOtherAI;
                                    Enemies[escortIndex].TargetClass = TargetType.AI;
                                    Enemies[escortIndex].TargetIndex = ENEMY.LastHitBy;
                                }
                            }
                        }
                    }
                }

                // Check if missiles hit the enemies
                for (int searchMissiles = 0; searchMissiles < 4; searchMissiles++)
                {
                    // Each of the player's four missile slots is tested against this ship.
                    if (LocalPlayer.Missiles[searchMissiles] != null)
                    {
                        if (LocalPlayer.Missiles[searchMissiles].Launched)
                        {
                            // A Born value equal to the fixed sentinel date marks a missile that
                            // has already hit. Born is set before damage is applied, so later
                            // ships in this same loop see the sentinel and a missile damages only
                            // the first ship it comes within 300 units of.
                            if (LocalPlayer.Missiles[searchMissiles].Born != new System.DateTime(2000, 1, 1))
                            {
                                if (Microsoft.Xna.Framework.Vector3.Distance(LocalPlayer.Missiles[searchMissiles].Position, ENEMY.Position) < 300)
                                {
                                    LocalPlayer.Missiles[searchMissiles].Born = new System.DateTime(2000, 1, 1);
                                    ENEMY.TakeLaserHit(LocalPlayer.Missiles[searchMissiles].Damage);
                                    explosionParticles.AddParticle(ENEMY.Position, ENEMY.Velocity);
                                    explosionSmokeParticles.AddParticle(ENEMY.Position, ENEMY.Velocity);
                                    for (int addFX = 0; addFX < 20; addFX++)
                                    {
                                        projectileTrailParticles.AddParticle(LocalPlayer.Missiles[searchMissiles].Position, LocalPlayer.Missiles[searchMissiles].Velocity / 2);
                                        explosionSmokeParticles.AddParticle(LocalPlayer.Missiles[searchMissiles].Position, LocalPlayer.Missiles[searchMissiles].Velocity);
                                        explosionParticles.AddParticle(LocalPlayer.Missiles[searchMissiles].Position, LocalPlayer.Missiles[searchMissiles].Velocity);
                                        explosionParticles.AddParticle(LocalPlayer.Missiles[searchMissiles].Position, LocalPlayer.Missiles[searchMissiles].Velocity);

                                        // LastHitBy -1 credits the player if this hit destroys the
                                        // ship.
                                        ENEMY.LastHitBy = -1;
                                    }
                                }
                            }
                        }
                    }
                }

                // Determine if proxmines were in the area
                foreach (proximityMine mine in ProxMines)
                {
                    // A mine goes off when a ship comes within 550 units. It deals its Damage,
                    // plays a positioned explosion and credits the player as the last hitter.
                    if (Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position, mine.Position) < 550)
                    {
                        ENEMY.TakeLaserHit(mine.Damage);
                        Microsoft.Xna.Framework.Audio.Cue hit = WeaponsSoundBank.GetCue("FullExplosion");
                        SoundEar.Velocity = LocalPlayer.Velocity;
                        SoundEar.Position = LocalPlayer.Position;
                        SoundEar.Forward = Camera.ChaseDirection;
                        SoundEar.Up = Camera.Up;
                        SoundSource.Velocity = ENEMY.Velocity;
                        SoundSource.Position = ENEMY.Position;
                        hit.Apply3D(SoundEar, SoundSource);
                        hit.Play();
                        explosionParticles.AddParticle(ENEMY.Position, ENEMY.Velocity);
                        for (int addFX = 0; addFX < 10; addFX++)
                        {
                            explosionParticles.AddParticle(mine.Position, Microsoft.Xna.Framework.Vector3.Zero);
                        }
                        explosionSmokeParticles.AddParticle(ENEMY.Position, ENEMY.Velocity);

                        ENEMY.LastHitBy = -1;
                        // The spent mine is moved to the origin instead of being taken out of
                        // ProxMines, because removing it from the list inside this foreach would
                        // throw.
                        mine.Position = Microsoft.Xna.Framework.Vector3.Zero;
                    }
                }

                // Determine if any cargo is close enough to pick up
                int shipsCargo;
                // Pickup takes two steps because FloatingCargo cannot be changed inside its own
                // foreach. The first loop marks each taken crate with Status 1 and counts it; the
                // second loop then removes that many Status 1 crates.
                shipsCargo = 0;
                foreach (Crate bit in FloatingCargo)
                {
                    // A crate is taken only if it is within 200 units, still floating (Status 0),
                    // and the hold has room; a full hold leaves crates alone. ChooseNewAITarget is
                    // called with the ship's own RndGen after every pickup.
                    if (Microsoft.Xna.Framework.Vector3.Distance(bit.Position, ENEMY.Position) < 200 &&
                        bit.Status == 0 && ENEMY.Hold.Count < ENEMY.HoldCapacity)
                    {
                        bit.Status = 1;
                        bit.Capture();
                        ENEMY.Hold.Add(bit);
                        shipsCargo++;
                        ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                    }
                }
                // Each pass removes the first crate with Status 1 and breaks, so the for loop
                // starts again from index 0; with three pickups it runs three times.
                while (shipsCargo > 0)
                {
                    for (int i = 0; i < FloatingCargo.Count; i++)
                    {
                        if (FloatingCargo[i].Status == 1)
                        {
                            shipsCargo--;
                            FloatingCargo.RemoveAt(i);
                            break;
                        }
                    }
                }

                // Determine if the enemy's weapons have located the local player
                // If very close, have a chance of firing
                if (Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position, CurrentSolarSystem.Station.Position) > 50000)
                {
                    // Weapons are used only farther than 50000 units from the station; inside that
                    // radius, ships neither fire, lock nor launch. The firing ray runs from the
                    // ship along its Direction.
                    Microsoft.Xna.Framework.Ray Looking = new Microsoft.Xna.Framework.Ray(ENEMY.Position, ENEMY.Direction);
                    if (ENEMY.ShipBehaviour == ShipMode.AttackPlayer)
                    {
                        float? LocalPlayerIntercept = Looking.Intersects(PlayerShieldArea);
                        // With the player's 800-unit sphere on the ray within 40000 units, the
                        // ship opens fire on one frame in 17 (RndGen.Next(17) == 1).
                        if (LocalPlayerIntercept < 40000 && LocalPlayerIntercept != null && ENEMY.RndGen.Next(17) == 1)
                            ENEMY.FiringLaser = true;

                        // Whatever its aim, an attacker gains a missile lock on the player on one
                        // frame in 300. A lock it already holds is kept unchanged.
                        if (ENEMY.RndGen.Next(300) == 7)
                        {
                            ENEMY.LockAvailable = true;
                            if (!ENEMY.LockAcquired)
                            {
                                ENEMY.LockTargetClass = TargetType.LocalPlayer;
                                ENEMY.LockAcquired = true;
                            }
                        }
                    }

                    // If targeting other AI, then see if the target is close, and then fire

                    if (ENEMY.ShipBehaviour == ShipMode.AttackOtherAI)
                    {
                        Microsoft.Xna.Framework.BoundingSphere oTarget = new Microsoft.Xna.Framework.BoundingSphere();
                        // TargetIndex is checked against the list length before Enemies is
                        // indexed.
                        if (ENEMY.TargetIndex < Enemies.Count)
                        {
                            oTarget.Center = Enemies[ENEMY.TargetIndex].Position;
                            oTarget.Radius = 350;
                            float? oTargetIntercept = Looking.Intersects(oTarget);
                            // Against another ship, the ray test uses a 350-unit sphere out to
                            // 100000 units and a one-in-8 roll. A hit sets laser fire and, if the
                            // ship holds no lock yet, a lock on that ship's index.
                            if (oTargetIntercept < 100000 && oTargetIntercept != null && ENEMY.RndGen.Next(8) == 1)
                            {
                                ENEMY.FiringLaser = true;
                                ENEMY.LockAvailable = true;
                                if (!ENEMY.LockAcquired)
                                {
                                    ENEMY.LockTargetClass = TargetType.AI;
                                    ENEMY.LockTargetIndex = ENEMY.TargetIndex;
                                    ENEMY.LockAcquired = true;
                                }
                            }
                        }
                    }

                    // A held lock turns into a missile launch on about 2 frames in 1000.
                    if (ENEMY.LockAcquired && ENEMY.RndGen.Next(1000) < 2)
                    {
                        if (ENEMY.LockTargetIndex < Enemies.Count || ENEMY.ShipBehaviour == ShipMode.AttackPlayer)
                        {
                            Microsoft.Xna.Framework.Vector3 range;
                            if (ENEMY.LockTargetClass == TargetType.AI && ENEMY.LockTargetIndex < Enemies.Count)
                            {
                                range = ENEMY.Position - Enemies[ENEMY.LockTargetIndex].Position;
                                // Missiles are launched only between 20000 and 200000 units from
                                // the locked target. Closer or farther, FiringMissile stays false
                                // and the lock is kept.
                                if (range != Microsoft.Xna.Framework.Vector3.Zero && range.Length() < 200000 && range.Length() > 20000)
                                {
                                    ENEMY.FiringMissile = true;
                                }
                            }

                            if (ENEMY.LockTargetClass == TargetType.LocalPlayer)
                            {
                                range = ENEMY.Position - LocalPlayer.Position;
                                if (range != Microsoft.Xna.Framework.Vector3.Zero && range.Length() < 200000 && range.Length() > 20000)
                                {
                                    ENEMY.FiringMissile = true;
                                }
                            }
                        }
                    }

                    // FiringLaser is cleared after each volley, so one request produces one
                    // volley.
                    if (ENEMY.FiringLaser)
                    {
                        if (ENEMY.LaserPower == 1)
                        {
                            laser NEWENEMYLASER = new laser();
                            // The bolt starts 300 units ahead of the ship along its Direction.
                            NEWENEMYLASER.Fire(ENEMY.Position + ENEMY.Direction * 300, ENEMY.Direction, ENEMY.LaserPower, 4,
                                               RedLaser, ENEMY.Up, ENEMY.Right);
                            // FiredBy records the shooter's index in Enemies at firing time, and a
                            // hit copies it into LastHitBy. ShipLeft does not adjust it
                            // afterwards.
                            NEWENEMYLASER.FiredBy = Enemies.IndexOf(ENEMY);
                            // A spent slot returned by FirstFreeLaser is reused; -1 means there is
                            // none, and the list grows instead.
                            int lnum = FirstFreeLaser();
                            if (lnum == -1)
                                Lasers.Add(NEWENEMYLASER);
                            else
                                Lasers[lnum] = NEWENEMYLASER;
                            Microsoft.Xna.Framework.Audio.Cue singleFire = WeaponsSoundBank.GetCue("DefLaser");
                            SoundSource.Velocity = ENEMY.Velocity;
                            SoundEar.Velocity = LocalPlayer.Velocity;
                            SoundEar.Forward = Camera.ChaseDirection;
                            SoundEar.Up = Camera.Up;
                            SoundEar.Position = LocalPlayer.Position;
                            SoundSource.Position = ENEMY.Position;
                            SoundSource.Forward = ENEMY.Direction;
                            SoundSource.Up = ENEMY.Up;
                            singleFire.Apply3D(SoundEar, SoundSource);
                            singleFire.Play();
                            ENEMY.FiringLaser = false;
                        }
                        // Power 3 fires two green bolts, 50 units to either side along Right, with
                        // one sound cue for the pair.
                        if (ENEMY.LaserPower == 3)
                        {
                            laser NEWENEMYLASER = new laser();
                            NEWENEMYLASER.Fire(ENEMY.Position + ENEMY.Direction * 300 + ENEMY.Right * -50, ENEMY.Direction, ENEMY.LaserPower, 4,
                                               GreenLaser, ENEMY.Up, ENEMY.Right);
                            NEWENEMYLASER.FiredBy = Enemies.IndexOf(ENEMY);
                            int lnum = FirstFreeLaser();
                            if (lnum == -1)
                                Lasers.Add(NEWENEMYLASER);
                            else
                                Lasers[lnum] = NEWENEMYLASER;

                            Microsoft.Xna.Framework.Audio.Cue doubleFire = WeaponsSoundBank.GetCue("CombatLaser");
                            SoundSource.Velocity = ENEMY.Velocity;
                            SoundEar.Velocity = LocalPlayer.Velocity;
                            SoundEar.Forward = Camera.ChaseDirection;
                            SoundEar.Up = Camera.Up;
                            SoundEar.Position = LocalPlayer.Position;
                            SoundSource.Position = ENEMY.Position;
                            SoundSource.Forward = ENEMY.Direction;
                            SoundSource.Up = ENEMY.Up;
                            doubleFire.Apply3D(SoundEar, SoundSource);
                            doubleFire.Play();
                            NEWENEMYLASER = new laser();
                            NEWENEMYLASER.Fire(ENEMY.Position + ENEMY.Direction * 300 + ENEMY.Right * 50, ENEMY.Direction, ENEMY.LaserPower, 4,
                                               GreenLaser, ENEMY.Up, ENEMY.Right);
                            NEWENEMYLASER.FiredBy = Enemies.IndexOf(ENEMY);
                            lnum = FirstFreeLaser();
                            if (lnum == -1)
                                Lasers.Add(NEWENEMYLASER);
                            else
                                Lasers[lnum] = NEWENEMYLASER;
                            ENEMY.FiringLaser = false;
                        }

                    }

                    // An AI-targeted missile is fired from the loaded slot with the ship's
                    // velocity, locked on the ship's TargetIndex, tagged with the ship's own
                    // index, and given one Update straight away.
                    if (ENEMY.FiringMissile && ENEMY.LockTargetClass == TargetType.AI)
                    {
                        if (ENEMY.Missiles[ENEMY.LoadedMissile] != null)
                        {
                            // If the missile's own TargetIndex no longer lies inside Enemies, the
                            // slot is emptied instead of firing.
                            if (ENEMY.Missiles[ENEMY.LoadedMissile].TargetIndex < Enemies.Count)
                            {
                                ENEMY.Missiles[ENEMY.LoadedMissile].Fire(ENEMY.Position, ENEMY.Direction, 7,
                                                                   ENEMY.Up, ENEMY.Right, ENEMY.Velocity);
                                ENEMY.Missiles[ENEMY.LoadedMissile].LockOn(TargetType.AI, ENEMY.TargetIndex);
                                ENEMY.Missiles[ENEMY.LoadedMissile].FiredBy = Enemies.IndexOf(ENEMY);
                                // The chase point is read through the missile's TargetIndex; if
                                // that indexing throws, the missile chases the origin instead.
                                try
                                {
                                    ENEMY.Missiles[ENEMY.LoadedMissile].ChasePosition =
                                    Enemies[ENEMY.Missiles[ENEMY.LoadedMissile].TargetIndex].Position;
                                }
                                catch
                                {
                                    ENEMY.Missiles[ENEMY.LoadedMissile].ChasePosition = Microsoft.Xna.Framework.Vector3.Zero;
                                }
                                ENEMY.Missiles[ENEMY.LoadedMissile].Update(gameTime);
                            }
                            else
                                ENEMY.Missiles[ENEMY.LoadedMissile] = null;
                        }
                        // The fire flag, the lock and Target are cleared whether or not a missile
                        // was available, so another launch needs a fresh lock.
                        ENEMY.FiringMissile = false;
                        ENEMY.LockAcquired = false;
                        ENEMY.Target = null;
                    }

                    // Missiles are not launched at the player while the player is docked. A launch
                    // also plays a siren and shows an INCOMING MISSILE warning.
                    if (ENEMY.FiringMissile && ENEMY.LockTargetClass == TargetType.LocalPlayer && !LocalPlayer.Docked)
                    {
                        if (ENEMY.Missiles[ENEMY.LoadedMissile] != null)
                        {
                            ENEMY.Missiles[ENEMY.LoadedMissile].Fire(ENEMY.Position, ENEMY.Direction, 7,
                                                               ENEMY.Up, ENEMY.Right, ENEMY.Velocity);
                            ENEMY.Missiles[ENEMY.LoadedMissile].LockOn(TargetType.LocalPlayer, -1);
                            ENEMY.Missiles[ENEMY.LoadedMissile].FiredBy = Enemies.IndexOf(ENEMY);
                            ENEMY.Missiles[ENEMY.LoadedMissile].ChasePosition = LocalPlayer.Position;
                            ENEMY.Missiles[ENEMY.LoadedMissile].Update(gameTime);
                            Microsoft.Xna.Framework.Audio.Cue missileSiren;
                            missileSiren = WeaponsSoundBank.GetCue("IncomingMissileSiren");
                            PlayerHUD.AddPopUp("INCOMING MISSILE!", WarningIcon, WarningBar);
                            missileSiren.Play();
                        }
                        ENEMY.FiringMissile = false;
                        ENEMY.LockAcquired = false;
                        ENEMY.Target = null;
                    }
                }

                // Status effects: smoke while ShieldStatus is positive, explosion sparks while
                // Shields is under 2, and plasma while the ship is heading into hyperspace.
                if (ENEMY.ShieldStatus > 0)
                    smokePlumeParticles.AddParticle(ENEMY.Position, Microsoft.Xna.Framework.Vector3.Zero);

                if (ENEMY.Shields < 2)
                    explosionParticles.AddParticle(ENEMY.Position, Microsoft.Xna.Framework.Vector3.Zero);

                if (ENEMY.InToHyperSpace)
                    plasmaParticles.AddParticle(ENEMY.Position, Microsoft.Xna.Framework.Vector3.Zero);

                // A docked ship is pinned to the station. Once FlowDelay passes it undocks, gets a
                // new FlowDelay 30 seconds ahead, picks a new target and is marked to head for
                // hyperspace.
                if (ENEMY.Docked)
                {
                    ENEMY.Position = CurrentSolarSystem.Station.Position;
                    if (ENEMY.FlowDelay < System.DateTime.Now)
                    {
                        ENEMY.Docked = false;
                        ENEMY.FlowDelay = System.DateTime.Now + new System.TimeSpan(0, 0, 30);
                        ENEMY.ShipBehaviour = ShipMode.ToPlanet;
                        ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                        ENEMY.InToHyperSpace = true;
                    }
                }

                // Hyperspace runs in two timed steps driven by FlowDelay. A ship that undocks at
                // time T starts the jump once T + 30 s has passed and gets a FlowDelay about ten
                // seconds later. It then flies in ToHyperspace mode until that passes, when it is
                // flagged RemoveFromSystem for the removal loop after the destruction pass.
                if (ENEMY.InToHyperSpace && !ENEMY.HyperSpaceInProgress && ENEMY.FlowDelay < System.DateTime.Now)
                {
                    ENEMY.HyperSpaceInProgress = true;
                    ENEMY.FlowDelay = System.DateTime.Now + new System.TimeSpan(0, 0, 10);
                }

                if (ENEMY.HyperSpaceInProgress && ENEMY.InToHyperSpace)
                {
                    ENEMY.ShipBehaviour = ShipMode.ToHyperspace;

                    if (ENEMY.FlowDelay < System.DateTime.Now)
                    {
                        ENEMY.RemoveFromSystem = true;
                        ENEMY.HyperSpaceInProgress = false;
                        ENEMY.InToHyperSpace = false;
                    }
                }

                // Update the target of the AI
                if (!ENEMY.Docked && !ENEMY.RemoveFromSystem && !ENEMY.HyperSpaceInProgress)
                {
                    // Steering runs only for ships that are not docked, leaving or mid-jump. A
                    // planet target is followed by position, and an index past the end of Planets
                    // leads to a new target.
                    if (ENEMY.TargetClass == TargetType.Planet)
                    {
                        if (ENEMY.TargetIndex < CurrentSolarSystem.Planets.Count)
                            ENEMY.ChasePosition = CurrentSolarSystem.Planets[ENEMY.TargetIndex].Position;
                        else
                            ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                    }

                    // An escorted ship heading for a planet starts its jump once its FlowDelay has
                    // passed.
                    if (ENEMY.TargetClass == TargetType.Planet && ENEMY.IsBeingEscorted && ENEMY.FlowDelay < System.DateTime.Now)
                        ENEMY.InToHyperSpace = true;

                    // AI targets are followed through TargetName and EnemyNamed, not through
                    // TargetIndex, so the chase keeps working when indexes shift. A missing or
                    // docked target leads to a new target.
                    if (ENEMY.TargetClass == TargetType.AI && Enemies.Count >= ENEMY.TargetIndex)
                    {
                        int EnemyRealIndex = EnemyNamed(ENEMY.TargetName);
                        if (EnemyRealIndex != -1 && !Enemies[EnemyRealIndex].Docked)
                        {
                            ENEMY.ChasePosition = Enemies[EnemyRealIndex].Position;
                        }
                        else
                            ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                    }

                    if (ENEMY.TargetClass == TargetType.AIEscort)
                    {
                        // The first seven characters of the escort's name are looked up as the
                        // full name of the ship it guards.
                        int SubjectIndex = EnemyNamed(ENEMY.Name.Substring(0, 7));
                        // With the guarded ship gone, the escort becomes an ordinary player
                        // attacker with a bounty of 500, and it stops being an escort or a mission
                        // enemy.
                        if (SubjectIndex == -1)
                        {
                            ENEMY.TargetClass = TargetType.LocalPlayer;
                            ENEMY.TargetIndex = -1;
                            ENEMY.ShipBehaviour = ShipMode.AttackPlayer;
                            ENEMY.IsEscort = false;
                            ENEMY.IsMissionEnemy = false;
                            ENEMY.Bounty = 500;
                        }
                        if (SubjectIndex > -1 && SubjectIndex < Enemies.Count)
                        {
                            // The escort holds a point 300 units behind the guarded ship, measured
                            // along that ship's Direction.
                            ENEMY.ChasePosition = Enemies[SubjectIndex].Position + Enemies[SubjectIndex].Direction * -300;
                        }
                    }

                    if (ENEMY.TargetClass == TargetType.LocalPlayer)
                    {
                        ENEMY.ChasePosition = LocalPlayer.Position;
                        // Within 15000 units and closing (a step of 50 along Direction brings the
                        // ship nearer), the chase point is raised 5500 units along the ship's Up,
                        // so the attacker aims above the player while closing.
                        if (Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position, LocalPlayer.Position) < 15000 &&
                            Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position + ENEMY.Direction * 50, LocalPlayer.Position) <
                            Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position, LocalPlayer.Position))
                            ENEMY.ChasePosition += ENEMY.Up * 5500;

                        // Once the player docks, an attacker chasing the player is given a new
                        // target.
                        if (LocalPlayer.Docked)
                            ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                    }

                    if (ENEMY.TargetClass == TargetType.Station)
                    {
                        ENEMY.ChasePosition = CurrentSolarSystem.Station.Position;
                        // Within 6000 units the ship docks. Ships chasing it by name or by its
                        // current index are retargeted first; then its cargo is sold, missiles and
                        // goods are bought, and it waits 30 seconds before leaving.
                        if (Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position, ENEMY.ChasePosition) < 6000)
                        {
                            ENEMY.Docked = true;
                            foreach (aiPlayer ENEMY2 in Enemies)
                                if (ENEMY2.TargetName == ENEMY.Name || ENEMY2.TargetIndex == EnemyNamed(ENEMY.Name))
                                    ChooseNewAITarget(ENEMY2, ENEMY2.RndGen);
                            HLine hudLine = new HLine();
                            hudLine.BaseColour = Microsoft.Xna.Framework.Color.White.ToVector3();
                            hudLine.Fade = 1;
                            hudLine.Text = ENEMY.Name + " docked at the station.";
                            PlayerHUD.HUDLines.Add(hudLine);
                            foreach (Crate Cargo in ENEMY.Hold)
                            {
                                int GoodType = Cargo.CargoType;
                                // Crates with CargoType -1 are skipped. Every other crate adds one
                                // to stock, lowers the price by one 5500th, and pays the ship the
                                // lowered price: a price of 5500 drops to 5499 and pays 5499.
                                if (GoodType > -1)
                                {
                                    CurrentSolarSystem.Market[GoodType].Stock++;
                                    CurrentSolarSystem.Market[GoodType].Price -=
                                        CurrentSolarSystem.Market[GoodType].Price / 5500;
                                    ENEMY.Cash += CurrentSolarSystem.Market[GoodType].Price;
                                    Cargo.CargoType = -1;
                                }
                            }
                            // Clearing the hold drops every crate, including any that were skipped
                            // above.
                            ENEMY.Hold.Clear();
                            // Each empty missile slot is filled for 300 while Cash is above 300,
                            // so a ship with exactly 300 buys none.
                            for (int LoadSelection = 0; LoadSelection < 4; LoadSelection++)
                            {
                                if (ENEMY.Missiles[LoadSelection] == null && ENEMY.Cash > 300)
                                {
                                    ENEMY.Cash -= 300;
                                    ENEMY.Missiles[LoadSelection] = new missile();
                                }
                            }
                            // Buying tries random market entries. WorkCounter starts at 80 and
                            // ends the loop once it drops below 0, which happens on the 81st pass;
                            // that pass still completes. The loop also ends when the hold is
                            // exactly full or the ship cannot afford the cheapest good.
                            bool DoneBuying = false;
                            int WorkCounter = 80;
                            while (!DoneBuying)
                            {
                                WorkCounter--;
                                if (WorkCounter < 0)
                                    DoneBuying = true;
                                int randomPurchase = Rnd.Next(CurrentSolarSystem.Market.Count());
                                // A purchase needs enough cash and some stock. It lowers stock by
                                // one and raises the price by one 5000th (5000 becomes 5001), and
                                // the crate records the raised price as its value.
                                if (ENEMY.Cash >= CurrentSolarSystem.Market[randomPurchase].Price &&
                                                 CurrentSolarSystem.Market[randomPurchase].Stock > 0)
                                {
                                    ENEMY.Cash -= CurrentSolarSystem.Market[randomPurchase].Price;
                                    CurrentSolarSystem.Market[randomPurchase].Stock--;
                                    CurrentSolarSystem.Market[randomPurchase].Price +=
                                                             CurrentSolarSystem.Market[randomPurchase].Price / 5000;

                                    Crate NewBuy = new Crate();
                                    NewBuy.CargoType = randomPurchase;
                                    NewBuy.PurchasedInSystem = LocalPlayer.CurrentSolarSystem;
                                    NewBuy.PurchasedValue = CurrentSolarSystem.Market[randomPurchase].Price;
                                    NewBuy.Model = 2;
                                    NewBuy.Capture();
                                    ENEMY.Hold.Add(NewBuy);
                                }
                                if (ENEMY.Hold.Count == ENEMY.HoldCapacity)
                                    DoneBuying = true;

                                // The cheapest price is found again on every pass, because each
                                // purchase raises a price.
                                float cheapest = float.MaxValue;
                                foreach (cargoCats ITEM in CurrentSolarSystem.Market)
                                {
                                    if (ITEM.Price < cheapest)
                                        cheapest = ITEM.Price;
                                }
                                if (ENEMY.Cash < cheapest)
                                    DoneBuying = true;
                            }

                            // This FlowDelay is the wait before the docked ship may leave, as
                            // handled by the docking step above.
                            ENEMY.FlowDelay = System.DateTime.Now + new System.TimeSpan(0, 0, 30);
                            ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                        }
                    }

                    if (ENEMY.TargetClass == TargetType.Crate)
                    {
                        if (ENEMY.TargetIndex < FloatingCargo.Count)
                        {
                            ENEMY.ChasePosition = FloatingCargo[ENEMY.TargetIndex].Position;
                        }
                        if (ENEMY.TargetIndex >= FloatingCargo.Count)
                            ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                    }
                }

                // Change ships lasers back to normal after a boost
                if (ENEMY.LaserMode == 2)
                {
                    // The laser boost ends once a minute has passed since LaserBoostStart.
                    if (System.DateTime.Now - ENEMY.LaserBoostStart > new System.TimeSpan(0, 1, 0))
                    {
                        ENEMY.LaserMode = 1;
                    }
                }

                // Use the active powerup if one is possessed
                if (ENEMY.UsingActivePowerUp)
                {
                    // Missile Restock
                    if (ENEMY.PowerUps[ENEMY.ActivePowerUp].Type == 0)
                    {
                        // Type 0 fills every empty missile slot at no cost.
                        for (int ReStock = 0; ReStock < 4; ReStock++)
                        {
                            if (ENEMY.Missiles[ReStock] == null)
                                ENEMY.Missiles[ReStock] = new missile();
                        }
                        // Each power-up is held as a crate in the hold; CargoIndex names that
                        // crate, and it is removed when the power-up is used.
                        ENEMY.Hold.RemoveAt(ENEMY.PowerUps[ENEMY.ActivePowerUp].CargoIndex);
                        HLine hudLine = new HLine();
                        hudLine.BaseColour = Microsoft.Xna.Framework.Color.HotPink.ToVector3();
                        hudLine.Fade = 1;
                        hudLine.Text = ENEMY.Name + " re-stocked missiles!";
                        PlayerHUD.HUDLines.Add(hudLine);
                    }

                    // Laser Boost
                    if (ENEMY.PowerUps[ENEMY.ActivePowerUp].Type == 1)
                    {
                        ENEMY.Hold.RemoveAt(ENEMY.PowerUps[ENEMY.ActivePowerUp].CargoIndex);
                        // Type 1 sets LaserMode 2 and starts the one-minute clock that the check
                        // above counts down.
                        ENEMY.LaserMode = 2;
                        ENEMY.LaserBoostStart = System.DateTime.Now;
                        HLine hudLine = new HLine();
                        hudLine.BaseColour = Microsoft.Xna.Framework.Color.HotPink.ToVector3();
                        hudLine.Fade = 1;
                        hudLine.Text = ENEMY.Name + " got a Laser Boost!";
                        PlayerHUD.HUDLines.Add(hudLine);
                    }

                    // Cargo Capture Teleport
                    if (ENEMY.PowerUps[ENEMY.ActivePowerUp].Type == 2)
                    {
                        ENEMY.Hold.RemoveAt(ENEMY.PowerUps[ENEMY.ActivePowerUp].CargoIndex);
                        foreach (Crate Cargo in FloatingCargo)
                        {
                            // Crates within 50000 units are moved onto the ship, where the
                            // 200-unit pickup test catches them on the next frame. The room test
                            // uses the hold size after the power-up crate was removed and does not
                            // change inside the loop, so either every nearby crate moves or none
                            // does; with capacity 10 and 10 crates left, 9 < 10 passes.
                            if (Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position, Cargo.Position) < 50000 && ENEMY.Hold.Count - 1 < ENEMY.HoldCapacity)
                                Cargo.Position = ENEMY.Position;
                        }
                        HLine hudLine = new HLine();
                        hudLine.BaseColour = Microsoft.Xna.Framework.Color.HotPink.ToVector3();
                        hudLine.Fade = 1;
                        hudLine.Text = ENEMY.Name + " used a Cargo Capture Teleport!";
                        PlayerHUD.HUDLines.Add(hudLine);
                    }

                    // The flag is cleared after one use. A Type other than 0, 1 or 2 is cleared
                    // without effect, and its crate stays in the hold.
                    ENEMY.UsingActivePowerUp = false;
                }

                // Update the velocity and positions of the enemies
                ENEMY.Update(gameTime);

                // Update missiles
                for (int missileSearch = 0; missileSearch < 4; missileSearch++)
                {
                    // Missiles are processed after the ship's own Update, so they track this
                    // frame's positions.
                    if (ENEMY.Missiles[missileSearch] != null)
                    {
                        // A missile within 300 units of an undocked player hits the player, and
                        // its Born is set to the sentinel date.
                        if (Microsoft.Xna.Framework.Vector3.Distance(LocalPlayer.Position, ENEMY.Missiles[missileSearch].Position) < 300 && !LocalPlayer.Docked)
                        {
                            ENEMY.Missiles[missileSearch].Born = new System.DateTime(2000, 1, 1);
                            LocalPlayer.TakeLaserHit(ENEMY.Missiles[missileSearch].Damage);
                            explosionParticles.AddParticle(ENEMY.Position, ENEMY.Velocity);
                            explosionSmokeParticles.AddParticle(ENEMY.Position, ENEMY.Velocity);
                            Microsoft.Xna.Framework.Audio.Cue hit = WeaponsSoundBank.GetCue("FullExplosion");
                            hit.Play();
                            for (int addFX = 0; addFX < 20; addFX++)
                                projectileTrailParticles.AddParticle(ENEMY.Missiles[missileSearch].Position, ENEMY.Missiles[missileSearch].Velocity / 2);

                        }

                        // Every ship within 600 units is hit except the one whose index equals
                        // FiredBy, so one missile can damage several ships in a frame, each
                        // credited to the firer's index.
                        foreach (aiPlayer testEnemy in Enemies)
                        {
                            if (Microsoft.Xna.Framework.Vector3.Distance(testEnemy.Position, ENEMY.Missiles[missileSearch].Position) < 600
                                && ENEMY.Missiles[missileSearch].FiredBy != Enemies.IndexOf(testEnemy))
                            {
                                ENEMY.Missiles[missileSearch].Born = new System.DateTime(2000, 1, 1);
                                testEnemy.TakeLaserHit(ENEMY.Missiles[missileSearch].Damage);
                                explosionParticles.AddParticle(testEnemy.Position, testEnemy.Velocity);
                                explosionSmokeParticles.AddParticle(testEnemy.Position, testEnemy.Velocity);
                                for (int addFX = 0; addFX < 20; addFX++)
                                {
                                    projectileTrailParticles.AddParticle(ENEMY.Missiles[missileSearch].Position, ENEMY.Missiles[missileSearch].Velocity / 2);
                                    explosionSmokeParticles.AddParticle(ENEMY.Missiles[missileSearch].Position, ENEMY.Missiles[missileSearch].Velocity);
                                    testEnemy.LastHitBy = ENEMY.Missiles[missileSearch].FiredBy;
                                }
                            }
                        }

                        // A moving, launched missile has its chase point refreshed, from its
                        // target ship's current position or from the player, before it moves and
                        // leaves smoke.
                        if (ENEMY.Missiles[missileSearch].Velocity != Microsoft.Xna.Framework.Vector3.Zero && ENEMY.Missiles[missileSearch].Launched)
                        {
                            if ((Enemies.Count - 1 >= ENEMY.Missiles[missileSearch].TargetIndex) &&
                                ENEMY.Missiles[missileSearch].TargetClass == TargetType.AI)
                            {
                                ENEMY.Missiles[missileSearch].ChasePosition =
                                                        Enemies[ENEMY.Missiles[missileSearch].TargetIndex].Position;
                            }
                            if ((Enemies.Count - 1 >= ENEMY.Missiles[missileSearch].TargetIndex) &&
                                ENEMY.Missiles[missileSearch].TargetClass == TargetType.LocalPlayer)
                            {
                                ENEMY.Missiles[missileSearch].ChasePosition =
                                                                      LocalPlayer.Position;
                            }
                            ENEMY.Missiles[missileSearch].Update(gameTime);
                            smokePlumeParticles.AddParticle(ENEMY.Missiles[missileSearch].Position, Microsoft.Xna.Framework.Vector3.Zero);
                        }

                        // A launched missile whose velocity has dropped to zero explodes and frees
                        // its slot, which docking or a Type 0 power-up can fill again.
                        if (ENEMY.Missiles[missileSearch].Velocity == Microsoft.Xna.Framework.Vector3.Zero && ENEMY.Missiles[missileSearch].Launched)
                        {
                            explosionParticles.AddParticle(ENEMY.Missiles[missileSearch].Position, Microsoft.Xna.Framework.Vector3.Zero);
                            explosionParticles.AddParticle(ENEMY.Missiles[missileSearch].Position, Microsoft.Xna.Framework.Vector3.Zero);
                            projectileTrailParticles.AddParticle(ENEMY.Missiles[missileSearch].Position, ENEMY.Missiles[missileSearch].Velocity / 2);
                            projectileTrailParticles.AddParticle(ENEMY.Missiles[missileSearch].Position, ENEMY.Missiles[missileSearch].Velocity / 3);
                            ENEMY.Missiles[missileSearch] = null;
                        }
                    }

                }

                // Collision Avoidance vs planet
                if (ENEMY.TargetClass == TargetType.Planet)
                {
                    // Closer than 15 radii to its target planet, the ship picks a new target; for
                    // a radius of 2000 that is 30000 units.
                    if (Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position,
                        CurrentSolarSystem.Planets[ENEMY.TargetIndex].Position) <
                            CurrentSolarSystem.Planets[ENEMY.TargetIndex].Radius * 15)
                        ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                }

                // Trail puffs are added while the clock's millisecond value modulo 250 is under
                // 25, about a tenth of each quarter second, and only within 250000 units of the
                // player.
                System.DateTime Moment = System.DateTime.Now;

                // Add smoke trails behind all enemies
                if (Moment.Millisecond % 250 < 25 && Microsoft.Xna.Framework.Vector3.Distance(ENEMY.Position, LocalPlayer.Position) < 250000)
                {
                    railGunParticles.AddParticle(ENEMY.Position, -ENEMY.Velocity);
                }
            }

            // Set up a list to destroy any ships marked for destruction
            System.Collections.Generic.List<string> RemoveEnemies = new System.Collections.Generic.List<string>();

            // Enemy explosions
            {
                // Every read in this loop goes through NumShips, which holds because no ship
                // leaves Enemies until the loop ends.
                for (int NumShips = 0; NumShips < Enemies.Count; NumShips++)
                {
                    // A ship counts as destroyed when Damage is -1 and Shields is below 1.
                    if (Enemies[NumShips].Damage == -1 && Enemies[NumShips].Shields < 1)
                    {
                        // Destroyed ships are collected by name and removed only after every one
                        // of them has been reported. Until then NumShips and LastHitBy still
                        // refer to the unshifted list, while TargetIndex values are lowered as each
                        // victim is reported. Removal matches on name, so ship names need to be
                        // unique.
                        RemoveEnemies.Add(Enemies[NumShips].Name);
                        // The same HLine variable is reused. In the player branch it first carries
                        // the kill line and is then replaced by a new bounty line; in the
                        // ship-on-ship branch it becomes the kill report.
                        HLine hudLine = new HLine();
                        hudLine.BaseColour = Microsoft.Xna.Framework.Color.White.ToVector3();
                        hudLine.Fade = 1;

                        // LastHitBy -1 marks the player's kill. The bounty is paid even when it is
                        // zero.
                        if (Enemies[NumShips].LastHitBy == -1)
                        {
                            hudLine.Text = "You destroyed ship " + Enemies[NumShips].Name + "!";
                            PlayerHUD.HUDLines.Add(hudLine);
                            hudLine = new HLine();
                            hudLine.BaseColour = Microsoft.Xna.Framework.Color.Yellow.ToVector3();
                            hudLine.Fade = 1;
                            hudLine.Text = "Bounty of " + Enemies[NumShips].Bounty.ToString("F2") + " awarded!";
                            LocalPlayer.Cash += Enemies[NumShips].Bounty;

                            // A zero bounty sends a mission enemy here, as with the kidnap and
                            // heist targets spawned above; a paid one goes to the
                            // mission-enemy-destroyed branch further down.
                            if (Enemies[NumShips].IsMissionEnemy && Enemies[NumShips].Bounty == 0)
                            {
                                int CurrentEnemyMission = -1;



                                // The mission is matched by target name, or by the first seven
                                // characters of the dead ship's name as used for escorts; the last
                                // match in the list wins.
                                foreach (Mission M in LocalPlayer.EnrolledMissions)
                                    if (M.MainTargetName == Enemies[NumShips].Name || M.MainTargetName == Enemies[NumShips].Name.Substring(0, 7))
                                        CurrentEnemyMission = LocalPlayer.EnrolledMissions.IndexOf(M);

                                // In a FindAndKill mission, killing an escort lowers the guarded
                                // ship's escort count and calls police. When no escorts are left,
                                // FinishedPart1 is set.
                                if (CurrentEnemyMission > -1 && LocalPlayer.EnrolledMissions[CurrentEnemyMission].Type == MissionType.FindAndKill)
                                {
                                    if (Enemies[NumShips].IsEscort)
                                    {
                                        // The guarded ship may have left or be gone already.
                                        int SubjectIndex = EnemyNamed(LocalPlayer.EnrolledMissions[CurrentEnemyMission].MainTargetName);
                                        if (SubjectIndex != -1)
                                            Enemies[SubjectIndex].Escorts--;
                                        // Add police to the action
                                        for (int spawnPolice = 0; spawnPolice < 1 + CurrentSolarSystem.LawStrength / 10; spawnPolice++)
                                        {
                                            // The loop makes 1 + LawStrength / 10 police ships but
                                            // adds each one only while Police.Count is below
                                            // LawStrength / 2.2. At LawStrength 10 that is two
                                            // tries and a limit of 4.54, so at most five police
                                            // exist.
                                            policeShip newPolice = new policeShip();
                                            newPolice.Initialize(gameTime, TargetType.Planet, -1, ShipMode.AttackPlayer, 11,
                                                                  LocalPlayer.Position, RNDThreshold.Next(30));
                                            if (Police.Count < CurrentSolarSystem.LawStrength / 2.2)
                                                Police.Add(newPolice);
                                        }

                                        if (SubjectIndex != -1 && Enemies[SubjectIndex].Escorts > 0)
                                        {
                                            PlayerHUD.AddPopUp("The target still has " + Enemies[SubjectIndex].Escorts.ToString() + "\nescorts left", PopUpIcon, PopUpBar);
                                            Microsoft.Xna.Framework.Audio.Cue aC = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                            aC.Play();
                                        }
                                        else
                                        {
                                            PlayerHUD.AddPopUp("The target has no escorts left!\nFinish him!", PopUpIcon, PopUpBar);
                                            LocalPlayer.EnrolledMissions[CurrentEnemyMission].FinishedPart1 = true;
                                            Microsoft.Xna.Framework.Audio.Cue aC = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                            aC.Play();
                                        }
                                    }
                                    // Killing the escorted ship itself sets FinishedPart2 and
                                    // makes 1 + LawStrength / 5 further police tries.
                                    if (Enemies[NumShips].IsBeingEscorted)
                                    {
                                        LocalPlayer.EnrolledMissions[CurrentEnemyMission].FinishedPart2 = true;

                                        // Add some extra cops to the action
                                        for (int spawnPolice = 0; spawnPolice < 1 + CurrentSolarSystem.LawStrength / 5; spawnPolice++)
                                        {
                                            policeShip newPolice = new policeShip();
                                            newPolice.Initialize(gameTime, TargetType.Planet, -1, ShipMode.AttackPlayer, 11,
                                                                  LocalPlayer.Position, RNDThreshold.Next(30));
                                            // This limit is lower than the escort case: at
                                            // LawStrength 14, Count must stay under 5.
                                            if (Police.Count < CurrentSolarSystem.LawStrength / 2.8)
                                                Police.Add(newPolice);
                                        }
                                    }
                                }

                                // While part one is still open, destroying a kidnap or heist
                                // target fails the mission. The player loses 0.5 Ranking and gains
                                // a murder, gets a message from the contact, loses that contact,
                                // and the mission is removed.
                                if (CurrentEnemyMission > -1 && !LocalPlayer.EnrolledMissions[CurrentEnemyMission].FinishedPart1)
                                {
                                    // Fail the mission
                                    if (LocalPlayer.EnrolledMissions[CurrentEnemyMission].Type == MissionType.Heist ||
                                        LocalPlayer.EnrolledMissions[CurrentEnemyMission].Type == MissionType.Kidnap)
                                    {
                                        PlayerHUD.AddPopUp("You were supposed to teleport\n something from that ship!", PopUpIcon, PopUpBar);
                                        PlayerHUD.AddPopUp("Mission FAILED!", PopUpIcon, PopUpBar);
                                        Microsoft.Xna.Framework.Audio.Cue aC = WeaponsSoundBank.GetCue("Droid Chatter-09");
                                        aC.Play();
                                        LocalPlayer.Ranking -= 0.5f;

                                        LocalPlayer.Murders++;
                                        LocalPlayer.AddToLog(3, 0, "A mission could not be completed because the target ship was destroyed. ");

                                        PlayerMessage MissionFail = new PlayerMessage();
                                        MissionFail.From = LocalPlayer.EnrolledMissions[CurrentEnemyMission].MissionContact.Name;
                                        MissionFail.Title = MissionFail.CreateMissionSubject(false);
                                        MissionFail.CanReply = false;
                                        MissionFail.Body = "You idiot!  You blew the damned ship up before you got the target out!  You can forget any more work from me buddy boy, you've finished in this sector!\n\nGet stuffed!";
                                        MissionFail.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0);
                                        MissionFail.Class = 1;

                                        // The message goes to the top of the inbox.
                                        LocalPlayer.Inbox.Insert(0, MissionFail);
                                        LocalPlayer.Contacts.Remove(LocalPlayer.EnrolledMissions[CurrentEnemyMission].MissionContact);
                                        PlayerHUD.AddPopUp("New message recieved!", PopUpIcon, PopUpBar);

                                        // Only a mission whose target name equals the ship's full
                                        // name is removed here.
                                        int MatchedMission = -1;
                                        foreach (Mission M in LocalPlayer.EnrolledMissions)
                                            if (M.MainTargetName == Enemies[NumShips].Name)
                                                MatchedMission = LocalPlayer.EnrolledMissions.IndexOf(M);
                                        if (MatchedMission != -1)
                                        {
                                            LocalPlayer.EnrolledMissions.RemoveAt(MatchedMission);
                                            LocalPlayer.CompletedMissions++;
                                        }
                                    }
                                }
                            }


                            // A paid mission target that is neither an escort nor escorted, such
                            // as a Hit target, completes its mission on death. LegalStatus drops
                            // and Ranking rises in proportion to the dead ship's own Kills + 1: a
                            // ship with 2 kills gives -0.3 and +0.21.
                            if (Enemies[NumShips].IsMissionEnemy && !Enemies[NumShips].IsEscort &&
                                !Enemies[NumShips].IsBeingEscorted && Enemies[NumShips].Bounty > 0)
                            {
                                PlayerHUD.AddPopUp("Mission enemy destroyed!", PopUpIcon, PopUpBar);
                                Microsoft.Xna.Framework.Audio.Cue aC = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                aC.Play();
                                LocalPlayer.LegalStatus -= 0.1f * (Enemies[NumShips].Kills + 1);
                                LocalPlayer.Ranking += 0.07f * (Enemies[NumShips].Kills + 1);
                                LocalPlayer.LegalKills++;
                                LocalPlayer.AddToLog(3, 0, "Mission target " + Enemies[NumShips].Name
                                                   + " was lawfully destroyed, and a bounty of "
                                                   + Enemies[NumShips].Bounty.ToString("F2") + " was paid. ");

                                int MatchedMission = -1;
                                foreach (Mission M in LocalPlayer.EnrolledMissions)
                                    if (M.MainTargetName == Enemies[NumShips].Name)
                                        MatchedMission = LocalPlayer.EnrolledMissions.IndexOf(M);
                                if (MatchedMission != -1)
                                {
                                    LocalPlayer.EnrolledMissions.RemoveAt(MatchedMission);
                                    LocalPlayer.CompletedMissions++;
                                }
                            }

                            // Any non-mission ship that was attacking, either the player or
                            // another ship, counts as a lawful kill, with Ranking rising 0.06 per
                            // step of its Kills + 1.
                            if (Enemies[NumShips].ShipBehaviour == ShipMode.AttackOtherAI || Enemies[NumShips].ShipBehaviour == ShipMode.AttackPlayer)
                            {
                                if (!Enemies[NumShips].IsMissionEnemy)
                                {
                                    LocalPlayer.LegalStatus -= 0.1f * (Enemies[NumShips].Kills + 1);
                                    LocalPlayer.Ranking += 0.06f * (Enemies[NumShips].Kills + 1);
                                    LocalPlayer.LegalKills++;
                                    LocalPlayer.AddToLog(3, 0, "Hostile craft " + Enemies[NumShips].Name
                                                       + " was lawfully destroyed, and a bounty of "
                                                       + Enemies[NumShips].Bounty.ToString("F2") + " was paid. ");

                                    // Introduce Hyperspace License
                                    if (LocalPlayer.LegalKills == 2 && !Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode && LocalPlayer.HasHyperSpaceLicence == false)
                                    {
                                        // The licence is granted once, on the lawful kill that
                                        // brings LegalKills to exactly 2, outside the trial and
                                        // only if it is not already held.
                                        LocalPlayer.HasHyperSpaceLicence = true;
                                        PlayerMessage NEW = new PlayerMessage();
                                        NEW.Title = "Hyperspace License";
                                        NEW.From = "Flight Control";
                                        NEW.Class = 1;
                                        NEW.OfferedMission = null;
                                        NEW.CanReply = false;
                                        NEW.Body = "You have now been granted your Hyperspace License.  This allows you to jump through hyperspace to " +
                                        "other systems.  Congratulations. ";
                                        NEW.Read = false;
                                        NEW.Recieved = System.DateTime.Now + new System.TimeSpan(96725, 0, 0, 0, 0);
                                        NEW.Replied = false;
                                        LocalPlayer.AddToLog(1, 0, "Hyperspace License awarded after dispatching 5 hostiles. ");
                                        LocalPlayer.Inbox.Insert(0, NEW);
                                        PlayerHUD.AddPopUp("New message recieved!", PopUpIcon, PopUpBar);
                                        Microsoft.Xna.Framework.Audio.Cue aC = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                        aC.Play();
                                    }
                                }
                            }

                            // Ships in NONE or ToPlanet mode are tutorial targets. Each
                            // such kill advances the tutorial, unless the current step waits for a
                            // lock.
                            if (Enemies[NumShips].ShipBehaviour == ShipMode.NONE || Enemies[NumShips].ShipBehaviour == ShipMode.ToPlanet)
                            {
                                if (LocalPlayer.FlightTutorialInProgress)
                                {
                                    // While the tutorial runs, a kill does not advance a step that
                                    // waits for a lock; any other step advances and its timer
                                    // restarts.
                                    if (FlightTutorial[LocalPlayer.FlightTutorialStage].Action != TutStepMode.WaitForLock)
                                    {
                                        LocalPlayer.FlightTutorialStage++;
                                        FlightTutorialStarted = System.DateTime.Now;
                                    }
                                }
                            }

                            // Outside the tutorial, killing a ship that is not fighting, not in
                            // NONE mode and not a mission enemy counts as a murder. It raises
                            // LegalStatus (+0.1 for a victim with no kills) and Ranking (+0.05),
                            // and calls police; a LegalStatus above 5 also draws extra police
                            // later.
                            if (Enemies[NumShips].ShipBehaviour != ShipMode.AttackOtherAI &&
                                Enemies[NumShips].ShipBehaviour != ShipMode.AttackPlayer &&
                                Enemies[NumShips].ShipBehaviour != ShipMode.NONE &&
                                !Enemies[NumShips].IsMissionEnemy)
                            {
                                if (LocalPlayer.FlightTutorialInProgress == false)
                                {
                                    LocalPlayer.LegalStatus += 0.1f * (Enemies[NumShips].Kills + 1);
                                    LocalPlayer.Ranking += 0.05f * (Enemies[NumShips].Kills + 1);
                                    LocalPlayer.AddToLog(4, 0, "Trading craft " + Enemies[NumShips].Name + " was unlawfully destroyed. ");
                                    LocalPlayer.Murders++;
                                    // Cause some police to head your way
                                    for (int spawnPolice = 0; spawnPolice < 1 + CurrentSolarSystem.LawStrength / 5; spawnPolice++)
                                    {
                                        policeShip newPolice = new policeShip();
                                        newPolice.Initialize(gameTime, TargetType.Planet, -1, ShipMode.AttackPlayer, 11,
                                                              LocalPlayer.Position, RNDThreshold.Next(30));
                                        if (Police.Count < CurrentSolarSystem.LawStrength / 2.8)
                                            Police.Add(newPolice);
                                    }
                                }
                            }

                            // A NONE-mode kill outside the tutorial is logged as a police craft
                            // and costs more: +0.4 LegalStatus and +0.09 Ranking per step of the
                            // victim's Kills + 1.
                            if (Enemies[NumShips].ShipBehaviour == ShipMode.NONE && !Enemies[NumShips].IsMissionEnemy)
                            {
                                if (LocalPlayer.FlightTutorialInProgress == false)
                                {
                                    LocalPlayer.LegalStatus += 0.4f * (Enemies[NumShips].Kills + 1);
                                    LocalPlayer.Ranking += 0.09f * (Enemies[NumShips].Kills + 1);
                                    LocalPlayer.AddToLog(4, 0, "Police craft was unlawfully destroyed. ");
                                    LocalPlayer.Murders++;
                                    for (int spawnPolice = 0; spawnPolice < 1 + CurrentSolarSystem.LawStrength / 5; spawnPolice++)
                                    {
                                        policeShip newPolice = new policeShip();
                                        newPolice.Initialize(gameTime, TargetType.Planet, -1, ShipMode.AttackPlayer, 11,
                                                              LocalPlayer.Position, RNDThreshold.Next(30));
                                        if (Police.Count < CurrentSolarSystem.LawStrength / 2.8)
                                            Police.Add(newPolice);
                                    }
                                }
                            }

                            // hudLine now holds the bounty line. The "You destroyed" line was added
                            // before hudLine was replaced.
                            PlayerHUD.HUDLines.Add(hudLine);

                            // CashStatus and the medal check are updated for every player kill,
                            // whichever branches applied above.
                            LocalPlayer.CashStatus = 1;
                            // Kills is rebuilt from LegalKills + Murders, so a kill counted in
                            // neither, such as a tutorial target, does not raise it.
                            LocalPlayer.Kills = LocalPlayer.LegalKills + LocalPlayer.Murders;
                            ManageAwardMedals();

                            if (LocalPlayer.Kills == 1)
                            {
                                PlayerHUD.AddPopUp("First kill achieved!", PopUpIcon, PopUpBar);
                                Microsoft.Xna.Framework.Audio.Cue aC = WeaponsSoundBank.GetCue("Droid Chatter-02");
                                aC.Play();
                            }

                            // At 10, 20, 30 and further multiples of ten, ShieldRechargeRate rises
                            // by 0.01 and a log entry is written.
                            if (LocalPlayer.Kills % 10 == 0 && LocalPlayer.Kills > 2)
                            {
                                PlayerHUD.AddPopUp(LocalPlayer.Kills.ToString() + " kills - Shields boosted!", PopUpIcon, PopUpBar);
                                LocalPlayer.ShieldRechargeRate += 0.01f;
                                LocalPlayer.AddToLog(1, 0, LocalPlayer.Kills.ToString() + " kills achieved.  Shields boosted.");
                                Microsoft.Xna.Framework.Audio.Cue aC = WeaponsSoundBank.GetCue("Droid Chatter-03");
                                aC.Play();
                            }

                            // Add reserve power if there are enough kills (3, 6, 9....)
                            if (LocalPlayer.Kills % 3 == 0 && LocalPlayer.Kills > 2)
                            {
                                // The reward crate is ejected at the wreck with half the ship's
                                // velocity and joins FloatingCargo, where any ship with room that
                                // passes within 200 units can pick it up.
                                Crate powerUpCrate = new Crate();
                                powerUpCrate.CargoType = 13;
                                powerUpCrate.PurchasedInSystem = RNDThreshold.Next(3);
                                powerUpCrate.PurchasedValue = 500;
                                powerUpCrate.Model = 2;
                                powerUpCrate.Eject(Enemies[NumShips].Position, Enemies[NumShips].Velocity / 2);
                                FloatingCargo.Add(powerUpCrate);
                            }
                        }

                        // Report the kill when destroyed by another enemy. LastHitBy is bounded by
                        // Enemies.Count, since a shot's FiredBy may be stale after removals.
                        if (Enemies[NumShips].LastHitBy > -1 && Enemies[NumShips].LastHitBy < Enemies.Count)
                        {
                            // At most one of the two reports runs for a ship, since LastHitBy is
                            // either -1 or an index. A ship whose last hitter left the system
                            // carries -2 from ShipLeft and is reported by neither.
                            hudLine.Text = "Ship " + Enemies[NumShips].Name + " destroyed by "
                                       + Enemies[Enemies[NumShips].LastHitBy].Name;
                            // The killer's Kills grows, which raises the reward or penalty the
                            // player receives for killing that ship later.
                            Enemies[Enemies[NumShips].LastHitBy].Kills++;
                            PlayerHUD.HUDLines.Add(hudLine);
                            // Killing a non-combat ship (ToPlanet, ToStation, GrabCrate or NONE)
                            // sends police after the killer.
                            if (Enemies[NumShips].ShipBehaviour == ShipMode.ToPlanet ||
                                Enemies[NumShips].ShipBehaviour == ShipMode.ToStation ||
                                Enemies[NumShips].ShipBehaviour == ShipMode.GrabCrate ||
                                Enemies[NumShips].ShipBehaviour == ShipMode.NONE)
                            {
                                for (int spawnPolice = 0; spawnPolice < 1 + CurrentSolarSystem.LawStrength / 5; spawnPolice++)
                                {
                                    policeShip newPolice = new policeShip();
                                    // Police target the killer by its index as it will be once
                                    // this victim is removed: victim 3 and killer 7 give 6.
                                    // TargetName is set too, and police steer by name.
                                    int NewTarget = Enemies[NumShips].LastHitBy;
                                    if (NewTarget > NumShips)
                                        NewTarget--;
                                    newPolice.Initialize(gameTime, TargetType.AI, NewTarget, ShipMode.AttackOtherAI, 11,
                                                          Enemies[Enemies[NumShips].LastHitBy].Position, RNDThreshold.Next(30));
                                    if (Police.Count < CurrentSolarSystem.LawStrength / 2.8)
                                    {
                                        Police.Add(newPolice);
                                        Police[Police.Count - 1].TargetName = Enemies[Enemies[NumShips].LastHitBy].Name;
                                    }
                                }
                            }
                        }

                        for (int searchMissiles = 0; searchMissiles < 4; searchMissiles++)
                        {
                            if (LocalPlayer.Missiles[searchMissiles] != null)
                            {
                                // Player missiles locked on the victim's index are released.
                                if (LocalPlayer.Missiles[searchMissiles].TargetIndex == NumShips && LocalPlayer.Missiles[searchMissiles].Locked)
                                {
                                    LocalPlayer.Missiles[searchMissiles].Born = new System.DateTime(200, 1, 1);
                                    LocalPlayer.Missiles[searchMissiles].LockOff();
                                }
                            }
                        }

                        // Update all enemy indexes. TargetIndex values were already lowered for
                        // the ships destroyed earlier in this loop, so they are compared with the
                        // victim's place once those are removed.
                        int Victim = NumShips - (RemoveEnemies.Count - 1);
                        // Victim is the ship's place once the ships destroyed before it are gone.
                        // With ships 2 and 5 destroyed in one frame, the first gives Victim 2; the
                        // second has RemoveEnemies.Count 2, so 5 - 1 = 4, matching the targets
                        // already lowered for the first.
                        foreach (aiPlayer ENEMY in Enemies)
                        {
                            // A hunter whose prey died picks a new target. An escort instead
                            // returns to guarding its charge if that ship still exists, or heads
                            // for planet index 1.
                            if (ENEMY.TargetIndex == Victim && ENEMY.ShipBehaviour == ShipMode.AttackOtherAI)
                            {
                                if (!ENEMY.IsEscort)
                                {
                                    ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                                }
                                else
                                {
                                    int SubjectIndex = EnemyNamed(ENEMY.Name.Substring(0, 7));
                                    if (SubjectIndex > -1)
                                    {
                                        ENEMY.ShipBehaviour = ShipMode.EscortShip;
                                        ENEMY.TargetClass = TargetType.AIEscort;
                                        ENEMY.TargetIndex = SubjectIndex;
                                    }
                                    else
                                    {
                                        ENEMY.ShipBehaviour = ShipMode.ToPlanet;
                                        ENEMY.TargetClass = TargetType.Planet;
                                        ENEMY.TargetIndex = 1;
                                    }
                                }
                            }

                            // A NONE-mode ship whose target died heads for the station.
                            if (ENEMY.TargetIndex == Victim && ENEMY.ShipBehaviour == ShipMode.NONE)
                            {
                                ENEMY.ShipBehaviour = ShipMode.ToStation;
                                ENEMY.TargetClass = TargetType.Station;
                            }

                            // Targets beyond the victim move down one place; a result past the
                            // list end, or -1, leads to a new target.
                            if (ENEMY.TargetIndex > Victim)
                            {
                                ENEMY.TargetIndex--;
                                if (ENEMY.TargetIndex > Enemies.Count || ENEMY.TargetIndex == -1)
                                {
                                    ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                                }
                            }
                        }

                        {
                            // If the ship was close to you, a bigger explosion
                            if (Microsoft.Xna.Framework.Vector3.Distance(Enemies[NumShips].Position, LocalPlayer.Position) < 100000)
                            {
                                // Kills within 100000 units of the player get a large burst. Each
                                // offset such as 500 - NextDouble() * 1000 falls between -500 and
                                // 500 on each axis.
                                fireParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000),
                                                                           Enemies[NumShips].Velocity);
                                fireParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000),
                                                                           Enemies[NumShips].Velocity);
                                explosionParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(115 - (float)RNDThreshold.NextDouble() * 230, 115 - (float)RNDThreshold.NextDouble() * 230, 115 - (float)RNDThreshold.NextDouble() * 230),
                                                                           Enemies[NumShips].Velocity + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200));
                                fireParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000),
                                                                           Enemies[NumShips].Velocity + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200));
                                fireParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(400 - (float)RNDThreshold.NextDouble() * 800, 400 - (float)RNDThreshold.NextDouble() * 800, 400 - (float)RNDThreshold.NextDouble() * 800),
                                                                           Enemies[NumShips].Velocity + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 200 - (float)RNDThreshold.NextDouble() * 400, 200 - (float)RNDThreshold.NextDouble() * 400));
                                // Each Projectile is given the explosion, smoke and trail particle
                                // systems and starts at the wreck.
                                projectiles.Add(new Projectile(explosionParticles,
                                                                        explosionSmokeParticles, projectileTrailParticles, Enemies[NumShips].Position));

                                fireParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000),
                                                                           Enemies[NumShips].Velocity);
                                fireParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(200 - (float)RNDThreshold.NextDouble() * 400, 200 - (float)RNDThreshold.NextDouble() * 400, 200 - (float)RNDThreshold.NextDouble() * 400),
                                                                           Enemies[NumShips].Velocity);
                                explosionParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(300 - (float)RNDThreshold.NextDouble() * 600, 300 - (float)RNDThreshold.NextDouble() * 600, 300 - (float)RNDThreshold.NextDouble() * 600),
                                                                           Enemies[NumShips].Velocity + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200));
                                smokePlumeParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(115 - (float)RNDThreshold.NextDouble() * 230, 115 - (float)RNDThreshold.NextDouble() * 230, 115 - (float)RNDThreshold.NextDouble() * 230),
                                                                           Enemies[NumShips].Velocity + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200));

                                fireParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000, 500 - (float)RNDThreshold.NextDouble() * 1000),
                                                                           Enemies[NumShips].Velocity + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200));
                                projectiles.Add(new Projectile(explosionParticles,
                                                                explosionSmokeParticles, projectileTrailParticles, Enemies[NumShips].Position));

                                explosionParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 230, 100 - (float)RNDThreshold.NextDouble() * 230, 100 - (float)RNDThreshold.NextDouble() * 230),
                                                                           Enemies[NumShips].Velocity + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200));
                                fireParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(115 - (float)RNDThreshold.NextDouble() * 230, 115 - (float)RNDThreshold.NextDouble() * 230, 115 - (float)RNDThreshold.NextDouble() * 230),
                                                                           Enemies[NumShips].Velocity + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200));
                                fireParticles.AddParticle(Enemies[NumShips].Position + new Microsoft.Xna.Framework.Vector3(600 - (float)RNDThreshold.NextDouble() * 1200, 600 - (float)RNDThreshold.NextDouble() * 1200, 600 - (float)RNDThreshold.NextDouble() * 1200),
                                                                           Enemies[NumShips].Velocity + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200));
                            }

                            // The ship jettisons some of its cargo
                            foreach (Crate item in Enemies[NumShips].Hold)
                            {
                                // A ship with fewer than 5 crates drops all of them; a fuller hold
                                // drops each crate with a one-in-four chance (Next(200) % 4 == 0).
                                // Dropped crates are set back to Status 0 so they can be picked up
                                // again.
                                if (RNDThreshold.Next(200) % 4 == 0 || Enemies[NumShips].Hold.Count < 5)
                                {
                                    item.Eject(Enemies[NumShips].Position, Enemies[NumShips].Velocity / 2 +
                                    new Microsoft.Xna.Framework.Vector3(100 - RNDThreshold.Next(200), 100 - RNDThreshold.Next(200), 100 - RNDThreshold.Next(200)));
                                    item.Status = 0;
                                    FloatingCargo.Add(item);
                                }
                            }

                            // Destroy enemy into bits
                            if (Microsoft.Xna.Framework.Vector3.Distance(Enemies[NumShips].Position, LocalPlayer.Position) < 70000)
                            {
                                // Wreckage pieces are made only within 70000 units of the player,
                                // Mass / 8 of them: Mass 40 gives 5.
                                for (int i = 0; i < Enemies[NumShips].Mass / 8; i++)
                                {
                                    ShipBits wreck = new ShipBits();
                                    wreck.Initialize(Enemies[NumShips].Position, Enemies[NumShips].Velocity);
                                    smokePlumeParticles.AddParticle(wreck.Position, wreck.Velocity);
                                    WreckageAdd(wreck);
                                }
                            }
                            // Remove lock if locked on & destroyed
                            if (LocalPlayer.LockTargetIndex == NumShips && LocalPlayer.LockTargetClass == TargetType.AI)
                            {
                                LocalPlayer.LockAcquired = false;
                                LocalPlayer.LockTargetClass = TargetType.NONE;
                                LocalPlayer.LockTargetIndex = -1;
                                LocalPlayer.Target = null;
                            }

                        }
                    }
                }

                // Destroy ALL enemies marked for destruction by RemoveEnemies list
                foreach (string TARGETNAME in RemoveEnemies)
                    for (int i = 0; i < Enemies.Count; i++)
                        if (Enemies[i].Name == TARGETNAME)
                            Enemies.RemoveAt(i);

                // Destroy ENEMIES marked for destruction by hyperspace
                {
                    // Ships flagged RemoveFromSystem are removed one at a time. Each removal is
                    // followed by ShipLeft with the same index, so later references shift down,
                    // and the scan then restarts near the front.
                    for (int i = 0; i < Enemies.Count; i++)
                    {
                        // Escorts that leave are removed without any HUD line.
                        if (Enemies[i].RemoveFromSystem && Enemies[i].IsEscort)
                        {
                            Enemies.RemoveAt(i);
                            ShipLeft(i);
                            i = 0;
                        }
                        // The bounds check is needed because the escort step above may have
                        // removed a ship and reset i.
                        if (i < Enemies.Count && Enemies[i].RemoveFromSystem && !Enemies[i].IsEscort)
                        {
                            // Ships that are neither tracked nor mission enemies simply leave,
                            // with a HUD line.
                            if (Enemies[i].TrackerAttached == false && !Enemies[i].IsMissionEnemy)
                            {
                                HLine hudLine = new HLine();
                                hudLine.BaseColour = Microsoft.Xna.Framework.Color.White.ToVector3();
                                hudLine.Fade = 1;
                                hudLine.Text = "Ship " + Enemies[i].Name + " entered Hyperspace.";
                                PlayerHUD.HUDLines.Add(hudLine);
                                Enemies.RemoveAt(i);
                                ShipLeft(i);
                            }
                            else if (i < Enemies.Count)
                            {
                                // Tracked ships and mission ships are kept: they jump to another
                                // system and are stored in ExternalEnemies.
                                if ((Enemies[i].TrackerAttached == true || Enemies[i].IsMissionEnemy) && !Enemies[i].IsEscort)
                                {
                                    aiPlayer tempEnemy = Enemies[i];
                                    // Randomise a system to warp to that is within 60ly range of current system
                                    System.Collections.Generic.List<int> NearSystems = new System.Collections.Generic.List<int>();
                                    int NearCounter = 0;
                                    // Candidate systems are every system other than the player's
                                    // current one that lies within 60 units on the X/Z plane; Y is
                                    // ignored.
                                    foreach (SystemStub NearSystem in Sector)
                                    {
                                        if (Sector.IndexOf(NearSystem) != LocalPlayer.CurrentSolarSystem)
                                        {
                                            Microsoft.Xna.Framework.Vector2 RangeTest = new Microsoft.Xna.Framework.Vector2
                                                                        (NearSystem.Position.X - Sector[LocalPlayer.CurrentSolarSystem].Position.X, NearSystem.Position.Z -
                                                                        Sector[LocalPlayer.CurrentSolarSystem].Position.Z);
                                            if (RangeTest.Length() < 60)
                                            {
                                                NearSystems.Add(Sector.IndexOf(NearSystem));
                                                NearCounter++;
                                            }
                                        }
                                    }
                                    // With no candidate, the ship keeps its CurrentSolarSystem
                                    // value and is still moved to ExternalEnemies.
                                    if (NearCounter > 0)
                                        tempEnemy.CurrentSolarSystem = NearSystems[Rnd.Next(NearCounter)];

                                    // The jump flags and velocity are cleared before the ship is
                                    // stored, so it is kept at rest and not mid-jump.
                                    tempEnemy.InToHyperSpace = false;
                                    tempEnemy.HyperSpaceInProgress = false;
                                    tempEnemy.Velocity = Microsoft.Xna.Framework.Vector3.Zero;
                                    ExternalEnemies.Add(tempEnemy);
                                    HLine hudLine = new HLine();
                                    hudLine.BaseColour = Microsoft.Xna.Framework.Color.White.ToVector3();
                                    hudLine.Fade = 1;
                                    hudLine.Text = "Ship " + tempEnemy.Name + " jumped to " + Sector[tempEnemy.CurrentSolarSystem].Name + ".";
                                    PlayerHUD.HUDLines.Add(hudLine);

                                    // The player gets a popup only when the jumping ship was being
                                    // escorted.
                                    if (tempEnemy.IsBeingEscorted)
                                    {
                                        PlayerHUD.AddPopUp("Ship " + tempEnemy.Name + " jumped to\n" + Sector[tempEnemy.CurrentSolarSystem].Name, PopUpIcon, PopUpBar);
                                        Microsoft.Xna.Framework.Audio.Cue aC = WeaponsSoundBank.GetCue("Droid Chatter-01");
                                        aC.Play();
                                    }

                                    Enemies.RemoveAt(i);
                                    ShipLeft(i);
                                }
                            }
                            // Resetting i after handling a non-escort restarts the scan near the
                            // front, since the indexes after it have shifted.
                            i = 0;
                        }
                    }
                }

                // Droids with Capacity 0 are removed first, and the scan restarts near the front
                // after each removal.
                for (int i = 0; i < MiningDroids.Count; i++)
                {
                    if (MiningDroids[i].Capacity == 0)
                    {
                        MiningDroids.RemoveAt(i);
                        i = 0;
                    }
                }

                // Each droid chases the asteroid at its TargetIndex in Asteroids; plasma marks a
                // droid in transit and smoke a droid that is mining.
                foreach (miningDroid droid in MiningDroids)
                {
                    if (!droid.Mining)
                    {
                        plasmaParticles.AddParticle(droid.Position, Microsoft.Xna.Framework.Vector3.Zero);
                        droid.ChasePosition = CurrentSolarSystem.Asteroids[droid.TargetIndex].Position;
                    }

                    if (droid.Mining)
                    {
                        smokePlumeParticles.AddParticle(droid.Position, Microsoft.Xna.Framework.Vector3.Zero);
                        droid.ChasePosition = CurrentSolarSystem.Asteroids[droid.TargetIndex].Position;
                        // A crate is made when CrateSpacing has passed since Born and the asteroid
                        // still holds ore or heavy elements; Born then records the time of the
                        // last crate.
                        if ((droid.Born + droid.CrateSpacing < System.DateTime.Now) &&
                            (CurrentSolarSystem.Asteroids[droid.TargetIndex].Ore + CurrentSolarSystem.Asteroids[droid.TargetIndex].HeavyElems > 0))
                        {
                            Crate newCrate = new Crate();
                            newCrate.CargoType = 13;
                            newCrate.PurchasedInSystem = LocalPlayer.CurrentSolarSystem;
                            newCrate.PurchasedValue = 500;
                            newCrate.Model = 2;
                            newCrate.Eject(droid.Position, Microsoft.Xna.Framework.Vector3.Up * 100);
                            int qOre = CurrentSolarSystem.Asteroids[droid.TargetIndex].Ore;
                            int qElems = CurrentSolarSystem.Asteroids[droid.TargetIndex].HeavyElems;
                            // Randomly determine a cargo item to place in the crate
                            // Choose the crate content
                            int extract = Rnd.Next(2) + 1;
                            // Rnd picks 1 or 2, and an empty source switches the choice to the
                            // other one: Ore 0 with HeavyElems 3 always gives 2, cargo type 7, and
                            // takes one heavy element.
                            if (extract == 1 && qOre == 0)
                                extract = 2;
                            if (extract == 2 && qElems == 0)
                                extract = 1;
                            if (extract == 1)
                            {
                                newCrate.CargoType = 5;
                                CurrentSolarSystem.Asteroids[droid.TargetIndex].Ore--;
                            }
                            if (extract == 2)
                            {
                                newCrate.CargoType = 7;
                                CurrentSolarSystem.Asteroids[droid.TargetIndex].HeavyElems--;
                            }

                            // Each crate uses one unit of Capacity; at 0 the droid is removed on
                            // the next frame.
                            droid.Capacity--;
                            if ((qOre+qElems) == 0)
                                droid.Capacity = 0;

                            FloatingCargo.Add(newCrate);
                            droid.Born = System.DateTime.Now;
                        }
                    }

                    droid.Update(gameTime);
                }

                // Mines are updated after the ships' hit tests, so a mine's new position only
                // counts from the next frame.
                foreach (proximityMine mine in ProxMines)
                {
                    mine.Update(gameTime);
                }

                // Police Control
                {
                    // policeWithJob counts police in AttackPlayer mode this frame and limits the
                    // extra police called further down.
                    int policeWithJob = 0;
                    foreach (policeShip POLICEman in Police)
                    {
                        DoGravity(gameTime, POLICEman, false);
                        if (POLICEman.ShipBehaviour == ShipMode.ToStation)
                        {
                            POLICEman.ChasePosition = CurrentSolarSystem.Station.Position;
                            // Police returning home switch to ToHyperspace within 4000 units of
                            // the station, which gets them removed below.
                            if (Microsoft.Xna.Framework.Vector3.Distance(POLICEman.Position, CurrentSolarSystem.Station.Position) < 4000)
                                POLICEman.ShipBehaviour = ShipMode.ToHyperspace;
                        }
                        if (POLICEman.ShipBehaviour == ShipMode.AttackOtherAI)
                        {
                            // Police hunting a ship follow it by TargetName; once it is gone they
                            // head for a planet.
                            int SubjectIndex = EnemyNamed(POLICEman.TargetName);
                            if (SubjectIndex != -1 && SubjectIndex < Enemies.Count)
                            {
                                POLICEman.ChasePosition = Enemies[SubjectIndex].Position;
                            }
                            else
                                POLICEman.ShipBehaviour = ShipMode.ToPlanet;
                        }
                        if (POLICEman.ShipBehaviour == ShipMode.AttackPlayer)
                        {
                            POLICEman.ChasePosition = LocalPlayer.Position;
                            policeWithJob++;
                            // A docked player ends the chase and sends the police back to the
                            // station.
                            if (LocalPlayer.Docked)
                                POLICEman.ShipBehaviour = ShipMode.ToStation;
                        }

                        POLICEman.Update(gameTime);

                        Microsoft.Xna.Framework.Ray Looking = new Microsoft.Xna.Framework.Ray(POLICEman.Position, POLICEman.Direction);

                        if (POLICEman.ShipBehaviour == ShipMode.AttackPlayer)
                        {
                            float? LocalPlayerIntercept = Looking.Intersects
                           (new Microsoft.Xna.Framework.BoundingSphere
                               (LocalPlayer.Position, 300));
                            // Police shoot at the player only when a 300-unit sphere around the
                            // player lies on their ray within 10000 units, and even then on only
                            // one frame in 75.
                            if (LocalPlayerIntercept < 10000 && LocalPlayerIntercept != null && POLICEman.RndGen.Next(75) == 1)
                                POLICEman.FiringLaser = true;
                        }

                        if (POLICEman.ShipBehaviour == ShipMode.AttackOtherAI)
                        {
                            Microsoft.Xna.Framework.BoundingSphere oTarget = new Microsoft.Xna.Framework.BoundingSphere();
                            // The firing test against a ship uses TargetIndex, not the name, with
                            // a 300-unit sphere out to 100000 units.
                            if (POLICEman.TargetIndex < Enemies.Count)
                            {
                                oTarget.Center = Enemies[POLICEman.TargetIndex].Position;
                                oTarget.Radius = 300;
                                float? oTargetIntercept = Looking.Intersects(oTarget);
                                if (oTargetIntercept < 100000 && oTargetIntercept != null && POLICEman.RndGen.Next(75) == 1)
                                    POLICEman.FiringLaser = true;
                            }
                        }

                        if (POLICEman.FiringLaser)
                        {
                            if (POLICEman.LaserPower == 1)
                            {
                                laser NEWENEMYLASER = new laser();
                                // Police bolts start 500 units ahead and carry FiredBy -5. The
                                // police hit test below skips -5, and only -1 counts as a player
                                // hit.
                                NEWENEMYLASER.Fire(POLICEman.Position + POLICEman.Direction * 500, POLICEman.Direction, POLICEman.LaserPower, 4,
                                                   RedLaser, POLICEman.Up, POLICEman.Right);
                                NEWENEMYLASER.FiredBy = -5;
                                int lnum = FirstFreeLaser();
                                if (lnum == -1)
                                    Lasers.Add(NEWENEMYLASER);
                                else
                                    Lasers[lnum] = NEWENEMYLASER;
                                Microsoft.Xna.Framework.Audio.Cue singleFire = WeaponsSoundBank.GetCue("LaserShot1");
                                SoundSource.Velocity = POLICEman.Velocity;
                                SoundEar.Velocity = LocalPlayer.Velocity;
                                SoundEar.Forward = Camera.ChaseDirection;
                                SoundEar.Up = Camera.Up;
                                SoundEar.Position = LocalPlayer.Position;
                                SoundSource.Position = POLICEman.Position;
                                SoundSource.Forward = POLICEman.Direction;
                                SoundSource.Up = POLICEman.Up;
                                singleFire.Apply3D(SoundEar, SoundSource);
                                singleFire.Play();
                                POLICEman.FiringLaser = false;
                            }
                            if (POLICEman.LaserPower == 3)
                            {
                                laser NEWENEMYLASER = new laser();
                                NEWENEMYLASER.Fire(POLICEman.Position + POLICEman.Direction * 300 + POLICEman.Right * -50, POLICEman.Direction, POLICEman.LaserPower, 4,
                                                   GreenLaser, POLICEman.Up, POLICEman.Right);
                                NEWENEMYLASER.FiredBy = -5;
                                int lnum = FirstFreeLaser();
                                if (lnum == -1)
                                    Lasers.Add(NEWENEMYLASER);
                                else
                                    Lasers[lnum] = NEWENEMYLASER;

                                Microsoft.Xna.Framework.Audio.Cue doubleFire = WeaponsSoundBank.GetCue("CombatLaser");
                                SoundSource.Velocity = POLICEman.Velocity;
                                SoundEar.Velocity = LocalPlayer.Velocity;
                                SoundEar.Forward = Camera.ChaseDirection;
                                SoundEar.Up = Camera.Up;
                                SoundEar.Position = LocalPlayer.Position;
                                SoundSource.Position = POLICEman.Position;
                                SoundSource.Forward = POLICEman.Direction;
                                SoundSource.Up = POLICEman.Up;
                                doubleFire.Apply3D(SoundEar, SoundSource);
                                doubleFire.Play();
                                NEWENEMYLASER = new laser();
                                NEWENEMYLASER.Fire(POLICEman.Position + POLICEman.Direction * 300 + POLICEman.Right * 50, POLICEman.Direction, POLICEman.LaserPower, 4,
                                                   GreenLaser, POLICEman.Up, POLICEman.Right);
                                NEWENEMYLASER.FiredBy = -5;
                                lnum = FirstFreeLaser();
                                if (lnum == -1)
                                    Lasers.Add(NEWENEMYLASER);
                                else
                                    Lasers[lnum] = NEWENEMYLASER;
                                POLICEman.FiringLaser = false;
                            }

                        }

                        foreach (laser shot in Lasers)
                        {
                            // Every non-police shot within 1000 units is tested against a 150-unit
                            // sphere. Police take half the shot's Damage, and every hit stops the
                            // shot whatever its damage.
                            if (Microsoft.Xna.Framework.Vector3.Distance(shot.Position, POLICEman.Position) < 1000 && shot.FiredBy != -5)
                            {
                                Microsoft.Xna.Framework.BoundingSphere ENEMYShipArea = new Microsoft.Xna.Framework.BoundingSphere(POLICEman.Position, 150);

                                float? shipLaserIntercept = shot.LaserBeam.Intersects(ENEMYShipArea);
                                if (shipLaserIntercept < 800 &&
                                    shipLaserIntercept != null && shot.Velocity != Microsoft.Xna.Framework.Vector3.Zero)
                                {
                                    // Take the hit
                                    POLICEman.TakeLaserHit(shot.Damage / 2);

                                    // Play the sound
                                    Microsoft.Xna.Framework.Audio.Cue hit = WeaponsSoundBank.GetCue("FullExplosion");
                                    SoundEar.Velocity = LocalPlayer.Velocity;
                                    SoundEar.Position = LocalPlayer.Position;
                                    SoundEar.Forward = Camera.ChaseDirection;
                                    SoundEar.Up = Camera.Up;
                                    SoundSource.Velocity = POLICEman.Velocity;
                                    SoundSource.Position = POLICEman.Position;
                                    hit.Apply3D(SoundEar, SoundSource);
                                    hit.Play();

                                    // Stop the laser
                                    shot.Velocity = Microsoft.Xna.Framework.Vector3.Zero;
                                    shot.Position = Microsoft.Xna.Framework.Vector3.Zero;

                                    // Add explosion effects
                                    explosionParticles.AddParticle(POLICEman.Position, POLICEman.Velocity);
                                    explosionSmokeParticles.AddParticle(POLICEman.Position, POLICEman.Velocity);

                                    // If player is close, add fire
                                    if (Microsoft.Xna.Framework.Vector3.Distance(POLICEman.Position, LocalPlayer.Position) < 50000)
                                    {
                                        fireParticles.AddParticle(shot.Position, POLICEman.Velocity);
                                        smokePlumeParticles.AddParticle(shot.Position, POLICEman.Velocity);
                                    }

                                    // LastHitBy is stored on the police ship, but removing a
                                    // destroyed police ship below reports no killer.
                                    POLICEman.LastHitBy = shot.FiredBy;

                                    if (shot.FiredBy == -1)
                                        LocalPlayer.Hits++;

                                }
                            }
                        }

                    }
                    // An extra cop is sent when the player carries contraband or LegalStatus
                    // exceeds 5, fewer police are chasing than (LawStrength - 3) / 3, the player
                    // is not docked, and fewer than 8 police exist. It joins only if Police.Count
                    // is also under LawStrength / 2.8; at LawStrength 12, cops keep coming until
                    // three are chasing, with at most five in all.
                    if ((LocalPlayer.CarryingContraband || LocalPlayer.LegalStatus > 5) &&
                        (policeWithJob < (CurrentSolarSystem.LawStrength - 3) / 3) && !LocalPlayer.Docked && Police.Count < 8)
                    {
                        // Add a cop to the action
                        policeShip newPolice = new policeShip();
                        newPolice.Initialize(gameTime, TargetType.Planet, -1, ShipMode.AttackPlayer, 11,
                                              LocalPlayer.Position, RNDThreshold.Next(30));
                        if (Police.Count < CurrentSolarSystem.LawStrength / 2.8)
                            Police.Add(newPolice);
                    }

                    // Destroy police marked for destruction
                    for (int i = 0; i < Police.Count; i++)
                    {
                        // At most one police ship is removed per frame because of the break. A
                        // destroyed one first gets a burst and three Projectiles, while one that
                        // reached hyperspace just leaves.
                        if (Police[i].ShipBehaviour == ShipMode.ToHyperspace || Police[i].Damage == -1)
                        {
                            if (Police[i].Damage == -1)
                            {
                                fireParticles.AddParticle(Police[i].Position + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 100, 100 - (float)RNDThreshold.NextDouble() * 100, 100 - (float)RNDThreshold.NextDouble() * 100),
                                                                          Microsoft.Xna.Framework.Vector3.Zero);
                                fireParticles.AddParticle(Police[i].Position + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200, 100 - (float)RNDThreshold.NextDouble() * 200),
                                                                          Microsoft.Xna.Framework.Vector3.Zero);
                                explosionParticles.AddParticle(Police[i].Position + new Microsoft.Xna.Framework.Vector3(100 - (float)RNDThreshold.NextDouble() * 20, 100 - (float)RNDThreshold.NextDouble() * 20, 100 - (float)RNDThreshold.NextDouble() * 20),
                                                                          Microsoft.Xna.Framework.Vector3.Zero);
                                projectiles.Add(new Projectile(explosionParticles,
                                                                explosionSmokeParticles, projectileTrailParticles, Police[i].Position));
                                projectiles.Add(new Projectile(explosionParticles,
                                                                explosionSmokeParticles, projectileTrailParticles, Police[i].Position));
                                projectiles.Add(new Projectile(explosionParticles,
                                                                explosionSmokeParticles, projectileTrailParticles, Police[i].Position));
                            }
                            Police.RemoveAt(i);
                            break;
                        }
                    }

                    foreach (laser shot in Lasers)
                    {
                        // Only shots away from the origin are moved; a zero position is how spent
                        // shots are kept still.
                        if (shot.Position != Microsoft.Xna.Framework.Vector3.Zero)
                        {
                            shot.Update(gameTime);
                        }
                    }

                    // Update the camera and radar
                    Camera.ChasePosition = LocalPlayer.Position;
                    // The camera and the radar follow the player's position, Up and Direction, and
                    // Reset is called after those fields are set.
                    Camera.Up = LocalPlayer.Up;
                    Camera.ChaseDirection = LocalPlayer.Direction;
                    Camera.Reset();

                    RadarC.ChasePosition = LocalPlayer.Position;
                    RadarC.Up = LocalPlayer.Up;
                    RadarC.ChaseDirection = LocalPlayer.Direction;
                    RadarC.Reset();

                    // Dump old cargo
                    while (FloatingCargo.Count > 150)
                        FloatingCargo.RemoveAt(0);

                    // Floating cargo is first capped at 150 crates by dropping the oldest from the
                    // front, and then every crate is updated. Only the last crate found with
                    // Status -1 is removed this frame; others wait for later frames.
                    int removeCargo = -1;
                    foreach (Crate item in FloatingCargo)
                    {
                        item.Update(gameTime);
                        if (item.Status == -1)
                        {
                            removeCargo = FloatingCargo.IndexOf(item);
                            projectileTrailParticles.AddParticle(item.Position, item.Velocity);
                            explosionParticles.AddParticle(item.Position, item.Velocity);
                        }
                    }
                    if (removeCargo > -1)
                        FloatingCargo.RemoveAt(removeCargo);

                    foreach (ShipBits item in Wreckage)
                    {
                        item.Update(gameTime);
                        smokePlumeParticles.AddParticle(item.Position, item.Velocity);
                        if (item.Status == -1)
                        {
                            // Wreckage pieces with Status -1 are parked at the origin with zero
                            // velocity rather than removed from Wreckage.
                            item.Position = Microsoft.Xna.Framework.Vector3.Zero;
                            item.Velocity = Microsoft.Xna.Framework.Vector3.Zero;
                            explosionParticles.AddParticle(item.Position, item.Velocity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the index references to ships in step once Enemies[Removed] has left the system:
        /// targets, locks, missile targets and last hits on later ships move down one place with
        /// them. Those on the ship that left are dropped: a ship chasing it chooses a new target,
        /// a lock or missile on it is released, and a ship it hit last counts as not hit (-2).
        /// </summary>
        private void ShipLeft(int Removed)
        {
            // This runs after RemoveAt, so Enemies holds only the remaining ships and Removed is
            // the index the departed ship had.
            foreach (aiPlayer ENEMY in Enemies)
            {
                // Only AI and AIEscort targets index into Enemies; planet, crate and station
                // indexes belong to other lists and are left alone. With ship 4 removed, a chaser
                // of 6 moves to 5 and a chaser of 4 picks a new target.
                bool ChasesShip = ENEMY.TargetClass == TargetType.AI || ENEMY.TargetClass == TargetType.AIEscort;
                if (ChasesShip && ENEMY.TargetIndex == Removed)
                    ChooseNewAITarget(ENEMY, ENEMY.RndGen);
                else if (ChasesShip && ENEMY.TargetIndex > Removed)
                    ENEMY.TargetIndex--;
                // LastHitBy -2 passes neither the player test (-1) nor the ship test (> -1) in the
                // destruction pass, so if this ship dies afterwards, no one is credited.
                if (ENEMY.LastHitBy == Removed)
                    ENEMY.LastHitBy = -2;
                else if (ENEMY.LastHitBy > Removed)
                    ENEMY.LastHitBy--;
            }
            // The player is added to the sequence so its lock and missiles shift the same way as
            // those of the AI ships.
            foreach (Ship S in Enemies.Concat<Ship>(new Ship[] { LocalPlayer }))
            {
                if (S.LockTargetClass == TargetType.AI && S.LockTargetIndex == Removed)
                {
                    S.LockAcquired = false;
                    S.LockTargetClass = TargetType.NONE;
                    S.LockTargetIndex = -1;
                }
                else if (S.LockTargetClass == TargetType.AI && S.LockTargetIndex > Removed)
                    S.LockTargetIndex--;
                // Empty missile slots are skipped, and a missile aimed at the departed ship is
                // released with LockOff.
                foreach (missile M in S.Missiles)
                {
                    if (M != null && M.TargetClass == TargetType.AI && M.TargetIndex == Removed)
                        M.LockOff();
                    else if (M != null && M.TargetClass == TargetType.AI && M.TargetIndex > Removed)
                        M.TargetIndex--;
                }
            }
        }
    }
}
