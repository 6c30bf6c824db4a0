using System.Linq;
using InControl;
using TMPro;
using UnityEngine;

namespace polymorphic
{
    /// <summary>
    /// Settings row for one action. It shows the action's binding for the row's device classes and,
    /// when triggered, listens for the next input of those classes to replace that binding.
    /// </summary>
    public class BindingButton : MonoBehaviour
    {
        public BindingSource buttonBinding;

        private PlayerAction action;
        private CanvasGroup menuCanvas;
        private TextMeshProUGUI valueText;
        private SettingsMenu settingsMenu;
        private InputDeviceClass[] deviceClasses;
        private bool isListening;

        public void Setup(PlayerAction _action, CanvasGroup _menuCanvas, TextMeshProUGUI _valueText, SettingsMenu _settingsMenu,
            BindingSource _binding, InputDeviceClass[] _deviceClasses)
        {
            action = _action;
            menuCanvas = _menuCanvas;
            valueText = _valueText;
            settingsMenu = _settingsMenu;
            buttonBinding = _binding;
            deviceClasses = _deviceClasses;

            settingsMenu.OnBindingCancelled.RemoveListener(StopListening);
            settingsMenu.OnBindingCancelled.AddListener(StopListening);
            GameManager.Main.Settings.OnInputBindingsChanged -= ShowBinding;
            GameManager.Main.Settings.OnInputBindingsChanged += ShowBinding;
        }

        /// <summary>
        /// The set's listen options take this row's device classes and the binding it replaces.
        /// </summary>
        public void SetListenOptions()
        {
            GameManager.Main.Settings.IsBindingControl = true;
            menuCanvas.interactable = false;

            BindingListenOptions options = action.Owner.ListenOptions;
            options.IncludeKeys = deviceClasses.Contains(InputDeviceClass.Keyboard);
            options.IncludeMouseButtons = deviceClasses.Contains(InputDeviceClass.Mouse);
            options.IncludeControllers = deviceClasses.Contains(InputDeviceClass.Controller);
            options.ReplaceBinding = buttonBinding;

            isListening = true;
            valueText.text = "...";
            GameManager.Main.Settings.SetActionBinding(action);
        }

        /// <summary>
        /// Runs after the menu's Update, so the input that ends listening is not also read as a menu
        /// command.
        /// </summary>
        private void LateUpdate()
        {
            // Listening also ends when a binding is found or refused.
            if (isListening && !action.IsListeningForBinding)
            {
                StopListening();
            }
        }

        private void StopListening()
        {
            if (!isListening)
            {
                return;
            }

            isListening = false;
            action.StopListeningForBinding();
            GameManager.Main.Settings.IsBindingControl = false;
            menuCanvas.interactable = true;
            ShowBinding();
        }

        private void ShowBinding()
        {
            buttonBinding = action.Bindings.FirstOrDefault(b => deviceClasses.Contains(b.DeviceClass));
            settingsMenu.SetElementValueText(GetComponent<UIElement>(), buttonBinding);
        }
    }
}
