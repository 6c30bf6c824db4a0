/*
 * Checks event assets with their listeners, senders and action sequences by building small scenes
 * beside Core and reading what a Recorder component collects. The static recorder is replaced by
 * every scene that Listener or Sequence builds, and Entry, Marks and the step listeners all read
 * it. Entries must therefore be made only after the recorder exists, which is why Listener takes a
 * factory instead of ready entries. Marks joins the recorded marks with commas, so an expected
 * string gives both which entries ran and in what order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using polymorphic;
using UnityEngine;
using Xunit;
using static Example.Kit;

namespace Tests
{
    public class EventTests
    {
        /// <summary>
        /// Null until the first scene is built; an Entry made before then would wire its receiver
        /// to a null target.
        /// </summary>
        static Recorder recorder;

        /// <summary>
        /// Without a mark, the receiver calls Receive, and the raised options land in
        /// recorder.received; with a mark, it calls Mark with that fixed string, collected in
        /// recorder.marks. setup runs last, so it can change state, filters and conditions on an
        /// entry whose receiver is already wired.
        /// </summary>
        static EventListenerEntry Entry(GameEvent gameEvent, string mark = null, Action<EventListenerEntry> setup = null)
        {
            var entry = new EventListenerEntry { listenEvent = gameEvent };
            if (mark == null) entry.receiver.AddPersistentListener(recorder, "Receive");
            else entry.receiver.AddPersistentListener(recorder, "Mark", mark);
            setup?.Invoke(entry);
            return entry;
        }

        /// <summary>Beside the Core scene, a scene with a recorder and a listener of the entries made.</summary>
        static EventListener Listener(Func<EventListenerEntry[]> entries)
        {
            EventListener listener = null;
            // entries() runs inside the callback after recorder is assigned. Load must run the
            // callback before it returns, or listener would come back null.
            Game.Load(() =>
            {
                var go = Obj("Listener");
                recorder = go.AddComponent<Recorder>();
                listener = Add<EventListener>(go, ("entries", entries().ToList()));
            });
            return listener;
        }

        static string Marks() => string.Join(",", recorder.marks);

        /// <summary>
        /// Every entry calls Receive, and the entries and the raises follow the same order, so
        /// got[i] holds the options of the i-th raise. Some expected values come from the asset
        /// (ability id, sceneSet, occlusion id) and others from Raise arguments (Player overriding
        /// the asset's Cinema, the puzzle target, the UI message).
        /// </summary>
        [Fact]
        public void EveryKindOfEventReachesItsListenersWithItsOwnOptions()
        {
            Game.Boot("Core");
            var generic = Asset<GameEvent>("Generic");
            var ability = Asset<AbilityEvent>("Ability");
            var state = Asset<GameStateEvent>("State", ("targetState", GameState.Cinema));
            var interaction = Asset<InteractionEvent>("Interaction");
            var load = Asset<LevelLoadEvent>("Load", ("sceneSet", Assets.StoryLevel));
            var occlusion = Asset<OcclusionEvent>("Occlusion", ("id", "room-3"));
            var puzzle = Asset<PuzzleEvent>("Puzzle");
            var ui = Asset<UIEvent>("UI");
            Listener(() => new[] { generic, ability, state, interaction, load, occlusion, puzzle, ui }.Select(e => Entry(e)).ToArray());
            var sender = Obj("Sender");
            // Set after the asset is made; the expected id 7 shows that Raise reads the asset's
            // options as they stand at the time of the raise.
            ability.abilityOptions.id = 7;

            generic.Raise(sender);
            ability.Raise(sender);
            state.Raise(sender, GameState.Player);
            interaction.Raise(sender);
            load.Raise(sender);
            occlusion.Raise(sender);
            puzzle.Raise(sender, "lever");
            ui.Raise(sender, "hello", null, null);

            var got = recorder.received;
            Assert.Same(sender, ((GameEventOptions)got[0]).sender);
            Assert.Equal(7, ((AbilityEventOptions)got[1]).id);
            Assert.Equal(GameState.Player, ((GameStateEventOptions)got[2]).targetState);
            Assert.IsType<InteractionEventOptions>(got[3]);
            // The interaction options hold the event asset itself as sender, not the object passed
            // to Raise.
            Assert.Same(interaction, interaction.options.sender);
            Assert.Same(Assets.StoryLevel, ((LevelLoadOptions)got[4]).sceneSet);
            Assert.Equal("room-3", ((OcclusionEventOptions)got[5]).id);
            Assert.Equal("lever", ((PuzzleEventOptions)got[6]).target);
            Assert.Equal("hello", ((UIEventOptions)got[7]).message);
            Assert.Equal(1, Game.Count(ui));
        }

        [Fact]
        public void EntriesRunWhenActiveNeverWhenOffAndWhenConditionalOnlyPastTheSourceFilterAndCount()
        {
            Game.Boot("Core");
            var from = Asset<ObjectDataSO>("From");
            var other = Asset<ObjectDataSO>("Other");
            var counted = Asset<GameEvent>("Counted");
            var events = Enumerable.Range(0, 10).Select(i => Asset<GameEvent>("E" + i)).ToArray();
            // All gated entries share the same gates: a source filter listing only from, and a
            // condition on counted compared with 2. Only the entry state, the filter kind and the
            // condition kind differ between them.
            Action<EventListenerEntry> Gate(EventListenerEntryState state, EventFilterState filter = EventFilterState.None,
                ActionCondition condition = ActionCondition.None) => e =>
                {
                    e.state = state;
                    e.filterCondition = filter;
                    e.filterSources.Add(from);
                    e.condition = condition;
                    e.conditionEvent = counted;
                    e.conditionCount = 2;
                };
            var c = EventListenerEntryState.Conditional;
            // The Active entry carries a filter and a condition that fail in some rounds, yet its
            // mark appears in every round; the Off entry never appears.
            Listener(() => new[]
            {
                Entry(events[0], "Active", Gate(EventListenerEntryState.Active, EventFilterState.IsFrom, ActionCondition.Raised)),
                Entry(events[1], "Off", Gate(EventListenerEntryState.Off)),
                Entry(events[2], "IsFrom", Gate(c, EventFilterState.IsFrom)),
                Entry(events[3], "IsNotFrom", Gate(c, EventFilterState.IsNotFrom)),
                Entry(events[4], "Raised", Gate(c, condition: ActionCondition.Raised)),
                Entry(events[5], "NotRaised", Gate(c, condition: ActionCondition.NotRaised)),
                Entry(events[6], "IsEqual", Gate(c, condition: ActionCondition.IsEqual)),
                Entry(events[7], "IsNotEqual", Gate(c, condition: ActionCondition.IsNotEqual)),
                Entry(events[8], "LessThan", Gate(c, condition: ActionCondition.LessThan)),
                Entry(events[9], "MoreThan", Gate(c, condition: ActionCondition.MoreThan)),
            });

            // Clears earlier marks, sets each event's source and raises all ten without a sender,
            // so the result lists, in entry order, the entries that passed this round.
            string RaiseAll(ObjectDataSO source)
            {
                recorder.marks.Clear();
                foreach (var e in events)
                {
                    e.source = source;
                    e.Raise(null);
                }
                return Marks();
            }
            // Counted has 0 raises and the source is from: IsFrom passes, Raised fails, NotRaised
            // passes, 0 is not equal to 2, and 0 is less than 2.
            Assert.Equal("Active,IsFrom,NotRaised,IsNotEqual,LessThan", RaiseAll(from));
            // After these two raises, counted equals conditionCount 2, so IsEqual passes while
            // both LessThan and MoreThan fail; the source other fails IsFrom.
            counted.Raise(null);
            counted.Raise(null);
            Assert.Equal("Active,IsNotFrom,Raised,IsEqual", RaiseAll(other));
            // A third raise makes the count 3, past 2, so IsNotEqual and MoreThan pass.
            counted.Raise(null);
            Assert.Equal("Active,IsNotFrom,Raised,IsNotEqual,MoreThan", RaiseAll(other));
            // A null source is handled like other, as not from the filter list.
            Assert.Equal("Active,IsNotFrom,Raised,IsNotEqual,MoreThan", RaiseAll(null));
        }

        [Fact]
        public void DelaysCountsOfTheSameEventAndListenersRemovingThemselves()
        {
            Game.Boot("Core");
            var delayed = Asset<GameEvent>("Delayed");
            var once = Asset<GameEvent>("Once");
            var shared = Asset<GameEvent>("Shared");
            var listener = Listener(() => new[]
            {
                Entry(delayed, "delayed", e => e.delay = 1f),
                Entry(once, "first", e =>
                {
                    e.state = EventListenerEntryState.Conditional;
                    e.condition = ActionCondition.IsEqual;
                    e.conditionEvent = once;
                }),
                Entry(shared, "shared"),
            });
            // A second listener on another object is switched off and on and still hears shared;
            // the expected marks show it answering before the first listener.
            var second = Add<EventListener>(Obj("Second"), ("entries", new List<EventListenerEntry> { Entry(shared, "second") }));
            second.gameObject.SetActive(false);
            second.gameObject.SetActive(true);
            // After its first run on shared, the first listener's entry removes that event from
            // its own listener, so the second raise of shared reaches only Second.
            listener.ListenList[shared].receiver.AddPersistentListener(listener, "RemoveThisEventFromListener");

            // The delayed entry waits out its 1 s delay: there is no mark right after the raise,
            // and the mark is present after 1.1 s.
            delayed.Raise(null);
            Assert.Equal("", Marks());
            Engine.Run(1.1f);
            Assert.Equal("delayed", Marks());
            // The entry counts its own event with IsEqual, so only one of these two raises gets
            // past the check and "first" appears once.
            once.Raise(null);
            once.Raise(null);
            shared.Raise(null);
            shared.Raise(null);
            Assert.Equal("delayed,first,second,shared,second", Marks());
        }

        [Fact]
        public void EventsAddedAndRemovedAtRuntime()
        {
            Game.Boot("Core");
            var kept = Asset<GameEvent>("Kept");
            var added = Asset<GameEvent>("Added");
            var listener = Listener(() => new[] { Entry(kept, "kept") });

            var logs = Game.Logs();
            // The event is added at runtime; raising it must log no exception, and it must then
            // show in ListenList.
            listener.AddEventToListener(added);
            added.Raise(null);
            Assert.DoesNotContain(logs, l => l.Contains("Exception"));
            Assert.True(listener.ListenList.ContainsKey(added));
            // The disable and enable cycle checks that the removed event is not registered again
            // on re-enable, so kept reaches no entry.
            listener.RemoveEventFromListener(kept);
            listener.gameObject.SetActive(false);
            listener.gameObject.SetActive(true);
            kept.Raise(null);
            Assert.Equal("", Marks());
        }

        [Fact]
        public void SendersRaiseTheirListsAndTheStartSenderOnceTheSceneListens()
        {
            Game.Boot("Core");
            var sent = new[] { Asset<GameEvent>("Sent1"), Asset<GameEvent>("Sent2") };
            var atStart = Asset<GameEvent>("AtStart");
            EventSender sender = null;
            // Sender, start sender and listener share one scene; the start event is raised once,
            // after one frame, by which time the listener hears it.
            Game.Load(() =>
            {
                sender = Add<EventSender>(Obj("Sender"), ("gameEvents", sent.ToList()));
                Add<StartEventSender>(Obj("Starter"), ("gameEvents", new List<GameEvent> { atStart }));
                var go = Obj("Listener");
                recorder = go.AddComponent<Recorder>();
                Add<EventListener>(go, ("entries", new List<EventListenerEntry> { Entry(atStart, "started") }));
            });
            Engine.Step(Host.FrameTime);
            Assert.Equal("started", Marks());
            Assert.Equal(1, Game.Count(atStart));

            // SendEvent raises every event in its list once and records its own GameObject as
            // sender in their options.
            sender.SendEvent();
            Assert.Equal(1, Game.Count(sent[0]));
            Assert.Equal(1, Game.Count(sent[1]));
            Assert.Same(sender.gameObject, sent[1].options.sender);
        }

        [Fact]
        public void ControllersTakeStateChangesOnlyFromGameStateOptions()
        {
            var host = Game.MainMenu();
            var console = Game.Find<ConsoleBridge>();
            var logs = Game.Logs();

            // Plain GameEventOptions are refused with an "incorrect type" log and leave the
            // console closed; only GameStateEventOptions that name Console open it.
            console.ReceiveGameStateEvent(Assets.GameStateChanged, null, new GameEventOptions(null));
            Assert.DoesNotContain("Quantum Console", host.Screen());
            Assert.Contains(logs, l => l.Contains("incorrect type"));
            console.ReceiveGameStateEvent(Assets.GameStateChanged, null, new GameStateEventOptions(null, GameState.Console));
            Assert.Contains("Quantum Console", host.Screen());
        }

        /// <summary>
        /// Builds one scene with a fresh recorder and an ActionSequence that plays on start. Each
        /// step's actions call Mark with the step label, so Marks lists the steps in the order they
        /// ran. The loop facts show that loopTimes 0 loops without end and 1 gives two runs.
        /// </summary>
        static ActionSequence Sequence(bool loop, int loopTimes, params ActionSequenceStep[] steps)
        {
            ActionSequence sequence = null;
            Game.Load(() =>
            {
                var go = Obj("Sequence");
                recorder = go.AddComponent<Recorder>();
                foreach (var step in steps) step.actions.AddPersistentListener(recorder, "Mark", step.label);
                sequence = Add<ActionSequence>(go, ("playOnStart", true), ("loop", loop), ("loopTimes", loopTimes),
                    ("actionList", steps.ToList()));
            });
            return sequence;
        }

        /// <summary>
        /// A step's condition, when set, is checked against SawGarden, and the step's delay is
        /// waited before it plays.
        /// </summary>
        static ActionSequenceStep Step(string label, float delay, ActionCondition condition = ActionCondition.None) =>
            new ActionSequenceStep { label = label, delay = delay, condition = condition, gameEvent = Assets.SawGarden, actions = new EventStep() };

        [Fact]
        public void ASequencePlaysItsStepsInOrderAfterTheirDelaysSkippingFailedConditions()
        {
            Game.Boot("Core");
            // Expected timeline: a plays on the first frame. b fails Raised, and its 1 s delay is
            // not waited. c follows 0.5 s later, then d, whose NotRaised holds, 0.5 s after that
            // at about 1.0 s. e fails IsNotEqual. So 0.45 s shows only a, and another 0.6 s shows
            // a,c,d.
            Sequence(false, 0, Step("a", 0), Step("b", 1, ActionCondition.Raised), Step("c", 0.5f), Step("d", 0.5f, ActionCondition.NotRaised),
                Step("e", 0, ActionCondition.IsNotEqual));
            Engine.Step(Host.FrameTime);
            Assert.Equal("a", Marks());
            Engine.Run(0.45f);
            Assert.Equal("a", Marks());
            Engine.Run(0.6f);
            Assert.Equal("a,c,d", Marks());
        }

        [Fact]
        public void ASequenceLoopsItsCountOrForeverUntilStoppedAndToggles()
        {
            Game.Boot("Core");
            var sequence = Sequence(true, 1, Step("x", 0.5f));
            // loopTimes 1 gives the first run plus one loop: two x marks within 3 s.
            Engine.Run(3f);
            Assert.Equal("x,x", Marks());

            Game.Boot("Core");
            sequence = Sequence(true, 0, Step("y", 0.5f));
            // Endless loop with a 0.5 s step: runs end at 0.5, 1.0, 1.5 and 2.0 s, so there are
            // four by 2.1 s.
            Engine.Run(2.1f);
            Assert.Equal("y,y,y,y", Marks());
            // Stop holds the count at 4 through another second; ToggleSequence starts the sequence
            // again, and one more 0.5 s step plays within 0.6 s.
            sequence.Stop();
            Engine.Run(1f);
            Assert.Equal(4, recorder.marks.Count);
            sequence.ToggleSequence();
            Engine.Run(0.6f);
            Assert.Equal(5, recorder.marks.Count);

            // Forever with no delays: one run a frame.
            Game.Boot("Core");
            Sequence(true, 0, Step("z", 0));
            for (int i = 0; i < 3; i++) Engine.Step(Host.FrameTime);
            Assert.Equal("z,z,z", Marks());
        }
    }
}
