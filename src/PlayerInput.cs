/*
 * Defines one InControl action set holding every game, menu, scroll and event action, plus three
 * factories that each build a fresh set with a different default layout. DefaultBindings is the
 * rebindable gameplay layout and installs listen options that reject reserved keys and gamepad
 * buttons when the player captures a new binding. CinemaBindings blocks only Escape while
 * listening, and MenuBindings sets no listen options. Every factory calls the constructor, so all
 * sets share the same action names and composite axes and differ only in bindings and listen
 * rules.
 */
using System;
using InControl;
using static InControl.Mouse;

namespace polymorphic
{
    /// <summary>
    /// Fields are readonly and set once in the constructor; the factories only add bindings to
    /// them.
    /// </summary>
    public class PlayerInput : PlayerActionSet
    {
        //In-game actions
        public readonly PlayerAction MoveForward;
        public readonly PlayerAction MoveBackward;
        public readonly PlayerAction MoveLeft;
        public readonly PlayerAction MoveRight;
        public readonly PlayerAction MoveUp;
        public readonly PlayerAction MoveDown;
        public readonly PlayerAction LookLeft;
        public readonly PlayerAction LookRight;
        public readonly PlayerAction LookUp;
        public readonly PlayerAction LookDown;
        /// <summary>
        /// Built in the constructor from the four Move and four Look actions; nothing here adds
        /// bindings to these composites directly.
        /// </summary>
        public readonly PlayerTwoAxisAction Move;
        public readonly PlayerTwoAxisAction Look;
        public readonly PlayerAction Interact;
        public readonly PlayerAction Zoom;
        public readonly PlayerAction Sprint;
        public readonly PlayerAction ShowSolutions;
        public readonly PlayerAction Ability1;
        public readonly PlayerAction Ability2;
        public readonly PlayerAction Ability3;
        public readonly PlayerAction Ability4;
        //Consoles and menus
        public readonly PlayerAction Console;
        public readonly PlayerAction EventPad;
        public readonly PlayerAction Menu;
        public readonly PlayerAction Inventory;
        public readonly PlayerAction Spell;
        public readonly PlayerAction Cinema;
        //Menu UI actions
        public readonly PlayerAction Cancel;
        public readonly PlayerAction UITrigger; //weird name because Enter is a UI-thing that devs use
        public readonly PlayerAction NextPage;
        public readonly PlayerAction PrevPage;
        public readonly PlayerAction UISelectLeft;
        public readonly PlayerAction UISelectRight;
        public readonly PlayerAction UISelectUp;
        public readonly PlayerAction UISelectDown;
        public readonly PlayerAction UIMouseDummy;
        //Scrolling
        public readonly PlayerAction ScrollUp;
        public readonly PlayerAction ScrollDown;
        /// <summary>
        /// Combines ScrollDown as the negative side and ScrollUp as the positive side.
        /// </summary>
        public readonly PlayerOneAxisAction Scroll;
        //Programmable inputs
        public readonly PlayerAction Event1;
        public readonly PlayerAction Event2;
        public readonly PlayerAction Event3;
        public readonly PlayerAction Event4;
        public readonly PlayerAction Event5;
        public readonly PlayerAction Event6;
        public readonly PlayerAction Event7;
        public readonly PlayerAction Event8;

        public void ValidateKeyboard()
        {
        }

        public void ValidateGamepad()
        {
        }

        //   Keys reserved by Polymod. These can't be bound to gameplay actions.
        public readonly Key[] prohibitedKeys = {Key.Escape, Key.F9, Key.F10, Key.F11, Key.F12};
        //   Gamepad buttons reserved by Polymod. These serve the same function as the keys above, but for gamepads.
        public readonly InputControlType[] prohibitedGamepadButtons = {
            InputControlType.Command,
            InputControlType.System,
            InputControlType.RightCommand,
            InputControlType.Options,
            InputControlType.LeftCommand,
            InputControlType.Create
        };

        //This constructor is used by the default rebind function and doesn't have to be touched
        public PlayerInput()
        {
            // Each string names the action within the set; the composite axes further down reuse
            // these actions, so their parts must be created first.
            MoveForward = CreatePlayerAction("Move Forward");
            MoveBackward = CreatePlayerAction("Move Backward");
            MoveLeft = CreatePlayerAction("Move Left");
            MoveRight = CreatePlayerAction("Move Right");
            MoveUp = CreatePlayerAction("Move Up");
            MoveDown = CreatePlayerAction("Move Down");
            LookLeft = CreatePlayerAction("Look Left");
            LookRight = CreatePlayerAction("Look Right");
            LookUp = CreatePlayerAction("Look Up");
            LookDown = CreatePlayerAction("Look Down");
            // Arguments run negative X, positive X, negative Y, positive Y: MoveRight raises X,
            // MoveLeft lowers it, MoveForward raises Y and MoveBackward lowers it.
            Move = CreateTwoAxisPlayerAction(MoveLeft, MoveRight, MoveBackward, MoveForward);
            // Same order for Look, so LookUp is the positive Y side; which physical input drives
            // it depends on each factory's bindings.
            Look = CreateTwoAxisPlayerAction(LookLeft, LookRight, LookDown, LookUp);
            Interact = CreatePlayerAction("Interact");
            Zoom = CreatePlayerAction("Zoom");
            Sprint = CreatePlayerAction("Sprint");
            ShowSolutions = CreatePlayerAction("Show Solutions");
            Ability1 = CreatePlayerAction("Use Ability 1");
            Ability2 = CreatePlayerAction("Use Ability 2");
            Ability3 = CreatePlayerAction("Use Ability 3");
            Ability4 = CreatePlayerAction("Use Ability 4");
            Console = CreatePlayerAction("Console");
            EventPad = CreatePlayerAction("EventPad");
            Menu = CreatePlayerAction("Menu");
            Cinema = CreatePlayerAction("Cinema");
            Inventory = CreatePlayerAction("Inventory");
            Spell = CreatePlayerAction("Spell");

            Cancel = CreatePlayerAction("Cancel");
            UITrigger = CreatePlayerAction("Enter");
            NextPage = CreatePlayerAction("Next Page");
            PrevPage = CreatePlayerAction("Previous Page");
            UISelectLeft = CreatePlayerAction("Select Left");
            UISelectRight = CreatePlayerAction("Select Right");
            UISelectUp = CreatePlayerAction("Select Up");
            UISelectDown = CreatePlayerAction("Select Down");
            UIMouseDummy = CreatePlayerAction("MouseDummy");
            ScrollUp = CreatePlayerAction("Scroll Up");
            ScrollDown = CreatePlayerAction("Scroll Down");
            // ScrollUp drives positive values, ScrollDown negative.
            Scroll = CreateOneAxisPlayerAction(ScrollDown, ScrollUp);
            Event1 = CreatePlayerAction("Event 1");
            Event2 = CreatePlayerAction("Event 2");
            Event3 = CreatePlayerAction("Event 3");
            Event4 = CreatePlayerAction("Event 4");
            Event5 = CreatePlayerAction("Event 5");
            Event6 = CreatePlayerAction("Event 6");
            Event7 = CreatePlayerAction("Event 7");
            Event8 = CreatePlayerAction("Event 8");
        }
        /// <summary>
        /// Builds the gameplay layout with keyboard-and-mouse defaults first and gamepad defaults
        /// second, then installs the listen rules used when the player rebinds.
        /// </summary>
        public static PlayerInput DefaultBindings()
        {
            // A new set is built per call, so each caller owns its own bindings and listen
            // options.
            var binds = new PlayerInput();
            #region Movement
            //Keyboard defaults
            binds.MoveForward.AddDefaultBinding(Key.W);
            binds.MoveBackward.AddDefaultBinding(Key.S);
            binds.MoveLeft.AddDefaultBinding(Key.A);
            binds.MoveRight.AddDefaultBinding(Key.D);
            // LookUp takes the mouse's negative Y and, below, the right stick's down direction, so
            // Look's vertical sign runs opposite to the raw axis in this layout; CinemaBindings
            // pairs LookUp with RightStickUp instead.
            binds.LookUp.AddDefaultBinding(Mouse.NegativeY);
            binds.LookDown.AddDefaultBinding(Mouse.PositiveY);
            binds.LookLeft.AddDefaultBinding(Mouse.NegativeX);
            binds.LookRight.AddDefaultBinding(Mouse.PositiveX);
            // LeftButton and RightButton come from the static Mouse import.
            binds.Interact.AddDefaultBinding(LeftButton);
            binds.Sprint.AddDefaultBinding(Key.LeftShift);
            binds.Zoom.AddDefaultBinding(RightButton);
            binds.ShowSolutions.AddDefaultBinding(Key.Backspace);
            binds.Console.AddDefaultBinding(Key.Backquote);
            binds.EventPad.AddDefaultBinding(Key.Backslash);
            // Escape and RightCommand are on the reserved lists, but defaults are added directly
            // rather than captured through listening, so the OnBindingFound filter below never
            // sees them.
            binds.Menu.AddDefaultBinding(Key.Escape);
            binds.Cinema.AddDefaultBinding(Key.C);
            binds.Inventory.AddDefaultBinding(Key.Tab);
            binds.Spell.AddDefaultBinding(Key.Space);
                
            //Controller defaults
            binds.MoveForward.AddDefaultBinding(InputControlType.LeftStickUp);
            binds.MoveBackward.AddDefaultBinding(InputControlType.LeftStickDown);
            binds.MoveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
            binds.MoveRight.AddDefaultBinding(InputControlType.LeftStickRight);
            binds.LookUp.AddDefaultBinding(InputControlType.RightStickDown);
            binds.LookDown.AddDefaultBinding(InputControlType.RightStickUp);
            binds.LookLeft.AddDefaultBinding(InputControlType.RightStickLeft);
            binds.LookRight.AddDefaultBinding(InputControlType.RightStickRight);
            // Interact and Zoom sit on the triggers and Sprint on the left bumper, matching the
            // mouse buttons and Left Shift above.
            binds.Interact.AddDefaultBinding(InputControlType.RightTrigger);
            binds.Sprint.AddDefaultBinding(InputControlType.LeftBumper);
            binds.Zoom.AddDefaultBinding(InputControlType.LeftTrigger);
            // Menu shares RightCommand with MenuBindings, so the same button opens the menu in
            // both layouts.
            binds.Menu.AddDefaultBinding(InputControlType.RightCommand);
            binds.Inventory.AddDefaultBinding(InputControlType.Action4);
            binds.Spell.AddDefaultBinding(InputControlType.Action3);
            #endregion
            #region Router
            // These options apply when the player captures a new binding by listening, not to the
            // defaults above.
            binds.ListenOptions.IncludeMouseButtons = true;
            binds.ListenOptions.IncludeUnknownControllers = true;
            // Zero means no overall limit in InControl, while the per-type cap allows each action
            // one binding per source type, such as one key and one device binding.
            binds.ListenOptions.MaxAllowedBindings = 0;
            binds.ListenOptions.MaxAllowedBindingsPerType = 1;
            // Capturing a binding that another action in the set already has unsets it there.
            binds.ListenOptions.UnsetDuplicateBindingsOnSet = true;
            // Lets a lone modifier such as Left Shift, the Sprint default, be captured as a key.
            binds.ListenOptions.IncludeModifiersAsFirstClassKeys = true;
            // Returning false rejects the captured input. For example, pressing F10 while
            // rebinding matches the key list, logs the match and leaves the action's bindings
            // unchanged.
            binds.ListenOptions.OnBindingFound = (action, binding) =>
            {
                foreach (var key in binds.prohibitedKeys)
                {
                    if (binding == new KeyBindingSource(key))
                    {
                        // Ends the capture on a reserved press, so the player must start a new
                        // rebind to try again.
                        action.StopListeningForBinding();

                        Log.Info(null, $"{binding.Name} == {key}");
                        return false;
                    }
                }
                // Gamepad system buttons get the same treatment as the reserved keys.
                foreach (var button in binds.prohibitedGamepadButtons)
                {
                    if (binding == new DeviceBindingSource(button))
                    {
                        action.StopListeningForBinding();

                        Log.Info(null, $"{binding.Name} == {button}");
                        return false;
                    }
                }
                // Anything on neither list is accepted.
                return true;
            };
            // Fires after any action gains a binding; besides the added binding it also lists
            // every current Zoom binding under the Test log source.
            binds.ListenOptions.OnBindingAdded += (action, binding) =>
            {
                UnityEngine.Debug.Log("Binding added for " + binding.DeviceName + ": " + binding.Name);
                foreach (var bind in binds.Zoom.Bindings)
                {
                    Log.Info(null, $"{bind}", Log.Source.Test);
                }
            };
            // Logs the reason the library gives for a rejected binding.
            binds.ListenOptions.OnBindingRejected += (action, binding, reason) =>
            {
                UnityEngine.Debug.Log("Binding rejected: " + reason);
            };
            #endregion
            return binds;
        }

        //These bindings are exclusively for the main menus and can't be rebound
        public static PlayerInput MenuBindings()
        {
            // No ListenOptions are set here, so capturing a binding on this set uses the library
            // defaults.
            var binds = new PlayerInput();
            //UI bindings
            binds.Cancel.AddDefaultBinding(Key.Escape);
            binds.UITrigger.AddDefaultBinding(LeftButton);
            binds.UITrigger.AddDefaultBinding(Key.Return);
            binds.NextPage.AddDefaultBinding(Key.E);
            binds.PrevPage.AddDefaultBinding(Key.Q);
            binds.UISelectLeft.AddDefaultBinding(Key.LeftArrow);
            // Each selection direction takes both an arrow key and its WASD letter.
            binds.UISelectLeft.AddDefaultBinding(Key.A);
            binds.UISelectRight.AddDefaultBinding(Key.RightArrow);
            binds.UISelectRight.AddDefaultBinding(Key.D);
            binds.UISelectUp.AddDefaultBinding(Key.UpArrow);
            binds.UISelectUp.AddDefaultBinding(Key.W);
            binds.UISelectDown.AddDefaultBinding(Key.DownArrow);
            binds.UISelectDown.AddDefaultBinding(Key.S);
            binds.Console.AddDefaultBinding(Key.Backquote);
            binds.EventPad.AddDefaultBinding(Key.Backslash);
            binds.Menu.AddDefaultBinding(Key.Escape);
            //UI bindings - Gamepad
            binds.LookUp.AddDefaultBinding(NegativeY);
            binds.LookDown.AddDefaultBinding(PositiveY);
            binds.LookLeft.AddDefaultBinding(NegativeX);
            binds.LookRight.AddDefaultBinding(PositiveX);
            // On the gamepad, Action1 confirms and Action2 cancels, with the bumpers paging and
            // the D-pad selecting.
            binds.Cancel.AddDefaultBinding(InputControlType.Action2);
            binds.UITrigger.AddDefaultBinding(InputControlType.Action1);
            binds.NextPage.AddDefaultBinding(InputControlType.RightBumper);
            binds.PrevPage.AddDefaultBinding(InputControlType.LeftBumper);
            binds.UISelectLeft.AddDefaultBinding(InputControlType.DPadLeft);
            binds.UISelectRight.AddDefaultBinding(InputControlType.DPadRight);
            binds.UISelectUp.AddDefaultBinding(InputControlType.DPadUp);
            binds.UISelectDown.AddDefaultBinding(InputControlType.DPadDown);
            binds.Menu.AddDefaultBinding(InputControlType.RightCommand);
            return binds;
        }
        //These bindings are for cutscenes and can't be rebound
        public static PlayerInput CinemaBindings()
        {
            // Gamepad inputs drive choices, abilities and camera, while number keys 1 to 8 press
            // the Event actions and Escape stays on Cancel.
            var binds = new PlayerInput();
            //Gamepad defaults
            binds.Interact.AddDefaultBinding(InputControlType.RightBumper);
            binds.Sprint.AddDefaultBinding(InputControlType.LeftBumper);
            //Selecting right and left in different menus has different functions in-game. Here, they select the player's choice in dialogue branching
            binds.UISelectUp.AddDefaultBinding(InputControlType.DPadUp);
            binds.UISelectDown.AddDefaultBinding(InputControlType.DPadDown);
            binds.UISelectLeft.AddDefaultBinding(InputControlType.DPadLeft);
            binds.UISelectRight.AddDefaultBinding(InputControlType.DPadRight);
            // Face buttons map to the four abilities, Action1 to Ability1 through Action4 to
            // Ability4.
            binds.Ability1.AddDefaultBinding(InputControlType.Action1);
            binds.Ability2.AddDefaultBinding(InputControlType.Action2);
            binds.Ability3.AddDefaultBinding(InputControlType.Action3);
            binds.Ability4.AddDefaultBinding(InputControlType.Action4);
            //Binds for cutscene camera control
            binds.MoveForward.AddDefaultBinding(InputControlType.LeftStickUp);
            binds.MoveBackward.AddDefaultBinding(InputControlType.LeftStickDown);
            binds.MoveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
            binds.MoveRight.AddDefaultBinding(InputControlType.LeftStickRight);
            // The triggers feed Scroll: RightTrigger gives positive values through ScrollUp,
            // LeftTrigger negative through ScrollDown.
            binds.ScrollUp.AddDefaultBinding(InputControlType.RightTrigger);
            binds.ScrollDown.AddDefaultBinding(InputControlType.LeftTrigger);
            // Unlike the gameplay layout, LookUp here is the stick's up direction, so Look's Y
            // follows the stick.
            binds.LookUp.AddDefaultBinding(InputControlType.RightStickUp);
            binds.LookDown.AddDefaultBinding(InputControlType.RightStickDown);
            binds.LookLeft.AddDefaultBinding(InputControlType.RightStickLeft);
            binds.LookRight.AddDefaultBinding(InputControlType.RightStickRight);
            //Event inputs; these trigger game events
            binds.Event1.AddDefaultBinding(Key.Key1);
            binds.Event2.AddDefaultBinding(Key.Key2);
            binds.Event3.AddDefaultBinding(Key.Key3);
            binds.Event4.AddDefaultBinding(Key.Key4);
            binds.Event5.AddDefaultBinding(Key.Key5);
            binds.Event6.AddDefaultBinding(Key.Key6);
            binds.Event7.AddDefaultBinding(Key.Key7);
            binds.Event8.AddDefaultBinding(Key.Key8);
            binds.Cancel.AddDefaultBinding(Key.Escape);
            //Console and EventPad
            binds.Console.AddDefaultBinding(Key.Backquote);
            binds.EventPad.AddDefaultBinding(Key.Backslash);
            // ShowSolutions and Cinema keep the same keys as in the gameplay layout.
            binds.ShowSolutions.AddDefaultBinding(Key.Backspace);
            binds.Cinema.AddDefaultBinding(Key.C);
            #region Router
            binds.ListenOptions.IncludeMouseButtons = true;
            binds.ListenOptions.IncludeUnknownControllers = true;
            // At most two bindings per action while listening, with no per-type cap set here.
            binds.ListenOptions.MaxAllowedBindings = 2;
            //Escape cannot be bound in cinema mode so that it can be used to cancel out
            binds.ListenOptions.OnBindingFound = (action, binding) =>
            {
                // Only Escape is filtered; the F keys and gamepad system buttons blocked in the
                // gameplay layout can be captured here.
                if (binding == new KeyBindingSource(Key.Escape))
                {
                    action.StopListeningForBinding();

                    return false;
                }
                return true;
            };
            // Logs the added binding only, without the Zoom listing of the gameplay layout.
            binds.ListenOptions.OnBindingAdded += (action, binding) =>
            {
                UnityEngine.Debug.Log("Binding added for " + binding.DeviceName + ": " + binding.Name);
            };
            binds.ListenOptions.OnBindingRejected += (action, binding, reason) =>
            {
                UnityEngine.Debug.Log("Binding rejected: " + reason);
            };
            #endregion
            return binds;
        }
    }
}
