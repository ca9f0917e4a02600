// VirtualPad: a stand-in for the gamepad device. An SDL virtual game controller, attached in the
// game's own process to the SDL library MonoGame loaded, driven frame by frame from a pad script.
//
// Script: one step a line; '#' starts a comment.
//   FRAMES [INPUT...]   hold INPUT for FRAMES updates (nothing listed: idle, everything released)
//   shot FILE           save the last drawn frame as a PNG
//   detach              unplug the controller          attach   plug it in again
//   quit                exit the game
//   wait NAME           hold everything released until Wait(NAME) is true: the launcher knows
//                       "menu" and "space" (Program.Condition); a test may add its own
// INPUT: a button (A B X Y Back Guide Start LeftStick RightStick LeftShoulder RightShoulder
// DPadUp DPadDown DPadLeft DPadRight), a full stick push (LeftStickUp/Down/Left/Right,
// RightStickUp/Down/Left/Right), a full trigger (LeftTrigger, RightTrigger), or an analog value as
// the game reads it: LeftX= LeftY= RightX= RightY= (-1..1, Y up positive), LeftTrigger= RightTrigger= (0..1).
// After the last step the last state is held until the game exits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VirtualPad
{
    public unsafe class PadPlayer : GameComponent
    {
        static readonly string[] ButtonNames = { "A", "B", "X", "Y", "Back", "Guide", "Start", "LeftStick", "RightStick",
            "LeftShoulder", "RightShoulder", "DPadUp", "DPadDown", "DPadLeft", "DPadRight" };
        static readonly string[] AxisNames = { "LeftX", "LeftY", "RightX", "RightY", "LeftTrigger", "RightTrigger" };

        // SDL exports, taken from MonoGame's own SDL handle so the same SDL instance is used.
        delegate* unmanaged<int, int, int, int, int> attachVirtual;
        delegate* unmanaged<int, int> detachVirtual;
        delegate* unmanaged<int, IntPtr> joystickOpen;
        delegate* unmanaged<IntPtr, void> joystickClose;
        delegate* unmanaged<IntPtr, int, short, int> setVirtualAxis;
        delegate* unmanaged<IntPtr, int, byte, int> setVirtualButton;
        delegate* unmanaged<void> joystickUpdate;

        /// <summary>The named conditions for the wait step, set by the launcher or a test.</summary>
        public Func<string, bool> Wait;
        string waitingFor;

        /// <summary>The step being played, for a test's report.</summary>
        public string Step { get { return next > 0 ? lines[next - 1].Trim() : ""; } }

        readonly string[] lines;
        int next;                   // index of the next script line
        int framesLeft;             // frames left in the current step
        bool done;
        int device = -1;            // SDL device index of the virtual controller, -1 when detached
        IntPtr joy;
        readonly byte[] buttons = new byte[15];
        readonly short[] axes = new short[6];

        public PadPlayer(Game game, string scriptFile) : base(game)
        {
            UpdateOrder = -100;
            lines = File.ReadAllLines(scriptFile);
            IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            attachVirtual = (delegate* unmanaged<int, int, int, int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual");
            detachVirtual = (delegate* unmanaged<int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickDetachVirtual");
            joystickOpen = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
            joystickClose = (delegate* unmanaged<IntPtr, void>)NativeLibrary.GetExport(sdl, "SDL_JoystickClose");
            setVirtualAxis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
            setVirtualButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
            joystickUpdate = (delegate* unmanaged<void>)NativeLibrary.GetExport(sdl, "SDL_JoystickUpdate");
            Neutral();
            Attach();
        }

        void Attach()
        {
            // Type 1 is SDL_JOYSTICK_TYPE_GAMECONTROLLER; the default name keeps SDL's standard mapping.
            device = attachVirtual(1, 6, 15, 0);
            joy = joystickOpen(device);
            if (device < 0 || joy == IntPtr.Zero) throw new InvalidOperationException("SDL virtual controller could not be attached");
        }

        void Detach()
        {
            joystickClose(joy);
            detachVirtual(device);
            joy = IntPtr.Zero;
            device = -1;
        }

        void Neutral()
        {
            Array.Clear(buttons);
            Array.Clear(axes);
            axes[4] = axes[5] = short.MinValue;   // triggers rest at -32768
        }

        static short Stick(float v) { return (short)Math.Clamp(Math.Round(v * 32767), -32768, 32767); }
        static short Trigger(float v) { return (short)Math.Clamp(Math.Round(-32768 + v * 65535), -32768, 32767); }

        // Sets the state one step holds; SDL's stick Y points down, the game's up.
        void Parse(string[] words)
        {
            Neutral();
            for (int i = 1; i < words.Length; i++)
            {
                string w = words[i];
                int b = Array.IndexOf(ButtonNames, w);
                if (b >= 0) { buttons[b] = 1; continue; }
                switch (w)
                {
                    case "LeftStickUp": axes[1] = short.MinValue; continue;
                    case "LeftStickDown": axes[1] = short.MaxValue; continue;
                    case "LeftStickLeft": axes[0] = short.MinValue; continue;
                    case "LeftStickRight": axes[0] = short.MaxValue; continue;
                    case "RightStickUp": axes[3] = short.MinValue; continue;
                    case "RightStickDown": axes[3] = short.MaxValue; continue;
                    case "RightStickLeft": axes[2] = short.MinValue; continue;
                    case "RightStickRight": axes[2] = short.MaxValue; continue;
                    case "LeftTrigger": axes[4] = short.MaxValue; continue;
                    case "RightTrigger": axes[5] = short.MaxValue; continue;
                }
                string[] kv = w.Split('=');
                int a = kv.Length == 2 ? Array.IndexOf(AxisNames, kv[0]) : -1;
                if (a < 0) throw new FormatException("pad script: unknown input '" + w + "'");
                float v = float.Parse(kv[1], CultureInfo.InvariantCulture);
                axes[a] = a >= 4 ? Trigger(v) : Stick(a == 1 || a == 3 ? -v : v);
            }
        }

        void Apply()
        {
            if (joy == IntPtr.Zero) return;
            for (int i = 0; i < buttons.Length; i++) setVirtualButton(joy, i, buttons[i]);
            for (int i = 0; i < axes.Length; i++) setVirtualAxis(joy, i, axes[i]);
            joystickUpdate();
        }

        void Shot(string file)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            int w = device.PresentationParameters.BackBufferWidth, h = device.PresentationParameters.BackBufferHeight;
            Color[] data = new Color[w * h];
            device.GetBackBufferData(data);
            for (int i = 0; i < data.Length; i++) data[i].A = 255;
            using (Texture2D tex = new Texture2D(device, w, h))
            using (FileStream fs = File.Create(file))
            {
                tex.SetData(data);
                tex.SaveAsPng(fs, w, h);
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (waitingFor != null && Wait(waitingFor))
                waitingFor = null;
            // Commands take no frames; a frame step starts and is then held for its count.
            while (!done && framesLeft == 0 && waitingFor == null)
            {
                if (next == lines.Length)
                {
                    done = true;
                    Console.WriteLine("script done");
                    break;
                }
                string line = lines[next++];
                int hash = line.IndexOf('#');
                if (hash >= 0) line = line.Substring(0, hash);
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                Console.WriteLine("step " + next + ": " + string.Join(" ", words));
                switch (words[0])
                {
                    case "shot": Shot(words[1]); break;
                    case "detach": Detach(); break;
                    case "attach": Attach(); break;
                    case "quit": Game.Exit(); next = lines.Length; break;
                    case "wait": Neutral(); waitingFor = words[1]; break;
                    default:
                        framesLeft = int.Parse(words[0], CultureInfo.InvariantCulture);
                        Parse(words);
                        break;
                }
            }
            Apply();
            if (framesLeft > 0) framesLeft--;
            base.Update(gameTime);
        }
    }
}
