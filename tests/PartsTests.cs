/*
 * Tests single components in isolation. Most are built inside Game.Alone with the Kit helpers,
 * which create objects, set private fields by name, and read or write them back; the components
 * are then advanced with Engine.Run or Engine.Step. Some cases check timing midpoints and how the
 * component treats requests made while it is busy. Others cover menu sounds, element selection,
 * click recording, save slots, Log headers and Utility.CleanList.
 */
using System.Collections.Generic;
using Example;
using polymorphic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Kit;

namespace Tests
{
    public class PartsTests
    {
        [Fact]
        public void ScreenFaderFadesToBlackOrWhiteAndBackIgnoringRequestsWhileFading()
        {
            ScreenFader fader = null;
            Game.Alone(() =>
            {
                fader = Obj("Fader").AddComponent<ScreenFader>();
                // The fader starts fully transparent, so alpha at the midpoint of the first fade
                // can be measured.
                fader.GetComponent<CanvasGroup>().alpha = 0;
            });
            var group = fader.GetComponent<CanvasGroup>();
            var image = fader.GetComponent<RawImage>();

            fader.FadeInBlack(1f);
            Engine.Run(0.5f);
            Assert.InRange(group.alpha, 0.45f, 0.55f);
            // This white fade is requested while the black one is running and is ignored. After
            // 1.1 seconds the alpha is 1 and the colour is still black.
            fader.FadeInWhite(1f);
            Engine.Run(0.6f);
            Assert.Equal(1, group.alpha);
            Assert.Equal(Color.black, image.color);

            // Once faded out, the fader's canvas is disabled. A new fade-in enables it at once and
            // takes the requested colour.
            fader.FadeOut(0.5f);
            Engine.Run(0.6f);
            Assert.Equal(0, group.alpha);
            Assert.False(fader.GetComponent<Canvas>().enabled);
            fader.FadeInWhite(0.5f);
            Assert.True(fader.GetComponent<Canvas>().enabled);
            Assert.Equal(Color.white, image.color);
        }

        [Fact]
        public void AudioHelperFadesItsSourceToTheTargetOverTheDuration()
        {
            AudioHelper helper = null;
            Game.Alone(() => helper = Obj("Audio").AddComponent<AudioHelper>());
            var source = helper.GetComponent<AudioSource>();
            // Fading from the source's default volume of 1 to 0 over one second gives about 0.5 at
            // the halfway point.
            helper.SetTarget(0f);
            helper.SetDuration(1f);
            helper.StartFade();

            Engine.Run(0.5f);
            Assert.InRange(source.volume, 0.45f, 0.55f);
            Engine.Run(0.6f);
            Assert.Equal(0f, source.volume);
        }

        [Fact]
        public void PrologueEndFadesTheLogoInHoldsAndOutWhileScalingWithItsSound()
        {
            PrologueEndUI end = null;
            CanvasGroup canvas = null;
            RectTransform logo = null;
            AudioSource audio = null;
            Game.Alone(() =>
            {
                canvas = Group(Obj("End"), 0);
                logo = (RectTransform)new GameObject("Logo", typeof(RectTransform)).transform;
                audio = Obj("EndAudio").AddComponent<AudioSource>();
                // The clip lasts five seconds: 44100 × 5 samples at 44100 Hz.
                audio.clip = AudioClip.Create("prologue-end", 44100 * 5, 1, 44100, false);
                end = Add<PrologueEndUI>(canvas.gameObject, ("canvas", canvas), ("logoRect", logo), ("logoTime", 1f),
                    ("scaleAmount", 2f), ("scaleSpeed", 2f), ("fadeSpeed", 0.5f), ("endAudio", audio));
            });
            // One second in, the canvas is fully visible and the logo is about halfway to a scale
            // of 2. By 2.1 seconds the canvas has faded out and the scale has stopped at exactly
            // 2.
            end.StartEndLogoAnimation();
            Assert.True(audio.isPlaying);

            Engine.Run(1f);
            Assert.Equal(1f, canvas.alpha);
            Assert.InRange(logo.localScale.x, 1.45f, 1.55f);
            Engine.Run(1.1f);
            Assert.Equal(0f, canvas.alpha);
            Assert.Equal(2f, logo.localScale.x);
        }

        [Fact]
        public void MenuSoundsPlayTheClipOfTheirTypeOnTheirSource()
        {
            var host = Game.MainMenu();
            // A source with no clip gives null here instead of throwing.
            string Playing(string name) => GameObject.Find(name).GetComponent<AudioSource>().clip?.name;
            // Each sound is read from the clip left on the source after the action. Selecting
            // plays a tick and confirming plays on the same button. The arrow keys step the first
            // settings row, Sensitivity, and E turns the page.
            host.Do("DownArrow");
            var settingsButton = GameObject.Find("Main.Settings").GetComponent<AudioSource>();
            Assert.Equal("select-tick", settingsButton.clip.name);
            host.Do("Return");
            Assert.Equal("confirm", settingsButton.clip.name);
            host.Do("RightArrow");
            Assert.Equal("value-up", Playing("Settings.Sensitivity"));
            host.Do("LeftArrow");
            Assert.Equal("value-down", Playing("Settings.Sensitivity"));
            host.Do("E");
            Assert.Equal("page-turn", Playing("Settings"));
        }

        [Fact]
        public void TheWranglerStopsItsElementsBeingSelectedAndLetsThemAgain()
        {
            UIElementWrangler wrangler = null;
            var elements = new List<UIElement>();
            Game.Alone(() =>
            {
                for (int i = 0; i < 2; i++)
                    elements.Add(Add<UIElement>(Obj("Element" + i), ("highlightIcon", Obj("Highlight" + i))));
                wrangler = Add<UIElementWrangler>(Obj("Wrangler"), ("elements", elements.ToArray()));
            });
            // highlightIcon is read by field name through the Kit helper.
            GameObject Highlight(int i) => (GameObject)Get(elements[i], "highlightIcon");
            elements[0].SetSelected(true);

            // Turning selection off hides the current highlight. A later SetSelected(true) shows
            // nothing until selection is turned back on.
            wrangler.SetElementsCanBeSelected(false);
            Assert.False(Highlight(0).activeSelf);
            elements[1].SetSelected(true);
            Assert.False(Highlight(1).activeSelf);
            wrangler.SetElementsCanBeSelected(true);
            elements[1].SetSelected(true);
            Assert.True(Highlight(1).activeSelf);
        }

        [Fact]
        public void TheClickDebuggerRecordsTheClickedObjectWhileDebugging()
        {
            UIClickDebugger debugger = null;
            Game.Alone(() =>
            {
                debugger = Obj("Canvas").AddComponent<UIClickDebugger>();
                Obj("Item", debugger.transform);
                Obj("Other", debugger.transform);
            });
            // No game is booted, so the click goes to the objects built above.
            var host = new Host();
            host.Do("click Item");
            Assert.Equal("Item", ((GameObject)Get(debugger, "lastClickedObject")).name);

            // With debugClicks off, a click no longer updates lastClickedObject.
            Set(debugger, "debugClicks", false);
            host.Do("click Other");
            Assert.Equal("Item", ((GameObject)Get(debugger, "lastClickedObject")).name);
        }

        [Fact]
        public void ASaveIconShowsItsTextAndIconAndTogglesItsHighlight()
        {
            SaveIcon icon = null;
            Game.Alone(() => icon = Add<SaveIcon>(Obj("Slot"), ("textMesh", Text("Label", null, "")),
                ("iconImage", Obj("Icon").AddComponent<Image>()), ("iconHighlight", Obj("Highlight").AddComponent<Image>())));
            var sprite = new Sprite { name = "story" };

            icon.Initialize("Slot 1", sprite);
            icon.SetHighlightState(false);
            Assert.Equal("Slot 1", icon.textMesh.text);
            Assert.Same(sprite, icon.iconImage.sprite);
            Assert.False(icon.iconHighlight.enabled);
            icon.SetHighlightState(true);
            Assert.True(icon.iconHighlight.enabled);
        }

        [Fact]
        public void LogPrintsHeadersColouredBySourceOrColourOnlyWithADevBuildGameManager()
        {
            // Info headers are italic and warning or error headers are bold. Each header carries
            // the object's type and name and is coloured by source. With no object, the header is
            // just "Info" in the colour given.
            Game.Boot("Core");
            var logs = Game.Logs();
            Log.Info(GameManager.Main, "hello", Log.Source.UI);
            Log.Info(null, "plain", Log.Source.UI, Log.Color.Red);
            Log.Warning(Assets.SawGarden, "careful");
            Log.Error(Assets.SawGarden, "broken");
            Assert.Equal(new[]
            {
                "<color=#c38dfb><i>GameManager | GameManager > </i></color>hello",
                "<color=#eb172b><i>Info > </i></color>plain",
                "<color=#ff7f01><b>WARNING GameEvent | SawGarden > </b></color>careful",
                "<color=#eb172b><b>ERROR GameEvent | SawGarden > </b></color>broken",
            }, logs);

            // After Engine.Reset there is no dev-build GameManager, so nothing is logged.
            Engine.Reset();
            Log.Info(null, "unheard");
            Assert.Equal(4, logs.Count);
        }

        [Fact]
        public void CleanListDropsNullsAndDuplicatesAndSortsByText()
        {
            var list = new List<string> { "9", null, "10", "9", "a" };
            var original = list;
            // The ref argument receives a new list, so the original keeps all five entries. Nulls
            // and duplicates are dropped, and the result is sorted as text, which puts "10" before
            // "9".
            Utility.CleanList(ref list);
            Assert.Equal(new[] { "10", "9", "a" }, list);
            Assert.Equal(5, original.Count);

            // With both flags false, the null is still removed, but the duplicate "9" stays and
            // the order is unchanged.
            Utility.CleanList(ref original, false, false);
            Assert.Equal(new[] { "9", "10", "9", "a" }, original);
        }
    }
}
