// Stand-in for InControl's player actions: sets of named actions with default and current bindings,
// read every frame from the host's input, saved to and loaded from a string, and rebound by
// listening for the next input under the set's BindingListenOptions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;

namespace InControl
{
    public class BindingListenOptions
    {
        public bool IncludeKeys = true;
        public bool IncludeMouseButtons;
        public bool IncludeControllers = true;
        public bool IncludeUnknownControllers;
        /// <summary>Modifier keys are always ordinary keys here.</summary>
        public bool IncludeModifiersAsFirstClassKeys;
        /// <summary>0 means no limit.</summary>
        public uint MaxAllowedBindings;
        /// <summary>0 means no limit; otherwise the oldest binding of the same type gives way.</summary>
        public uint MaxAllowedBindingsPerType;
        public bool UnsetDuplicateBindingsOnSet;
        /// <summary>A binding that the found one replaces in place.</summary>
        public BindingSource ReplaceBinding;
        /// <summary>Asked first for each input found; false refuses it.</summary>
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }

    public class PlayerAction
    {
        readonly List<BindingSource> defaultBindings = new List<BindingSource>();
        readonly List<BindingSource> bindings = new List<BindingSource>();

        public PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            owner.actions.Add(this);
        }

        public string Name { get; }
        public PlayerActionSet Owner { get; }
        public ReadOnlyCollection<BindingSource> Bindings => bindings.AsReadOnly();
        bool isPressed;

        public bool WasPressed { get; private set; }
        public bool IsListeningForBinding => Owner.listening == this;

        public event Action OnBindingsChanged;

        public void AddDefaultBinding(Key key) => AddDefaultBinding(new KeyBindingSource(key));
        public void AddDefaultBinding(Mouse control) => AddDefaultBinding(new MouseBindingSource(control));
        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));

        public void AddDefaultBinding(BindingSource binding)
        {
            defaultBindings.Add(binding);
            if (!bindings.Contains(binding)) bindings.Add(binding);
        }

        public void ListenForBinding() => Owner.listening = this;

        public void StopListeningForBinding()
        {
            if (IsListeningForBinding) Owner.listening = null;
        }

        internal bool HasBinding(BindingSource binding) => bindings.Contains(binding);

        internal void SetBindings(IEnumerable<BindingSource> list)
        {
            bindings.Clear();
            bindings.AddRange(list);
        }

        internal void ResetBindings() => SetBindings(defaultBindings);

        internal void RemoveBinding(BindingSource binding)
        {
            if (bindings.Remove(binding)) OnBindingsChanged?.Invoke();
        }

        /// <summary>The source that went down this frame, if any, and the style of its device.</summary>
        internal BindingSource Update(out InputDeviceStyle style)
        {
            BindingSource pressedBy = null;
            style = InputDeviceStyle.Unknown;
            foreach (var b in bindings)
                if (b.IsPressed(out style))
                {
                    pressedBy = b;
                    break;
                }
            WasPressed = pressedBy != null && !isPressed;
            isPressed = pressedBy != null;
            return WasPressed ? pressedBy : null;
        }

        internal void Bind(BindingSource found, BindingListenOptions options)
        {
            int replaced = options.ReplaceBinding == null ? -1 : bindings.IndexOf(options.ReplaceBinding);
            if (replaced >= 0) bindings[replaced] = found;
            else bindings.Add(found);
            bool Limited(BindingSource b) => options.MaxAllowedBindingsPerType == 0 || b.BindingSourceType == found.BindingSourceType;
            uint limit = options.MaxAllowedBindingsPerType > 0 ? options.MaxAllowedBindingsPerType : options.MaxAllowedBindings;
            while (limit > 0 && bindings.Count(Limited) > limit)
                bindings.Remove(bindings.First(b => Limited(b) && b != found));
            options.OnBindingAdded?.Invoke(this, found);
            OnBindingsChanged?.Invoke();
        }
    }

    /// <summary>An axis made of a negative and a positive action; nothing reads its value.</summary>
    public class PlayerOneAxisAction
    {
    }

    /// <summary>Two axes made of four actions; nothing reads their value.</summary>
    public class PlayerTwoAxisAction
    {
    }

    /// <summary>Every set stays attached to the InputManager, which updates it each frame.</summary>
    public abstract class PlayerActionSet
    {
        internal readonly List<PlayerAction> actions = new List<PlayerAction>();
        internal PlayerAction listening;

        protected PlayerActionSet()
        {
            InputManager.AttachPlayerActionSet(this);
        }

        public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();
        public ReadOnlyCollection<PlayerAction> Actions => actions.AsReadOnly();
        InputDeviceStyle lastDeviceStyle;

        public BindingSourceType LastInputType { get; private set; }

        public event Action<BindingSourceType> OnLastInputTypeChanged;
        public event Action<BindingSourceType, InputDeviceStyle> OnLastInputDeviceChanged;

        protected PlayerAction CreatePlayerAction(string name) => new PlayerAction(name, this);

        protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negative, PlayerAction positive) => new PlayerOneAxisAction();

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY) =>
            new PlayerTwoAxisAction();

        /// <summary>
        /// The saved string is JSON that maps each action name to the Saved strings of its
        /// bindings; InControl's own Save writes a different encoded format, so a string written by
        /// one can't be loaded by the other.
        /// </summary>
        public string Save() =>
            JsonSerializer.Serialize(actions.ToDictionary(a => a.Name, a => a.Bindings.Select(b => b.Saved).ToArray()));

        public void Load(string data)
        {
            var saved = JsonSerializer.Deserialize<Dictionary<string, string[]>>(data);
            foreach (var action in actions)
                if (saved.TryGetValue(action.Name, out var list))
                    action.SetBindings(list.Select(BindingSource.FromSaved));
        }

        public void Reset()
        {
            foreach (var action in actions) action.ResetBindings();
        }

        internal void Update()
        {
            if (listening != null) Listen(listening);
            foreach (var action in actions)
            {
                var source = action.Update(out var style);
                if (source == null) continue;
                if (source.BindingSourceType == LastInputType && style == lastDeviceStyle) continue;
                bool typeChanged = source.BindingSourceType != LastInputType;
                LastInputType = source.BindingSourceType;
                lastDeviceStyle = style;
                if (typeChanged) OnLastInputTypeChanged?.Invoke(LastInputType);
                OnLastInputDeviceChanged?.Invoke(LastInputType, lastDeviceStyle);
            }
        }

        void Listen(PlayerAction action)
        {
            var options = ListenOptions;
            var found = InputManager.NewlyPressed(options).FirstOrDefault();
            if (found == null || options.OnBindingFound != null && !options.OnBindingFound(action, found)) return;
            if (action.HasBinding(found))
            {
                if (found == options.ReplaceBinding) action.StopListeningForBinding();
                else Reject(action, found, BindingSourceRejectionType.DuplicateBindingOnAction);
                return;
            }
            if (options.UnsetDuplicateBindingsOnSet)
                foreach (var other in actions) other.RemoveBinding(found);
            else if (actions.Any(a => a.HasBinding(found)))
            {
                Reject(action, found, BindingSourceRejectionType.DuplicateBindingOnActionSet);
                return;
            }
            action.StopListeningForBinding();
            action.Bind(found, options);
        }

        void Reject(PlayerAction action, BindingSource found, BindingSourceRejectionType reason)
        {
            action.StopListeningForBinding();
            ListenOptions.OnBindingRejected?.Invoke(action, found, reason);
        }
    }
}
