/*
 * Covers saving from the pause menu and loading the save on the next run. SaveFromThePauseMenu
 * opens the pause menu, moves to the save entry and holds Return for exactly one frame. The tests
 * count the save events and check the PlayerPrefs keys written. They also check that Continue
 * brings back the level, event counts and player count, or logs an error and stays in Core when
 * there is no save.
 */
using Example;
using polymorphic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        static void SaveFromThePauseMenu(Host host)
        {
            host.Do("Escape");
            host.Do("DownArrow");
            // Return is pressed and released around a single frame step, so the frame count after
            // the save starts is exact.
            Input.SetKey("Return", true);
            Engine.Step(Host.FrameTime);
            Input.SetKey("Return", false);
        }

        [Fact]
        public void SavingFromThePauseMenuRunsEveryHandlerAFrameApart()
        {
            var host = Game.NewGame();
            Assets.SawGarden.Raise(null);
            SaveFromThePauseMenu(host);
            var saver = GameManager.Main.Saver;
            Assert.Equal(1, Game.Count(Assets.SaveStarted));

            // The handlers run a frame apart. After three frames the saver is still working, and
            // the fourth frame finishes and raises SaveFinished once.
            for (int frame = 0; frame < 3; frame++) Engine.Step(Host.FrameTime);
            Assert.True(saver.IsSaving);
            Assert.Equal(0, Game.Count(Assets.SaveFinished));
            Engine.Step(Host.FrameTime);
            Assert.False(saver.IsSaving);
            Assert.Equal(1, Game.Count(Assets.SaveFinished));

            Assert.Equal("Story", PlayerPrefs.GetString("SavedLevel"));
            Assert.Contains("SawGarden=1", PlayerPrefs.GetString("EventCounts"));
            Assert.Equal(4, PlayerPrefs.GetInt("PlayerCount"));
            Assert.Equal("StoryLoadComplete", PlayerPrefs.GetString("StoryListener"));
        }

        [Fact]
        public void ContinueOnTheNextRunLoadsTheSavedLevelAndRestoresWhatWasSaved()
        {
            var host = Game.NewGame();
            Assets.SawGarden.Raise(null);
            GameManager.Main.SetPlayerCount(3);
            SaveFromThePauseMenu(host);
            host.Do("wait 1");

            host = Game.Restart();
            // "wait 8" passes startup, the first Return opens Play, the second chooses Continue,
            // and "wait 4" lets the saved level load.
            foreach (var action in new[] { "wait 8", "Return", "Return", "wait 4" }) host.Do(action);
            Assert.True(SceneManager.GetSceneByName("Story").isLoaded);
            Assert.Equal(GameState.Player, GameManager.Main.GameState);
            Assert.Equal(1, Game.Count(Assets.SawGarden));
            Assert.Equal(3, GameManager.Main.PlayerCount);
            // After loading, the story listener holds no SawGarden entry, and the journal shows
            // the garden entry.
            Assert.False(GameObject.Find("StoryListener").GetComponent<EventListener>().ListenList.ContainsKey(Assets.SawGarden));
            Assert.Contains("Journal: the garden", host.Screen());
        }

        [Fact]
        public void ContinueWithNoSaveSaysSoAndStaysInTheMenuLevel()
        {
            var host = Game.MainMenu();
            var logs = Game.Logs();
            // With no save, Continue logs that the scene set cannot be loaded and Core stays the
            // active level.
            foreach (var action in new[] { "Return", "Return", "wait 3" }) host.Do(action);

            Assert.Contains(logs, l => l.Contains("Cannot load scene set"));
            Assert.False(SceneManager.GetSceneByName("Story").IsValid());
            Assert.Equal("Core", GameManager.Main.Level.ActiveLevelName);
        }
    }
}
