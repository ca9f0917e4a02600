using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using SpacePirates;
using VirtualPad;
using Xunit;

// The game-loop tests start one real game at a time (a window under Xvfb, OpenAL's null driver).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the real game, as Program.Main does, with the virtual gamepad playing a script, until the
/// script quits or time runs out. "wait NAME" steps hold until the named condition holds.
/// </summary>
static class GameRun
{
    /// <summary>
    /// A game leaves static state behind (the game's and MonoGame's), so each game-loop test runs
    /// in a test process of its own: the test calls this first, and its body runs only there.
    /// </summary>
    public static bool InOwnProcess(Type test, [CallerMemberName] string method = null)
    {
        if (Environment.GetEnvironmentVariable("GAMERUN_CHILD") == "1")
            return true;
        ProcessStartInfo start = new ProcessStartInfo("dotnet");
        start.ArgumentList.Add("test");
        start.ArgumentList.Add(test.Assembly.Location);
        start.ArgumentList.Add("--filter");
        start.ArgumentList.Add("FullyQualifiedName=" + test.FullName + "." + method);
        start.Environment["GAMERUN_CHILD"] = "1";
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        using (Process child = Process.Start(start))
        {
            string output = child.StandardOutput.ReadToEnd() + child.StandardError.ReadToEnd();
            child.WaitForExit();
            Assert.True(child.ExitCode == 0 && output.Contains("Passed:     1"), output);
        }
        return false;
    }

    public static Game1 Play(string script, Func<Game1, string, bool> wait = null, int seconds = 240)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, script + "\nquit\n");
        Game1 game = new Game1();
        PadPlayer pad = new PadPlayer(game, file);
        pad.Wait = name => VirtualPad.Program.Condition(game, name) || (wait != null && wait(game, name));
        game.Components.Add(pad);
        DateTime deadline = DateTime.Now.AddSeconds(seconds);
        game.Components.Add(new Watchdog(game, deadline));
        game.Run();
        File.Delete(file);
        Assert.True(DateTime.Now < deadline, "the script did not finish in time, at step: " + pad.Step);
        return game;
    }

    public static T Get<T>(object obj, string name)
    {
        return (T)Field(obj.GetType(), name).GetValue(obj);
    }

    public static void Set(object obj, string name, object value)
    {
        Field(obj.GetType(), name).SetValue(obj, value);
    }

    static FieldInfo Field(Type type, string name)
    {
        FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        Assert.True(f != null, type.Name + " has no field " + name);
        return f;
    }

    class Watchdog : Microsoft.Xna.Framework.GameComponent
    {
        readonly DateTime deadline;

        public Watchdog(Game1 game, DateTime deadline) : base(game)
        {
            this.deadline = deadline;
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (DateTime.Now > deadline)
                Game.Exit();
        }
    }
}
