// The project's assets (events, level data, audio, sprites and the story), created once per run of
// the program, as Unity loads them from the asset database.
using System;
using System.Collections;
using System.Collections.Generic;
using InControl;
using polymorphic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using static Example.Kit;

namespace Example
{
    /// <summary>
    /// Holds every shared asset in static fields that stay null until Create runs. Create builds
    /// them in dependency order: events first, then the level data and LoadStory that reference
    /// those events, then audio, then fonts and sprite sets, and last the icon lookup and the story
    /// graph that read the earlier fields.
    /// </summary>
    public static class Assets
    {
        public static LevelLoadEvent CoreLoaded, StartupLoaded, LoadStory;
        public static GameEvent StartupComplete, TeleportToDefault, PlayerCountSet, PlayerIDSet, LoadFromMenuStart,
            LoadFromMenuComplete, CoreLoadComplete, StoryLoadComplete, SaveStarted, SaveFinished, SetTwoPlayers,
            SetLocalPlayer1, NextLevel, SawGarden;
        public static GameStateEvent GameStateChanged;
        public static LevelDataObject CoreLevel, StoryLevel;
        public static AudioMixer Mixer;
        public static AudioMixerSnapshot MenuMix, GameMix;
        public static AudioObject PageClips, SelectClips, TriggerClips, IncrementClips;
        public static TMP_FontAsset Font;
        public static TMP_SpriteAsset KeyboardSprites, XboxSprites, PlayStationSprites;
        public static BindingIcons Icons;
        public static CYOA_Data Room, Window, Hall, Lost, Garden;

        public static void Create()
        {
            // The events are created before anything else because CoreLevel, StoryLevel, LoadStory
            // and the story choices store references to them. Creating them later would leave
            // those references null.
            CoreLoaded = Asset<LevelLoadEvent>("CoreLoaded");
            StartupLoaded = Asset<LevelLoadEvent>("StartupLoaded");
            StartupComplete = Asset<GameEvent>("StartupComplete");
            TeleportToDefault = Asset<GameEvent>("TeleportToDefault");
            GameStateChanged = Asset<GameStateEvent>("GameStateChanged");
            PlayerCountSet = Asset<GameEvent>("PlayerCountSet");
            PlayerIDSet = Asset<GameEvent>("PlayerIDSet");
            LoadFromMenuStart = Asset<GameEvent>("LoadFromMenuStart");
            LoadFromMenuComplete = Asset<GameEvent>("LoadFromMenuComplete");
            CoreLoadComplete = Asset<GameEvent>("CoreLoadComplete");
            StoryLoadComplete = Asset<GameEvent>("StoryLoadComplete");
            SaveStarted = Asset<GameEvent>("SaveStarted");
            SaveFinished = Asset<GameEvent>("SaveFinished");
            SetTwoPlayers = Asset<GameEvent>("SetTwoPlayers");
            SetLocalPlayer1 = Asset<GameEvent>("SetLocalPlayer1");
            NextLevel = Asset<GameEvent>("NextLevel");
            SawGarden = Asset<GameEvent>("SawGarden");

            // Each (name, value) pair is written to a serialized field through Kit.Set. A field
            // name the type lacks throws MissingFieldException instead of being silently ignored.
            CoreLevel = Asset<LevelDataObject>("CoreLevel", ("alias", "Core"), ("loadCompleteEvent", CoreLoadComplete),
                ("scenes", new List<string> { "Core" }));
            StoryLevel = Asset<LevelDataObject>("StoryLevel", ("alias", "Story"), ("loadCompleteEvent", StoryLoadComplete),
                ("scenes", new List<string> { "Story" }), ("activeScene", "Story"));
            // LoadStory's sceneSet points at StoryLevel, so StoryLevel must already exist when
            // this line runs.
            LoadStory = Asset<LevelLoadEvent>("LoadStory", ("sceneSet", StoryLevel));

            Mixer = new AudioMixer { name = "MainMixer" };
            // Both snapshots share the single Mixer created just above.
            MenuMix = new AudioMixerSnapshot { name = "MenuMix", audioMixer = Mixer };
            GameMix = new AudioMixerSnapshot { name = "GameMix", audioMixer = Mixer };
            PageClips = Clips("PageClips", "page-turn");
            SelectClips = Clips("SelectClips", "select-tick");
            TriggerClips = Clips("TriggerClips", "confirm");
            // Two clip names fill the first two of the four slots that Clips always allocates.
            IncrementClips = Clips("IncrementClips", "value-up", "value-down");

            Font = Asset<TMP_FontAsset>("StoryFont");
            KeyboardSprites = Asset<TMP_SpriteAsset>("KeyboardSprites");
            XboxSprites = Asset<TMP_SpriteAsset>("XboxSprites");
            PlayStationSprites = Asset<TMP_SpriteAsset>("PlayStationSprites");
            // CreateIcons copies KeyboardSprites, XboxSprites and PlayStationSprites into the
            // lookup, so it must run after those three fields are set. Moving it earlier would
            // store nulls.
            Icons = CreateIcons();
            // The story choices reference SawGarden, so CreateStory must come after the events
            // above.
            CreateStory();
        }

        /// <summary>
        /// Wraps the named clips in an AudioObject asset whose "clips" field is set by reflection.
        /// </summary>
        static AudioObject Clips(string name, params string[] clipNames)
        {
            // The array always has four slots. Fewer names leave the remaining slots null:
            // IncrementClips becomes [value-up, value-down, null, null]. More than four names
            // would throw IndexOutOfRangeException in the loop.
            var clips = new AudioClip[4];
            // Each clip is 4410 mono samples at 44100 Hz, which is 0.1 s of audio.
            for (int i = 0; i < clipNames.Length; i++) clips[i] = AudioClip.Create(clipNames[i], 4410, 1, 44100, false);
            return Asset<AudioObject>(name, ("clips", clips));
        }

        /// <summary>The binding icon lookup; its inspector tables are Odin-serialized dictionaries.</summary>
        static BindingIcons CreateIcons()
        {
            // The lookup is created directly rather than through Asset so that its name can be set
            // before its sprite fields are filled by Set.
            var icons = ScriptableObject.CreateInstance<BindingIcons>();
            icons.name = "BindingIconLookup";
            Set(icons, ("keyboardIcons", KeyboardSprites), ("xboxIcons", XboxSprites), ("psIcons", PlayStationSprites),
                ("mouseIcons", Asset<TMP_SpriteAsset>("MouseSprites")));
            // BindingLabels is looked up only among non-public nested types. Activator builds
            // instances of it without the type being named in code, and the local Label helper
            // fills each instance's label and spriteID. The entry tables are reached as
            // IDictionary, so adding a duplicate key would throw.
            var labels = typeof(BindingIcons).GetNestedType("BindingLabels", System.Reflection.BindingFlags.NonPublic);
            object Label(string label, string sprite) => Set(Activator.CreateInstance(labels), ("label", label), ("spriteID", sprite));
            ((IDictionary)Get(icons, "keyboardEntries")).Add(Key.Escape, Label("Esc", "key_esc"));
            ((IDictionary)Get(icons, "keyboardEntries")).Add(Key.Return, Label("Enter", null));
            ((IDictionary)Get(icons, "gamepadEntries")).Add(InputControlType.Action1, Label("Confirm", "button_south"));
            ((IDictionary)Get(icons, "mouseEntries")).Add(Mouse.LeftButton, Label("Left click", "mouse_left"));
            return icons;
        }

        /// <summary>
        /// Builds a plain single-link choice with linkA only. The optional chosen event is stored
        /// as chosenEvent. Conditional choices are built inline instead, as in Hall.
        /// </summary>
        static CYOA_Choice Choice(string text, CYOA_Data link, GameEvent chosen = null) =>
            new CYOA_Choice { text = text, linkA = link, chosenEvent = chosen };

        /// <summary>A small story: a room, an auto-advancing window, and a gate that opens only once
        /// the garden was seen.</summary>
        static void CreateStory()
        {
            // Every node gets the same 0.5 s button and segment fade delays. Only the name and
            // body text differ between nodes.
            CYOA_Data Node(string name, string body) =>
                Asset<CYOA_Data>(name, ("body", body), ("buttonFadeDelay", 0.5f), ("segmentFadeDelay", 0.5f));
            Room = Node("Room", "<line1>You wake in a quiet room.\n<line2>A door leads north; a window looks east.");
            Window = Node("Window", "<line1>Beyond the glass, a garden waits behind a gate.");
            Hall = Node("Hall", "<line1>A long hall ends at a gate to the garden.");
            Lost = Node("Lost", "<line1>You search the hall, but you can't tell which way the garden lies.");
            Garden = Node("Garden", "<line1>You remember the garden from the window and walk straight to it.\n<line2>The story ends here.");
            // Only the window choice carries SawGarden as its chosen event. That event is what the
            // Hall gate's condition checks.
            Room.choices = new[] { Choice("Open the door", Hall), Choice("Look out of the window", Window, SawGarden) };
            // The window node has a 2 s autoAdvance and one choice with empty text back to Room.
            Window.autoAdvance = 2f;
            Window.choices = new[] { Choice("", Room) };
            // The gate choice is Conditional: linkA is Lost and linkB is Garden, with SawGarden as
            // its conditionalEvent. For example, Room → Window → Room → Hall → gate reaches
            // Garden, while Room → Hall → gate reaches Lost.
            Hall.choices = new[]
            {
                new CYOA_Choice { type = CYOA_Choice.LinkType.Conditional, text = "Go to the garden gate", linkA = Lost, linkB = Garden, conditionalEvent = SawGarden },
                Choice("Go back", Room),
            };
            Lost.choices = new[] { Choice("Go back", Room) };
            // The Exit choice links Garden back to itself.
            Garden.choices = new[] { Choice("Exit", Garden) };
        }
    }
}
