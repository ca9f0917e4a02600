// VirtualPad: a stand-in for the gamepad device. It starts the real game (SpacePirates.Game1),
// attaches an SDL virtual game controller to it as PlayerIndex.One and plays a pad script
// (PadPlayer.cs). A player with a real controller starts src/ directly.
// Usage: VirtualPad SCRIPT.pad
using System;
using System.Reflection;

namespace VirtualPad
{
    public static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: VirtualPad SCRIPT.pad");
                return 2;
            }
            using (SpacePirates.Game1 game = new SpacePirates.Game1())
            {
                // The Game base constructor has initialised SDL: the pad is attached now, before
                // the first Update.
                PadPlayer pad = new PadPlayer(game, args[0]);
                pad.Wait = name => Condition(game, name);
                game.Components.Add(pad);
                game.Run();
            }
            return 0;
        }

        /// <summary>The conditions a script may wait for, read from the running game: "menu" (the
        /// main menu takes input) and "space" (the player is in space, the generation done).</summary>
        public static bool Condition(SpacePirates.Game1 game, string name)
        {
            switch (name)
            {
                case "menu":
                    SpacePirates.Menu menu = Get<SpacePirates.Menu>(game, "MainMenu");
                    return Get<bool>(game, "DoneSplashScreen") && menu.Running && menu.Open && !menu.Closing;
                case "space":
                    return Get<bool>(game, "MainGameRunning") && !Get<bool>(game, "GeneratingGame") && !Get<bool>(game, "CreatingSolarSystem");
            }
            return false;
        }

        static T Get<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }
    }
}
