/*
 * A moving obstacle node that shifts by its velocity every frame and disposes itself once its Y
 * reaches HeightParent. Each frame it also reports overlaps with the sibling ship (tag 10) and
 * bullet (tag 123) through events, without removing itself.
 */
using System;

using CocosSharp;

namespace CaveExplorerAndroid.Entities
{
    class Block : CCNode
    {
        CCSprite sprite;

        /// <summary>
        /// Set once the block comes within 174 units of HeightParent and never cleared; from then
        /// on, ship overlaps are no longer reported.
        /// </summary>
        bool IsUntouchable;

        public event EventHandler IsColidedWithShip;
        public event EventHandler IsColidedWithBullet;
        
        public float VelocityX { get; set; }
        public float VelocityY { get; set; }

        public int HeightParent { get; set; }

        protected virtual void OnColidedWithShip(EventArgs e)
        {
            IsColidedWithShip?.Invoke(this, e);
        }

        protected virtual void OnColidedWithBullet(EventArgs e)
        {
            IsColidedWithBullet?.Invoke(this, e);
        }

        public Block()
        {
            sprite = new CCSprite("block.xnb")
            {
                AnchorPoint = CCPoint.AnchorMiddle,
            };
            AddChild(sprite);
            ContentSize = sprite.ContentSize;

            Schedule(ApplyVelocity);
            Schedule(CheckCollisionWithShip);
            Schedule(CheckCollisionWithBullet);

            // Tag 100 is the same tag Bomb and Gold give themselves.
            Tag = 100;
        }

        private void CheckCollisionWithShip(float T)
        {
            if (IsUntouchable == false)
            {
                // The ship is found only through the parent, so the block must be its sibling.
                // While they overlap, the event fires again on every frame.
                Ship ship = (Ship)Parent.GetChildByTag(10);

                if (ship != null)
                {
                    if (BoundingBoxTransformedToWorld.IntersectsRect(ship.BoundingBoxTransformedToWorld))
                    {
                        OnColidedWithShip(EventArgs.Empty); // Event for ship colision
                    }
                }
            }
        }

        private void CheckCollisionWithBullet(float T)
        {
            Bullet bullet = (Bullet)Parent.GetChildByTag(123);

            if (bullet != null)
            {
                if (BoundingBoxTransformedToWorld.IntersectsRect(bullet.BoundingBoxTransformedToWorld))
                {
                    OnColidedWithBullet(EventArgs.Empty); // Event for bullet colision
                }
            }
        }

        private void ApplyVelocity(float time)
        {
            PositionX += VelocityX * time;
            PositionY += VelocityY * time;

            if (PositionY >= HeightParent)
            {
                RemoveFromParent(true);
                Dispose();
            }

            // With HeightParent 1024, the block turns untouchable from Y 850 and is removed at Y
            // 1024.
            if (PositionY >= HeightParent - 174 && IsUntouchable == false)
            {
                IsUntouchable = true;
            }
        }        
    }
}
