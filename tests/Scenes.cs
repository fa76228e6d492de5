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

        public static string NewRunFolder()
        {
            return Path.Combine(Path.GetTempPath(), "scenario-tests", Guid.NewGuid().ToString("N"));
        }
    }
}
