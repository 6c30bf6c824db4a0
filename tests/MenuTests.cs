/*
 * Drives the menus through a Host that takes text commands and then checks the rendered screen
 * text and engine state. The commands include key names, "click" followed by an object name,
 * "wait" followed by seconds, and "pad" followed by a controller type. Walk runs a list of such
 * steps, each optionally paired with text the screen must then show. SettingsPage reaches the
 * settings menu from a new or given main menu. Several tests restart the game and wait past
 * startup, so they can check that settings and key bindings are both applied and shown on the next
 * run.
 */
using System.Linq;
using Example;
using InControl;
using polymorphic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Each step is "command" or "command:expected". The command's result must be null, and
        /// when an expected part is present it must appear on screen right after that command. For
        /// example, "UpArrow:&gt; Quit" presses UpArrow and then requires "&gt; Quit". Only
        /// parts[1] is checked, so expected text cannot hold a colon of its own.
        /// </summary>
        static void Walk(Host host, params string[] steps)
        {
            foreach (var step in steps)
            {
                var parts = step.Split(':');
                Assert.Null(host.Do(parts[0]));
                if (parts.Length > 1) Assert.Contains(parts[1], host.Screen());
            }
        }

        /// <summary>
        /// From the main menu, one DownArrow moves from Play to Settings and Return opens it. The
        /// optional page command, such as "E", is then sent without checking its result. Passing an
        /// existing host lets a restarted game take the same path.
        /// </summary>
        static Host SettingsPage(string page = null, Host host = null)
        {
            host ??= Game.MainMenu();
            Walk(host, "DownArrow", "Return");
            if (page != null) host.Do(page);
            return host;
        }

        /// <summary>
        /// This is read again on every use, so after Game.Restart it refers to the new run's
        /// settings.
        /// </summary>
        static GameSettings Settings => GameManager.Main.Settings;

        [Fact]
        public void SelectionLoopsAndEveryMenuIsReachableWithTheKeyboard()
        {
            var host = Game.MainMenu();
            // This covers wrap-around: UpArrow on Play lands on Quit, and DownArrow from Quit
            // returns to Play. Escape in each submenu goes back one level.
            Walk(host, "UpArrow:> Quit", "DownArrow:> Play", "Return:PLAY", "DownArrow", "Return:NEW GAME", "Escape:PLAY",
                "DownArrow", "DownArrow", "Return:LOAD GAME", "Escape:PLAY", "Escape:MAIN MENU", "DownArrow", "Return:SETTINGS",
                "Escape:MAIN MENU", "UpArrow", "Return:QUIT", "Escape:MAIN MENU");
        }

        [Fact]
        public void PagesStepWithEAndQWithoutLooping()
        {
            var host = SettingsPage();
            // Q on the first page and E on the last page leave the page as it is. The repeated
            // "E:Controller" step shows that paging stops at the end instead of wrapping round.
            Walk(host, "Q:General", "E:Keyboard and mouse", "E:Controller", "E:Controller", "Q:Keyboard and mouse");
        }

        [Fact]
        public void HoveringSelectsAnElementAndClickingItsArrowStepsTheValue()
        {
            var host = SettingsPage();
            // A click on the right arrow both selects the Quality row, marked "> ", and steps its
            // value up to Ultra. The left arrow then steps back to quality level 4, shown as Very
            // High.
            host.Do("click Settings.Quality.Right");
            Assert.Contains("> Quality", host.Screen());
            Assert.Contains("> Ultra", host.Screen());
            host.Do("click Settings.Quality.Left");
            Assert.Equal(4, QualitySettings.GetQualityLevel());
            Assert.Contains("> Very High", host.Screen());
        }

        [Fact]
        public void PauseQuitLeadsToTheQuitMenuAndFromThereToTheDesktop()
        {
            var host = Game.NewGame();
            // The wait covers unloading the Story scene before the quit menu appears. After that,
            // Return quits the application.
            Walk(host, "Escape:PAUSED", "UpArrow:> Quit", "Return", "wait 4:QUIT");
            Assert.False(SceneManager.GetSceneByName("Story").IsValid());
            host.Do("Return");
            Assert.True(Application.hasQuit);
        }

        [Fact]
        public void SettingsChangesAreSavedShownAndAppliedOnTheNextRun()
        {
            var host = SettingsPage();
            // Starting on the first row, each DownArrow moves one row and the arrow key after it
            // steps that row: volume down, resolution down, screen mode right, then quality down.
            // Finally the invert-look checkbox is clicked.
            Walk(host, "DownArrow", "LeftArrow", "DownArrow", "LeftArrow", "DownArrow", "RightArrow", "DownArrow", "LeftArrow",
                "click Settings.InvertLook");

            // These checks run once right after the changes and again after a restart. Volume 0.95
            // is expected in the mixer as Lerp(0.001, 1, 0.95) = 0.001 + 0.999 × 0.95 ≈ 0.950,
            // compared to three decimals.
            void Applied()
            {
                Assets.Mixer.GetFloat("MasterVolume", out float volume);
                Assert.Equal(Mathf.Lerp(0.001f, 1f, 0.95f), volume, 3);
                Assert.Equal(1600, Screen.currentResolution.width);
                Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
                Assert.Equal(4, QualitySettings.GetQualityLevel());
                Assert.True(Settings.InvertLook);
            }
            Applied();

            // Waiting 8 seconds lets the restarted game get past its startup before the values are
            // read.
            host = Game.Restart();
            host.Do("wait 8");
            Applied();
            SettingsPage(null, host);
            // The restored values must also appear on the settings page, not only be applied.
            foreach (var shown in new[] { "[slider 0.95]", "1600x900", "Fullscreen", "Very High", "[x]" })
                Assert.Contains(shown, host.Screen());
        }

        [Fact]
        public void SettingsBackLeadsToThePauseMenuInALevel()
        {
            var host = Game.NewGame();
            Walk(host, "Escape", "DownArrow", "DownArrow", "Return:SETTINGS", "Escape:PAUSED");
        }

        [Fact]
        public void TheInputDeviceArrowStepsThroughTheDevicesAndShowsTheirClass()
        {
            var host = SettingsPage();
            // After a pad is attached, Right moves the device row to Controller, and a second
            // Right stays there. Left then shows an entry whose class is Unknown.
            Walk(host, "pad XboxOne", "click Settings.InputDevice.Right:> Controller", "click Settings.InputDevice.Right:> Controller",
                "click Settings.InputDevice.Left:> Unknown");
        }

        [Fact]
        public void SteppingSettersClampAndRefuseLargerSteps()
        {
            Game.MainMenu();
            // After two +1 steps the label reads 2560x1440. A -2 step is refused and leaves it
            // unchanged.
            Settings.SetResolution(1);
            Settings.SetResolution(1);
            Assert.Equal("2560x1440", Settings.ResolutionLabel);
            Settings.SetResolution(-2);
            Assert.Equal("2560x1440", Settings.ResolutionLabel);
            Settings.SetQualityLevel(1);
            Assert.Equal("Ultra", Settings.QualityLabel);
            // Two -1 steps of screen mode reach Windowed.
            Settings.SetScreenMode(-1);
            Settings.SetScreenMode(-1);
            // The screen mode is read only after a frame has run.
            Engine.Step(Host.FrameTime);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            // Volume and sensitivity are clamped to the range 0 to 1, so 1.5 becomes 1 and -1
            // becomes 0.
            Settings.SetVolume(1.5f);
            Settings.SetSensitivity(-1f);
            Assert.Equal(1f, Settings.Volume);
            Assert.Equal(0f, Settings.Sensitivity);
        }

        [Fact]
        public void AStoredResolutionIsFoundByItsLabelAndAppliedInTheStoredScreenMode()
        {
            // The stored index 3 and the label 1280x720 are both set, but the resolution the test
            // expects is the one the label names.
            Game.NewPrefs();
            PlayerPrefs.SetString("ResolutionLabel", "1280x720");
            PlayerPrefs.SetInt("ResolutionIndex", 3);
            Host.Start("Core");
            Engine.Step(Host.FrameTime);

            Assert.Equal("1280x720", Settings.ResolutionLabel);
            Assert.Equal(1280, Screen.currentResolution.width);

            // The window keeps its mode into the next run, as the stored mode does.
            Settings.SetScreenMode(-1);
            Engine.Step(Host.FrameTime);
            // Windowed mode must survive a restart straight into Core.
            Game.Restart("Core");
            Engine.Step(Host.FrameTime);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        }

        [Fact]
        public void ARowListensForTheNextKeyWhichBecomesItsBindingSavedAndTakenFromTheActionThatHadIt()
        {
            // The second settings page opens with the MoveForward row selected, showing W.
            var host = SettingsPage("E");
            Assert.Contains("> W", host.Screen());
            // Return starts listening. While it listens, the Settings canvas group is not
            // interactable, so the other controls ignore input.
            host.Do("Return");
            Assert.True(Settings.IsBindingControl);
            Assert.False(GameObject.Find("Settings").GetComponent<CanvasGroup>().interactable);
            Assert.Contains("> ...", host.Screen());

            // S belonged to MoveBackward. Binding it here replaces MoveForward's first binding and
            // removes S from MoveBackward. The change also persists across the restart below.
            host.Do("S");
            var s = new KeyBindingSource(Key.S);
            Assert.False(Settings.IsBindingControl);
            Assert.Equal(s, Settings.Input.MoveForward.Bindings[0]);
            Assert.DoesNotContain(s, Settings.Input.MoveBackward.Bindings);
            Assert.Contains("> S", host.Screen());
            Assert.Contains("Keyboard and mouse", host.Screen());

            host = Game.Restart();
            host.Do("wait 8");
            Assert.Equal(s, Settings.Input.MoveForward.Bindings[0]);
            SettingsPage("E", host);
            Assert.Contains("> S", host.Screen());
        }

        [Fact]
        public void ReservedInputsAreRefusedAndEscapeCancelsListening()
        {
            var host = SettingsPage("E");
            // F9 is refused and the row shows W again. Listening is then started a second time and
            // cancelled with Escape, which keeps the bindings page open.
            Walk(host, "Return", "F9:> W", "Return", "Escape:Keyboard and mouse");
            Assert.Contains("> W", host.Screen());
            Assert.False(Settings.IsBindingControl);
            Assert.True(GameObject.Find("Settings").GetComponent<CanvasGroup>().interactable);

            // With a pad attached, E moves to the controller page, where the row shows
            // LeftStickUp. Options is refused, and DPadUp is accepted and lands at index 1 of
            // MoveForward's bindings.
            Walk(host, "pad XboxOne", "E:> LeftStickUp", "Return", "Options:> LeftStickUp", "Return", "DPadUp:> DPadUp");
            Assert.Equal(new DeviceBindingSource(InputControlType.DPadUp), Settings.Input.MoveForward.Bindings[1]);
        }

        [Fact]
        public void ResetBindsRestoresTheDefaultsAndTheRowsShowThem()
        {
            var host = SettingsPage("E");
            // K is bound, then Q goes back to the first page and two UpArrows reach Reset binds.
            // After the reset, E shows W on the bindings page again, and the default is also what
            // the next run loads.
            Walk(host, "Return", "K:> K", "Q", "UpArrow", "UpArrow:> Reset binds", "Return", "E:> W");
            Assert.Equal(new KeyBindingSource(Key.W), Settings.Input.MoveForward.Bindings[0]);

            Game.Restart().Do("wait 8");
            Assert.Equal(new KeyBindingSource(Key.W), Settings.Input.MoveForward.Bindings[0]);
        }

        [Fact]
        public void WithNothingToReplaceANewBindingPushesOutTheOldOneOfItsType()
        {
            var host = Game.MainMenu();
            var sprint = Settings.Input.Sprint;
            // Sprint listens outside the menu. K replaces its keyboard binding, keeps LeftBumper
            // first, and leaves one binding of each type.
            sprint.ListenForBinding();
            host.Do("K");
            Assert.Equal(new BindingSource[] { new DeviceBindingSource(InputControlType.LeftBumper), new KeyBindingSource(Key.K) }, sprint.Bindings);
        }

        [Fact]
        public void CinemaBindingsRefuseOnlyEscapeAndKeepTwoBindingsAnAction()
        {
            var host = Game.MainMenu();
            // Escape is refused for the cinema bindings, while F9 and F10 are accepted even though
            // the settings menu refuses F9. After four listens, Event1 holds only F9 and F10, and
            // Event2 holds only Key2.
            var cinema = PlayerInput.CinemaBindings();
            string Bound() => string.Join(",", cinema.Event1.Bindings.Select(b => b.Name));

            foreach (var key in new[] { "Escape", "F9", "F10", "Key2" })
            {
                cinema.Event1.ListenForBinding();
                host.Do(key);
            }
            Assert.Equal("F9,F10", Bound());
            Assert.Equal("Key2", string.Join(",", cinema.Event2.Bindings.Select(b => b.Name)));
        }

        [Fact]
        public void PromptsFollowTheLastInputDevice()
        {
            var host = Game.MainMenu();
            var hint = GameObject.Find("Prompts.Hint").GetComponent<TextMeshProUGUI>();
            var icon = GameObject.Find("Prompts.Icon").GetComponent<TextMeshProUGUI>();

            // The hint and icon follow the device of the most recent input. A PlayStation pad
            // press shows its sprites with the south button, and a keyboard press switches back to
            // the key_return icon.
            Walk(host, "pad PlayStation4", "DPadDown");
            Assert.StartsWith("PlayStation", hint.text);
            Assert.Same(Assets.PlayStationSprites, icon.spriteAsset);
            Assert.Contains("button_south", icon.text);
            host.Do("DownArrow");
            Assert.StartsWith("Keyboard", hint.text);
            Assert.Same(Assets.KeyboardSprites, icon.spriteAsset);
            Assert.Contains("key_return", icon.text);
            Walk(host, "pad XboxOne", "DPadUp");
            Assert.StartsWith("Xbox", hint.text);
            Assert.Same(Assets.XboxSprites, icon.spriteAsset);
        }

        [Fact]
        public void BindingIconsLookUpAnAliasForTheDeviceClassAndStyle()
        {
            Game.Boot("Core");
            var icons = Assets.Icons;
            var keyboard = new[] { InputDeviceClass.Keyboard };
            var pad = new[] { InputDeviceClass.Controller };

            // Lookups take the device class and, for controllers, a style. Action1 with no style
            // has no sprite asset, and F1 has no alias.
            var escape = icons.GetIconData("Escape", keyboard);
            Assert.Equal("Esc", escape.label);
            Assert.Equal("<sprite name=\"key_esc\">", escape.SpriteTag);
            Assert.Same(Assets.KeyboardSprites, escape.sprites);
            Assert.Equal("Return", icons.GetIconData("Return", keyboard).spriteID);
            Assert.Same(Assets.PlayStationSprites, icons.GetIconData("Action1", pad, InputDeviceStyle.PlayStation4).sprites);
            Assert.Same(Assets.XboxSprites, icons.GetIconData("Action1", pad, InputDeviceStyle.XboxSeriesX).sprites);
            Assert.Null(icons.GetIconData("Action1", pad).sprites);
            Assert.Null(icons.GetIconData("F1", keyboard).incontrolAlias);
        }
    }
}
