/*
 * Drives the settings menu by linking each setting widget to GameManager.Main.Settings in both
 * directions. Each widget's value-changed event calls a method that writes the value into
 * Settings. The widgets are filled from Settings at setup and again whenever Settings raises
 * OnSettingsLoaded. It also scans two menu pages for elements named after input actions and sets
 * each one up as a rebinding button showing that action's current binding. Initialize attaches the
 * widget listeners that OnDestroy later removes.
 */
using InControl;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using QFSW.QC;

namespace polymorphic
{
    public class SettingsMenu : MenuBase
    {
        [SerializeField] private MenuBase mainMenu;
        [SerializeField] private MenuBase pauseMenu;
        [SerializeField] private float sensIncrement = 0.05f;
        [SerializeField] private float volumeIncrement = 0.05f;
        [SerializeField] private bool bindingInProgress;

        // settings menu element references
        [SerializeField] UIElement sensSlider;
        [SerializeField] UIElement volumeSlider;
        [SerializeField] UIElement resolutionSelect;
        [SerializeField] UIElement screenModeSelect;
        [SerializeField] UIElement qualitySelect;
        [SerializeField] UIElement invertLook;
        [SerializeField] UIElement southpaw;
        [SerializeField] UIElement inputDeviceSelect;

        // settings menu binding events
        public static UnityEvent bindingCanceled = new UnityEvent();
        public UnityEvent OnBindingCancelled;


        public override void Initialize(MenuController mc)
        {
            base.Initialize(mc);

            // bind changed events to setting functions
            sensSlider.OnValueChanged.AddListener(ChangeSensitivity);
            volumeSlider.OnValueChanged.AddListener(ChangeVolume);
            resolutionSelect.OnValueChanged.AddListener(ChangeResolution);
            screenModeSelect.OnValueChanged.AddListener(ChangeScreenMode);
            qualitySelect.OnValueChanged.AddListener(ChangeQuality);
            invertLook.OnValueChanged.AddListener(ChangeInvertLook);
            southpaw.OnValueChanged.AddListener(ChangeSouthpaw);

            // find when settings are initialized
            GameManager.Main.Settings.OnSettingsLoaded += SettingsLoaded;
            
            // setup rebinding buttons
            SetupBindingButtons();

            // initialize setting element boxes
            sensSlider.SetValueSlider(GameManager.Main.Settings.Sensitivity);
            volumeSlider.SetValueSlider(GameManager.Main.Settings.Volume);
            resolutionSelect.SetValueText(GameManager.Main.Settings.ResolutionLabel);
            screenModeSelect.SetValueText(GameManager.Main.Settings.ScreenModeLabel);
            qualitySelect.SetValueText(GameManager.Main.Settings.QualityLabel);
            invertLook.SetValueToggle(GameManager.Main.Settings.InvertLook);
            southpaw.SetValueToggle(GameManager.Main.Settings.Southpaw);
        }
        private void OnDestroy()
        {
            // de-bind change events to setting functions
            sensSlider.OnValueChanged.RemoveListener(ChangeSensitivity);
            volumeSlider.OnValueChanged.RemoveListener(ChangeVolume);
            resolutionSelect.OnValueChanged.RemoveListener(ChangeResolution);
            screenModeSelect.OnValueChanged.RemoveListener(ChangeScreenMode);
            qualitySelect.OnValueChanged.RemoveListener(ChangeQuality);
            invertLook.OnValueChanged.RemoveListener(ChangeInvertLook);
            southpaw.OnValueChanged.RemoveListener(ChangeSouthpaw);
        }

        public override void SetActive(bool b)
        {
            base.SetActive(b);
            // Back leads to the main menu only when the active level is "Core" and the game was
            // not loaded straight from the editor. In every other case it leads to the pause menu.
            // This is recomputed on each activation, so it follows the current level.
            backMenu =  GameManager.Main.Level.ActiveLevelName == "Core" && !GameManager.Main.IsEditorDirectLoad ? mainMenu : pauseMenu;
        }

        private void SettingsLoaded()
        {
            sensSlider.SetValueSlider(GameManager.Main.Settings.Sensitivity);
            volumeSlider.SetValueSlider(GameManager.Main.Settings.Volume);
            resolutionSelect.SetValueText(GameManager.Main.Settings.ResolutionLabel);
            screenModeSelect.SetValueText(GameManager.Main.Settings.ScreenModeLabel);
            qualitySelect.SetValueText(GameManager.Main.Settings.QualityLabel);
            invertLook.SetValueToggle(GameManager.Main.Settings.InvertLook);
            southpaw.SetValueToggle(GameManager.Main.Settings.Southpaw);
        }

        public void ChangeSensitivity(UIElementValue elementValue)
        {
            // Sliders carry their value in floatValue, selectors in intValue, and toggles in
            // boolValue.
            GameManager.Main.Settings.SetSensitivity(elementValue.floatValue, true);
        }

        public void ChangeVolume(UIElementValue elementValue)
        {
            GameManager.Main.Settings.SetVolume(elementValue.floatValue, true);
        }

        public void ChangeResolution(UIElementValue elementValue)
        {
            // The label is read back from Settings after the change, so the text shows whatever
            // Settings holds for the new index.
            GameManager.Main.Settings.SetResolution(elementValue.intValue, true);
            resolutionSelect.SetValueText(GameManager.Main.Settings.ResolutionLabel);
        }

        public void ChangeScreenMode(UIElementValue elementValue)
        {
            GameManager.Main.Settings.SetScreenMode(elementValue.intValue, true);
            screenModeSelect.SetValueText(GameManager.Main.Settings.ScreenModeLabel);
        }

        public void ChangeQuality(UIElementValue elementValue)
        {
            Log.Info(this, "quality triggered", Log.Source.UI);
            GameManager.Main.Settings.SetQualityLevel(elementValue.intValue, true);
            qualitySelect.SetValueText(GameManager.Main.Settings.QualityLabel);
        }

        public void ChangeInvertLook(UIElementValue elementValue)
        {
            GameManager.Main.Settings.SetInvertLook(elementValue.boolValue, true);
        }

        public void ChangeSouthpaw(UIElementValue elementValue)
        {
            GameManager.Main.Settings.SetSouthpaw(elementValue.boolValue, true);
        }

        public void ChangeInputDevice(UIElementValue elementValue)
        {
            Debug.Log(elementValue.intValue);
            GameManager.Main.Settings.SetInputDevice(elementValue.intValue);
            // The label here comes from InputDeviceClass rather than from a dedicated label
            // property.
            inputDeviceSelect.SetValueText(GameManager.Main.Settings.InputDeviceClass);
        }

        public void CancelBinding()
        {
            // Raises only this instance's event; the static bindingCanceled is not invoked here.
            OnBindingCancelled?.Invoke();
        }
        
        public bool GetBindingInProgress()
        {
            return bindingInProgress;
        }

        public PlayerAction GetActionByName(string name)
        {
            // Searches linearly by exact name and returns the first match, or null when no action
            // has that name.
            foreach (PlayerAction action in GameManager.Main.Settings.Input.Actions)
            {
                if (action.Name == name)
                {
                    return action;
                }
            }
            return null;
        }

        private void SetupBindingButtons()
        {
            string prefix = "ControlBind-";            
            // Page 1 gets keyboard and mouse bindings. Page 2 gets controller bindings plus
            // bindings whose device class is Unknown.
            SetupBindingButtonsForPage(pages[1], prefix, InputDeviceClass.Keyboard, InputDeviceClass.Mouse);
            SetupBindingButtonsForPage(pages[2], prefix, InputDeviceClass.Unknown, InputDeviceClass.Controller);
        }

        private void SetupBindingButtonsForPage(MenuPage page, string elementPrefix, params InputDeviceClass[] deviceClasses)
        {
            // Every action is tested against every element, so an element is set up once for each
            // action whose name matches it.
            foreach (UIElement element in page.elements)
            {
                // check for match with player actions
                foreach (PlayerAction action in GameManager.Main.Settings.Input.Actions)
                {
                    if (IsElementMatchAction(element, elementPrefix, action))
                    {
                        // put source type on actions with corresponding device class
                        BindingSource found = null;
                        // Takes the first binding whose device class appears in the page's list
                        // and ignores any later ones.
                        foreach (BindingSource bs in action.Bindings)
                        {
                            // typecheck the source type (devic)
                            if (deviceClasses.Contains(bs.DeviceClass))
                            {
                                // When nothing matches, found stays null; the element is still set
                                // up, and its text becomes empty.
                                found = bs;
                                break;
                            }
                        }

                        // elements with no binding of their device classes are set up with none
                        SetupElement(element, action, found, deviceClasses);
                    }
                }
            }
        }

        private bool IsElementMatchAction(UIElement element, string elementPrefix, PlayerAction action)
        {
            // The name must contain the prefix, and the text after the prefix's length must equal
            // the action name; for example, "ControlBind-Jump" matches the action "Jump".
            return element.name.Contains(elementPrefix) && action.Name == element.name.Substring(elementPrefix.Length);
        }

        private void SetupElement(UIElement element, PlayerAction action, BindingSource source, params InputDeviceClass[] deviceClasses)
        {            
            // The element must carry a BindingButton component. Otherwise GetComponent returns
            // null and the Setup call throws a NullReferenceException.
            element.GetComponent<BindingButton>().Setup(action, canvasGroup, element.valueText, this, source, deviceClasses);
            SetElementValueText(element, source);
        }

        public void SetElementValueText(UIElement element, BindingSource source)
        {
            // Keyboard bindings show the key name, mouse bindings show "Mouse " plus the control,
            // and device bindings show the control name. A null or other source shows an empty
            // string.
            string controlName = source is KeyBindingSource key ? key.Control.ToString() : source is MouseBindingSource m ? "Mouse " + m.Control.ToString() : source is DeviceBindingSource d ? d.Control.ToString() : string.Empty;
            element.SetValueText(controlName);
        }
    }
}
