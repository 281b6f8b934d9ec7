// Stand-in for the CocosSharp engine: user defaults, kept in UserDefault.xml in the program's
// folder, and random numbers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CocosSharp
{
    public class CCUserDefault
    {
        static CCUserDefault shared;
        readonly string path = Path.Combine(AppContext.BaseDirectory, "UserDefault.xml");
        readonly Dictionary<string, string> values;

        public static CCUserDefault SharedUserDefault => shared ??= new CCUserDefault();

        CCUserDefault()
        {
            values = File.Exists(path)
                ? XElement.Load(path).Elements().ToDictionary(element => element.Name.LocalName, element => element.Value)
                : new Dictionary<string, string>();
        }

        public int GetIntegerForKey(string key, int defaultValue) =>
            values.TryGetValue(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public void SetIntegerForKey(string key, int value) => values[key] = value.ToString(CultureInfo.InvariantCulture);

        public void Flush() =>
            new XElement("userDefaultRoot", values.Select(pair => new XElement(pair.Key, pair.Value))).Save(path);
    }

    public static class CCRandom
    {
        static readonly Random random = new Random();

        public static int GetRandomInt(int min, int max) => random.Next(min, max + 1);

        public static float GetRandomFloat(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}
