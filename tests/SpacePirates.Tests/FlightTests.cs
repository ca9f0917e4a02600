using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SpacePirates;
using Xunit;

public class FlightTests
{
    /// <summary>The player's ship at a named wait step of the script.</summary>
    class Snap
    {
        public float Thrust, Speed;
        public Vector3 Direction, Up;
    }

    static Dictionary<string, Snap> Recorder(out System.Func<Game1, string, bool> wait)
    {
        var snaps = new Dictionary<string, Snap>();
        wait = (game, name) =>
        {
            // The harness's own conditions are not snapshots.
            if (name == "menu" || name == "space") return false;
            localPlayer p = GameRun.Get<localPlayer>(game, "LocalPlayer");
            snaps[name] = new Snap { Thrust = p.thrustAmount, Speed = p.Velocity.Length(), Direction = p.Direction, Up = p.Up };
            p.Shields = 10; // the system's ships may attack; a death would reset the camera
            return true;
        };
        return snaps;
    }


    [Fact]
    public void TriggersThrustStickTurnsPerControlSchemeBackSwapsCameraDPadTogglesAids()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        var snaps = Recorder(out var wait);
        Game1 game = GameRun.Play(
            "wait menu\n10 A\nwait space\n60\n" +
            "wait start\n60 RightTrigger\nwait thrust\n" +
            // Scheme 0 (yaw on bumpers): stick X rolls about the nose; option 5 off: stick up dives.
            "60\nwait r0\n30 LeftStickLeft\n90\nwait r1\n" +
            "20 LeftStickUp\n90\nwait p1\n" +
            // On-board computer, options page (screen 7, X): option 7 to 0 (planet markers off),
            // option 6 to 1 (roll on bumpers), option 5 to 0 (Y-axis invert on), option 0 to 1
            // (external camera).
            "10 RightStick\n30\n10 LeftTrigger\n30\n10 X\n20\n" +
            "5 LeftStickUp\n10\n5 LeftStickLeft\n10\n5 LeftStickUp\n10\n5 LeftStickRight\n10\n" +
            "5 LeftStickUp\n10\n5 LeftStickLeft\n10\n" +
            "5 LeftStickUp\n10\n5 LeftStickUp\n10\n5 LeftStickUp\n10\n5 LeftStickUp\n10\n5 LeftStickUp\n10\n5 LeftStickRight\n10\n" +
            "10 X\n20\n10 RightStick\n60\n" +
            // Scheme 1: stick X yaws about the up axis; option 5 on: stick up climbs.
            "wait y0\n30 LeftStickLeft\n90\nwait y1\n" +
            "20 LeftStickUp\n90\nwait p2\n" +
            // Option 6 to 3: the right stick's X axis rolls.
            "10 RightStick\n30\n10 LeftTrigger\n30\n10 X\n20\n5 LeftStickUp\n10\n5 LeftStickUp\n10\n5 LeftStickRight\n10\n5 LeftStickRight\n10\n10 X\n20\n10 RightStick\n60\n" +
            "wait s0\n30 RightStickLeft\n90\nwait s1\n" +
            "10 Back\n60\n" +
            // HUD aids off; then Y far from the station (trial start: 50000 or more away).
            "10 DPadUp\n10 DPadDown\n30\n120 LeftTrigger\n10 Y\n30\n",
            wait);
        localPlayer player = GameRun.Get<localPlayer>(game, "LocalPlayer");

        Assert.Equal(0f, snaps["start"].Thrust);
        Assert.Equal(55f, snaps["thrust"].Thrust);
        Assert.True(snaps["thrust"].Speed > snaps["start"].Speed + 1000, "speed " + snaps["thrust"].Speed);

        // Roll: the nose holds, the up vector turns.
        Assert.True(Vector3.Dot(snaps["r0"].Direction, snaps["r1"].Direction) > 0.99f);
        Assert.True(Vector3.Dot(snaps["r0"].Up, snaps["r1"].Up) < 0.9f);
        // Stick up dives: the nose moves away from the up vector.
        Assert.True(Vector3.Dot(snaps["p1"].Direction, snaps["r1"].Up) < -0.2f);

        Assert.Equal(3, player.GameOptions[6].currentSetting);
        // Planet markers off: the scanner lists no planets or asteroids, only the sun.
        Assert.Equal(0, player.GameOptions[7].currentSetting);
        Assert.Equal(new[] { "--SUN--" }, Game1.PlayerHUD.PlayerScanner.Bodies.Where(b => b.Class == 0 || b.Class == 7).Select(b => b.Name));
        Assert.Equal(0, player.GameOptions[5].currentSetting);
        Assert.Equal(1, player.GameOptions[0].currentSetting);
        // Yaw: the up vector holds, the nose turns.
        Assert.True(Vector3.Dot(snaps["y0"].Up, snaps["y1"].Up) > 0.99f);
        Assert.True(Vector3.Dot(snaps["y0"].Direction, snaps["y1"].Direction) < 0.9f);
        // Inverted: stick up climbs.
        Assert.True(Vector3.Dot(snaps["p2"].Direction, snaps["y1"].Up) > 0.2f);
        // Scheme 3, right stick: the nose holds, the up vector turns.
        Assert.True(Vector3.Dot(snaps["s0"].Direction, snaps["s1"].Direction) > 0.99f);
        Assert.True(Vector3.Dot(snaps["s0"].Up, snaps["s1"].Up) < 0.9f);

        // Back: the rear view of the external camera set.
        Assert.Equal(1, player.CameraNumber);
        Assert.Equal(GameRun.Get<Vector3[]>(game, "CameraLookAtOffsets")[3], Game1.Camera.LookAtOffset);
        Assert.False(player.ShowArrow);
        Assert.False(player.LongRangeScanner);
        Assert.Equal(50000f, Game1.PlayerHUD.PlayerScanner.RadarRange);
        Assert.True(!player.DockAvailable && !player.Docked);
    }

    [Fact]
    public void FullGameStartsDockedRefusesUndockWithoutLicenceThenUndocksAndDocksAgain()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = false;
        // Slides 0 and 1 (status screen) are dismissed with A, then the right stick click asks to
        // undock without a licence.
        string script = "wait menu\n10 A\nwait space\nwait slide0\n" +
            "5 A\nwait slide1\n5 A\nwait noslide\n5 RightStick\n20\nwait refused\n";
        // The walkthrough slides of screens 1-7: next screen, dismiss its slide; then slide 9.
        for (int i = 1; i <= 7; i++) script += "5 RightTrigger\nwait slide" + (i + 1) + "\n5 A\n" + (i < 7 ? "wait noslide\n" : "");
        script += "wait slide9\n5 A\nwait noslide\nwait licensed\n" +
            "5 RightStick\n30\nwait undocked\n" +
            "5 Y\n60\n";
        // The station rides planet 3 and leaves an idle ship at about 70 units a frame, so Y comes
        // while it is still within the 5000 units of docking range.
        var states = new Dictionary<string, (bool docked, bool onboard, bool licence, bool warned)>();
        Game1 game = GameRun.Play(script, (g, name) =>
        {
            if (name == "menu" || name == "space") return false;
            localPlayer p = GameRun.Get<localPlayer>(g, "LocalPlayer");
            // slideN: the computer's walk-through slide N is up; noslide: none is.
            if (name.StartsWith("slide"))
                return Game1.PlayerHUD.TutorialMessageActive && p.HUDTutorialInProgress && GameRun.Get<int>(Game1.PlayerHUD, "CurrentTutorialSlide") == int.Parse(name.Substring(5));
            if (name == "noslide")
                return !Game1.PlayerHUD.TutorialMessageActive && !p.HUDTutorialInProgress;
            states[name] = (p.Docked, p.OnBoardInUse, p.HasStationLicence, GameRun.Get<System.Collections.Generic.List<FlashMessage>>(Game1.PlayerHUD, "PopUps").Exists(m => m.Message.Contains("can't undock")));
            return true;
        });
        localPlayer player = GameRun.Get<localPlayer>(game, "LocalPlayer");
        Assert.Equal((true, true, false, true), states["refused"]);
        Assert.True(states["licensed"].licence);
        Assert.Equal((false, false), (states["undocked"].docked, states["undocked"].onboard));
        Assert.True(player.Docked);
        Assert.True(player.OnBoardInUse);
    }
}
