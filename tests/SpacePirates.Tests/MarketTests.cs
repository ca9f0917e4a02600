/*
 * Tests game logic directly, without running a game. One test prices a flat 15-slot market through
 * solarSystem.TieUpSystem, so each slot's change can be traced to its own formula. The other saves
 * a player with GetSaveData through XmlSerializer, loads it into a fresh player with LoadData, and
 * checks that the hold and enrolled missions come back, including the mission timers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SpacePirates;
using Xunit;

public class MarketTests
{
    /// <summary>
    /// Every slot gets the same price and stock, so any difference after pricing comes from the
    /// slot's own rule.
    /// </summary>
    static cargoCats[] FlatMarket(float price)
    {
        var market = new cargoCats[15];
        for (int i = 0; i < market.Length; i++)
            market[i] = new cargoCats { Name = "C" + i, Price = price, Stock = 10 };
        return market;
    }

    [Fact]
    public void TieUpSystemPricesTheSharedMarketByTechShippingAndLaw()
    {
        var market = FlatMarket(100f);
        var sys = new solarSystem { TechLevel = 2, ShippingLevel = 10, LawStrength = 4, AsteroidDensity = 0 };
        sys.Asteroids = new List<asteroid>();
        sys.Planets = new List<Planet>();
        for (int p = 0; p < 4; p++)
            sys.Planets.Add(new Planet { Radius = 1000, OrbitalDistance = 100000 * (p + 1) });

        sys.TieUpSystem(market);

        // The system trades on the caller's array, so the new prices are written into it.
        Assert.Same(market, sys.Market);
        // Slot 0: (0 - TechLevel/2)^2 * ShippingLevel/5 = 2, so +2/250 of the price.
        Assert.Equal(100.8f, market[0].Price, 3);
        // Slot 12: (12 - 1)^2 * 2 = 242, clamped to 150, so +60%.
        Assert.Equal(160f, market[12].Price, 3);
        // Slot 1 sits on half the tech level: no change; slot 5, the last row: (5 - 1)^2 * 2 = 32.
        Assert.Equal(100f, market[1].Price, 3);
        // 32/250 = 0.128, so 100 becomes 112.8.
        Assert.Equal(112.8f, market[5].Price, 3);
        // Slots 10 and 11 rise by LawStrength/200.
        Assert.Equal(102f, market[10].Price, 3);
        Assert.Equal(102f, market[11].Price, 3);
        // Slot 13 comes under none of the rules above and keeps its price.
        Assert.Equal(100f, market[13].Price, 3);
    }

    /// <summary>
    /// Gives the player empty collections for everything the save and load touch, so the two
    /// players compared start alike.
    /// </summary>
    static localPlayer NewPlayer()
    {
        var player = new localPlayer();
        player.Hold = new List<Crate>();
        player.EnrolledMissions = new List<Mission>();
        player.VisitedSystems = new List<int>();
        player.Inbox = new List<PlayerMessage>();
        player.Contacts = new List<Contact>();
        player.ShipLog = new List<LogEntry>();
        return player;
    }

    [Fact]
    public void QuickSaveAndLoadKeepTheHoldAndEnrolledMissions()
    {
        var player = NewPlayer();
        player.Cash = 1234.5f;
        var bought = new Crate { CargoType = 3, PurchasedInSystem = 1, PurchasedValue = 82.1f, Model = 2 };
        // Both crates are captured before they go into the hold. The loaded crates must come back
        // with Status 1.
        bought.Capture();
        var delivery = new Crate { CargoType = 14, BelongsTo = "Odi-fy" };
        delivery.Capture();
        player.Hold.Add(bought);
        player.Hold.Add(delivery);
        // A mission with only EndSystem set checks that the default Type, None, survives the round
        // trip.
        var unset = new Mission { EndSystem = 7 };
        var taxi = new Mission { Type = MissionType.Taxi, MissionDuration = new TimeSpan(0, 14, 0), TimeMissionActive = new TimeSpan(0, 2, 5) };
        var hit = new Mission { Type = MissionType.Hit, MainTargetName = "ABC1234" };
        player.EnrolledMissions.AddRange(new[] { unset, taxi, hit });

        // As Game1.QuickSave and Game1.QuickLoad do.
        var stream = new MemoryStream();
        new XmlSerializer(typeof(FilePlayerData)).Serialize(stream, player.GetSaveData());
        // The stream is rewound before reading; otherwise deserializing would start at its end.
        stream.Position = 0;
        var loaded = NewPlayer();
        // The "as" cast gives null if the data read back is not a FilePlayerData.
        loaded.LoadData(new XmlSerializer(typeof(FilePlayerData)).Deserialize(stream) as FilePlayerData);

        Assert.Equal(1234.5f, loaded.Cash);
        Assert.Equal(2, loaded.Hold.Count);
        // The hold comes back in the order it was saved: the bought crate first, then the
        // delivery.
        Assert.Equal(3, loaded.Hold[0].CargoType);
        Assert.Equal(82.1f, loaded.Hold[0].PurchasedValue);
        Assert.Equal(1, loaded.Hold[0].Status);
        Assert.Equal(14, loaded.Hold[1].CargoType);
        Assert.Equal("Odi-fy", loaded.Hold[1].BelongsTo);

        Assert.Equal(3, loaded.EnrolledMissions.Count);
        Assert.Equal(MissionType.None, loaded.EnrolledMissions[0].Type);
        Assert.Equal(7, loaded.EnrolledMissions[0].EndSystem);
        // TimeSpans are not written by XmlSerializer; the timers come back through DurH/ActH etc.
        Assert.Equal(MissionType.Taxi, loaded.EnrolledMissions[1].Type);
        Assert.Equal(new TimeSpan(0, 14, 0), loaded.EnrolledMissions[1].MissionDuration);
        Assert.Equal(new TimeSpan(0, 2, 5), loaded.EnrolledMissions[1].TimeMissionActive);
        Assert.Equal(MissionType.Hit, loaded.EnrolledMissions[2].Type);
        Assert.Equal("ABC1234", loaded.EnrolledMissions[2].MainTargetName);
    }
}
