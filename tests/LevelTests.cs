/*
 * Checks scene loading and unloading: a new game from the menu, quitting back to it, a scene set
 * loaded by event, the main-menu loader's two sets, and switching object lists on and off. Results
 * are read from SceneManager's scene states, GameManager's Level, the event counts from Game.Count
 * and the host's screen text.
 */
using System.Collections.Generic;
using Example;
using polymorphic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        [Fact]
        public void NewGameLoadsTheStorySetUnloadsTheRestAndResetsTheTracker()
        {
            var host = Game.MainMenu();
            // Raised before the new game, so the zero count afterwards shows the tracker was
            // reset.
            Assets.SawGarden.Raise(null);
            Game.NewGame(host);

            // Story and Core stay loaded, Startup is gone and Story is the active scene; each
            // event of the load flow is raised once.
            Assert.True(SceneManager.GetSceneByName("Story").isLoaded);
            Assert.True(SceneManager.GetSceneByName("Core").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Startup").IsValid());
            Assert.Equal("Story", SceneManager.GetActiveScene().name);
            Assert.Equal(0, Game.Count(Assets.SawGarden));
            Assert.Equal(1, Game.Count(Assets.LoadFromMenuStart));
            Assert.Equal(1, Game.Count(Assets.LoadFromMenuComplete));
            Assert.Equal(1, Game.Count(Assets.StoryLoadComplete));
            Assert.Equal(GameState.Player, GameManager.Main.GameState);
            Assert.DoesNotContain("NEW GAME", host.Screen());
        }

        [Fact]
        public void QuitToMainMenuUnloadsTheLevelAndRestoresTheDefaultConfiguration()
        {
            var host = Game.NewGame();
            GameManager.Main.SetPlayerCount(2);
            // Escape opens the pause menu, three DownArrows and Return pick the quit entry, and 4
            // s let the unload finish.
            foreach (var action in new[] { "Escape", "DownArrow", "DownArrow", "DownArrow", "Return", "wait 4" }) host.Do(action);

            Assert.False(SceneManager.GetSceneByName("Story").IsValid());
            Assert.True(SceneManager.GetSceneByName("Core").isLoaded);
            Assert.Equal("Core", GameManager.Main.Level.ActiveLevelName);
            // The count set to 2 is back at 4, the count shown at startup.
            Assert.Equal(4, GameManager.Main.PlayerCount);
            Assert.Contains("MAIN MENU", host.Screen());
            Assert.Contains("menu control on", host.Screen());
        }

        [Fact]
        public void ALevelLoadEventLoadsItsSceneSetThroughTheCoreListener()
        {
            var host = Game.MainMenu();
            // Raised directly rather than from the menu, so the menu start event count stays 0
            // while the story completion event fires once.
            Assets.LoadStory.Raise(null);
            host.Do("wait 1");

            Assert.True(SceneManager.GetSceneByName("Story").isLoaded);
            Assert.Equal("Story", GameManager.Main.Level.ActiveLevelName);
            Assert.Equal(1, Game.Count(Assets.StoryLoadComplete));
            Assert.Equal(0, Game.Count(Assets.LoadFromMenuStart));
        }

        [Fact]
        public void StartLoadFromEventRefusesOptionsOfAnyOtherType()
        {
            var host = Game.MainMenu();
            var logs = Game.Logs();
            // Plain GameEventOptions instead of level-load options: the load is refused with an
            // "incorrect type" log, and Story never becomes valid.
            GameManager.Main.Level.StartLoadFromEvent(Assets.LoadStory, null, new GameEventOptions(null));
            host.Do("wait 1");

            Assert.False(SceneManager.GetSceneByName("Story").IsValid());
            Assert.Contains(logs, l => l.Contains("incorrect type"));
        }

        [Fact]
        public void MainMenuLevelLoaderLoadsItsFirstSetAtStartAndItsSecondBeforeUnloadingTheMenu()
        {
            // An empty scene, then two registered scenes that each create only a root object.
            Game.Alone(() => { });
            SceneManager.RegisterScene("First", () => new GameObject("FirstRoot"));
            SceneManager.RegisterScene("Second", () => new GameObject("SecondRoot"));
            MainMenuLevelLoader loader = null;
            // The loader lives in a scene named MainMenu, which it unloads later.
            Game.Load(() =>
            {
                var go = new GameObject("Loader");
                loader = Kit.Add<MainMenuLevelLoader>(go, ("mmListener", go.AddComponent<AudioListener>()),
                    ("firstSet", new List<string> { "First" }), ("secondSet", new List<string> { "Second" }));
            }, "MainMenu");
            Engine.Run(0.1f);
            Assert.True(SceneManager.GetSceneByName("First").isLoaded);

            // The audio listener is switched off at once; Second is loaded within 0.5 s while
            // MainMenu is still loaded.
            loader.LoadSecondSet();
            Assert.False(loader.mmListener.enabled);
            Engine.Run(0.5f);
            Assert.True(SceneManager.GetSceneByName("Second").isLoaded);
            Assert.True(SceneManager.GetSceneByName("MainMenu").isLoaded);
            // MainMenu is unloaded within the next second.
            Engine.Run(1f);
            Assert.False(SceneManager.GetSceneByName("MainMenu").IsValid());
        }

        [Fact]
        public void LoadUnloadObjectsActivatesFirstSoAnObjectInBothListsEndsInactive()
        {
            GameObject load = null, unload = null, both = null;
            LoadUnloadObjects objects = null;
            Game.Alone(() =>
            {
                load = Kit.Obj("Load", null, false);
                unload = Kit.Obj("Unload");
                both = Kit.Obj("Both", null, false);
                objects = Kit.Add<LoadUnloadObjects>(Kit.Obj("Objects"), ("objectsToLoad", new[] { load, both }),
                    ("objectsToUnload", new[] { unload, both }));
            });
            // load and both start inactive and unload starts active; activation runs before
            // deactivation, so both is switched on and then off again.
            objects.LoadAndUnloadObjects();

            Assert.True(load.activeSelf);
            Assert.False(unload.activeSelf);
            Assert.False(both.activeSelf);
        }
    }
}
