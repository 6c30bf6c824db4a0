// Stand-in for InControl's binding sources: a key, a mouse control or a controller control that an
// action is bound to. Two sources are equal when they name the same control.
using System;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }
        public abstract string DeviceName { get; }
        public abstract InputDeviceClass DeviceClass { get; }
        public abstract BindingSourceType BindingSourceType { get; }

        /// <summary>Pressed now, and the style of the device it is pressed on.</summary>
        internal abstract bool IsPressed(out InputDeviceStyle style);

        internal abstract string Saved { get; }

        internal static BindingSource FromSaved(string saved)
        {
            // Here a source is saved as a "Kind:Control" string and rebuilt from one. InControl
            // itself saves and loads sources through BinaryWriter and BinaryReader.
            var parts = saved.Split(':');
            return parts[0] switch
            {
                "Key" => new KeyBindingSource(Enum.Parse<Key>(parts[1])),
                "Mouse" => new MouseBindingSource(Enum.Parse<Mouse>(parts[1])),
                _ => new DeviceBindingSource(Enum.Parse<InputControlType>(parts[1])),
            };
        }

        public bool Equals(BindingSource other) => other is not null && Saved == other.Saved;
        public override bool Equals(object obj) => obj is BindingSource other && Equals(other);
        public override int GetHashCode() => Saved.GetHashCode();
        public static bool operator ==(BindingSource a, BindingSource b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(BindingSource a, BindingSource b) => !(a == b);
        public override string ToString() => $"{DeviceName}: {Name}";
    }

    public class KeyBindingSource : BindingSource
    {
        public Key Control { get; }

        public KeyBindingSource(Key key)
        {
            Control = key;
        }

        public override string Name => Control.ToString();
        public override string DeviceName => "Keyboard";
        public override InputDeviceClass DeviceClass => InputDeviceClass.Keyboard;
        public override BindingSourceType BindingSourceType => BindingSourceType.KeyBindingSource;
        internal override string Saved => "Key:" + Control;

        internal override bool IsPressed(out InputDeviceStyle style)
        {
            style = InputDeviceStyle.Unknown;
            return Input.GetKey(Control.ToString());
        }
    }

    public class MouseBindingSource : BindingSource
    {
        public Mouse Control { get; }

        public MouseBindingSource(Mouse control)
        {
            Control = control;
        }

        public override string Name => Control.ToString();
        public override string DeviceName => "Mouse";
        public override InputDeviceClass DeviceClass => InputDeviceClass.Mouse;
        public override BindingSourceType BindingSourceType => BindingSourceType.MouseBindingSource;
        internal override string Saved => "Mouse:" + Control;

        /// <summary>Buttons only: the host has no pointer motion.</summary>
        internal override bool IsPressed(out InputDeviceStyle style)
        {
            style = InputDeviceStyle.Unknown;
            // Only the left and right buttons, offsets 0 and 1 from LeftButton, can read as
            // pressed in this stub. InControl's mouse source also reads the middle button, the
            // wheel and pointer motion.
            int button = Control - Mouse.LeftButton;
            return button >= 0 && button < 2 && Input.GetMouseButton(button);
        }
    }

    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control { get; }

        public DeviceBindingSource(InputControlType control)
        {
            Control = control;
        }

        public override string Name => Control.ToString();
        public override string DeviceName => InputManager.Devices.FirstOrDefault()?.Name ?? "Controller";

        /// <summary>Unknown while no controller is attached.</summary>
        public override InputDeviceClass DeviceClass => InputManager.Devices.Count > 0 ? InputDeviceClass.Controller : InputDeviceClass.Unknown;

        public override BindingSourceType BindingSourceType => BindingSourceType.DeviceBindingSource;
        internal override string Saved => "Device:" + Control;

        internal override bool IsPressed(out InputDeviceStyle style)
        {
            var device = InputManager.Devices.FirstOrDefault(d => d.IsPressed(Control));
            style = device?.DeviceStyle ?? InputDeviceStyle.Unknown;
            return device != null;
        }
    }
}
