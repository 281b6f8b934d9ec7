// Stand-in for the CocosSharp engine: actions, stepped frame by frame on the node that runs them.
using System;

namespace CocosSharp
{
    public abstract class CCAction
    {
        internal Action Finished;
        /// <summary>
        /// Progress lives on the action, so an action serves one node at a time; CocosSharp keeps a
        /// separate state per target.
        /// </summary>
        float elapsed;
        bool started;

        public float Duration { get; }

        protected CCAction(float duration)
        {
            Duration = duration;
        }

        // Steps the action by dt; true when it has ended.
        internal bool Step(CCNode target, float dt)
        {
            if (!started)
                Start(target);
            started = true;
            elapsed += dt;
            var ended = elapsed + dt / 2 >= Duration; // the frame nearest the end, as for a scheduled callback
            Update(target, ended ? 1 : elapsed / Duration);
            if (!ended)
                return false;
            Finished?.Invoke();
            return true;
        }

        internal virtual void Start(CCNode target) { }

        internal abstract void Update(CCNode target, float time);
    }

    public class CCMoveTo : CCAction
    {
        CCPoint start;

        public CCPoint PositionEnd { get; }

        public CCMoveTo(float duration, CCPoint position) : base(duration)
        {
            PositionEnd = position;
        }

        internal override void Start(CCNode target) => start = target.Position;

        internal override void Update(CCNode target, float time) =>
            target.Position = new CCPoint(start.X + (PositionEnd.X - start.X) * time, start.Y + (PositionEnd.Y - start.Y) * time);
    }

    public class CCEaseSineOut : CCAction
    {
        readonly CCAction inner;

        public CCEaseSineOut(CCAction action) : base(action.Duration)
        {
            inner = action;
        }

        internal override void Start(CCNode target) => inner.Start(target);

        internal override void Update(CCNode target, float time) => inner.Update(target, (float)Math.Sin(time * Math.PI / 2));
    }

    public class CCFadeOut : CCAction
    {
        byte start;

        public CCFadeOut(float duration) : base(duration) { }

        internal override void Start(CCNode target) => start = target.Opacity;

        internal override void Update(CCNode target, float time) => target.Opacity = (byte)(start * (1 - time));
    }
}
