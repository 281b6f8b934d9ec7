// Stand-in for the CocosSharp engine: the kinds of node the game makes. Nothing is drawn; a sprite
// takes its size from its texture, a label keeps its text and loads no font.
using System;

namespace CocosSharp
{
    public class CCLayerColor : CCNode
    {
        public CCLayerColor(CCColor4B color) { }
    }

    public class CCSprite : CCNode
    {
        public static float DefaultTexelToContentSizeRatio { get; set; } = 1;

        public CCSprite(string fileName)
        {
            var pixels = CCApplication.Current.TextureSize(fileName);
            ContentSize = new CCSize(pixels.Width / DefaultTexelToContentSizeRatio, pixels.Height / DefaultTexelToContentSizeRatio);
        }
    }

    public class CCLabel : CCNode
    {
        public string Text { get; set; }
        public CCColor3B Color { get; set; }
        public CCLabelLineBreak LineBreak { get; set; }
        public CCSize Dimensions { get; set; }
        public CCTextAlignment HorizontalAlignment { get; set; }
        public CCVerticalTextAlignment VerticalAlignment { get; set; }

        public CCLabel(string text, string fontName, float fontSize, CCLabelFormat labelFormat)
        {
            Text = text;
        }
    }

    public class CCDrawNode : CCNode
    {
        CCRect rect;

        public CCColor3B Color { get; set; }

        public void UpdateColor() { }

        public void DrawRect(CCRect rect) => this.rect = rect;
    }

    public class CCParticleExplosion : CCNode
    {
        public int TotalParticles { get; set; }
        public bool AutoRemoveOnFinish { get; set; }

        // The burst lasts a second; then the emitter leaves its parent when it is to remove itself.
        public CCParticleExplosion(CCPoint position)
        {
            Position = position;
            ScheduleOnce(time =>
            {
                if (AutoRemoveOnFinish)
                    RemoveFromParent(true);
            }, 1);
        }
    }
}
