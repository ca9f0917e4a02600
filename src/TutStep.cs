using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;


namespace SpacePirates
{
    /// <summary>
    /// A single step of the scripted tutorial. Provided with a list of
    /// actions and timecodes the tutorial scrolls through the steps,
    /// playing sounds, showing slides, placing checkpoints and spawning enemies.
    /// </summary>
    public class TutStep
    {
        /// <summary>
        /// Start time in T + SECONDS
        /// </summary>
        public TimeSpan Start;

        /// <summary>
        /// How long to wait after executing this mode before moving on
        /// </summary>
        public TimeSpan Duration;

        /// <summary>
        /// optional sound to be played on this mode
        /// </summary>
        public Cue Sound;

        /// <summary>
        /// optional slide to be displayed if we are already in that mode
        /// </summary>
        public Texture2D Slide;

        /// <summary>
        /// The action associated in the TutorialMode enum
        /// </summary>
        public TutStepMode Action;

        /// <summary>
        /// Where to put the slide on the screen if we happen to have one
        /// </summary>
        public Vector2 SlideScreenPos;

        /// <summary>
        /// Checkpoint marker position if we are in that mode
        /// </summary>
        public Vector3 CheckPointPosition;

        /// <summary>
        /// position away from player ship of the enemy to be spawned on this mode.
        /// </summary>
        public Vector3 EnemyPosition;

        /// <summary>
        /// the mode we wanna start this enemy in
        /// </summary>
        public int EnemyToMode;



    }
}
