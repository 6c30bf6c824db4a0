// Shared test helpers: every test starts the program afresh, with its own PlayerPrefs file, and
// steps the one engine stand-in; tests therefore run one at a time.
using System.Collections.Generic;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Game
    {
        /// <summary>A fresh run of the program with empty preferences.</summary>
        public static Host Boot(params string[] scenes)
        {
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "polymorphic-tests", Path.GetRandomFileName(), "prefs.json");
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

        /// <summary>Collects the messages logged from now on.</summary>
        public static List<string> Logs()
        {
            var logs = new List<string>();
            Application.logMessageReceived += (message, trace, type) => logs.Add(message);
            return logs;
        }

        /// <summary>A scene built by the test, loaded as the only scene.</summary>
        public static void Scene(System.Action build)
        {
            Engine.Reset();
            UnityEngine.SceneManagement.SceneManager.RegisterScene("Test", build);
            UnityEngine.SceneManagement.SceneManager.LoadScene("Test");
        }
    }
}
