// VirtualPad: a stand-in for the gamepad device. It starts the real game (SpacePirates.Game1),
// attaches an SDL virtual game controller to it as PlayerIndex.One and plays a pad script
// (PadPlayer.cs). A player with a real controller starts src/ directly.
// Usage: VirtualPad SCRIPT.pad
using System;

namespace VirtualPad
{
    static class Program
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
                game.Components.Add(new PadPlayer(game, args[0]));
                game.Run();
            }
            return 0;
        }
    }
}
