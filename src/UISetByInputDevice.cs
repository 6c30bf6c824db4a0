/*
 * Fires one of three inspector-assigned UnityEvents whenever the last-used input device changes,
 * so the UI can swap between mouse-and-keyboard and controller content. Keyboard or mouse input
 * fires the first event. Any other binding source type counts as a controller, and the device
 * style picks the Xbox or PlayStation event. Subscription starts in Start and ends in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;
using InControl;

namespace polymorphic
{
    public class UISetByInputDevice : Sirenix.OdinInspector.SerializedMonoBehaviour
    {
        public UnityEvent mouseAndKeyboardActions;
        public UnityEvent xboxControllerActions;
        public UnityEvent psControllerActions;

        private void Start()
        {
            PlayerInput.MenuBindings().OnLastInputDeviceChanged += ChangeBasedOnDeviceStyle;
        }

        private void OnDestroy()
        {
            PlayerInput.MenuBindings().OnLastInputDeviceChanged -= ChangeBasedOnDeviceStyle;
        }

        private void ChangeBasedOnDeviceStyle(BindingSourceType device, InputDeviceStyle style)
        {
            // find correct variables to change
            if (device == BindingSourceType.KeyBindingSource || device == BindingSourceType.MouseBindingSource)
            {
                mouseAndKeyboardActions?.Invoke();
            }
            else
            {
                // Any source type other than key or mouse reaches this branch.
                switch (style)
                {
                    case InputDeviceStyle.Xbox360:
                    case InputDeviceStyle.XboxOne:
                    case InputDeviceStyle.XboxSeriesX:
                        xboxControllerActions?.Invoke();
                        break;
                    case InputDeviceStyle.PlayStation4:
                    case InputDeviceStyle.PlayStation5:
                        psControllerActions?.Invoke();
                        break;
                    // Unrecognised controller styles fall back to the Xbox actions.
                    default:
                        xboxControllerActions?.Invoke();
                        break;
                }
            }
        }

        public void TestLog(string message)
        {
            // Goes through Log.Info, so nothing prints outside dev builds.
            Log.Info(this, message, Log.Source.UI);
        }
    }
}
