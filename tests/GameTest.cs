using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test starts an empty engine with its own persistentDataPath and a release build.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "offroad-test-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("OFFROAD_DATA_PATH", DataPath);
            EngineLoop.Reset();
            Debug.isDebugBuild = false;
            UnityEngine.Random.InitState(7);
        }

        /// <summary>What the game printed while the act ran.</summary>
        protected static string Logged(Action act)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { act(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>Typed lines run through the host's commands, as a user at the start types them; returns what they printed.</summary>
        protected static string Run(params string[] lines)
        {
            return Logged(() => { foreach (string line in lines) Host.Commands.Run(line); });
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Directory.Delete(DataPath, true);
        }
    }
}
