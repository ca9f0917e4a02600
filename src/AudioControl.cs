/*
 * Plays the game's background music through MediaPlayer. LoadContent fills a song list with fixed
 * indices: 0 is the menu theme and 1 to 9 follow in load order. ChangeMode starts a fixed track
 * for most modes and arms a 15-second timer. Update waits until playback has stopped and that
 * timer has passed, then sets a flag. On a later update it starts a random track other than the
 * last one, index 0 or index 3. The mode, the timer and the last and next indices are state shared
 * between ChangeMode and Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace SpacePirates
{
	public class AudioControl : DrawableGameComponent
	{

		ContentManager Content;
		List<Song> GameSongLib;
		public SongMode CurrentMode;
		/// <summary>
		/// Update copies CurrentMode here at its end, so the two differ only between a mode change
		/// and the next Update.
		/// </summary>
		public SongMode PreviousMode = new SongMode();
		bool NewSong;
		/// <summary>
		/// Earliest time a shuffled track may start. Until ChangeMode first sets it, it holds
		/// DateTime.MinValue and so counts as already passed.
		/// </summary>
		DateTime SongTimer;
		/// <summary>
		/// Indices into GameSongLib. NextSong is rerolled while it equals LastSong, so the shuffle
		/// never repeats the track it just played.
		/// </summary>
		int NextSong;
		int LastSong;
		Random Rnd1;
		string SongTitle;
		string SongArtist;
		string SongAlbum;
		Texture2D AlbumArt;
		SpriteBatch spriteBatch;
		SpriteFont spriteFont;
		Vector2 ScreenBasePos;

		public AudioControl(Game game)
			: base(game)
		{
			// A separate ContentManager rooted at "Content" loads the songs and the font apart
			// from the game's own manager.
			Content = new ContentManager(game.Services, "Content");
		}

		public override void Initialize()
		{
			Rnd1 = new Random();

			MediaSource.GetAvailableMediaSources();

			GameSongLib = new List<Song>();

			NewSong = false;
			// The mode is set directly rather than through ChangeMode, so no track starts here.
			CurrentMode = SongMode.Docked;

			base.Initialize();
		}


		protected override void LoadContent()
		{
			GameSongLib.Add(Content.Load<Song>("AudioAssets\\Fortitude"));
			GameSongLib.Add(Content.Load<Song>("AudioAssets\\Tour"));
			GameSongLib.Add(Content.Load<Song>("AudioAssets\\Impossible Dream"));
			GameSongLib.Add(Content.Load<Song>("AudioAssets\\Dust"));
			GameSongLib.Add(Content.Load<Song>("AudioAssets\\Flow"));
			GameSongLib.Add(Content.Load<Song>("AudioAssets\\Isolar"));
			GameSongLib.Add(Content.Load<Song>("AudioAssets\\Convection"));
			GameSongLib.Add(Content.Load<Song>("AudioAssets\\BlueDanube"));
			GameSongLib.Add(Content.Load<Song>("AudioAssets\\Zach"));

			// Inserted at 0 after the others, which shifts them up by one: Fortitude becomes 1,
			// Tour 2, Impossible Dream 3 and Zach 9. ChangeMode and the shuffle depend on these
			// positions.
			GameSongLib.Insert(0, Content.Load<Song>("AudioAssets\\MenuMusic"));

			spriteBatch = new SpriteBatch(GraphicsDevice);
			spriteFont = Content.Load<SpriteFont>("HUDAssets\\SmallFont");

			// Top-right corner of the title-safe area.
			ScreenBasePos = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.X + GraphicsDevice.Viewport.TitleSafeArea.Width, GraphicsDevice.Viewport.TitleSafeArea.Y);

			MediaPlayer.Volume = .6f;

			base.LoadContent();

		}


		public void ChangeMode(SongMode NewMode)
		{
			CurrentMode = NewMode;

			// Docked plays index 1 and sets both indices to 1, so the first shuffle cannot pick it
			// again.
			if (CurrentMode == SongMode.Docked)
			{
				MediaPlayer.Play(GameSongLib[1]);
				MediaPlayer.IsRepeating = false;
				NewSong = false;
				SongTimer = DateTime.Now + new TimeSpan(0, 0, 15);
				SongTitle = " ";
				SongArtist = " ";
				SongAlbum = " ";
				AlbumArt = null;
				LastSong = 1;
				NextSong = 1;
			}
			// The menu theme leaves NextSong and LastSong as they were.
			if (CurrentMode == SongMode.MainMenu)
			{
				MediaPlayer.Play(GameSongLib[0]);
				MediaPlayer.IsRepeating = false;
				NewSong = false;
				SongTimer = DateTime.Now + new TimeSpan(0, 0, 15);
				SongTitle = " ";
				SongArtist = " ";
				SongAlbum = " ";
				AlbumArt = null;
			}
			// FreeSpace keeps whatever is already playing and does not touch the timer or the
			// indices.
			if (CurrentMode == SongMode.FreeSpace)
			{
				MediaPlayer.IsRepeating = false;
			}
			if (CurrentMode == SongMode.Racing)
			{
				MediaPlayer.Play(GameSongLib[2]);
				MediaPlayer.IsRepeating = false;
				NewSong = false;
				SongTimer = DateTime.Now + new TimeSpan(0, 0, 15);
				SongTitle = " ";
				SongArtist = " ";
				SongAlbum = " ";
				AlbumArt = null;
				NextSong = 2;
				LastSong = 2;

			}
			// Index 3 is also excluded from the shuffle, so it plays only through this mode.
			if (CurrentMode == SongMode.BigAward)
			{
				MediaPlayer.Play(GameSongLib[3]);
				MediaPlayer.IsRepeating = false;
				NewSong = false;
				SongTimer = DateTime.Now + new TimeSpan(0, 0, 15);
				SongTitle = " ";
				SongArtist = " ";
				SongAlbum = " ";
				AlbumArt = null;
				NextSong = 3;
				LastSong = 3;
			}

		}


		public override void Update(GameTime gameTime)
		{

			// The GameHasControl check governs only the NewSong block. The stopped-playback check
			// below runs either way.
			if (MediaPlayer.GameHasControl)
			if (NewSong)
			{
				if (SongTimer < DateTime.Now)
				{
					MediaPlayer.IsRepeating = false;
					int TotalSongs = GameSongLib.Count;
					// Rerolls over 0 to Count-1 until the index is not the last track, 0 or 3.
					// With ten songs seven indices qualify; for example, after LastSong 1 the
					// result is one of 2 or 4 to 9.
					while (NextSong == LastSong || NextSong == 3 || NextSong == 0)
					{
						NextSong = Rnd1.Next(TotalSongs);
					}
					LastSong = NextSong;
					MediaPlayer.IsRepeating = false;

					MediaPlayer.Play(GameSongLib[NextSong]);

					SongTitle = GameSongLib[NextSong].Name;
					// A null artist or album shows as a single space, matching the blanks
					// ChangeMode writes.
					SongArtist = GameSongLib[NextSong].Artist == null ? " " : GameSongLib[NextSong].Artist.Name;
					SongAlbum = GameSongLib[NextSong].Album == null ? " " : GameSongLib[NextSong].Album.Name;

					NewSong = false;
					AlbumArt = null;
					SongTimer = DateTime.Now + new TimeSpan(0, 0, 15);
				}
			}

			// NewSong set here is acted on at the following Update, because the block above has
			// already run this frame. A track that ends less than 15 seconds after starting waits
			// until SongTimer passes.
			if (MediaPlayer.State != MediaState.Playing)
			{
				if (SongTimer < DateTime.Now)
				{
					NewSong  = true;
				}

			}

			PreviousMode = CurrentMode;
			base.Update(gameTime);
		}



		public override void Draw(GameTime gameTime)
		{

				TimeSpan TempDelay = SongTimer - DateTime.Now;
				if (TempDelay.TotalSeconds > 5)
				{

				}

			base.Draw(gameTime);
		}

	}
}
