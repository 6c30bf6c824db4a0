// Stand-in for InControl's InputManager and InputDevice: attached devices (controllers attached by
// the host), and each frame, before the Updates, every player action set is updated from the
// host's keyboard, mouse and devices.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        readonly HashSet<InputControlType> pressed = new HashSet<InputControlType>();

        public InputDevice(string name) : this(name, InputDeviceClass.Unknown, InputDeviceStyle.Unknown)
        {
        }

        public InputDevice(string name, InputDeviceClass deviceClass, InputDeviceStyle deviceStyle)
        {
            Name = name;
            DeviceClass = deviceClass;
            DeviceStyle = deviceStyle;
        }

        public string Name { get; }
        public InputDeviceClass DeviceClass { get; }
        public InputDeviceStyle DeviceStyle { get; }

        public bool IsPressed(InputControlType control) => pressed.Contains(control);

        /// <summary>Host side: presses or releases a control.</summary>
        public void SetControl(InputControlType control, bool down)
        {
            if (down) pressed.Add(control);
            else pressed.Remove(control);
        }
    }

    public static class InputManager
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();
        static readonly List<PlayerActionSet> sets = new List<PlayerActionSet>();
        static HashSet<string> down = new HashSet<string>(), downBefore = new HashSet<string>();

        static InputManager()
        {
            Engine.BeforeUpdate += Update;
            Engine.Resetting += () =>
            {
                devices.Clear();
                sets.Clear();
                OnDeviceAttached = null;
            };
        }

        public static ReadOnlyCollection<InputDevice> Devices => devices.AsReadOnly();

        public static event Action<InputDevice> OnDeviceAttached;

        public static void AttachDevice(InputDevice device)
        {
            devices.Add(device);
            OnDeviceAttached?.Invoke(device);
        }

        internal static void AttachPlayerActionSet(PlayerActionSet set) => sets.Add(set);

        static IEnumerable<BindingSource> AllSources(BindingListenOptions options)
        {
            if (options.IncludeKeys)
                foreach (var key in Enum.GetValues<Key>().Skip(1)) yield return new KeyBindingSource(key);
            // Only the left and right buttons can be heard or bound here. InControl's listener
            // with IncludeMouseButtons also takes the middle and extra mouse buttons.
            if (options.IncludeMouseButtons)
                foreach (var button in new[] { Mouse.LeftButton, Mouse.RightButton }) yield return new MouseBindingSource(button);
            if (options.IncludeControllers && devices.Any(d => options.IncludeUnknownControllers || d.DeviceStyle != InputDeviceStyle.Unknown))
                foreach (var control in Enum.GetValues<InputControlType>().Skip(1)) yield return new DeviceBindingSource(control);
        }

        /// <summary>The inputs that went down this frame, among those the options include.</summary>
        internal static IEnumerable<BindingSource> NewlyPressed(BindingListenOptions options) =>
            AllSources(options).Where(s => down.Contains(s.Saved) && !downBefore.Contains(s.Saved));

        static void Update()
        {
            (downBefore, down) = (down, new HashSet<string>());
            foreach (var source in AllSources(new BindingListenOptions { IncludeMouseButtons = true, IncludeUnknownControllers = true }))
                if (source.IsPressed(out _)) down.Add(source.Saved);
            foreach (var set in sets.ToList()) set.Update();
        }
    }
}
