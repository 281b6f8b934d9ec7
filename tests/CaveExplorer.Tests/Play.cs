using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CocosSharp;

namespace CaveExplorer.Tests
{
    // A node as `show` prints it.
    record Node(string Type, int Tag, int X, int Y, string Text);

    // Plays the game as Program.Main starts it, with a script's commands as standard input; the
    // script reads what each command printed before it gives the next one.
    class Play : TextReader
    {
        static readonly Regex Line = new Regex(@"^(\w+) tag=(-?\d+) x=(-?\d+) y=(-?\d+)(?: text=""(.*)"")?$");
        readonly StringWriter output = new StringWriter();
        readonly IEnumerator<string> script;
        int mark;

        Play(Func<Play, IEnumerable<string>> script)
        {
            this.script = script(this).GetEnumerator();
        }

        public CCApplication Application { get; private set; }

        // The nodes that the last command showed.
        public List<Node> Screen { get; private set; } = new List<Node>();

        public static Play Run(Func<Play, IEnumerable<string>> script, float width = 1024, float height = 768)
        {
            var play = new Play(script);
            var (input, console) = (Console.In, Console.Out);
            Console.SetIn(play);
            Console.SetOut(play.output);
            try
            {
                play.Application = new CCApplication(false, new CCSize(width, height)) { ApplicationDelegate = new AppDelegate() };
                play.Application.StartGame();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(console);
            }
            return play;
        }

        public override string ReadLine()
        {
            var printed = output.GetStringBuilder();
            Screen = printed.ToString(mark, printed.Length - mark).Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(line => Line.Match(line.TrimEnd('\r'))).Where(match => match.Success)
                .Select(match => new Node(match.Groups[1].Value, int.Parse(match.Groups[2].Value), int.Parse(match.Groups[3].Value),
                    int.Parse(match.Groups[4].Value), match.Groups[5].Success ? match.Groups[5].Value : null)).ToList();
            mark = printed.Length;
            return script.MoveNext() ? script.Current : null;
        }

        public Node Ship => Screen.Single(node => node.Type == "Ship");

        public bool Shows(string text) => Screen.Any(node => node.Text == text);

        // Drags the ship in moves of at most 100 units, each given time to end.
        public static IEnumerable<string> Steer(float fromX, float fromY, float toX, float toY)
        {
            int moves = (int)Math.Ceiling(Math.Sqrt((toX - fromX) * (toX - fromX) + (toY - fromY) * (toY - fromY)) / 100);
            for (int move = 1; move <= moves; move++)
            {
                yield return FormattableString.Invariant($"touch moved {fromX + (toX - fromX) * move / moves} {fromY + (toY - fromY) * move / moves}");
                yield return "wait 0.11";
            }
        }

        // Waits in steps until the screen shows what is looked for.
        public IEnumerable<string> Until(Func<List<Node>, bool> seen, string step = "wait 0.25")
        {
            for (int tries = 0; tries < 2000 && (tries == 0 || !seen(Screen)); tries++)
            {
                yield return step;
                yield return "show";
            }
            if (!seen(Screen))
                throw new TimeoutException("not seen");
        }

        // Takes the ship along the top, where nothing hurts it, over the left wall, and down into it.
        public IEnumerable<string> Crash()
        {
            yield return "show";
            var (x, y) = (Ship.X, Ship.Y);
            foreach (var command in Steer(x, y, x, 949).Concat(Steer(x, 949, 31, 949)).Concat(Steer(31, 949, 31, 849))
                .Concat(Until(screen => screen.Any(node => node.Type == "CCParticleExplosion"))))
                yield return command;
        }

        public IEnumerable<string> GameOver() => Crash().Concat(Crash()).Concat(Crash());

        // A bomb or gold that no other one is near.
        public Node Target(Func<Node, bool> where) => Screen.FirstOrDefault(node => (node.Type == "Bomb" || node.Type == "Gold") && where(node)
            && !Screen.Any(other => other != node && (other.Type == "Bomb" || other.Type == "Gold") && Math.Abs(other.X - node.X) + Math.Abs(other.Y - node.Y) < 200));
    }
}
