using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpacePirates
{
    /// <summary>
    /// The main menu: a row of tiles, one of them current (CurrentItem). The first controller to
    /// press a navigation button becomes the ActivePlayer and drives the menu from then on.
    /// NavigateNext and NavigatePrev move to the next enabled tile in that direction and stop at
    /// the ends; disabled tiles are skipped. NavigateSelect on an enabled tile starts closing the
    /// menu: Open goes false and Closing true while the menu fades out, then Closing goes false and
    /// Closed true. Game1 sees that change of Closed and acts on CurrentItem. NavigateBack moves to
    /// the last enabled tile (Quit) without choosing it.
    /// Buttons act when pressed (up last update, down this update), so holding one acts once.
    /// </summary>
    public class Menu
    {
        public List<MenuTile> Tiles = new List<MenuTile>();
        public int CurrentItem;

        public Buttons NavigateBack;
        public Buttons NavigateSelect;
        public Buttons NavigateNext;
        public Buttons NavigatePrev;

        /// <summary>
        /// Open: taking input. Closing: a tile was chosen and the menu is fading out.
        /// Closed: the fade is over. Running: set and cleared by Game1 for its menu phase.
        /// </summary>
        public bool Open;
        public bool Closing;
        public bool Closed;
        public bool Running;

        /// <summary>
        /// Set once a controller has pressed a navigation button; ActivePlayer is that controller.
        /// </summary>
        public bool PlayerFound;
        public PlayerIndex ActivePlayer;

        /// <summary>
        /// Font draws the tile titles, LargeFont the current tile's description at
        /// DescriptionPosition.
        /// </summary>
        public SpriteFont Font;
        public SpriteFont LargeFont;
        public Vector2 DescriptionPosition;

        /// <summary>
        /// How long the menu takes to fade out once a tile is chosen, in seconds.
        /// </summary>
        public float CloseDuration = 0.5f;
        float CloseTimer;

        GraphicsDeviceManager Graphics;

        // Each controller's state at the last update, for press detection.
        GamePadState[] LastStates = new GamePadState[4];

        public void LoadContent(ContentManager content, GraphicsDeviceManager graphics)
        {
            Graphics = graphics;
        }

        /// <summary>
        /// Reads the controllers (every controller until a player is found, then only the active
        /// player's), moves the closing fade on and animates the tiles.
        /// </summary>
        public void Update(TimeSpan elapsed)
        {
            if (PlayerFound)
            {
                HandleInput(ActivePlayer, GamePad.GetState(ActivePlayer));
            }
            else
            {
                for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                {
                    HandleInput(p, GamePad.GetState(p));
                }
            }
            Animate(elapsed);
        }

        /// <summary>
        /// Acts on one controller's state. Until a player is found, the first controller to press
        /// a navigation button becomes the active player; its press also acts. Other controllers
        /// are then ignored.
        /// </summary>
        internal void HandleInput(PlayerIndex player, GamePadState state)
        {
            GamePadState last = LastStates[(int)player];
            LastStates[(int)player] = state;

            bool next = state.IsButtonDown(NavigateNext) && last.IsButtonUp(NavigateNext);
            bool prev = state.IsButtonDown(NavigatePrev) && last.IsButtonUp(NavigatePrev);
            bool back = state.IsButtonDown(NavigateBack) && last.IsButtonUp(NavigateBack);
            bool select = state.IsButtonDown(NavigateSelect) && last.IsButtonUp(NavigateSelect);

            if (!PlayerFound)
            {
                if (!(next || prev || back || select))
                {
                    return;
                }
                PlayerFound = true;
                ActivePlayer = player;
            }
            if (player != ActivePlayer || !Open || Closing)
            {
                return;
            }

            if (next)
            {
                Move(1);
            }
            if (prev)
            {
                Move(-1);
            }
            if (back)
            {
                for (int i = Tiles.Count - 1; i > CurrentItem; i--)
                {
                    if (Tiles[i].Enabled)
                    {
                        CurrentItem = i;
                        break;
                    }
                }
            }
            if (select && Tiles[CurrentItem].Enabled)
            {
                Open = false;
                Closing = true;
                CloseTimer = CloseDuration;
            }
        }

        /// <summary>
        /// Moves to the nearest enabled tile in the direction given; stays put at the ends.
        /// </summary>
        void Move(int direction)
        {
            for (int i = CurrentItem + direction; i >= 0 && i < Tiles.Count; i += direction)
            {
                if (Tiles[i].Enabled)
                {
                    CurrentItem = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs the closing fade and the tiles' animation. The current tile is drawn selected; the
        /// others are active while the menu is open and inactive while it closes.
        /// </summary>
        void Animate(TimeSpan elapsed)
        {
            if (Closing)
            {
                CloseTimer -= (float)elapsed.TotalSeconds;
                if (CloseTimer <= 0)
                {
                    Closing = false;
                    Closed = true;
                }
            }
            for (int i = 0; i < Tiles.Count; i++)
            {
                if (i == CurrentItem)
                {
                    Tiles[i].TileMode = MenuTile.ModeSelected;
                }
                else
                {
                    Tiles[i].TileMode = Closing ? MenuTile.ModeInactive : MenuTile.ModeActive;
                }
                Tiles[i].Update(elapsed);
            }
        }

        /// <summary>
        /// Takes the controllers' present states as the last ones, so a button already held when
        /// the menu reopens does not count as a press.
        /// </summary>
        public void ResetButtons()
        {
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                LastStates[(int)p] = GamePad.GetState(p);
            }
        }

        /// <summary>
        /// Draws the tiles and the current tile's description, faded out while the
        /// menu closes. Begins and ends its own batch.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            float fade = 1f;
            if (Closing)
            {
                fade = MathHelper.Clamp(CloseTimer / CloseDuration, 0f, 1f);
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            foreach (MenuTile tile in Tiles)
            {
                tile.Draw(spriteBatch, Font, fade);
            }
            if (CurrentItem >= 0 && CurrentItem < Tiles.Count && Tiles[CurrentItem].Description != null)
            {
                spriteBatch.DrawString(LargeFont, Tiles[CurrentItem].Description, DescriptionPosition, Tiles[CurrentItem].ActiveTextColour * fade);
            }
            spriteBatch.End();
        }
    }
}
