// Stand-in for the CocosSharp engine: points, sizes, rectangles, colours and the enums the game uses.

namespace CocosSharp
{
    public struct CCPoint
    {
        public static readonly CCPoint AnchorMiddle = new CCPoint(0.5f, 0.5f);
        public static readonly CCPoint AnchorLowerLeft = new CCPoint(0, 0);

        public float X;
        public float Y;

        public CCPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public bool IsNear(CCPoint point, float distance) =>
            (X - point.X) * (X - point.X) + (Y - point.Y) * (Y - point.Y) < distance * distance;
    }

    public struct CCSize
    {
        public float Width;
        public float Height;

        public CCSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct CCRect
    {
        /// <summary>
        /// Kept private here; CocosSharp exposes a rectangle's Origin and Size as public fields.
        /// </summary>
        readonly float x, y, width, height;

        public CCRect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float MaxX => x + width;
        public float MaxY => y + height;
        public CCPoint Center => new CCPoint(x + width / 2, y + height / 2);

        // Rectangles that only touch at an edge intersect too.
        public bool IntersectsRect(CCRect rect) =>
            !(MaxX < rect.x || rect.MaxX < x || MaxY < rect.y || rect.MaxY < y);
    }

    public struct CCColor3B
    {
        public static readonly CCColor3B Red = new CCColor3B(255, 0, 0);
        public static readonly CCColor3B Blue = new CCColor3B(0, 0, 255);
        public static readonly CCColor3B Magenta = new CCColor3B(255, 0, 255);
        public static readonly CCColor3B Yellow = new CCColor3B(255, 255, 0);

        public byte R, G, B;

        public CCColor3B(byte red, byte green, byte blue)
        {
            R = red;
            G = green;
            B = blue;
        }
    }

    public struct CCColor4B
    {
        public static readonly CCColor4B Yellow = new CCColor4B { R = 255, G = 255, A = 255 };

        public byte R, G, B, A;
    }

    public enum CCSceneResolutionPolicy { FixedHeight }

    public enum CCLabelFormat { SpriteFont }

    public enum CCLabelLineBreak { CharacterWrap }

    public enum CCTextAlignment { Center }

    public enum CCVerticalTextAlignment { Center }
}
