using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using SpacePirates;
using Xunit;

public class MissionTests
{
    static List<SystemStub> Line(params float[] xs)
    {
        var sector = new List<SystemStub>();
        foreach (float x in xs)
            sector.Add(new SystemStub { Name = "S" + x, Position = new Vector3(x, 7, 0) });
        return sector;
    }

    [Fact]
    public void CourierGoesToAnotherSystemInRangeAndPaysByDistance()
    {
        // Only the system 40 units away is farther than 1 and inside the first search radius.
        var sector = Line(0, 0.5f, 40);
        for (int seed = 0; seed < 200; seed++)
        {
            var m = new Mission();
            m.GenBasicMission(new Random(seed), 1, 1, 1, 0, sector);
            if (m.Type != MissionType.Courier) continue;
            Assert.Equal(0, m.StartSystem);
            Assert.Equal(2, m.EndSystem);
            Assert.Equal(77 * (6 + 5 * 5), m.Reward, 3);
            Assert.Equal(TimeSpan.FromSeconds(840), m.MissionDuration);
            return;
        }
        Assert.Fail("no courier mission drawn");
    }

    [Fact]
    public void EveryDrawnStationMissionHasATypeAndADescription()
    {
        var sector = Line(0, 0.5f, 40);
        for (int seed = 0; seed < 100; seed++)
        {
            var m = new Mission();
            m.GenBasicMission(new Random(seed), 1, 1, 1, 0, sector);
            Assert.NotEqual(MissionType.None, m.Type);
            Assert.NotNull(m.MissionDescription);
        }
    }

    [Fact]
    public void AContactsJobBetweenNearbySystemsGetsTimeForItsJourney()
    {
        // Constructing Game1 needs a window; BuildNewMission reads only the player and the sector.
        Game1 game = (Game1)RuntimeHelpers.GetUninitializedObject(typeof(Game1));
        GC.SuppressFinalize(game);
        GameRun.Set(game, "LocalPlayer", new localPlayer());
        // Two systems 5 units apart: the job is there and back, a journey of 10 units.
        Game1.Sector = Line(0, 5);
        MethodInfo build = typeof(Game1).GetMethod("BuildNewMission", BindingFlags.Instance | BindingFlags.NonPublic);
        Mission m = ((PlayerMessage)build.Invoke(game, new object[] { new Contact() })).OfferedMission;
        // A pickup allows 190 seconds per 20 units, a hunting trip 200.
        Assert.Contains(m.MissionDuration.TotalSeconds, new double[] { 95, 100 });
    }
}
