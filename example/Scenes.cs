// The game's scenes (Startup, Core, Story), built in code: objects, serialized values and event
// wiring, as the scene files would hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using polymorphic;
using QFSW.QC;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Example.Kit;

namespace Example
{
    /// <summary>
    /// Builds each scene's objects in code. Register pairs each scene name with the builder method
    /// that creates its contents.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Each action name becomes both a settings row label and part of the row's name,
        /// "ControlBind-" plus the action. The rows are built twice, once for the keyboard page and
        /// once for the controller page.
        /// </summary>
        public static readonly string[] RebindableActions =
        {
            "Move Forward", "Move Backward", "Move Left", "Move Right", "Interact", "Sprint", "Zoom",
            "Show Solutions", "Inventory", "Spell", "Cinema",
        };

        public static void Register()
        {
            SceneManager.RegisterScene("Startup", BuildStartup);
            SceneManager.RegisterScene("Core", BuildCore);
            SceneManager.RegisterScene("Story", BuildStory);
        }

        static void BuildStartup()
        {
            var root = Obj("StartupManager");
            root.tag = "StartupManager";
            // Each logo is a child RawImage with a fresh 256×256 texture and color alpha 0, so it
            // starts invisible. Every logo lasts 1 s, and the third one has show set to false.
            StartupLogo Logo(string name, bool show)
            {
                var image = Obj(name, root.transform).AddComponent<RawImage>();
                image.texture = new Texture2D(256, 256) { name = name };
                image.color = new Color(1, 1, 1, 0);
                return new StartupLogo { image = image, show = show, duration = 1f };
            }
            // The manager gets the logos in list order, with 0.5 s between them.
            Add<StartupManager>(root, ("coreLoadedEvent", Assets.CoreLoaded), ("startupLoadedEvent", Assets.StartupLoaded),
                ("audioMixer", Assets.Mixer), ("timeBetweenLogos", 0.5f),
                ("logos", new List<StartupLogo> { Logo("Studio logo", true), Logo("Engine logo", true), Logo("Unused logo", false) }));
        }

        #region Core
        /// <summary>
        /// Builds the persistent core scene. Settings, level, save and tracker components are added
        /// first because GameManager's fields reference them. The menus and dev tools are built
        /// before the listener, because its calls target them.
        /// </summary>
        public static void BuildCore()
        {
            var managers = Obj("GameManager");
            var settings = Add<GameSettings>(managers, ("mixer", Assets.Mixer), ("mouseSensRange", new Vector2(1, 10)),
                ("gamepadSensRange", new Vector2(1, 5)));
            var level = Add<LevelSystem>(managers, ("loadFromMenuStartEvent", Assets.LoadFromMenuStart),
                ("loadFromMenuCompleteEvent", Assets.LoadFromMenuComplete), ("coreLevel", Assets.CoreLevel),
                ("newGameLevel", Assets.StoryLevel), ("levels", new List<LevelDataObject> { Assets.CoreLevel, Assets.StoryLevel }));
            var saver = Add<SaveSystem>(managers, ("OnSaveStartEvent", Assets.SaveStarted), ("OnSaveFinishedEvent", Assets.SaveFinished));
            var tracker = managers.AddComponent<GameEventTracker>();

            var info = Obj("InfoText");
            Text("InfoText.Text", info.transform, "");
            var gameManager = Add<GameManager>(managers, ("settings", settings), ("levelSystem", level), ("saveSystem", saver),
                ("gameEventTracker", tracker), ("gameStateChangeEvent", Assets.GameStateChanged),
                ("playerCountSetEvent", Assets.PlayerCountSet), ("playerIDSetEvent", Assets.PlayerIDSet),
                ("menuAudioMix", Assets.MenuMix), ("gameAudioMix", Assets.GameMix), ("isDevBuild", true), ("devMode", true),
                ("infoText", Add<InfoText>(info, ("active", true))));

            var background = Obj("Background");
            var splash = Obj("Splash", background.transform);
            Text("Splash.Title", splash.transform, "POLYMORPHIC");
            // The splash group starts at alpha 0 and the background group at alpha 1.
            Add<Startup>(Obj("Startup"), ("levelLoader", level), ("teleportPlayerToDefaultEvent", Assets.TeleportToDefault),
                ("startupCompleteEvent", Assets.StartupComplete), ("splashScreen", Group(splash, 0)),
                ("background", Group(background, 1)), ("audioMixer", Assets.Mixer));

            var menus = BuildMenus(out var hud);
            // The second value is the event pad's container object, not the EventPad component.
            // StartupComplete therefore hides that container through SetActive(false).
            var (console, pad) = BuildDevTools();
            var loading = Obj("Loading").AddComponent<LoadingController>();
            var player = Obj("Player");
            player.AddComponent<Player>();
            // Nests PlayerCamera under CameraControls under CameraRoot under Player.
            Obj("PlayerCamera", Obj("CameraControls", Obj("CameraRoot", player.transform).transform).transform).AddComponent<Camera>();

            var listener = Obj("CoreListener").AddComponent<EventListener>();
            // A null argument wires a call with no argument. False is a boxed bool, not null, so
            // SetActive receives false.
            Listen(listener, Assets.StartupComplete, (menus, "UnlockController", null), (pad, "SetActive", false));
            Listen(listener, Assets.LoadStory, (level, "StartLoadFromEvent", null));
            Listen(listener, Assets.LoadFromMenuStart, (loading, "TransitionToThisController", null));
            Listen(listener, Assets.SetTwoPlayers, (gameManager, "SetPlayerCount", 2));
            Listen(listener, Assets.SetLocalPlayer1, (gameManager, "SetLocalPlayerID", 1));
            Listen(listener, Assets.NextLevel, (gameManager, "IncrementCurrentLevel", null));

            // Set parses "Player" into targetState's enum. Entering that state calls
            // SetAudioMix(1), and leaving it calls SetAudioMix(0).
            var effector = Add<GameStateEffector>(Obj("AudioEffector"), ("targetState", "Player"));
            ((UnityEvent)Get(effector, "enterActions")).AddPersistentListener(gameManager, "SetAudioMix", 1);
            ((UnityEvent)Get(effector, "exitActions")).AddPersistentListener(gameManager, "SetAudioMix", 0);

            BuildPrompts();
        }

        /// <summary>An entry of listener for the event, calling each (target, method, fixed arguments).</summary>
        public static EventListenerEntry Listen(EventListener listener, GameEvent gameEvent, params (UnityEngine.Object target, string method, object argument)[] calls)
        {
            var entry = new EventListenerEntry { listenEvent = gameEvent };
            foreach (var (target, method, argument) in calls)
            {
                if (argument == null) entry.receiver.AddPersistentListener(target, method);
                else entry.receiver.AddPersistentListener(target, method, argument);
            }
            ((List<EventListenerEntry>)Get(listener, "entries")).Add(entry);
            return entry;
        }

        /// <summary>
        /// Builds the seven menus, their pages and back links, the loading screens and the HUD,
        /// then wires them all into the MenuController. The HUD is handed back through the out
        /// parameter as well.
        /// </summary>
        static MenuController BuildMenus(out HUDController hud)
        {
            var root = Obj("MenuController");
            var controller = root.AddComponent<MenuController>();
            var menuBG = Obj("MenuBackground", root.transform);
            var art = Obj("MainMenuArt", menuBG.transform).AddComponent<RawImage>();

            // Every menu is a child of the controller's root and starts hidden behind a canvas
            // group at alpha 0.
            MenuBase mainMenu = Menu<MenuBase>(root, "Main", "MAIN MENU");
            MenuBase playMenu = Menu<MenuBase>(root, "Play", "PLAY");
            MenuBase newGameMenu = Menu<MenuBase>(root, "NewGame", "NEW GAME");
            MenuBase loadGameMenu = Menu<MenuBase>(root, "LoadGame", "LOAD GAME");
            SettingsMenu settingsMenu = Menu<SettingsMenu>(root, "Settings", "SETTINGS");
            MenuBase quitMenu = Menu<MenuBase>(root, "Quit", "QUIT");
            MenuBase pauseMenu = Menu<MenuBase>(root, "Pause", "PAUSED");

            // Single-page menus pass an empty title, so Pages creates no title text for them.
            Pages(mainMenu, ("Page", "", new[]
            {
                Button("Main.Play", "Play", controller, "TransitionToMenu", playMenu),
                Button("Main.Settings", "Settings", controller, "TransitionToMenu", settingsMenu),
                Button("Main.Quit", "Quit", controller, "TransitionToMenu", quitMenu),
            }));
            Pages(playMenu, ("Page", "", new[]
            {
                Button("Play.Continue", "Continue", controller, "StartContinueGame"),
                Button("Play.NewGame", "New Game", controller, "TransitionToMenu", newGameMenu),
                Button("Play.LoadGame", "Load Game", controller, "TransitionToMenu", loadGameMenu),
                Button("Play.Back", "Back", playMenu, "TransitionToBackMenu"),
            }));
            Pages(newGameMenu, ("Page", "", new[]
            {
                Button("NewGame.Start", "Start a new game", controller, "StartNewGame"),
                Button("NewGame.Back", "Back", newGameMenu, "TransitionToBackMenu"),
            }));
            Pages(loadGameMenu, ("Page", "", new[]
            {
                Button("LoadGame.Load", "Load the saved game", controller, "StartLoadGame"),
                Button("LoadGame.Back", "Back", loadGameMenu, "TransitionToBackMenu"),
            }));
            Pages(quitMenu, ("Page", "", new[]
            {
                Button("Quit.Desktop", "Quit to desktop", controller, "QuitToDesktop"),
                Button("Quit.Back", "Back", quitMenu, "TransitionToBackMenu"),
            }));
            // QuitToMainMenu receives true or false. Both are non-null boxed bools, so both
            // buttons take the argument overload.
            Pages(pauseMenu, ("Page", "", new[]
            {
                Button("Pause.Resume", "Resume", controller, "HideMenus"),
                Button("Pause.Save", "Save", controller, "SaveGame"),
                Button("Pause.Settings", "Settings", controller, "TransitionToMenu", settingsMenu),
                Button("Pause.MainMenu", "Quit to main menu", controller, "QuitToMainMenu", true),
                Button("Pause.Quit", "Quit", controller, "QuitToMainMenu", false),
            }));

            // The settings elements are created before the Set below because the SettingsMenu
            // fields must point at these same instances. Pages then parents them under the General
            // page.
            var sens = Element("Settings.Sensitivity", "Sensitivity", "Slider");
            var volume = Element("Settings.Volume", "Volume", "Slider");
            var resolution = Element("Settings.Resolution", "Resolution", "ArrowSelect");
            var screenMode = Element("Settings.ScreenMode", "Screen mode", "ArrowSelect");
            var quality = Element("Settings.Quality", "Quality", "ArrowSelect");
            var invertLook = Element("Settings.InvertLook", "Invert look", "Toggle");
            var southpaw = Element("Settings.Southpaw", "Southpaw", "Toggle");
            var device = Element("Settings.InputDevice", "Input device", "ArrowSelect");
            device.OnValueChanged.AddPersistentListener(settingsMenu, "ChangeInputDevice");
            Set(settingsMenu, ("mainMenu", mainMenu), ("pauseMenu", pauseMenu), ("sensSlider", sens), ("volumeSlider", volume),
                ("resolutionSelect", resolution), ("screenModeSelect", screenMode), ("qualitySelect", quality),
                ("invertLook", invertLook), ("southpaw", southpaw), ("inputDeviceSelect", device));
            // A local function, so each call creates a fresh set of rows. Pages re-parents every
            // element, so sharing one set between the two pages would leave all rows under
            // whichever page came last.
            UIElement[] BindingRows() => RebindableActions.Select(a => Element("ControlBind-" + a, a, "Button", typeof(BindingButton))).ToArray();
            // The settings menu has three titled pages. Reset binds and Back sit at the end of the
            // General page.
            Pages(settingsMenu,
                ("General", "General", new[] { sens, volume, resolution, screenMode, quality, invertLook, southpaw, device,
                    Button("Settings.ResetBinds", "Reset binds", controller, "ResetBinds"),
                    Button("Settings.Back", "Back", settingsMenu, "TransitionToBackMenu") }),
                ("Keyboard", "Keyboard and mouse", BindingRows()),
                ("Controller", "Controller", BindingRows()));

            // Only these four menus get a back link here. Main, Settings and Pause keep whatever
            // their backMenu field holds by default.
            Set(playMenu, "backMenu", mainMenu);
            Set(newGameMenu, "backMenu", playMenu);
            Set(loadGameMenu, "backMenu", playMenu);
            Set(quitMenu, "backMenu", mainMenu);

            // Both loading screens start inactive, and their canvas groups below start at alpha 0.
            var loadingGame = Obj("LoadingGame", root.transform, false);
            Text("LoadingGame.Text", loadingGame.transform, "Loading...");
            var loadingMenu = Obj("LoadingMenu", root.transform, false);
            Text("LoadingMenu.Text", loadingMenu.transform, "Returning to the main menu...");

            var hudObject = Obj("HUD");
            Text("HUD.Text", hudObject.transform, "HUD | Escape: pause | Backquote: console | Backslash: event pad");
            // The HUD fades over 0.5 s, starting from a canvas group at alpha 0.
            hud = Add<HUDController>(hudObject, ("fadeTime", 0.5f), ("hudCanvas", Group(hudObject, 0)));

            Set(controller, ("teleportPlayerEvent", Assets.TeleportToDefault), ("mainMenu", mainMenu), ("playMenu", playMenu),
                ("newGameMenu", newGameMenu), ("loadGameMenu", loadGameMenu), ("settingsMenu", settingsMenu), ("quitMenu", quitMenu),
                ("pauseMenu", pauseMenu), ("menuBG", Group(menuBG, 0)), ("mainMenuBG", art),
                ("loadGameCanvas", Group(loadingGame, 0)), ("loadMenuCanvas", Group(loadingMenu, 0)),
                ("loadGameMinHangTime", 1f), ("loadMenuMinHangTime", 1f), ("hud", hud));
            return controller;
        }

        /// <summary>
        /// Creates a titled child object with an AudioSource and adds the menu component. Its
        /// canvas group starts at alpha 0, and it shares the page-turn clips.
        /// </summary>
        static T Menu<T>(GameObject root, string name, string title) where T : MenuBase
        {
            var menu = Obj(name, root.transform);
            Text(name + ".Title", menu.transform, title);
            menu.AddComponent<AudioSource>();
            return Add<T>(menu, ("canvasGroup", Group(menu, 0)), ("pageClips", Assets.PageClips));
        }

        /// <summary>Gives the menu its pages: a parent object with a title, holding the elements.</summary>
        static void Pages(MenuBase menu, params (string name, string title, UIElement[] elements)[] pages)
        {
            var pageType = typeof(MenuBase).GetNestedType("MenuPage", System.Reflection.BindingFlags.NonPublic);
            var array = Array.CreateInstance(pageType, pages.Length);
            for (int i = 0; i < pages.Length; i++)
            {
                var parent = Obj(menu.name + "." + pages[i].name, menu.transform);
                if (pages[i].title.Length > 0) Text(parent.name + ".Title", parent.transform, pages[i].title);
                foreach (var e in pages[i].elements) e.transform.SetParent(parent.transform);
                array.SetValue(Set(Activator.CreateInstance(pageType), ("parent", parent), ("elements", pages[i].elements)), i);
            }
            Set(menu, "pages", array);
        }

        /// <summary>
        /// A null argument wires Trigger's listener with no argument. Any other value is passed to
        /// the target method.
        /// </summary>
        static UIElement Button(string name, string label, UnityEngine.Object target, string method, object argument = null)
        {
            var e = Element(name, label, "Button");
            var triggered = (UnityEvent)Get(e, "OnTriggered");
            if (argument == null) triggered.AddPersistentListener(target, method);
            else triggered.AddPersistentListener(target, method, argument);
            return e;
        }

        /// <summary>A menu element of the given ElementTargetType, with its label, highlight, sounds
        /// and the widget that type reads.</summary>
        static UIElement Element(string name, string label, string type, Type extra = null)
        {
            var go = Obj(name);
            Text(name + ".Label", go.transform, label);
            var highlight = Obj(name + ".Highlight", go.transform);
            highlight.AddComponent<Image>();
            go.AddComponent<AudioSource>();
            if (extra != null) go.AddComponent(extra);
            var e = Add<UIElement>(go, ("targetType", type), ("highlightIcon", highlight), ("selectedClips", Assets.SelectClips),
                ("triggeredClips", Assets.TriggerClips), ("incrementClips", Assets.IncrementClips));
            // ArrowSelect passes both this block and the next, so it gets a main click button plus
            // the two arrows.
            if (type == "Button" || type == "ArrowSelect")
            {
                e.valueText = Text(name + ".Value", go.transform, "");
                var button = go.AddComponent<Button>();
                button.onClick.AddPersistentListener(e, "Trigger");
                Set(e, "button", button);
            }
            if (type == "ArrowSelect")
            {
                UnityEngine.UI.Button Arrow(string side, int step)
                {
                    var arrow = Obj(name + "." + side, go.transform).AddComponent<Button>();
                    // The left arrow calls TriggerValueChange(-1) and the right arrow calls
                    // TriggerValueChange(1).
                    arrow.onClick.AddPersistentListener(e, "TriggerValueChange", step);
                    return arrow;
                }
                Set(e, ("leftButton", Arrow("Left", -1)), ("rightButton", Arrow("Right", 1)));
            }
            if (type == "Slider")
            {
                var slider = go.AddComponent<Slider>();
                // The slider and the toggle both forward changes to the same SendUpdatedValue
                // method.
                slider.onValueChanged.AddPersistentListener(e, "SendUpdatedValue");
                Set(e, "slider", slider);
            }
            if (type == "Toggle")
            {
                var toggle = go.AddComponent<Toggle>();
                toggle.onValueChanged.AddPersistentListener(e, "SendUpdatedValue");
                Set(e, "toggle", toggle);
            }
            return e;
        }

        /// <summary>
        /// Builds the console, whose window starts inactive, and the event pad, whose buttons each
        /// click an EventSender's SendEvent. Buttons are assigned to events in two banks.
        /// PadButton5 is given no event.
        /// </summary>
        static (ConsoleBridge, GameObject) BuildDevTools()
        {
            var consoleObject = Obj("Console");
            var bridge = consoleObject.AddComponent<ConsoleBridge>();
            var quantum = Obj("QuantumConsole", consoleObject.transform);
            var window = Obj("ConsoleWindow", quantum.transform, false);
            Text("ConsoleWindow.Text", window.transform, "Quantum Console > _");
            Add<QuantumConsole>(quantum, ("container", window));

            var padObject = Obj("EventPad");
            var container = Obj("EventPadContainer", padObject.transform);
            Text("EventPad.Title", container.transform, "EVENT PAD");
            var pad = Add<EventPad>(padObject, ("container", container));
            GameObject PadButton(string name)
            {
                var go = Obj(name, container.transform);
                var sender = go.AddComponent<EventSender>();
                go.AddComponent<Button>().onClick.AddPersistentListener(sender, "SendEvent");
                Text(name + ".Label", go.transform, "");
                return go;
            }
            pad.bank1.Add(PadButton("PadButton1"), Assets.LoadStory);
            pad.bank1.Add(PadButton("PadButton2"), Assets.SetTwoPlayers);
            pad.bank1.Add(PadButton("PadButton3"), Assets.SetLocalPlayer1);
            pad.bank2.Add(PadButton("PadButton4"), Assets.NextLevel);
            pad.bank2.Add(PadButton("PadButton5"), null);
            // Returns the container rather than the pad so that callers can show or hide the pad's
            // visible part.
            return (bridge, container);
        }

        /// <summary>Prompts that follow the last input device: a hint set by UISetByInputDevice and an
        /// icon text swapped by UIChangeBindsDisplay.</summary>
        static void BuildPrompts()
        {
            var prompts = Obj("Prompts");
            var hint = Text("Prompts.Hint", prompts.transform, "Keyboard: Return chooses, Escape goes back");
            var icon = Text("Prompts.Icon", prompts.transform, "");
            var sources = Obj("Prompts.Sources", prompts.transform, false);
            var keyboardSource = Text("Prompts.KeyboardSource", sources.transform, "<sprite name=\"key_return\"> Choose");
            keyboardSource.spriteAsset = Assets.KeyboardSprites;
            var padSource = Text("Prompts.PadSource", sources.transform, "<sprite name=\"button_south\"> Choose");

            var byDevice = prompts.AddComponent<UISetByInputDevice>();
            byDevice.mouseAndKeyboardActions.AddPersistentListener(hint, "SetText", "Keyboard: Return chooses, Escape goes back");
            byDevice.xboxControllerActions.AddPersistentListener(hint, "SetText", "Xbox: A chooses, B goes back");
            byDevice.psControllerActions.AddPersistentListener(hint, "SetText", "PlayStation: Cross chooses, Circle goes back");
            Add<UIChangeBindsDisplay>(prompts, ("xboxSprites", Assets.XboxSprites), ("psSprites", Assets.PlayStationSprites),
                ("mkbThings", new Dictionary<TextMeshProUGUI, TextMeshProUGUI> { { icon, keyboardSource } }),
                ("gamePadThings", new Dictionary<TextMeshProUGUI, TextMeshProUGUI> { { icon, padSource } }));
        }
        #endregion

        /// <summary>
        /// Builds the story screen with a body text and three choice buttons. Button i calls
        /// FollowLink(i), so Choice2 calls FollowLink(1). The manager starts at Room both as
        /// startData and as currentData. All the canvases start at alpha 0.
        /// </summary>
        static void BuildStory()
        {
            var root = Obj("Story");
            var bodyObject = Obj("StoryBody", root.transform);
            var body = Text("StoryBody.Text", bodyObject.transform, "");
            var manager = Obj("StoryManager", root.transform).AddComponent<CYOA_Manager>();
            var buttons = new GameObject[3];
            var texts = new TextMeshProUGUI[3];
            var canvases = new CanvasGroup[3];
            for (int i = 0; i < 3; i++)
            {
                buttons[i] = Obj("Choice" + (i + 1), root.transform);
                canvases[i] = Group(buttons[i], 0);
                buttons[i].AddComponent<Button>().onClick.AddPersistentListener(manager, "FollowLink", i);
                texts[i] = Text(buttons[i].name + ".Text", buttons[i].transform, "");
            }
            Set(manager, ("fadeTime", 1f), ("hangTime", 0.5f), ("startData", Assets.Room), ("currentData", Assets.Room),
                ("defaultFont", Assets.Font), ("defaultFontSize", 32f), ("defaultFontColor", new Color32(255, 255, 255, 255)),
                ("body", body), ("bodyCanvas", Group(bodyObject, 0)), ("buttons", buttons), ("buttonTexts", texts),
                ("buttonCanvases", canvases));

            var prompt = Obj("QuitPrompt", root.transform);
            Text("QuitPrompt.Text", prompt.transform, "Keep holding Escape to quit");
            // The quit prompt's canvas group starts at alpha 0.
            Add<CYOA_Input>(Obj("StoryInput", root.transform), ("quitText", Group(prompt, 0)));

            var journal = Text("Journal", root.transform, "");
            // This listener is saveable under the ID "StoryListener".
            var listener = Add<EventListener>(Obj("StoryListener", root.transform), ("saveable", true), ("saveID", "StoryListener"));
            const string seen = "Journal: the garden lies beyond the hall's gate.";
            // The journal text is set first. The listener's RemoveThisEventFromListener call is
            // wired second, after SetText.
            Listen(listener, Assets.SawGarden, (journal, "SetText", seen), (listener, "RemoveThisEventFromListener", null));
            // This entry writes the same journal line as the SawGarden entry. It is then marked
            // Conditional with ActionCondition.Raised and SawGarden as its condition event.
            var onLoad = Listen(listener, Assets.StoryLoadComplete, (journal, "SetText", seen));
            onLoad.state = EventListenerEntryState.Conditional;
            onLoad.condition = ActionCondition.Raised;
            onLoad.conditionEvent = Assets.SawGarden;
        }
    }
}
