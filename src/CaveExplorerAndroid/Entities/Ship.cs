using System.Collections.Generic;

using CocosSharp;

namespace CaveExplorerAndroid.Entities
{
    /// <summary>
    /// Player ship; other entities find it by tag 10 on the shared parent.
    /// </summary>
    class Ship : CCNode
    {
        CCSprite sprite;

        public bool StopMovement { get; set; }

        public Ship()
        {
            sprite = new CCSprite("ship.xnb")
            {
                AnchorPoint = CCPoint.AnchorMiddle,
            };
            AddChild(sprite);
            ContentSize = sprite.ContentSize;

            Tag = 10;
        }

        protected override void AddedToScene()
        {
            RegisterTouch();
        }

        public void RegisterTouch()
        {
            var touch = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesEnded = HandleInput,
                OnTouchesMoved = HandleInput
            };

            AddEventListener(touch, this);
        }

        private void HandleInput(List<CCTouch> touches, CCEvent touchEvent)
        {
            if(touches.Count > 0)
            {
                // Follows a drag only when the touch is within 128 units, so a far tap does not
                // move the ship; the move ends at Y 32 or more.
                if (Position.IsNear(touches[0].Location, 128.0f) == true)
                {
                    RunAction(new CCMoveTo(0.1f, new CCPoint(touches[0].Location.X, System.Math.Max(32, touches[0].Location.Y))));
                }
            }
        }
    }
}
