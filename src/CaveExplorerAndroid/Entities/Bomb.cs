/*
 * A tappable bomb node that moves by its velocity each frame and is disposed once its Y reaches
 * BlockHeightParent. Each frame it looks up the sibling ship (tag 10) and bullet (tag 123) through
 * its parent. Touching the ship raises IsColidedWithShip once and removes the bomb; a bullet
 * overlap only raises IsColidedWithBullet, again on every frame it lasts. A touch listener, added
 * when the node enters a scene, raises IsTapped for touches that begin near it.
 */
using System;
using System.Collections.Generic;

using CocosSharp;

namespace CaveExplorerAndroid.Entities
{
    class Bomb : CCNode
    {
        CCSprite sprite;

        public bool Tapped { get; set; }

        public float VelocityX { get; set; }
        public float VelocityY { get; set; }

        public int BlockHeightParent { get; set; }

        public event EventHandler IsColidedWithShip;
        public event EventHandler IsColidedWithBullet;
        public event EventHandler IsTapped;

        protected virtual void OnColidedWithShip(EventArgs e)
        {
            IsColidedWithShip?.Invoke(this, e);
        }

        protected virtual void OnColidedWithBullet(EventArgs e)
        {
            IsColidedWithBullet?.Invoke(this, e);
        }

        protected virtual void OnTapped(EventArgs e)
        {
            IsTapped?.Invoke(this, e);
        }

        public Bomb()
        {
            sprite = new CCSprite("bomb100.xnb")
            {
                AnchorPoint = CCPoint.AnchorMiddle,
            };
            AddChild(sprite);
            ContentSize = sprite.ContentSize;

            Schedule(ApplyVelocity);
            Schedule(CheckCollisionWithShip);
            Schedule(CheckCollisionWithBullet);

            Tag = 100;
            // Nothing in this class sets Tapped to true; it only starts out false.
            Tapped = false;
        }

        protected override void AddedToScene()
        {
            RegisterTouch();
        }

        public void RegisterTouch()
        {
            var touch = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesBegan = HandleInput,
            };

            AddEventListener(touch, this);
        }

        private void HandleInput(List<CCTouch> touches, CCEvent touchEvent)
        {
            if (touches.Count > 0)
            {
                var location = touches[0].Location;

                // Only the first touch of the batch counts, and it must lie within 64 units of the
                // bomb's position; later touches in the same batch are ignored.
                if (Position.IsNear(location, 64.0f) == true)
                {
                    OnTapped(EventArgs.Empty);
                }

            }
        }

        private void ApplyVelocity(float time)
        {
            PositionX += VelocityX * time;
            PositionY += VelocityY * time;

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
                    // The event is raised before removal, so handlers can still reach the bomb's
                    // parent. Removing with cleanup then stops the scheduled checks, so the hit is
                    // reported once.
                    RemoveFromParent(true);
                    Dispose();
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
    }
}
