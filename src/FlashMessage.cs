using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// A pop-up shown in the middle of the HUD: an icon and a message on a bar. Only the first
    /// queued message animates. HeadsUp.Update moves it through its phases: -1 not laid out yet,
    /// 1 the box grows (AnimCoEff 0 to 1 by 0.05 per update), 2 it holds at full size (AnimCoEff
    /// 0 to 1 by 0.005 per update), 3 it shrinks (AnimCoEff 0 to 1 by 0.05), 4 it is removed.
    /// </summary>
    public class FlashMessage
    {
        public string Message;
        public Texture2D Icon;
        public Texture2D PopUpBar;
        public DateTime Birth;
        public float AnimCoEff;
        public int phase;
        public Rectangle PopUpPlotBox;

        /// <summary>
        /// The message text blinks on and off this many milliseconds at a time while it is held.
        /// </summary>
        public const int FlashPeriod = 400;

        /// <summary>
        /// True once the message has run through its phases and is to be taken off the queue.
        /// </summary>
        public bool Expired
        {
            get { return phase >= 4; }
        }

        /// <summary>
        /// Opacity of the bar and icon: fades in while the box grows, full while held, fades out
        /// while it shrinks. Nothing shows before the box is laid out or after expiry.
        /// </summary>
        public float Opacity
        {
            get
            {
                if (phase == 1) return MathHelper.Clamp(AnimCoEff, 0, 1);
                if (phase == 2) return 1.0f;
                if (phase == 3) return MathHelper.Clamp(1 - AnimCoEff, 0, 1);
                return 0.0f;
            }
        }

        /// <summary>
        /// Whether the text is lit at the given time. The text shows only while the box is held at
        /// full size; it is lit for the first half of the hold and then flashes, on and off every
        /// FlashPeriod ms counted from the message's Birth.
        /// </summary>
        public bool TextVisible(DateTime now)
        {
            if (phase != 2) return false;
            if (AnimCoEff < 0.5f) return true;
            return ((int)((now - Birth).TotalMilliseconds / FlashPeriod)) % 2 == 0;
        }
    }
}
