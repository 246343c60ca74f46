using System;
using System.IO;
using System.Linq;
using BrireLor;
using BrireLor.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrireLor.Tests
{
    /// <summary>
    /// Builds the start's scene with the saves in a folder of its own, and drives it by the
    /// start's commands.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected Game Game;
        protected string DataPath = Path.Combine(Path.GetTempPath(), "brirelor-" + Guid.NewGuid().ToString("N"));
        // What the engine printed: an exception in a behaviour is printed, and fails the test
        protected StringWriter Errors = new StringWriter();
        TextWriter standardError = Console.Error;

        protected SceneTest()
        {
            Application.persistentDataPath = DataPath;
            Console.SetError(Errors);
            Game = new Game();
        }

        public void Dispose()
        {
            Console.SetError(standardError);
            if (Directory.Exists(DataPath)) { Directory.Delete(DataPath, true); }
            Assert.Equal("", Errors.ToString());
        }

        protected string SaveFolder
        {
            get { return Path.Combine(DataPath, "SaveGameData"); }
        }

        protected void Run(params string[] lines)
        {
            foreach (string line in lines) { Game.Execute(line); }
        }

        protected void NewGame()
        {
            Run("press A", "wait 1");
        }

        protected InventoryManager Inventory
        {
            get { return Game.Player.GetComponent<InventoryManager>(); }
        }

        protected Motor Motor
        {
            get { return Game.Player.GetComponent<Motor>(); }
        }

        protected Statistics Stats
        {
            get { return Game.Player.GetComponent<StatisticsManager>().Stats; }
        }

        protected string[] ScreenLines
        {
            get { return Game.Screen().Split('\n').Select(line => line.TrimEnd('\r')).ToArray(); }
        }

        // The rows of the open inventory or transfer screen, top first
        protected string[] Rows
        {
            get { return ScreenLines.Where(line => line.Contains("  ")).ToArray(); }
        }
    }
}
