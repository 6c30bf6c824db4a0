// The host: the engine's part of the program. It runs frames, turns typed host actions into
// input (keys, mouse buttons, gamepads, pointer clicks) and draws the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using InControl;
using polymorphic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Drives the engine from typed text actions and renders the loaded scenes as text. Do splits
    /// an action into words, turns it into simulated input through Press or Click, and then runs
    /// frames so the game can react. Click keeps the hovered object between calls, so pointer exit
    /// and enter only reach the objects the pointer really leaves or enters. Screen walks every
    /// loaded scene through Draw, skipping hidden subtrees, and marks the selected menu element.
    /// Start resets the engine and must come before Do or Screen.
    /// </summary>
    public class Host
    {
        public const float FrameTime = 1f / 60f;
        /// <summary>
        /// Reads UIElement's private highlightIcon by reflection; Draw uses its active state to
        /// find the selected element.
        /// </summary>
        static readonly FieldInfo highlightIcon = typeof(UIElement).GetField("highlightIcon", BindingFlags.Instance | BindingFlags.NonPublic);
        /// <summary>
        /// The object the simulated pointer is over; it starts as null, so the first click sends no
        /// exits.
        /// </summary>
        GameObject hovered;

        /// <summary>Starts the program afresh and loads the scenes named (Startup by default), as the
        /// player or the editor's direct load does.</summary>
        public static Host Start(params string[] scenes)
        {
            Engine.Reset();
            // Set before any scene loads, so the order applies to the GameManager the first scene
            // creates.
            Engine.ExecutionOrder[typeof(GameManager)] = -100;
            Engine.LoadAssets(Assets.Create);
            Scenes.Register();
            // With no arguments the Startup scene loads; the first scene named replaces the others
            // and the rest are added to it.
            if (scenes.Length == 0) scenes = new[] { "Startup" };
            SceneManager.LoadScene(scenes[0]);
            foreach (var scene in scenes.Skip(1)) SceneManager.LoadScene(scene, LoadSceneMode.Additive);
            return new Host();
        }

        /// <summary>Runs one host action, then about a second of frames (or the time it names).
        /// Returns an error message for an action it doesn't know.</summary>
        public string Do(string action)
        {
            var words = action.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A local function runs only when called, so the empty-line check still comes first; a
            // missing or non-numeric word makes float.Parse throw rather than return a message.
            float Seconds(int index) => float.Parse(words[index], CultureInfo.InvariantCulture);
            if (words.Length == 0) return "an empty line";
            switch (words[0])
            {
                case "wait":
                    Engine.Run(Seconds(1));
                    return null;
                case "hold":
                    // "hold <input> 2" keeps the input down for two seconds, releases it, and then
                    // runs one more second.
                    if (!Press(words[1], true)) return "unknown input " + words[1];
                    Engine.Run(Seconds(2));
                    Press(words[1], false);
                    Engine.Run(1f);
                    return null;
                case "pad":
                    if (!Enum.TryParse<InputDeviceStyle>(words[1], out var style)) return "unknown device style " + words[1];
                    // Attaching a device makes it the last one, which is the device that Press
                    // sends gamepad controls to.
                    InputManager.AttachDevice(new InputDevice(style + " controller", InputDeviceClass.Controller, style));
                    Engine.Run(1f);
                    return null;
                case "click":
                    var target = GameObject.Find(words[1]);
                    if (target == null) return "no active object named " + words[1];
                    Click(target);
                    Engine.Run(1f);
                    return null;
                default:
                    if (!Press(words[0], true)) return "unknown action " + words[0];
                    // A plain action is down for one frame, then released; the remaining 1 - 1/60
                    // ≈ 0.983 s makes one second in all.
                    Engine.Step(FrameTime);
                    Press(words[0], false);
                    Engine.Run(1f - FrameTime);
                    return null;
            }
        }

        /// <summary>A key, a mouse button, or a control of the last gamepad attached.</summary>
        static bool Press(string name, bool down)
        {
            // Key.None is refused. Mouse names count only from LeftButton to RightButton, and
            // LeftButton maps to button index 0. A gamepad control name works only after a "pad"
            // action; before that it reports an unknown action.
            if (Enum.TryParse<Key>(name, out var key) && key != Key.None)
                Input.SetKey(key.ToString(), down);
            else if (Enum.TryParse<Mouse>(name, out var button) && button >= Mouse.LeftButton && button <= Mouse.RightButton)
                Input.SetMouseButton(button - Mouse.LeftButton, down);
            else if (Enum.TryParse<InputControlType>(name, out var control) && InputManager.Devices.Count > 0)
                InputManager.Devices.Last().SetControl(control, down);
            else
                return false;
            return true;
        }

        /// <summary>The pointer leaves what it was over and enters the target; a frame later the
        /// nearest click handler at or above the target is clicked.</summary>
        void Click(GameObject target)
        {
            // Each chain runs from the object up to its root. Going from A/B/C to A/B/D sends an
            // exit to C and an enter to D only; A and B stay hovered.
            var before = Chain(hovered);
            var after = Chain(target);
            foreach (var handler in before.Except(after).SelectMany(g => g.GetComponents<IPointerExitHandler>()))
                handler.OnPointerExit(new PointerEventData());
            foreach (var handler in after.Except(before).SelectMany(g => g.GetComponents<IPointerEnterHandler>()))
                handler.OnPointerEnter(new PointerEventData { pointerEnter = target });
            hovered = target;
            // One frame passes between hovering and clicking, so enter handlers can react before
            // the click.
            Engine.Step(FrameTime);
            // The click goes to the nearest object at or above the target that has a click
            // handler; g && skips objects destroyed during that frame.
            var clicked = after.FirstOrDefault(g => g && g.GetComponents<IPointerClickHandler>().Length > 0);
            if (clicked == null) return;
            // The raycast names the target even when the handler sits on one of its ancestors.
            var data = new PointerEventData { pointerPressRaycast = new RaycastResult { gameObject = target } };
            foreach (var handler in clicked.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(data);
        }

        static GameObject[] Chain(GameObject from)
        {
            var chain = new System.Collections.Generic.List<GameObject>();
            // A null or destroyed object gives an empty chain.
            for (var t = from ? from.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            return chain.ToArray();
        }

        /// <summary>The screen as text: the game state, then every visible text, image, slider and
        /// toggle; "&gt;" marks the selected menu element.</summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            var game = GameManager.Main;
            var menus = UnityEngine.Object.FindAnyObjectByType<MenuController>();
            screen.AppendLine(game
                ? $"== {Time.time:F1}s | state {game.GameState} (was {game.PreviousGameState}) | menu control {(menus && menus.CanControl ? "on" : "off")}"
                : $"== {Time.time:F1}s | no game manager");
            // Scenes are drawn in load order; each root starts with a blank mark.
            for (int i = 0; i < SceneManager.sceneCount; i++)
                foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects()) Draw(root, " ", screen);
            return screen.ToString();
        }

        static void Draw(GameObject go, string mark, StringBuilder screen)
        {
            // An inactive object hides its whole subtree, and so does an enabled CanvasGroup with
            // alpha zero or less, or a disabled Canvas.
            if (!go || !go.activeSelf) return;
            if (go.GetComponents<CanvasGroup>().Any(g => g.enabled && g.alpha <= 0f)) return;
            if (go.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled) return;
            // Each UIElement sets the mark for itself and its children; a nested UIElement sets it
            // again for its own subtree.
            if (go.GetComponent<UIElement>() is UIElement element)
                mark = ((GameObject)highlightIcon.GetValue(element)).activeSelf ? ">" : " ";
            foreach (var text in go.GetComponents<TMP_Text>())
                if (text.enabled && text.alpha > 0f && text.text.Length > 0)
                    screen.AppendLine($"{mark} {text.text.Replace("\n", " / ")}{(text.spriteAsset ? $"  (sprites: {text.spriteAsset.name})" : "")}");
            foreach (var image in go.GetComponents<RawImage>())
                if (image.enabled && image.texture && image.color.a > 0f)
                    screen.AppendLine($"{mark} [{image.texture.name}, alpha {image.color.a:F2}]");
            if (go.GetComponent<Slider>() is Slider slider) screen.AppendLine($"{mark} [slider {slider.value:F2}]");
            if (go.GetComponent<Toggle>() is Toggle toggle) screen.AppendLine($"{mark} [{(toggle.isOn ? "x" : " ")}]");
            // Children inherit the mark, so text inside the selected element also shows ">".
            foreach (Transform child in go.transform) Draw(child.gameObject, mark, screen);
        }
    }
}
