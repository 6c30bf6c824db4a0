/*
 * Drives the game the way a player would, through the host's key presses, clicks and waits. It
 * then checks GameManager's state, the screen text, the cursor, the mixer snapshots and the
 * configuration values. Every fact reads GameManager.Main, so it depends on the booted Core scene
 * having created that manager.
 */
using System;
using Example;
using polymorphic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class GameFlowTests
    {
        /// <summary>
        /// With dev mode 0, the menu controller refuses EventPad and Inventory: the state stays
        /// Menu and GameStateChanged is not raised. Console is accepted, the old state is kept as
        /// PreviousGameState, and the event carries the new target.
        /// </summary>
        [Fact]
        public void StateChangesPassTheTargetControllersCheckAndRecordThePreviousState()
        {
            Game.MainMenu();
            var game = GameManager.Main;
            var menus = Game.Find<MenuController>();

            game.SetDevMode(0);
            game.RequestGameStateChange(GameState.EventPad, menus);
            Assert.Equal(GameState.Menu, game.GameState);
            game.RequestGameStateChange(GameState.Inventory, menus);
            Assert.Equal(GameState.Menu, game.GameState);
            Assert.Equal(0, Game.Count(Assets.GameStateChanged));

            game.RequestGameStateChange(GameState.Console, menus);
            Assert.Equal(GameState.Console, game.GameState);
            Assert.Equal(GameState.Menu, game.PreviousGameState);
            Assert.Equal(GameState.Console, Assets.GameStateChanged.gameStateEventOptions.targetState);
            Assert.Equal(1, Game.Count(Assets.GameStateChanged));
        }

        [Fact]
        public void LoadingLocksTheCursorThenPlayFadesTheHudInAndSwitchesToTheGameMix()
        {
            var host = Game.MainMenu();
            var effector = Game.Find<GameStateEffector>();
            // The effector is switched off and on before the menu flow; the cursor, mix and HUD
            // checks below must still hold after that cycle.
            effector.enabled = false;
            effector.enabled = true;
            // Key presses through the main menu that start a game; the state is Loading at once,
            // with the cursor locked and hidden.
            foreach (var action in new[] { "Return", "DownArrow", "Return", "Return" }) host.Do(action);
            Assert.Equal(GameState.Loading, GameManager.Main.GameState);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);
            Assert.Contains("Loading...", host.Screen());

            // After 3 s the game is in Player state with the game mix and a fully shown HUD;
            // Escape then returns to the menu mix and hides the HUD.
            host.Do("wait 3");
            var hud = GameObject.Find("HUD").GetComponent<CanvasGroup>();
            Assert.Equal(GameState.Player, GameManager.Main.GameState);
            Assert.Same(Assets.GameMix, Assets.Mixer.currentSnapshot);
            Assert.Equal(1, hud.alpha);

            host.Do("Escape");
            Assert.Same(Assets.MenuMix, Assets.Mixer.currentSnapshot);
            Assert.Equal(0, hud.alpha);
        }

        [Fact]
        public void InPlayEscapeOpensThePauseMenuBackquoteTheConsoleAndBackslashTheEventPad()
        {
            var host = Game.Boot("Core", "Story");
            // After 4 s the manager's Player is the one found in the scene.
            host.Do("wait 4");
            Assert.Same(Game.Find<Player>(), GameManager.Main.Player);

            host.Do("Escape");
            Assert.Equal(GameState.Menu, GameManager.Main.GameState);
            Assert.Contains("PAUSED", host.Screen());
            // Return on the pause menu resumes play and removes the pause text.
            host.Do("Return");
            Assert.Equal(GameState.Player, GameManager.Main.GameState);
            Assert.DoesNotContain("PAUSED", host.Screen());

            // Backquote toggles the console on and then off, back to Player; Backslash then opens
            // the event pad.
            host.Do("Backquote");
            Assert.Equal(GameState.Console, GameManager.Main.GameState);
            host.Do("Backquote");
            Assert.Equal(GameState.Player, GameManager.Main.GameState);
            host.Do("Backslash");
            Assert.Equal(GameState.EventPad, GameManager.Main.GameState);
        }

        [Fact]
        public void ConfigurationSettersKeepTheirBoundsAndInfoTextShowsThemUpperCased()
        {
            Game.MainMenu();
            var game = GameManager.Main;
            var info = GameObject.Find("InfoText.Text").GetComponent<TextMeshProUGUI>();
            // The info line is built from today's date, the application version and "LP ", then
            // the local player symbol and the player count, all upper-cased. At start no local
            // player is set and the count is 4.
            string line = DateTime.Now.ToShortDateString() + " | v" + Application.version + " | LP ";
            Assert.Equal((line + "None/4").ToUpper(), info.text);

            // Lowering the count to 2 after choosing player 3 leaves the local id at -1.
            game.SetLocalPlayerID(3);
            game.SetPlayerCount(2);
            Assert.Equal(-1, game.LocalPlayerID);
            // 5 is beyond the bound and is held at 4.
            game.SetPlayerCount(5);
            Assert.Equal(4, game.PlayerCount);
            // Id 4 maps to the symbol "hex" and id 1 to "sqr", which the info line shows
            // upper-cased.
            game.SetLocalPlayerID(4);
            Assert.Equal("hex", game.LocalPlayerSymbol);
            game.SetLocalPlayerID(1);
            Assert.Equal((line + "sqr/4").ToUpper(), info.text);
            // Both SetPlayerCount calls raise PlayerCountSet, including the one held at 4.
            Assert.Equal(2, Game.Count(Assets.PlayerCountSet));

            // Level 9 is refused, so the level stays 0; incrementing gives 1, whose name is Core.
            game.SetCurrentLevel(9);
            Assert.Equal(0, game.CurrentLevelID);
            game.IncrementCurrentLevel();
            Assert.Equal(1, game.CurrentLevelID);
            Assert.Equal("Core", game.CurrentLevelName);
        }

        [Fact]
        public void AReleaseBuildHidesTheInfoTextRefusesTheConsoleAndLogsNothing()
        {
            Game.NewPrefs();
            var host = Host.Start();
            // Builds Core as usual but clears isDevBuild on its GameManager, so the run behaves as
            // a release build.
            SceneManager.RegisterScene("Core", () =>
            {
                Scenes.BuildCore();
                Kit.Set(GameObject.Find("GameManager").GetComponent<GameManager>(), "isDevBuild", false);
            });
            var logs = Game.Logs();
            // After 8 s there is no InfoText object, Backquote leaves the state at Menu, and no
            // log line has the closing colour-and-italic or colour-and-bold tags.
            host.Do("wait 8");

            Assert.Null(GameObject.Find("InfoText"));
            host.Do("Backquote");
            Assert.Equal(GameState.Menu, GameManager.Main.GameState);
            Assert.DoesNotContain(logs, l => l.Contains("</i></color>") || l.Contains("</b></color>"));
        }

        [Fact]
        public void BackquoteOpensTheConsoleAndReturnsToThePreviousState()
        {
            var host = Game.MainMenu();
            host.Do("Backquote");
            Assert.Equal(GameState.Console, GameManager.Main.GameState);
            Assert.Contains("Quantum Console > _", host.Screen());

            // The second Backquote goes back to Menu, the state held before the console opened.
            host.Do("Backquote");
            Assert.Equal(GameState.Menu, GameManager.Main.GameState);
            Assert.DoesNotContain("Quantum Console", host.Screen());
        }

        [Fact]
        public void TheEventPadShowsButtonsNamedForTheirEventsThatRaiseThem()
        {
            var host = Game.MainMenu();
            // The pad's text is absent until Backslash opens it.
            Assert.DoesNotContain("EVENT PAD", host.Screen());
            host.Do("Backslash");
            Assert.Equal(GameState.EventPad, GameManager.Main.GameState);
            Assert.Contains("SetTwoPlayers", host.Screen());
            Assert.Null(GameObject.Find("PadButton5"));

            // PadButton2's event sets the player count to 2; a second Backslash closes the pad.
            host.Do("click PadButton2");
            Assert.Equal(2, GameManager.Main.PlayerCount);
            host.Do("Backslash");
            Assert.Equal(GameState.Menu, GameManager.Main.GameState);
            Assert.DoesNotContain("EVENT PAD", host.Screen());

            // With dev mode 0, Backslash no longer opens the pad.
            GameManager.Main.SetDevMode(0);
            host.Do("Backslash");
            Assert.Equal(GameState.Menu, GameManager.Main.GameState);
        }
    }
}
