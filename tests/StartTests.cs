/*
 * Boots the game through its startup sequence and checks what each stage leaves behind. Stored
 * preferences are applied on the first frame and the Core scene loads on the second. The enabled
 * logos then show in turn, and StartupLoaded is raised after them. The main menu stays locked
 * until the splash and background fade out. Scene names passed to Boot skip startup and the menu
 * and go straight into play.
 */
using Example;
using polymorphic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void BootsToTheUnlockedMainMenuAndMovesThroughIt()
        {
            var host = Game.MainMenu();
            // The state line shows the current state, the previous state and whether menu control
            // is on.
            Assert.Contains("state Menu (was Console) | menu control on", host.Screen());
            Assert.Contains("> Play", host.Screen());

            host.Do("DownArrow");
            Assert.Contains("> Settings", host.Screen());
            host.Do("Return");
            Assert.Contains("SETTINGS", host.Screen());
            Assert.DoesNotContain("MAIN MENU", host.Screen());
        }

        [Fact]
        public void ScenesNamedAsArgumentsLoadDirectlyIntoPlay()
        {
            // With scene names given, the game counts as a direct load, and the Startup scene is
            // never loaded.
            var host = Game.Boot("Core", "Story");
            host.Do("wait 4");

            Assert.True(GameManager.Main.IsEditorDirectLoad);
            Assert.Equal(GameState.Player, GameManager.Main.GameState);
            Assert.False(SceneManager.GetSceneByName("Startup").IsValid());
            Assert.Contains("You wake in a quiet room.", host.Screen());
        }

        [Fact]
        public void StartupAppliesStoredPreferencesLoadsCoreAndShowsTheEnabledLogosInTurn()
        {
            Game.NewPrefs();
            // These are stored before Host.Start so startup reads them. FullscreenPreference 0
            // gives a windowed screen. Volume 0.5 is expected as 20 × log10(0.5) ≈ -6.02 in the
            // mixer.
            PlayerPrefs.SetInt("ResolutionPreferenceWidth", 1280);
            PlayerPrefs.SetInt("ResolutionPreferenceHeight", 720);
            PlayerPrefs.SetInt("FullscreenPreference", 0);
            PlayerPrefs.SetFloat("VolumePreference", 0.5f);
            var host = Host.Start();

            Engine.Step(Host.FrameTime);
            Assert.Equal(1280, Screen.currentResolution.width);
            Assert.False(Screen.fullScreen);
            Assets.Mixer.GetFloat("MasterVolume", out float volume);
            Assert.Equal(Mathf.Log10(0.5f) * 20, volume, 3);
            // Core is not loaded on the first frame but is loaded on the second.
            Assert.False(SceneManager.GetSceneByName("Core").isLoaded);
            Engine.Step(Host.FrameTime);
            Assert.True(SceneManager.GetSceneByName("Core").isLoaded);

            float Logo(string name) => GameObject.Find(name).GetComponent<RawImage>().color.a;
            // At 1.5 seconds the studio logo is showing and the engine logo is still clear. At 3.5
            // seconds the engine logo shows, while "Unused logo" stays at zero throughout.
            host.Do("wait 1.5");
            Assert.True(Logo("Studio logo") > 0);
            Assert.Equal(0, Logo("Engine logo"));
            host.Do("wait 2");
            Assert.True(Logo("Engine logo") > 0);
            Assert.Equal(0, Logo("Unused logo"));
            Assert.Equal(1, Game.Count(Assets.CoreLoaded));
            Assert.Equal(0, Game.Count(Assets.StartupLoaded));
            host.Do("wait 2");
            Assert.Equal(1, Game.Count(Assets.StartupLoaded));
        }

        [Fact]
        public void SplashHoldsUntilItFadesOutWithTheBackgroundThenUnlocksTheMenu()
        {
            var host = Game.Boot();
            host.Do("wait 1.5");
            Assert.Contains("POLYMORPHIC", host.Screen());
            Assert.Contains("menu control off", host.Screen());
            // While menu control is off, DownArrow does not move the selection.
            host.Do("DownArrow");
            Assert.Contains("> Play", host.Screen());

            host.Do("wait 2");
            Assert.DoesNotContain("POLYMORPHIC", host.Screen());
            Assert.Equal(0, GameObject.Find("Background").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(1, Game.Count(Assets.StartupComplete));
            Assert.Contains("menu control on", host.Screen());
        }
    }
}
