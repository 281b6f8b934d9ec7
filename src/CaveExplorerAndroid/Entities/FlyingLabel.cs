/*
 * A short-lived magenta text node. The node eases toward (0, 600) in its parent's space while its
 * label fades out, both over the same Time seconds; nothing here removes it afterwards.
 */
using CocosSharp;

namespace CaveExplorerAndroid.Entities
{
    class FlyingLabel : CCNode
    {
        CCLabel label;

        public FlyingLabel(string Text, float Time)
        {
            label = new CCLabel(
              Text,
              "fonts/MarkerFelt",
              22,
              CCLabelFormat.SpriteFont)
            {
                AnchorPoint = CCPoint.AnchorMiddle,
                Color = CCColor3B.Magenta
            };


            AddChild(label);
            ContentSize = label.ContentSize;

            CCAction act = new CCEaseSineOut
            (
                new CCMoveTo
                (
                    Time, new CCPoint(0, 600)
                )
            );
            AddAction(act);


            label.RunAction(new CCFadeOut(Time));
        }
    }
}
