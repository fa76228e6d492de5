// Starts a scene through the Player as the program does, in a fresh run folder.
using System;
using System.IO;
using Player;

namespace Tests
{
    public static class Scenes
    {
        public static Host Start(string scene, string runFolder = null)
        {
            var host = new Host(new StringWriter());
            host.Load(scene, runFolder ?? NewRunFolder());
            return host;
        }

        /// <summary>Acts on the scene as a person would, one command a line.</summary>
        public static Host Run(Host host, params string[] lines)
        {
            foreach (string line in lines)
            {
                host.Execute(line);
            }
            return host;
        }

        public static string NewRunFolder()
        {
            return Path.Combine(Path.GetTempPath(), "scenario-tests", Guid.NewGuid().ToString("N"));
        }
    }
}
