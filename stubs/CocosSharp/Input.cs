// Stand-in for the CocosSharp engine: touch listeners, touches and events.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCEventListenerTouchAllAtOnce
    {
        internal long Order;

        public Action<List<CCTouch>, CCEvent> OnTouchesBegan { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesMoved { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesEnded { get; set; }
    }

    /// <summary>
    /// Only a location here; CocosSharp touches also carry an id and the previous and start
    /// locations.
    /// </summary>
    public class CCTouch
    {
        public CCPoint Location { get; }

        internal CCTouch(CCPoint location)
        {
            Location = location;
        }
    }

    public class CCEvent
    {
    }
}
