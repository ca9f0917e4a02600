using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;


namespace SpacePirates
{
    /// <summary>
    /// This is the class stored in the savegames and is used to load the player back into
    /// the specific system required. It is a lot smaller than the full solarsystem object and is used
    /// to store only a small amount of data that the player needs preserved between game loads,
    /// like the current system, cash, rank and legal status, along with the time it was saved and the slot title.
    /// </summary>
    [Serializable()]
    public class GameSaveSlot
    {
        /// <summary>
        /// The date and time this instance of the savegame was created.
        /// </summary>
        public DateTime SaveTime;

        /// <summary>
        /// The title of the save slot
        /// </summary>
        public String SlotTitle;

        /// <summary>
        /// The system the player is in
        /// </summary>
        public int InSystem;

        /// <summary>
        /// The player's cash
        /// </summary>
        public float Cash;

        /// <summary>
        /// Player rank
        /// </summary>
        public float Rank;

        /// <summary>
        /// Player's legal status
        /// </summary>
        public float LegalStatus;
    }
}
