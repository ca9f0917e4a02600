using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// One tile of the main menu: an animated frame texture with an icon and a title drawn on it.
    /// The owning Menu sets TileMode every update; the tile picks its frames and text colour from
    /// it, and a disabled tile is drawn in DisabledColour whatever its mode.
    /// </summary>
    public class MenuTile
    {
        /// <summary>
        /// TileMode values. Selected is the menu's current tile, Active any other tile while the
        /// menu is open, Inactive the tiles that were not chosen while the menu closes.
        /// </summary>
        public const int ModeInactive = 0;
        public const int ModeActive = 1;
        public const int ModeSelected = 2;

        public List<Texture2D> ActiveTileFrames = new List<Texture2D>();
        public List<Texture2D> InactiveTileFrames = new List<Texture2D>();
        public List<Texture2D> SelectedTileFrames = new List<Texture2D>();
        public List<Texture2D> IconFrames = new List<Texture2D>();

        public Color ActiveTextColour;
        public Color InactiveTextColour;
        public Color SelectedTextColour;
        public Color DisabledColour;

        /// <summary>
        /// A disabled tile is skipped by the menu's navigation and cannot be chosen.
        /// </summary>
        public bool Enabled;

        public string Title;
        public string Description;

        /// <summary>
        /// Top left corner of the tile on screen.
        /// </summary>
        public Vector2 ScreenPosition;

        /// <summary>
        /// How many animation frames are shown per second.
        /// </summary>
        public float FramesPerSec;

        /// <summary>
        /// Index of the last frame of the animation: the frames run 0..FrameCount and start again.
        /// A frame list shorter than that repeats its frames.
        /// </summary>
        public int FrameCount;

        /// <summary>
        /// One of ModeInactive, ModeActive or ModeSelected.
        /// </summary>
        public int TileMode;

        public int CurrentFrame;
        float FrameTime;

        /// <summary>
        /// Moves the animation on by the elapsed time.
        /// </summary>
        public void Update(TimeSpan elapsed)
        {
            if (FramesPerSec <= 0)
            {
                return;
            }
            FrameTime += (float)elapsed.TotalSeconds;
            float frameLength = 1f / FramesPerSec;
            while (FrameTime >= frameLength)
            {
                FrameTime -= frameLength;
                CurrentFrame++;
                if (CurrentFrame > FrameCount)
                {
                    CurrentFrame = 0;
                }
            }
        }

        /// <summary>
        /// The frame list for the current mode.
        /// </summary>
        List<Texture2D> Frames
        {
            get
            {
                if (TileMode == ModeSelected)
                {
                    return SelectedTileFrames;
                }
                if (TileMode == ModeActive)
                {
                    return ActiveTileFrames;
                }
                return InactiveTileFrames;
            }
        }

        /// <summary>
        /// The title colour for the current mode and state.
        /// </summary>
        public Color TextColour
        {
            get
            {
                if (!Enabled)
                {
                    return DisabledColour;
                }
                if (TileMode == ModeSelected)
                {
                    return SelectedTextColour;
                }
                if (TileMode == ModeActive)
                {
                    return ActiveTextColour;
                }
                return InactiveTextColour;
            }
        }

        /// <summary>
        /// Draws the tile frame, the icon centred in the upper half and the title centred in the
        /// lower half. Fade scales every colour (1 fully shown, 0 gone). The sprite batch must
        /// already be begun.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteFont font, float fade)
        {
            Color tint = Enabled ? Color.White : DisabledColour;
            int width = 0;
            int height = 0;

            List<Texture2D> frames = Frames;
            if (frames.Count > 0)
            {
                Texture2D frame = frames[CurrentFrame % frames.Count];
                spriteBatch.Draw(frame, ScreenPosition, tint * fade);
                width = frame.Width;
                height = frame.Height;
            }

            if (IconFrames.Count > 0)
            {
                Texture2D icon = IconFrames[CurrentFrame % IconFrames.Count];
                Vector2 iconPos = ScreenPosition + new Vector2((width - icon.Width) / 2, height / 4 - icon.Height / 2);
                spriteBatch.Draw(icon, iconPos, tint * fade);
            }

            if (font != null && Title != null)
            {
                Vector2 size = font.MeasureString(Title);
                Vector2 titlePos = ScreenPosition + new Vector2((width - size.X) / 2, height * 3 / 4 - size.Y / 2);
                spriteBatch.DrawString(font, Title, titlePos, TextColour * fade);
            }
        }
    }
}
