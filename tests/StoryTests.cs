/*
 * Tests the story screen. The body appears line by line through per-line TMP alpha tags, and the
 * linked choices then fade in one after another. A click follows a choice's link, with one branch
 * shown only after its event has been raised. Clicks are dropped during transitions, and holding
 * Escape long enough quits. Settle steps frames until the manager's private isTransitioning flag
 * clears. The TMP_Manipulator and TMPManipulator components are also tested on their own.
 */
using System.Collections;
using System.Linq;
using Example;
using polymorphic;
using TMPro;
using UnityEngine;
using Xunit;
using static Example.Kit;

namespace Tests
{
    public class StoryTests
    {
        static string Body => GameObject.Find("StoryBody.Text").GetComponent<TMP_Text>().text;
        static float Choice(int n) => GameObject.Find("Choice" + n).GetComponent<CanvasGroup>().alpha;

        /// <summary>Runs frames until the story has finished its transition.</summary>
        static void Settle()
        {
            var manager = Game.Find<CYOA_Manager>();
            // The do-while always runs at least one frame, so a transition started by a click just
            // made has begun before the flag is read.
            do Engine.Step(Host.FrameTime);
            while ((bool)Get(manager, "isTransitioning"));
        }

        [Fact]
        public void TheBodyFadesInLineByLineThenTheLinkedChoicesOneAfterAnother()
        {
            var host = Game.Boot("Core", "Story");
            host.Do("wait 2");
            // Each line carries its own hex alpha tag. At 2 seconds the first line is partly
            // visible and the second is still #00.
            Assert.Matches("^<alpha=#[0-9A-F]{2}>You wake in a quiet room.\n<alpha=#00>A door", Body);
            Assert.DoesNotContain("<alpha=#FF>You wake", Body);
            host.Do("wait 1.5");
            // A finished line is written with lowercase "ff", while lines still fading use
            // uppercase hex. That is why the earlier check can rule out "#FF".
            Assert.Matches("^<alpha=#ff>You wake in a quiet room.\n<alpha=#[0-9A-F]{2}>A door", Body);
            Assert.Equal(0, Choice(1));

            // Choices only start once the body is complete, and they fade in one at a time.
            host.Do("wait 3");
            Assert.Equal(1, Choice(1));
            Assert.InRange(Choice(2), 0.1f, 0.9f);
            Assert.Equal(0, Choice(3));
            host.Do("wait 2");
            Assert.Contains("Look out of the window", host.Screen());
            Assert.Equal(1, Choice(2));
            Assert.Equal(0, Choice(3));

            // Line 1's tag is not taken for the start of line 10's.
            var ten = Asset<CYOA_Data>("Ten", ("body", string.Concat(Enumerable.Range(1, 10).Select(i => $"<line{i}>L{i}\n"))));
            Game.Find<CYOA_Manager>().FollowLink(ten);
            host.Do("wait 3");
            // (?s) lets ".*" match across the newlines between L1 and L10.
            Assert.Matches("(?s)^<alpha=#[0-9A-F]{2}>L1\n.*\n<alpha=#00>L10\n$", Body);
        }

        [Fact]
        public void ChoicesFollowTheirLinksTheConditionalOneOnlyAfterItsEventAndExitQuits()
        {
            var host = Game.Boot("Core", "Story");
            Settle();
            host.Do("click Choice1");
            Settle();
            Assert.Contains("A long hall", Body);
            host.Do("click Choice1");
            Settle();
            Assert.Contains("can't tell which way", Body);
            host.Do("click Choice1");
            Settle();

            // Choice2 raises SawGarden as soon as it is clicked, before the transition. The same
            // path then reaches the garden text, where the second choice is hidden and the first
            // one quits.
            host.Do("click Choice2");
            Assert.Equal(1, Game.Count(Assets.SawGarden));
            Settle();
            Assert.Contains("You wake in a quiet room", Body);
            host.Do("click Choice1");
            Settle();
            host.Do("click Choice1");
            Settle();
            Assert.Contains("You remember the garden", Body);
            Assert.Equal(0, Choice(2));
            host.Do("click Choice1");
            Assert.True(Application.hasQuit);
        }

        [Fact]
        public void ClicksDuringATransitionAreDropped()
        {
            var host = Game.Boot("Core", "Story");
            // At 5.5 seconds the screen is still transitioning, so the click is ignored and the
            // body does not change.
            host.Do("wait 5.5");
            host.Do("click Choice1");
            Settle();
            Assert.Contains("You wake in a quiet room", Body);
        }

        [Fact]
        public void HoldingEscapeForTheQuitTimeQuitsAndAShorterPressDoesNot()
        {
            var host = Game.Boot("Core", "Story");
            var prompt = GameObject.Find("QuitPrompt").GetComponent<CanvasGroup>();
            // A half-second press shows the quit prompt fully but does not quit. One second after
            // release the prompt is hidden again, and a 1.1-second hold does quit.
            Input.SetKey("Escape", true);
            Engine.Run(0.5f);
            Input.SetKey("Escape", false);
            Assert.Equal(1, prompt.alpha);
            host.Do("wait 1");
            Assert.False(Application.hasQuit);
            Assert.Equal(0, prompt.alpha);

            host.Do("hold Escape 1.1");
            Assert.True(Application.hasQuit);
        }

        [Fact]
        public void OnlyChoicesWithALinkAndTextGetAButton()
        {
            CYOA_Manager manager = null;
            var data = Asset<CYOA_Data>("Node", ("body", "<line1>One"));
            // The first choice has no text and the second has no link. Only "Again" gets a button,
            // placed in the first slot, and the other slots stay blank and transparent.
            data.choices = new[]
            {
                new CYOA_Choice { text = "", linkA = data },
                new CYOA_Choice { text = "Nowhere" },
                new CYOA_Choice { text = "Again", linkA = data },
            };
            Game.Alone(() =>
            {
                var texts = Enumerable.Range(0, 3).Select(i => Text("Text" + i, null, "")).ToArray();
                manager = Add<CYOA_Manager>(Obj("Manager"), ("startData", data), ("currentData", data), ("body", Text("Body", null, "")),
                    ("bodyCanvas", Group(Obj("BodyCanvas"), 0)), ("buttonTexts", texts),
                    ("buttonCanvases", texts.Select(t => Group(t.gameObject, 0)).ToArray()));
            });
            Settle();

            var shown = (TextMeshProUGUI[])Get(manager, "buttonTexts");
            Assert.Equal(new[] { "Again", "", "" }, shown.Select(t => t.text));
            Assert.Equal(new[] { 1f, 0f, 0f }, ((CanvasGroup[])Get(manager, "buttonCanvases")).Select(c => c.alpha));
        }

        [Fact]
        public void TmpManipulatorFadesItsLinesNumberedFromOneWithHexAlpha()
        {
            TMP_Text text = null;
            var data = Asset<CYOA_Data>("Preview", ("body", "<line1>First\n<line2>Second"));
            Game.Alone(() =>
            {
                text = Text("Preview", null, "");
                Add<TMP_Manipulator>(text.gameObject, ("tmp", text), ("data", data));
            });
            // The alpha matches the elapsed fraction × 256 in hex: 0.5 seconds gives #80 and 0.75
            // seconds gives #C0. The second line stays #00 until the first is done.
            Engine.Step(0.5f);
            Assert.Equal("<alpha=#80>First\n<alpha=#00>Second", text.text);
            Engine.Step(0.25f);
            Assert.Equal("<alpha=#C0>First\n<alpha=#00>Second", text.text);
            Engine.Run(1.5f, 0.25f);
            Assert.Equal("<alpha=#ff>First\n<alpha=#40>Second", text.text);
        }

        [Fact]
        public void TmpManipulatorPrintsItsWordAndLineCountsAndFadesTheText()
        {
            TMP_Text text = null;
            TMPManipulator manipulator = null;
            Game.Alone(() =>
            {
                text = Text("Words", null, "<b>Hello</b> brave world\nsecond line");
                manipulator = Add<TMPManipulator>(text.gameObject, ("tmp", text));
            });
            var logs = Game.Logs();
            // "<b>Hello</b> brave world\nsecond line" counts as 5 words on 2 lines, with the tags
            // not counted as words.
            Engine.Step(Host.FrameTime);
            Assert.Contains("Word count is 5", logs);
            Assert.Contains("Line count 2", logs);

            // StartFade is non-public, so it is invoked through reflection. Alpha is about 0.5
            // after one second and reaches 1 by 2.1 seconds.
            typeof(TMPManipulator).GetMethod("StartFade", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(manipulator, null);
            Engine.Run(1f);
            Assert.InRange(text.alpha, 0.45f, 0.55f);
            Engine.Run(1.1f);
            Assert.True(text.alpha >= 1f);
        }
    }
}
