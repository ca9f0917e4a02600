using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using SpacePirates;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashEndsInTheMainMenuAndNewGameReachesSpace()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Game1 game = GameRun.Play("wait menu\n10 A\nwait space\n60");
        Menu menu = GameRun.Get<Menu>(game, "MainMenu");
        Assert.Equal(4, menu.Tiles.Count);
        Assert.Equal(0, menu.CurrentItem);
        localPlayer player = GameRun.Get<localPlayer>(game, "LocalPlayer");
        Assert.NotNull(player);
        // A trial player starts in space with a station licence, so no walk-through and no flight tutorial.
        Assert.False(player.Docked);
        Assert.False(player.FlightTutorialInProgress);
    }

    // The menu skips the disabled Last Saved Game tile; the handbook's 17 slides stop at both ends
    // and B returns to the menu; there B moves to Quit, and A on Quit ends the game.
    [Fact]
    public void HandbookStopsAtItsEndsBackReturnsToTheMenuAndQuitExits()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        List<string> seen = new List<string>();
        string script = "wait menu\n10 LeftStickRight\n10\nwait look\n10 A\nwait handbook\n10\n10 LeftStickLeft\n10\nwait look\n"
            + string.Concat(Enumerable.Repeat("10 LeftStickRight\n10\n", 17)) + "wait look\n"
            + "10 B\nwait menu\nwait look\n10 B\n10\nwait look\n10 A\nwait exit";
        GameRun.Play(script, (game, name) =>
        {
            Menu menu = GameRun.Get<Menu>(game, "MainMenu");
            if (name == "handbook")
                return GameRun.Get<bool>(game, "ShowingHandBook");
            if (name == "look")
                seen.Add(menu.CurrentItem + " " + GameRun.Get<bool>(game, "ShowingHandBook") + " " + GameRun.Get<int>(game, "CurrentSlide"));
            return name == "look";
        });
        // "wait exit" never holds: the run ended because A on Quit made the game exit.
        Assert.Equal(new[] { "2 False 0", "2 True 0", "2 True 16", "2 False 16", "3 False 16" }, seen);
    }

    // Full game: the player starts docked in the walk-through of the on-board computer; seeing its
    // screens grants the licence and starts the flight tutorial on undocking. Its briefing steps
    // advance, its checkpoint counts as reached within 850 units, and with a save index on disk Y
    // skips the rest.
    [Fact]
    public void FlightTutorialAdvancesReachesItsCheckpointAndYSkipsIt()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        string data = Path.Combine(Path.GetTempPath(), "sp-tutorial-" + Guid.NewGuid());
        Environment.SetEnvironmentVariable("SPACEPIRATES_DATA", data);
        Guide.IsTrialMode = false;
        List<string> seen = new List<string>();
        // The walk-through: A dismisses each slide, the right trigger moves to the next screen.
        string script = "wait returning\nwait menu\n10 A\nwait space\n60\n10 A\n30\n10 A\n30\n"
            + string.Concat(Enumerable.Repeat("10 RightTrigger\n30\n10 A\n30\n", 7))
            + "10 A\n30\nwait look\n10 RightStick\nwait briefing\nwait look\nwait checkpoint\nwait reach\n10\nwait look\n10 Y\n10\nwait look";
        Game1 run = GameRun.Play(script, (game, name) =>
        {
            localPlayer player = GameRun.Get<localPlayer>(game, "LocalPlayer");
            switch (name)
            {
                case "returning":
                    // A returning player: a save index and options on disk (no saved game in it).
                    string folder = Path.Combine(data, "SpacePirates", "One");
                    Directory.CreateDirectory(folder);
                    GameSaveSlot[] slots = new GameSaveSlot[5];
                    for (int i = 0; i < 5; i++) slots[i] = new GameSaveSlot();
                    using (FileStream f = File.Create(Path.Combine(folder, "NewSaveGames")))
                        new XmlSerializer(typeof(GameSaveSlot[])).Serialize(f, slots);
                    using (FileStream f = File.Create(Path.Combine(folder, "NewGameOptions")))
                        new XmlSerializer(typeof(_globalOption[])).Serialize(f, GameRun.Get<_globalOption[]>(game, "gameOptions"));
                    return true;
                case "briefing":
                    // The intro briefing has played: stage 1 moved on.
                    return player.FlightTutorialStage >= 2;
                case "checkpoint":
                    // The next steps are timed up to 1:15 from the tutorial's start; bring them due.
                    GameRun.Set(game, "FlightTutorialStarted", DateTime.Now.AddMinutes(-2));
                    return GameRun.Get<bool>(game, "TutorialCheckPointActive");
                case "reach":
                    player.Position = GameRun.Get<CheckPoint>(game, "TutorialCheckPoint").Position;
                    return true;
                case "look":
                    seen.Add(player.Docked + " " + player.HasStationLicence + " " + player.FlightTutorialInProgress + " "
                        + player.FlightTutorialStage + " " + GameRun.Get<bool>(game, "TutorialCheckPointActive"));
                    return true;
            }
            return false;
        }, 400);
        Directory.Delete(data, true);
        Assert.True(GameRun.Get<localPlayer>(run, "LocalPlayer").tutorialSkipAvailable);
        Assert.Equal(4, seen.Count);
        // After the walk-through: licensed, still docked, the tutorial waiting at stage 0.
        Assert.Equal("True True True 0 False", seen[0]);
        // Undocked: the briefing steps run.
        Assert.StartsWith("False True True ", seen[1]);
        // The checkpoint reached: it is gone and the stage moved past it.
        Assert.Matches("^False True True ([4-9]|1[0-9]) False$", seen[2]);
        // Y: the tutorial is over.
        Assert.Equal("False True False -1 False", seen[3]);
    }
}
