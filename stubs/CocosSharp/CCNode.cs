// Stand-in for the CocosSharp engine: the node tree, with its actions, scheduled callbacks and touch
// listeners. A node holds what is run on it, and runs it only while it is in a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CocosSharp
{
    public class CCNode : IDisposable
    {
        class Timer
        {
            public Action<float> Callback;
            public float Interval;
            public float Elapsed;
            public bool Once;
        }

        static long listenersAdded;
        readonly List<CCNode> children = new List<CCNode>();
        readonly List<CCAction> actions = new List<CCAction>();
        readonly List<Timer> timers = new List<Timer>();
        internal readonly List<CCEventListenerTouchAllAtOnce> Listeners = new List<CCEventListenerTouchAllAtOnce>();
        internal CCScene Scene;
        internal byte Opacity = 255;
        Dictionary<int, CCNode> childrenByTag;
        int tag = -1;
        bool disposed;

        public CCPoint Position { get; set; }
        public float PositionX { get => Position.X; set => Position = new CCPoint(value, Position.Y); }
        public float PositionY { get => Position.Y; set => Position = new CCPoint(Position.X, value); }
        public CCSize ContentSize { get; set; }
        public CCPoint AnchorPoint { get; set; }
        public int Tag
        {
            get => tag;
            set
            {
                tag = value;
                if (Parent != null)
                    Parent.childrenByTag = null;
            }
        }
        public int ZOrder { get; set; }
        public bool Visible { get; set; } = true;
        public CCNode Parent { get; private set; }

        public CCRect VisibleBoundsWorldspace => Scene?.VisibleBounds ?? default;

        /// <summary>
        /// Only positions and anchors add up here; CocosSharp's world transform also applies the
        /// scale, rotation and skew of the node and its parents.
        /// </summary>
        internal CCPoint WorldPosition
        {
            get
            {
                if (Parent == null)
                    return Position;
                var origin = Parent.WorldPosition;
                return new CCPoint(origin.X - Parent.AnchorPoint.X * Parent.ContentSize.Width + PositionX,
                    origin.Y - Parent.AnchorPoint.Y * Parent.ContentSize.Height + PositionY);
            }
        }

        public CCRect BoundingBoxTransformedToWorld
        {
            get
            {
                var position = WorldPosition;
                return new CCRect(position.X - AnchorPoint.X * ContentSize.Width, position.Y - AnchorPoint.Y * ContentSize.Height,
                    ContentSize.Width, ContentSize.Height);
            }
        }

        protected virtual void AddedToScene() { }

        // A node has one parent at a time, and a disposed node is not used again.
        public void AddChild(CCNode child)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("child already added; it can't be added again");
            if (child.disposed)
                throw new ObjectDisposedException(child.GetType().Name);
            children.Add(child);
            childrenByTag = null;
            child.Parent = this;
            if (Scene != null)
                child.Enter(Scene);
        }

        void Enter(CCScene scene)
        {
            if (Scene == scene)
                return;
            Scene = scene;
            AddedToScene();
            foreach (var child in children.ToList())
                child.Enter(scene);
        }

        void Exit()
        {
            Scene = null;
            children.ForEach(child => child.Exit());
        }

        void Cleanup()
        {
            actions.Clear();
            timers.Clear();
            Listeners.Clear();
            children.ForEach(child => child.Cleanup());
        }

        public void RemoveChild(CCNode child, bool cleanup = true)
        {
            if (!children.Remove(child))
                return;
            childrenByTag = null;
            child.Parent = null;
            child.Exit();
            if (cleanup)
                child.Cleanup();
        }

        public void RemoveFromParent(bool cleanup = true) => Parent?.RemoveChild(this, cleanup);

        public void RemoveAllChildrenByTag(int tag, bool cleanup = true) =>
            children.Where(child => child.Tag == tag).ToList().ForEach(child => RemoveChild(child, cleanup));

        // The first child with the tag, looked up in an index made anew after each change.
        public CCNode GetChildByTag(int tag)
        {
            if (childrenByTag == null)
            {
                childrenByTag = new Dictionary<int, CCNode>();
                foreach (var child in children)
                    childrenByTag.TryAdd(child.Tag, child);
            }
            return childrenByTag.TryGetValue(tag, out var found) ? found : null;
        }

        public void Dispose()
        {
            disposed = true;
            Cleanup();
        }

        // This node and those below it in tree order; only the visible ones when asked.
        internal List<CCNode> Tree(bool visibleOnly = false, List<CCNode> nodes = null)
        {
            nodes ??= new List<CCNode>();
            if (!visibleOnly || Visible)
            {
                nodes.Add(this);
                foreach (var child in children)
                    child.Tree(visibleOnly, nodes);
            }
            return nodes;
        }

        public void Schedule(Action<float> selector) => Schedule(selector, 0);

        public void Schedule(Action<float> selector, float interval) =>
            timers.Add(new Timer { Callback = selector, Interval = interval });

        public void ScheduleOnce(Action<float> selector, float delay) =>
            timers.Add(new Timer { Callback = selector, Interval = delay, Once = true });

        public void Unschedule(Action<float> selector) => timers.RemoveAll(timer => timer.Callback == selector);

        // Calls each callback that is due in this frame (the frame nearest its time), with the time
        // since its last call; a callback that unschedules, removes or disposes this node ends its
        // turn for the frame.
        internal void StepTimers(float dt)
        {
            foreach (var timer in timers.ToList())
            {
                if (Scene == null || !timers.Contains(timer))
                    continue;
                timer.Elapsed += dt;
                if (timer.Elapsed + dt / 2 < timer.Interval)
                    continue;
                if (timer.Once)
                    timers.Remove(timer);
                var elapsed = timer.Elapsed;
                timer.Elapsed = 0;
                timer.Callback(elapsed);
            }
        }

        public void RunAction(CCAction action) => actions.Add(action);

        public void AddAction(CCAction action) => actions.Add(action);

        public Task RunActionAsync(CCAction action)
        {
            var done = new TaskCompletionSource<bool>();
            action.Finished = () => done.TrySetResult(true);
            actions.Add(action);
            return done.Task;
        }

        internal void StepActions(float dt)
        {
            foreach (var action in actions.ToList())
                if (Scene != null && actions.Contains(action) && action.Step(this, dt))
                    actions.Remove(action);
        }

        public void AddEventListener(CCEventListenerTouchAllAtOnce listener, CCNode node)
        {
            listener.Order = ++listenersAdded;
            node.Listeners.Add(listener);
        }
    }
}
