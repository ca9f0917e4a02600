/*
 * Tests for the solar system generator and the race track's checkpoints. TiedUpSystem seeds a
 * system, replaces its planets with hand-built ones that share one orbit, and gives it a flat
 * market. It then ties the system up and updates it once, so that positions exist before the facts
 * read them. The facts check ranges and geometric relations rather than exact generated values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpacePirates;
using Xunit;

public class WorldTests
{
    static solarSystem TiedUpSystem()
    {
        solarSystem sys = new solarSystem();
        sys.SeedSolarSystem(new Vector3(120, 40, 75), 7, 3, 2.5f, 6);
        // Fresh lists mean TieUpSystem works only on the planets built below.
        sys.Planets = new List<Planet>();
        sys.Asteroids = new List<asteroid>();
        // NumberOfPlanets comes from the seeding on the line above, so the planet count follows
        // the seed.
        for (int i = 0; i < sys.NumberOfPlanets; i++)
        {
            Planet p = new Planet();
            p.Seed = i + 1;
            p.Radius = 5000 + 1000 * i;
            p.OrbitalDistance = 40000;          // all on one orbit: TieUpSystem must spread them
            p.OrbitalPeriod = 3000 + 500 * i;
            sys.Planets.Add(p);
        }
        cargoCats[] market = new cargoCats[15];
        for (int i = 0; i < market.Length; i++) market[i] = new cargoCats { Price = 100 };
        sys.TieUpSystem(market);
        // One Update turns orbits into positions; the facts compare those positions against
        // orbital distances.
        sys.Update(new GameTime(), 3683555f);
        return sys;
    }

    [Fact]
    public void SeededSystemsHaveFourToNinePlanets()
    {
        // Thirty-nine different seeds, each with every argument varied, probe the range of
        // NumberOfPlanets.
        for (int s = 1; s < 40; s++)
        {
            solarSystem sys = new solarSystem();
            sys.SeedSolarSystem(new Vector3(s * 13, s * 7, s * 3), s, s + 5, s * 0.37f, s % 11);
            Assert.InRange(sys.NumberOfPlanets, 4, 9);
            Assert.False(sys.PlanetsGenerated);
            // Key1 to the power of a large base seed passes the float range.
            Assert.True(float.IsFinite(sys.GovType), "GovType " + sys.GovType + " for seed " + s);
        }
    }

    [Fact]
    public void BodiesSitOnTheirOrbitsAndTheStationCirclesPlanetThree()
    {
        solarSystem sys = TiedUpSystem();

        Planet home = sys.Planets[3];
        // Planet 3 has radius 5000 + 1000 * 3 = 8000, so the station must sit 44000 from it.
        Assert.Equal(home.Radius * 5.5f, Vector3.Distance(sys.Station.Position, home.Position), 1);
        Assert.Equal(4, sys.Station.Model);

        foreach (Planet p in sys.Planets)
        {
            // Distance from the origin must equal the orbit, so orbits are centred on the origin.
            Assert.Equal(p.OrbitalDistance, p.Position.Length(), 1);
            foreach (Planet q in sys.Planets)
                if (q != p)
                    Assert.True(Math.Abs(p.OrbitalDistance - q.OrbitalDistance) >= (p.Radius + q.Radius) * 4);
        }

        // A density of 6.2, for example, must give exactly 7 asteroids.
        Assert.Equal((int)Math.Ceiling(sys.AsteroidDensity), sys.Asteroids.Count);
        foreach (asteroid a in sys.Asteroids)
        {
            // Within 0.05, not rounded to one decimal: a float's last bit at 80000 can straddle
            // a rounding boundary.
            Assert.Equal(a.OrbitalDistance, a.Position.Length(), 0.05);
            Assert.Equal(1, a.Scale);                 // mining droids only go for Scale 1
            Assert.True(a.Ore + a.HeavyElems > 0);
        }
    }

    [Fact]
    public void RaceCheckPointsRunInOrderFromStartToEnd()
    {
        // As Game1.PlanetGen sets the race up (without the content, which only drawing needs).
        raceTrack race = new raceTrack();
        race.StartPosition = Vector3.Up * 70000;
        race.EndPosition = Vector3.Up * 120000 + Vector3.Right * 250000;
        race.Turns = 4;
        race.PointsPerTurn = 5;
        race.Twist = 1.0f;
        race.GenerateCheckPoints();

        // 4 turns times 5 points per turn gives 20 checkpoints.
        Assert.Equal(20, race.CheckPoints.Count);
        Assert.Same(race.CheckPoints[0], race.StartPoint);
        Assert.Equal(0, race.NextCheckPoint);
        Assert.Equal(0, Vector3.Distance(race.StartPosition, race.CheckPoints[0].Position), 1);
        Assert.Equal(0, Vector3.Distance(race.EndPosition, race.CheckPoints[19].Position), 1);

        Vector3 dir = Vector3.Normalize(race.EndPosition - race.StartPosition);
        for (int i = 1; i < race.CheckPoints.Count; i++)
        {
            // Projecting onto the start-to-end direction makes a strictly rising value mean
            // forward progress.
            float before = Vector3.Dot(race.CheckPoints[i - 1].Position - race.StartPosition, dir);
            float after = Vector3.Dot(race.CheckPoints[i].Position - race.StartPosition, dir);
            Assert.True(after > before);
            // far enough apart that passing one (within 2000) never passes the next
            Assert.True(Vector3.Distance(race.CheckPoints[i - 1].Position, race.CheckPoints[i].Position) > 4000);
            // Alpha must fall strictly at each checkpoint along the track.
            Assert.True(race.CheckPoints[i].Alpha < race.CheckPoints[i - 1].Alpha);
        }
    }
}
