/*
 * A projectile node that only moves by its velocity each frame. Its tag 123 is how Block, Bomb and
 * Gold find it through their shared parent, and nothing here removes it.
 */
using CocosSharp;

namespace CaveExplorerAndroid.Entities
{
    public class Bullet : CCNode
    {
        CCSprite sprite;

        public float VelocityX { get; set; }
        public float VelocityY { get; set; }

        public Bullet()
        {
            sprite = new CCSprite("bullet.xnb")
            {
                AnchorPoint = CCPoint.AnchorMiddle,
            };
            AddChild(sprite);
            ContentSize = sprite.ContentSize;

            Tag = 123;

            Schedule(ApplyVelocity);
        }

        private void ApplyVelocity(float time)
        {
            PositionX += VelocityX * time;
            PositionY += VelocityY * time;
        }
    }
}
