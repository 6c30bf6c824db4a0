// Shared test helpers: every test starts the program afresh, with its own PlayerPrefs file, and
// steps the one engine stand-in; tests therefore run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using Example;
using polymorphic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Game
    {
        /// <summary>Empty preferences, in a file of their own.</summary>
        public static void NewPrefs() =>
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "polymorphic-tests", Path.GetRandomFileName(), "prefs.json");

        /// <summary>A fresh run of the program with empty preferences.</summary>
        public static Host Boot(params string[] scenes)
        {
            NewPrefs();
            return Host.Start(scenes);
        }

        /// <summary>Quits and starts the program again, keeping its preferences file.</summary>
        public static Host Restart(params string[] scenes)
        {
            Application.Quit();
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            return Host.Start(scenes);
        }

        /// <summary>Boots to the unlocked main menu.</summary>
        public static Host MainMenu()
        {
            var host = Boot();
            host.Do("wait 8");
            return host;
        }

        /// <summary>From the main menu: Play, New Game, Start, until the player has control.</summary>
        public static Host NewGame(Host host = null)
        {
            host ??= MainMenu();
            foreach (var action in new[] { "Return", "DownArrow", "Return", "Return", "wait 3" }) host.Do(action);
            return host;
        }

        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();

        public static int Count(GameEvent gameEvent) => GameManager.Main.EventTracker.GetEventCount(gameEvent);

        /// <summary>Collects the messages logged from now on.</summary>
        public static List<string> Logs()
        {
            var logs = new List<string>();
            Application.logMessageReceived += (message, trace, type) => logs.Add(message);
            return logs;
        }

        /// <summary>Loads a scene that the test builds, beside those already loaded.</summary>
        public static void Load(Action build, string name = "Test")
        {
            SceneManager.RegisterScene(name, build);
            SceneManager.LoadScene(name, SceneManager.sceneCount == 0 ? LoadSceneMode.Single : LoadSceneMode.Additive);
        }

        /// <summary>A test scene of its own, with no game manager.</summary>
        public static void Alone(Action build)
        {
            NewPrefs();
            Engine.Reset();
            Load(build);
        }
    }
}
