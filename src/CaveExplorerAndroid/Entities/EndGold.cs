/*
 * A goal pickup that moves by its velocity each frame and is disposed once its Y reaches
 * BlockHeightParent. When it overlaps the sibling ship (tag 10), it raises IsColidedWithShip once
 * and then removes and disposes itself. Unlike Gold, it sets no tag, takes no touches and ignores
 * bullets.
 */
using System;

using CocosSharp;

namespace CaveExplorerAndroid.Entities
{
    class EndGold : CCNode
    {
        CCSprite sprite;

        public float VelocityX { get; set; }
        public float VelocityY { get; set; }

        public int BlockHeightParent { get; set; }

        public event EventHandler IsColidedWithShip;

        protected virtual void OnColidedWithShip(EventArgs e)
        {
            IsColidedWithShip?.Invoke(this, e);
        }
        
        public EndGold()
        {
            sprite = new CCSprite("EndGold.xnb")
            {
                AnchorPoint = CCPoint.AnchorMiddle,
            };
            AddChild(sprite);
            ContentSize = sprite.ContentSize;

            Schedule(ApplyVelocity);
            Schedule(CheckCollisionWithShip);
        }
        
        private void ApplyVelocity(float time)
        {
            PositionX += VelocityX * time;
            PositionY += VelocityY * time;

            // With BlockHeightParent 1024 and VelocityY 200, a node at Y 900 reaches 1024 after
            // (1024 - 900) / 200 = 0.62 seconds and is then removed.
            if (PositionY >= BlockHeightParent)
            {
                RemoveFromParent(true);
                Dispose();
            }
        }

        private void CheckCollisionWithShip(float T)
        {
            Ship ship = (Ship)Parent.GetChildByTag(10);

            if (ship != null)
            {
                if (BoundingBoxTransformedToWorld.IntersectsRect(ship.BoundingBoxTransformedToWorld))
                {
                    OnColidedWithShip(EventArgs.Empty); // Event for ship colision
                    RemoveFromParent(true);
                    Dispose();
                }
            }
        }
    }
}
