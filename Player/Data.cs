// The data files shipped with the scripts (copied beside the start as Data/) and the blank
// placeholder art that stands in for the project's pictures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static class Data
    {
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Data");

        public static IEnumerable<string> TermFiles() => new[] { "terms.json", "warnings.json", "animations.json" }.Select(f => Path.Combine(Folder, "Terms", f));

        public static TextAsset Text(string path)
        {
            return new TextAsset(File.ReadAllText(path)) { name = Path.GetFileNameWithoutExtension(path) };
        }

        public static TextAsset Template(string language) => Text(Path.Combine(Folder, "Templates", "template_" + language + ".json"));

        private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// <summary>A blank placeholder picture with the given name.</summary>
        public static Sprite Sprite(string name)
        {
            if (!sprites.TryGetValue(name, out Sprite s) || !s)
            {
                s = sprites[name] = UnityEngine.Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            }
            return s;
        }

        /// <summary>A 1x1 transparent PNG: the blank placeholder files under Resources.</summary>
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        /// <summary>Writes the blank pictures that the scripts load from Resources (kid previews by skin number).</summary>
        public static void WriteResources(int kids)
        {
            string dir = Path.Combine(Resources.Folder, "kids");
            Directory.CreateDirectory(dir);
            for (int i = 0; i < kids; i++)
            {
                string file = Path.Combine(dir, i + ".png");
                if (!File.Exists(file)) File.WriteAllBytes(file, BlankPng);
            }
        }
    }
}
