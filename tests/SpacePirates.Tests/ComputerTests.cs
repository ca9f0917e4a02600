using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.GamerServices;
using SpacePirates;
using Xunit;

public class ComputerTests
{
    /// <summary>What the on-board computer's rules act on, at a named wait step of the script.</summary>
    class Snap
    {
        public float Cash, Price, Fuel, FuelCapacity, YardPrice, ShieldRecharge;
        public int Hold, Stock, Row, YardRow, Screen, Option0;
        public bool Read0;
        public List<string> Titles;
    }

    // Full game: the player starts docked with the computer open, in the walk-through, whose slide
    // on each screen is dismissed with A before the screen takes input. Messages: A toggles read,
    // X deletes. Market (row 0): A buys one at the screen's price, X buys as many as cash allows,
    // then A is refused for cash; B sells one, Y sells the rest, B with none held sells nothing; A
    // with no hold space is refused. Shipyard: A on Fuel fills the tank for its listed price; A on
    // the Shield Booster (13,000) is refused. Options page: left/right keep option 0 within 0..1.
    [Fact]
    public void DockedScreensTradeBuyUpgradesHandleMailAndKeepOptionsInBounds()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Environment.SetEnvironmentVariable("SPACEPIRATES_DATA", Path.Combine(Path.GetTempPath(), "sp-computer-" + Guid.NewGuid()));
        Guide.IsTrialMode = false;
        var snaps = new Dictionary<string, Snap>();
        // Screen k's walk-through slide is k + 1; slide 0 leads into slide 1 on screen 0, and
        // slide 9 follows slide 8 once slides 1-8 are seen (with or without a frame between, so
        // those are waited for by number). Presses last one frame: on a loaded machine a longer
        // one can outlast the 400/600 ms repeat of the stick and triggers.
        Func<int, string> next = k => "1 RightTrigger\nwait slide" + (k + 1) + "\n1 A\nwait noslide\n10\n";
        const string press = "\n20\nwait ";
        string script = "wait menu\n10 A\nwait space\nwait slide0\n1 A\nwait slide1\n1 A\nwait noslide\n10\n"
            + next(1) + "wait m0\n1 A" + press + "m1\n1 X" + press + "m2\n"
            + next(2) + "wait t0\n1 A" + press + "t1\n1 X" + press + "t2\n1 A" + press + "t3\n"
            + "1 B" + press + "t4\n1 Y" + press + "t5\n1 B" + press + "t6\nwait nohold\n1 A" + press + "t7\n"
            + next(3) + next(4) + "wait y0\n1 A" + press + "y1\n1 LeftStickDown\n10\n1 LeftStickDown\n10\nwait y2\n1 A" + press + "y3\n"
            + next(5) + next(6) + "1 RightTrigger\nwait slide8\n1 A\nwait slide9\n1 A\nwait noslide\n10\n1 X\n10\n1 LeftStickLeft" + press + "o0\n"
            + "1 LeftStickRight\n20\n1 LeftStickRight\n20\n1 LeftStickRight" + press + "o1\n1 LeftStickLeft\n20\n1 LeftStickLeft" + press + "o2";
        GameRun.Play(script, (game, name) =>
        {
            localPlayer p = GameRun.Get<localPlayer>(game, "LocalPlayer");
            if (name.StartsWith("slide"))
                return p.HUDTutorialInProgress && GameRun.Get<int>(GameRun.Get<HeadsUp>(game, "PlayerHUD"), "CurrentTutorialSlide") == int.Parse(name.Substring(5));
            switch (name)
            {
                case "menu":
                case "space":
                    return false;
                case "noslide":
                    return !p.HUDTutorialInProgress;
                case "nohold":
                    p.HoldCapacity = p.Hold.Count;
                    return true;
            }
            cargoCats row = GameRun.Get<solarSystem>(game, "CurrentSolarSystem").Market[p.SelectedMarketRow];
            HeadsUp hud = GameRun.Get<HeadsUp>(game, "PlayerHUD");
            snaps[name] = new Snap
            {
                Cash = p.Cash, Hold = p.Hold.Count, Row = p.SelectedMarketRow, Price = row.Price, Stock = row.Stock,
                Read0 = p.Inbox.Count > 0 && p.Inbox[0].Read, Titles = p.Inbox.ConvertAll(m => m.Title),
                YardRow = p.SelectedShipyardRow, Screen = p.OnBoardCurrentScreen, Fuel = p.Fuel, FuelCapacity = p.FuelCapacity, YardPrice = hud.CurrentShipYard[p.SelectedShipyardRow].Price,
                ShieldRecharge = p.ShieldRechargeRate, Option0 = p.GameOptions[0].currentSetting
            };
            return true;
        }, 600);

        // Messages: A marks the selected message read, X deletes it and the rest move up in order
        // (below any spam that the game's 1-in-52000-a-frame draw may have put on top meanwhile).
        Assert.False(snaps["m0"].Read0);
        Assert.True(snaps["m1"].Read0);
        List<string> before = snaps["m0"].Titles, after = snaps["m2"].Titles;
        Assert.DoesNotContain(before[0], after);
        Assert.Equal(before.GetRange(1, before.Count - 1), after.GetRange(after.Count - before.Count + 1, before.Count - 1));

        // Market, row 0.
        Snap t0 = snaps["t0"], t1 = snaps["t1"], t2 = snaps["t2"];
        Assert.Equal(0, t0.Row);
        Assert.Equal(t0.Cash - t0.Price, t1.Cash, 2);
        Assert.Equal(t0.Hold + 1, t1.Hold);
        Assert.Equal(t0.Stock - 1, t1.Stock);
        int more = Math.Min((int)(t1.Cash / t1.Price), Math.Min(50 - t1.Hold, t1.Stock));
        Assert.True(more > 0);
        Assert.Equal(t1.Hold + more, t2.Hold);
        Assert.Equal(t1.Cash - more * t1.Price, t2.Cash, 2);
        Assert.True(t2.Cash < t2.Price || t2.Stock == 0);
        // Too little cash: nothing changes.
        Assert.Equal(t2.Hold, snaps["t3"].Hold);
        Assert.Equal(t2.Cash, snaps["t3"].Cash);
        // Sell one at the screen's price, then the rest; selling none held changes nothing.
        Assert.Equal(t2.Hold - 1, snaps["t4"].Hold);
        Assert.Equal(t2.Cash + t2.Price, snaps["t4"].Cash, 2);
        Assert.Equal(0, snaps["t5"].Hold);
        Assert.Equal(t0.Cash, snaps["t5"].Cash, 1);
        Assert.Equal(t0.Stock, snaps["t5"].Stock);
        Assert.Equal(snaps["t5"].Cash, snaps["t6"].Cash);
        Assert.Equal(snaps["t5"].Stock, snaps["t6"].Stock);
        // No hold space: the buy is refused.
        Assert.Equal(snaps["t6"].Cash, snaps["t7"].Cash);
        Assert.Equal(0, snaps["t7"].Hold);

        // Shipyard: fuel for 50 a unit short of capacity; the booster is out of reach.
        Snap y0 = snaps["y0"], y1 = snaps["y1"];
        Assert.True(y0.Fuel < y0.FuelCapacity);
        Assert.Equal(50 * (y0.FuelCapacity - y0.Fuel), y0.YardPrice, 2);
        Assert.Equal(y0.FuelCapacity, y1.Fuel);
        Assert.Equal(y0.Cash - y0.YardPrice, y1.Cash, 2);
        Assert.Equal(2, snaps["y2"].YardRow);
        Assert.True(snaps["y2"].YardPrice > snaps["y2"].Cash);
        Assert.Equal(snaps["y2"].Cash, snaps["y3"].Cash);
        Assert.Equal(snaps["y2"].ShieldRecharge, snaps["y3"].ShieldRecharge);

        // Options page (screen 7), option 0 (two settings): left stops at 0, right stops at 1.
        Assert.Equal(7, snaps["o0"].Screen);
        Assert.Equal(0, snaps["o0"].Option0);
        Assert.Equal(1, snaps["o1"].Option0);
        Assert.Equal(0, snaps["o2"].Option0);
    }

    [Fact]
    public void TheShipyardOffersAnUpgradeFromItsMinimumTechLevelOn()
    {
        // Constructing HeadsUp needs a graphics device; UpdateShipyard only reads its lists.
        HeadsUp hud = (HeadsUp)RuntimeHelpers.GetUninitializedObject(typeof(HeadsUp));
        hud.CurrentShipYard = new List<shipYardUpgrades>();
        localPlayer player = new localPlayer { Cash = 1000, UpgradeAvailable = new bool[15] };
        var yard = new shipYardUpgrades[15];
        for (int i = 0; i < yard.Length; i++)
            yard[i] = new shipYardUpgrades { Name = "U" + i, Price = 100, MinimumTechLevel = 3 };

        hud.UpdateShipyard(yard, 3, player);
        Assert.True(player.UpgradeAvailable[2]);
        hud.UpdateShipyard(yard, 2, player);
        Assert.False(player.UpgradeAvailable[2]);
    }
}
