using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using SpacePirates;
using Xunit;

public class PlayTests
{
    static string Repeat(string step, int times)
    {
        StringBuilder s = new StringBuilder();
        for (int i = 0; i < times; i++) s.Append(step);
        return s.ToString();
    }

    /// <summary>
    /// One flight: Start pauses and B resumes; unplugging the pad pauses; the music volume option
    /// is pushed below OFF and above MAX and MediaPlayer.Volume follows; the camera option is
    /// applied; both confirmations are cancelled with B; Y then A returns to the menu and its
    /// music; a second game is quit with X then A.
    /// </summary>
    [Fact]
    public void PauseMenuPadLossMusicAndOptions()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Dictionary<string, string> seen = new Dictionary<string, string>();
        Func<Game1, string, bool> note = (game, name) =>
        {
            if (!name.StartsWith("note-")) return false;
            localPlayer p = GameRun.Get<localPlayer>(game, "LocalPlayer");
            AudioControl music = GameRun.Get<AudioControl>(game, "MediaControl");
            Vector3[] lookAt = GameRun.Get<Vector3[]>(game, "CameraLookAtOffsets");
            List<Song> songs = GameRun.Get<List<Song>>(music, "GameSongLib");
            seen[name] = "paused=" + p.Paused + " confirm=" + p.WaitingForConfirmation + " menu=" + p.ReturnToMenu + " quit=" + p.QuitGame
                + " mode=" + music.CurrentMode + " menusong=" + (MediaPlayer.Queue.ActiveSong == songs[0])
                + " music=" + p.GameOptions[2].currentSetting + " volume=" + MediaPlayer.Volume
                + " external=" + (Game1.Camera.LookAtOffset == lookAt[2 + p.CameraNumber]);
            return true;
        };
        GameRun.Play("wait menu\n10 A\nwait space\n60\nwait note-space\n"
            + "5 Start\n20\nwait note-paused\n5 B\n20\nwait note-resumed\n"
            + "detach\n30\nwait note-unplugged\nattach\n30\n5 B\n20\n"
            // the computer (right stick), screen 7 (left trigger), its options (X), music volume (down twice)
            + "10 RightStick\n30\n10 LeftTrigger\n30\n5 X\n20\n" + Repeat("5 LeftStickDown\n10\n", 2)
            + Repeat("5 LeftStickLeft\n10\n", 7) + "wait note-off\n"
            + Repeat("5 LeftStickRight\n10\n", 13) + "wait note-max\n"
            // free space camera (up twice) to External, then close the computer
            + Repeat("5 LeftStickUp\n10\n", 2) + "5 LeftStickRight\n10\n5 X\n10\n10 RightStick\n30\nwait note-camera\n"
            + "5 Start\n20\n5 Y\n20\nwait note-askmenu\n5 B\n20\nwait note-keepmenu\n"
            + "5 Start\n20\n5 X\n20\nwait note-askquit\n5 B\n20\nwait note-keepquit\n"
            + "5 Start\n20\n5 Y\n20\n5 A\nwait menu\nwait note-menu\n"
            + "10 A\nwait space\n60\n5 Start\n20\n5 X\n20\n5 A\n600\nwait note-notquit", note);

        Assert.StartsWith("paused=False confirm=False menu=False quit=False mode=FreeSpace", seen["note-space"]);
        Assert.StartsWith("paused=True confirm=False", seen["note-paused"]);
        Assert.StartsWith("paused=False", seen["note-resumed"]);
        Assert.StartsWith("paused=True confirm=False", seen["note-unplugged"]);
        Assert.Contains("music=0 volume=0 ", seen["note-off"]);
        Assert.Contains("music=10 volume=1 ", seen["note-max"]);
        Assert.Contains("external=True", seen["note-camera"]);
        Assert.StartsWith("paused=True confirm=True menu=True quit=False", seen["note-askmenu"]);
        Assert.StartsWith("paused=False confirm=False menu=False quit=False", seen["note-keepmenu"]);
        Assert.StartsWith("paused=True confirm=True menu=False quit=True", seen["note-askquit"]);
        Assert.StartsWith("paused=False confirm=False menu=False quit=False", seen["note-keepquit"]);
        Assert.Contains("mode=MainMenu menusong=True", seen["note-menu"]);
        Assert.False(seen.ContainsKey("note-notquit"), "X then A did not quit the game");
    }

    static string ThisFile([CallerFilePath] string path = null)
    {
        return path;
    }

    /// <summary>A cue name missing from the sound bank throws when played: every cue the code
    /// names must be in the content manifest.</summary>
    [Fact]
    public void EveryCueTheCodePlaysIsInTheManifest()
    {
        string manifest = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "placeholders.manifest"));
        HashSet<string> cues = new HashSet<string>();
        foreach (Match m in Regex.Matches(manifest, "cue=(\"([^\"]*)\"|(\\S+))"))
            cues.Add(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
        List<string> missing = new List<string>();
        int named = 0;
        foreach (string file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "src"), "*.cs"))
            foreach (Match m in Regex.Matches(File.ReadAllText(file), "(GetCue|PlayCue)\\(\"([^\"]*)\"\\)"))
            {
                named++;
                if (!cues.Contains(m.Groups[2].Value)) missing.Add(Path.GetFileName(file) + ": " + m.Groups[2].Value);
            }
        Assert.True(named > 100);
        Assert.Empty(missing);
    }
}
