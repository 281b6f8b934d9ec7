// Stand-in for the CocosSharp engine: the application, its window and the scene. There is no window
// and no drawing; StartGame plays the game from commands read on standard input, a line each:
// wait S, touch began|moved|ended X Y, background, foreground, show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CocosSharp
{
    public class CCApplication
    {
        internal static CCApplication Current;
        readonly Dictionary<string, CCSize> textures = new Dictionary<string, CCSize>();
        readonly CCWindow window;

        public CCApplicationDelegate ApplicationDelegate { get; set; }
        public string ContentRootDirectory { get; set; } = "";
        public List<string> ContentSearchPaths { get; } = new List<string>();
        public bool Paused { get; set; }

        public CCApplication(bool isFullScreen, CCSize windowSize)
        {
            window = new CCWindow(windowSize);
            Current = this;
        }

        public void StartGame()
        {
            ApplicationDelegate.ApplicationDidFinishLaunching(this, window);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var scene = window.RunningScene;
                if (words.Length == 0)
                    continue;
                if (line.Trim() == "background")
                    ApplicationDelegate.ApplicationDidEnterBackground(this);
                else if (line.Trim() == "foreground")
                    ApplicationDelegate.ApplicationWillEnterForeground(this);
                else if (line.Trim() == "show")
                    scene?.Show();
                else if (words.Length == 2 && words[0] == "wait" && Number(words[1], out var seconds))
                    for (int frame = (int)Math.Round(seconds * 60); frame > 0; frame--)
                        Frame(scene, 1f / 60);
                else if (words.Length == 4 && words[0] == "touch" && "began moved ended".Split(' ').Contains(words[1])
                    && Number(words[2], out var x) && Number(words[3], out var y))
                    scene?.Touch(words[1], new CCPoint(x, y));
                else
                    Console.WriteLine("unknown command: " + line);
            }
        }

        static bool Number(string word, out float value) =>
            float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        // Every running node's actions are stepped first, then their scheduled callbacks; nodes
        // added during the frame start with the next one.
        void Frame(CCScene scene, float dt)
        {
            if (Paused || scene == null)
                return;
            var nodes = scene.Tree();
            foreach (var node in nodes)
                node.StepActions(dt);
            foreach (var node in nodes)
                node.StepTimers(dt);
        }

        // A texture's size in pixels, read from its XNB Texture2D header once per name.
        internal CCSize TextureSize(string name)
        {
            if (textures.TryGetValue(name, out var size))
                return size;
            var file = Path.HasExtension(name) ? name : name + ".xnb";
            var root = Path.Combine(AppContext.BaseDirectory, ContentRootDirectory);
            var path = ContentSearchPaths.Select(folder => Path.Combine(root, folder, file))
                .Append(Path.Combine(root, file)).FirstOrDefault(File.Exists)
                ?? throw new FileNotFoundException("no texture " + file + " under " + root, file);
            using var reader = new BinaryReader(File.OpenRead(path));
            reader.ReadBytes(10); // "XNB", platform, version, flags, file size
            for (int readers = reader.Read7BitEncodedInt(); readers > 0; readers--)
            {
                reader.ReadString();
                reader.ReadInt32();
            }
            reader.Read7BitEncodedInt(); // shared resources
            reader.Read7BitEncodedInt(); // the object's reader
            reader.ReadInt32(); // surface format
            return textures[name] = new CCSize(reader.ReadInt32(), reader.ReadInt32());
        }
    }

    public class CCApplicationDelegate
    {
        public virtual void ApplicationDidFinishLaunching(CCApplication application, CCWindow mainWindow) { }
        public virtual void ApplicationDidEnterBackground(CCApplication application) { }
        public virtual void ApplicationWillEnterForeground(CCApplication application) { }
    }

    public class CCWindow
    {
        internal CCScene RunningScene;

        public CCSize WindowSizeInPixels { get; }

        internal CCWindow(CCSize size)
        {
            WindowSizeInPixels = size;
        }

        public void RunWithScene(CCScene scene)
        {
            RunningScene = scene;
        }
    }

    public class CCScene : CCNode
    {
        static CCSize designSize;
        internal readonly CCRect VisibleBounds;

        public CCScene(CCWindow window)
        {
            Scene = this;
            // FixedHeight: the design height stays, the width follows the window's aspect.
            var size = window.WindowSizeInPixels;
            VisibleBounds = new CCRect(0, 0, (float)Math.Ceiling(designSize.Height * size.Width / size.Height), designSize.Height);
        }

        public static void SetDefaultDesignResolution(float width, float height, CCSceneResolutionPolicy resolutionPolicy)
        {
            designSize = new CCSize(width, height);
        }

        // What is on screen: a line per node that is visible with all its parents and not faded out.
        internal void Show()
        {
            foreach (var node in Tree(true).Skip(1).Where(node => node.Opacity > 0))
            {
                var position = node.WorldPosition;
                Console.WriteLine(FormattableString.Invariant($"{node.GetType().Name} tag={node.Tag} x={Math.Round(position.X)} y={Math.Round(position.Y)}")
                    + (node is CCLabel label ? $" text=\"{label.Text}\"" : ""));
            }
        }

        // One touch goes to the handler of its phase of every listener, in the order they were added.
        internal void Touch(string phase, CCPoint location)
        {
            var bound = Tree().SelectMany(node => node.Listeners.Select(listener => (node, listener)))
                .OrderBy(pair => pair.listener.Order).ToList();
            foreach (var (node, listener) in bound)
            {
                if (node.Scene == null || !node.Listeners.Contains(listener))
                    continue;
                var handler = phase == "began" ? listener.OnTouchesBegan
                    : phase == "moved" ? listener.OnTouchesMoved : listener.OnTouchesEnded;
                handler?.Invoke(new List<CCTouch> { new CCTouch(location) }, new CCEvent());
            }
        }
    }
}
