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

    /// <summary>Conditions shared by both tests: "popup:TEXT", "screenN", "unlocked".</summary>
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
            Screens("RightTrigger", 2) + "wait screen5\n10 A\nwait popup:this mission in trial mode\n" +
            Screens("RightTrigger", 2) + "wait screen7\n10 B\nwait popup:DISABLED in trial mode\n" +
            "wait endtrial\nwait menu\n30",
            (g, name) =>
            {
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
            "wait menu\n10 A\nwait space\n60\n10 A\n40\n10 A\n40\nwait unlocked\n" + NewScreens(1) + "wait unlocked\nwait screen1\n" +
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
                        // The hit target is spawned near the player; a player's shot brings it down.
                        aiPlayer t = GameRun.Get<List<aiPlayer>>(g, "Enemies").FirstOrDefault(e => e.Name == hit.MainTargetName);
                        if (t == null) return false;
                        cash = p.Cash;
                        t.Docked = false;
                        t.LastHitBy = -1;
                        t.TakeLaserHit(t.Shields + 1);
                        return true;
                }
                return Common(g, name);
            }, 600);

        localPlayer player = Player(game);
        Assert.Empty(player.EnrolledMissions);
        Assert.DoesNotContain(contact, player.Contacts);
        // The contact's parting mail carries one of the failure subjects.
        string[] failed = { "You lousy kvardvar!", "Gee, thanks for nothin!", "Bad move", "complaint", "You kuzzed up buddy!" };
        Assert.Contains(player.Inbox, m => m.From == contact.Name && !m.CanReply && failed.Contains(m.Title));
        Assert.Equal(cash + hit.Reward, player.Cash, 2);
        Assert.Equal(1, player.CompletedMissions);
    }
}
