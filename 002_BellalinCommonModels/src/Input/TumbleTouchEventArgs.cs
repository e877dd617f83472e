using System;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// The touches of one touch event, in screen pixels. Forwarders reuse these objects from a
    /// pool, so a handler must copy what it needs rather than keep the args.
    /// </summary>
    public class TumbleTouchEventArgs : EventArgs
    {
        /// <summary>
        /// How many touch points one event can carry.
        /// </summary>
        public const int MaxTouches = 10;

        public TumbleTouchEventArgs()
        {
            this.TouchPositions = new Vector2[MaxTouches];
            this.TouchIds = new int[MaxTouches];
        }

        /// <summary>
        /// The number of touches in the event; may exceed the length of TouchPositions, of which
        /// only the first entries are filled.
        /// </summary>
        public int NumberOfTouches { get; set; }

        public Vector2[] TouchPositions { get; private set; }

        public int[] TouchIds { get; private set; }
    }
}
