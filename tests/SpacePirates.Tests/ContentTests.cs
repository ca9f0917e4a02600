/*
 * Loads every asset listed in the placeholders manifest inside a real XNA Game, so the content
 * pipeline and audio engine run just as they do in the game. LoadContent goes through the manifest
 * line by line, turns each line into words, and dispatches on the first word to the matching
 * Content.Load or XACT setup. Each failure is recorded with its exception rather than thrown, so
 * one run reports every bad asset. Exit ends Run right after loading, and the test then asserts
 * that nothing failed and that more than 300 assets loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

public class ContentTests
{
    /// <summary>Loads every asset of the manifest, as the game's ContentManager and XACT calls do.</summary>
    class Loader : Game
    {
        public readonly List<string> Failures = new List<string>();
        public int Loaded;

        public Loader()
        {
            // The GraphicsDeviceManager is not kept: constructing it attaches it to this Game,
            // which Run needs for a graphics device.
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            string manifest = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "placeholders.manifest"));
            // A backslash at a line's end joins the next line to it, so one entry can span several
            // lines.
            foreach (string raw in manifest.Replace("\\\n", " ").Split('\n'))
            {
                List<string> words = new List<string>();
                // A # begins a comment only at the start of a line or after whitespace, so a #
                // inside a word stays. A word is a run of non-space characters, or characters
                // followed by a quoted span. For example, cue="Big Boom" becomes the single word
                // cue=Big Boom once the quotes are removed.
                foreach (Match m in Regex.Matches(Regex.Replace(raw, "(^|\\s)#.*", ""), "[^\\s\"]*\"[^\"]*\"|\\S+"))
                    words.Add(m.Value.Replace("\"", ""));
                if (words.Count < 2) continue;
                try
                {
                    switch (words[0])
                    {
                        case "texture": Content.Load<Texture2D>(words[1]); break;
                        case "model": Content.Load<Model>(words[1]); break;
                        case "font": Content.Load<SpriteFont>(words[1]); break;
                        case "song": Content.Load<Song>(words[1]); break;
                        case "effect": Content.Load<Effect>(words[1]); break;
                        case "xact":
                            // XACT entries give the engine, sound bank and wave bank paths as
                            // words 1 to 3, under Content, with slashes turned into backslashes.
                            AudioEngine engine = new AudioEngine("Content\\" + words[1].Replace('/', '\\'));
                            SoundBank sounds = new SoundBank(engine, "Content\\" + words[2].Replace('/', '\\'));
                            new WaveBank(engine, "Content\\" + words[3].Replace('/', '\\'));
                            foreach (string w in words)
                            {
                                // The cue= and category= words are then tried; a missing cue or
                                // category throws, and that counts as a failure for the line.
                                if (w.StartsWith("cue=")) sounds.GetCue(w.Substring(4)).Play();
                                if (w.StartsWith("category=")) engine.GetCategory(w.Substring(9)).SetVolume(0.5f);
                            }
                            break;
                        // Lines of an unknown kind are skipped without counting towards Loaded.
                        default: continue;
                    }
                    Loaded++;
                }
                catch (Exception e)
                {
                    Failures.Add(words[1] + ": " + e);
                }
            }
            Exit();
        }
    }

    [Fact]
    public void EveryManifestAssetLoads()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        using (Loader loader = new Loader())
        {
            loader.Run();
            Assert.True(loader.Failures.Count == 0, string.Join("\n", loader.Failures));
            Assert.True(loader.Loaded > 300);
        }
    }
}
